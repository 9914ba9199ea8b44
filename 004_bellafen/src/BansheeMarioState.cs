/*
 * Base for the critter's states; each state is a component next to BansheeMario, finds it lazily
 * through banshee, and has stateTime reset and advanced by it.
 */
using UnityEngine;

public abstract class BansheeMarioState : MonoBehaviour
{
	
	private BansheeMario _banshee;
	[HideInInspector]
	public BansheeMario banshee {
		get {
			if (!_banshee) {
				_banshee = GetComponent<BansheeMario> ();
			}
			
			return _banshee;
		}
	}
	
	
	[HideInInspector]
	public float stateTime;

	public abstract void EnterState(BansheeMarioState oldState);

	public abstract void ExitState(BansheeMarioState newState);
}
