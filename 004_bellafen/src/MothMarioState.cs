/*
 * Base for moth states. moth finds the MothMario on the same object and caches it; MothMario
 * resets and advances stateTime.
 */
using UnityEngine;

public abstract class MothMarioState : MonoBehaviour {

	[HideInInspector]
	public float stateTime;

	private MothMario _moth;
	[HideInInspector]
	public MothMario moth {
		get {
			if (!_moth)
				_moth = GetComponent<MothMario>();
			return _moth;
		}
	}

	public abstract void EnterState(MothMarioState oldState);
	public abstract void ExitState(MothMarioState newState);

    
}
