/*
 * While the moth is carried, this state swaps which objects are active and opens the wings to 3.
 * On exit, disableOnPickup objects are turned back on and enableOnPickup objects off, whatever
 * their earlier state.
 */
using UnityEngine;

public class MothMarioTaken : MothMarioState {

	[HideInInspector]
	public GameObject grabber;

	public GameObject[] disableOnPickup;
	public GameObject[] enableOnPickup;

	void Start() {

	}

	public override void EnterState(MothMarioState oldState) {

		foreach (var g in disableOnPickup)
			g.SetActive(false);

		foreach (var g in enableOnPickup)
			g.SetActive(true);

		moth.wingsOpen = 3;

	}

	public override void ExitState(MothMarioState newState) {

		foreach (var g in disableOnPickup)
			g.SetActive(true);

		foreach (var g in enableOnPickup)
			g.SetActive(false);

		moth.wingsOpen = 1;

	}

}
