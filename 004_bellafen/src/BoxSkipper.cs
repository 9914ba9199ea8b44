/*
 * Lets the player skip ahead through a section by pressing the K key. Each press does at most one
 * thing. If the player hangs from the rope's first segment, the rope is cut. Otherwise the player
 * is moved to the first of three checkpoints, in a fixed order, that lies to the right of them.
 * The player's WightCore state is then set to match where they land.
 */
using UnityEngine;


public class BoxSkipper : MonoBehaviour {
	

	protected void Update () {
		if(Input.GetKeyDown("k")) {
			WightCore state = Reference.Player.GetComponent<WightCore>();
			
			// try to cut rope first
			if(rope != null && rope.gameObject.activeInHierarchy) {
				Transform rope1 = rope.transform.Find("Rope_01");
				Transform rope2 = rope.transform.Find("Rope_02");
				// The player counts as hanging only when Rope_01's hinge joint is connected to the
				// player's rigidbody. Rope_02 must also exist, because it is passed to OnCut as
				// the piece to sever.
				if(rope1 != null && rope1.hingeJoint != null && rope1.hingeJoint.connectedBody == Reference.Player.rigidbody && rope2 != null) {
					rope.SendMessage("OnCut", rope2.gameObject);
					return;
				}
			}
			
			// The checks run from hillside to fall to ground, and each one returns. A player left
			// of several checkpoints therefore lands on the earliest one, and only moves to the
			// next one on a later key press.
			if(positionHillside != null) {
				if(Reference.Player.transform.position.x < positionHillside.position.x) {
					Reference.Player.transform.position = positionHillside.position;
					if(state) {
						state.LoadState("OnGround");
					}
					return;
				}
			}
			
			if(positionFall != null) {
				if(Reference.Player.transform.position.x < positionFall.position.x) {
					Reference.Player.transform.position = positionFall.position;
					if(state) {
						state.LoadState("Falling");
					}
					return;
				}
			}
			
			if(positionGround != null) {
				if(Reference.Player.transform.position.x < positionGround.position.x) {
					Reference.Player.transform.position = positionGround.position;
					if(state) {
						state.LoadState("Falling");
					}
					return;
				}
			}
		}
	}
	
	
	public Pendulum rope;
	public Transform positionHillside;
	public Transform positionFall;
	public Transform positionGround;
}
