/*
 * Holds a moth's shared data and runs its state machine. Start disables every MothMarioState
 * component on the object, and SetState enables one of them at a time, calling ExitState on the
 * old state before EnterState on the new one. Hurts, pickups, drops and a game win all switch
 * states from here. Update ages the current state and sets the wing flapping from wingsOpen.
 */
using UnityEngine;
using System.Collections;

public class MothMario : Critter {

    [HideInInspector]
    public SoundCollection sounds;
    [HideInInspector]
    public bool started;

	public Vector3 randomForce { get; private set; }
    public GameObject wings;
	public float randomForceInterval = 0.2f;

	private MothMarioState state;
	private string originalName;
	private float invincibleTimer;
	private int hitpoints = 1;
	public float invincibleTime = 0.2f;

	public float wingsOpen = 1f;

	void Start() {

        if (started)
            return;

        originalName = name;

		// Feedback
		sounds = new SoundCollection(this);

		// Hurts are ignored for invincibleTime seconds after Start.
		invincibleTimer = Time.time + invincibleTime;

		StartCoroutine(UpdateRandomForce());

		// disable states
		var states = GetComponents<MothMarioState>();
		foreach (var state in states)
			state.enabled = false;

		// Go into neutral state
		SetState<MothMarioNormal>();

		started = true;


	}

	void Update() {

		if (state)
			state.stateTime += Time.deltaTime;

		foreach (var s in wings.GetComponentsInChildren<SwingRotation>()) {
			s.amplitude = 12 * wingsOpen;
			// wingsOpen 0 gives period 0.05 and amplitude 0, and 1 gives 0.035 and 12. At 2 or
			// more the period is 0.02, because Lerp clamps its factor; at 3 the amplitude is 36.
			s.period = Mathf.Lerp(0.05f, 0.02f, wingsOpen / 2f);
		}

	}

	public override HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {

		if (invincibleTimer > Time.time)
			return HurtResponse.None;

		// Go back to normal if hit
		SetState<MothMarioNormal>();

		// Only this exact flag combination costs no hitpoint, though it still resets the state
		// above.
		if (type == (HurtType.Playful | HurtType.Relative))
			return HurtResponse.None;

		// With one hitpoint, the first counted hit ends the game.
		hitpoints--;
		if (hitpoints < 1) {

			SetState<MothMarioGameOver>();
			return HurtResponse.Physical | HurtResponse.Force | HurtResponse.ThrowAway;

		} else {

			return HurtResponse.Force;

		}

	}

	void OnPickup(GameObject grabber) {

		GetState<MothMarioTaken>().grabber = grabber;
		SetState<MothMarioTaken>();

	}

	void OnDrop() {

		SetState<MothMarioDropped>();

	}

	protected override void OnGameWon() {
		SetState<MothMarioGameOver>();

	}

	public T GetState<T>() where T : MothMarioState {

		return GetComponent<T>();

	}

	public void SetState<T>() where T : MothMarioState {

		print("Set State " + typeof(T));

		var newState = (MothMarioState)GetComponent<T>();
		// Switching to the current state does nothing, so its stateTime is not reset.
		if (newState == state)
			return;

		if (newState == null)
			Debug.LogError(newState + " missing");

		if (state) {
			state.enabled = false;
			state.ExitState(newState);
		}
		var oldState = state;
		state = newState;
		if (state) {
			state.stateTime = 0;
			state.EnterState(oldState);
			state.enabled = true;
		}

		// The object's name shows the active state; an object first named Moth becomes "Moth
		// (MothMarioNormal)".
		if (newState)
			name = string.Format("{0} ({1})", originalName, state.GetType().Name);
		else
			name = originalName;

	}

	IEnumerator UpdateRandomForce() {
		while (true) {
			Vector3 rf = Vector3.zero;
			rf.x = UnityEngine.Random.Range(-1f, 1f);
			rf.y = UnityEngine.Random.Range(0.2f, 1);
			randomForce = rf;
			
			yield return new WaitForSeconds(randomForceInterval);
		}

	}

}
