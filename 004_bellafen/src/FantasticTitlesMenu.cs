/*
 * While this menu is open it plays the FantasticTitles component on the same object and hides the
 * manager's background texture. It restores that texture when the menu closes. When the titles
 * finish it goes back a menu, or closes itself if there is nothing to go back to.
 */
using UnityEngine;
using bellafen.Titles;

public class FantasticTitlesMenu : FantasticMenu {

	protected FantasticTitles titles;
	protected Texture2D mainBackground = null;

	protected override void OnEnable() {
		titles = GetComponent<FantasticTitles>();
		if(titles == null) {
			// Without a FantasticTitles component this menu turns itself off.
			enabled = false;
		} else {
			// The titles stay disabled except while this menu is open.
			titles.enabled = false;
			titles.OnTitlesEnded += OnTitlesEnded;
		}
		base.OnEnable();
	}

	protected override void OnDisable() {
		base.OnDisable();

		if(titles != null) {
			titles.OnTitlesEnded -= OnTitlesEnded;
		}
	}

	protected override void OnWillOpenMenu() {
		base.OnWillOpenMenu();

		if(titles == null) {
			return;
		}

		// The texture is saved so OnMenuClose can put it back.
		mainBackground = FantasticMenuManager.Instance.background.texutre;
		FantasticMenuManager.Instance.background.texutre = null;

		titles.enabled = true;
		titles.Play();
	}

	protected override void OnMenuClose() {
		base.OnMenuClose();

		if(titles == null) {
			return;
		}

		FantasticMenuManager.Instance.background.texutre = mainBackground;
		mainBackground = null;

		// Stop returns at once if the titles already ended by themselves.
		titles.Stop();
		titles.enabled = false;
	}

	protected void OnTitlesEnded(FantasticTitles titles) {
		// No more titles, go to main menu
		if(!FantasticMenuManager.Instance.Back()) {
			Close();
		}
	}
}
