/*
 * On entry, kicks the moth along its local up axis with a random whole-number impulse from -20 to
 * 19, then returns to MothMarioNormal after dropTime seconds.
 */
using UnityEngine;

public class MothMarioDropped : MothMarioState {

    public float dropTime = 1f;

	public override void EnterState(MothMarioState lastState) {

        moth.rigidbody.AddRelativeForce(Vector3.up * UnityEngine.Random.Range(-20,20), ForceMode.Impulse);

	}

	public override void ExitState(MothMarioState nextState) {

	}

	void FixedUpdate() {

	}

    void Update()
    {
        if (stateTime > dropTime)
        {
            moth.SetState<MothMarioNormal>();
        }
    }

}
