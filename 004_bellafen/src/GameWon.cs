/*
 * On enable, shows the left or right level object according to the static direction, falling back
 * to testDirection when it is zero. It then clears the player and the menu, fires GAME_OVER one
 * frame later and loads the next level after loadCreditsAfter seconds.
 */
using UnityEngine;
using System.Collections;

public class GameWon : MonoBehaviour {

	public static float direction = 0;

	public GameObject levelLeft;
	public GameObject levelRight;

	public float testDirection = 1f;
	public float loadCreditsAfter = 10f;

	void OnEnable () {
		if (direction == 0) {
			direction = testDirection;
		}

		if (levelLeft != null) {
			levelLeft.SetActive (direction < 0);
		}
		if (levelRight != null) {
			// A direction of zero, possible only if testDirection is zero, shows the right side.
			levelRight.SetActive (direction >= 0);
		}

		Reference.Player = null;

		var menu = FantasticMenuManager.Instance;
		if (menu != null) {
			menu.MenuEnabled = false;
		}

		StartCoroutine (GameWonCoroutine ());
	}

	IEnumerator GameWonCoroutine () {
		yield return null;

		GlobalEvents.Bus.Fire ("GAME_OVER", this, System.EventArgs.Empty);

		yield return Wait.ForSeconds (this.loadCreditsAfter);

		// Load credits
		LevelManager.SharedInstance.LoadNextLevel (null);
	}
}
