/*
 * Keeps moduleTrigger hidden until every trap in trapStrings has been destroyed or deactivated. It
 * then shows the trigger five seconds later, but only if the NPC still exists. The component
 * disables itself if any of the three references is missing.
 */
using UnityEngine;
using System.Collections;


public class LevelTrapsWatcher : MonoBehaviour {
	
	protected bool isActive = true;
	
	public System.Collections.Generic.List<GameObject> trapStrings;
	public GameObject npc;
	public GameObject moduleTrigger;
	
	protected void OnEnable() {
		if(trapStrings == null || trapStrings.Count == 0) {
			enabled = false;
			return;
		}
		if(moduleTrigger == null) {
			enabled = false;
			return;
		}
		if(npc == null) {
			enabled = false;
			return;
		}
		moduleTrigger.SetActive(false);
	}
	
	protected void Update () {
		if(!isActive) {
			return;
		}
		// If the NPC is gone, watching stops and the trigger stays hidden.
		if(npc == null) {
			isActive = false;
			return;
		}
		
		// Traps that are destroyed or inactive are removed from the list for good, so one that is
		// reactivated later no longer counts.
		trapStrings.RemoveAll(t => t == null || !t.activeInHierarchy);
		
		if(trapStrings.Count == 0) {
			// isActive is cleared so the delayed check starts only once.
			isActive = false;
			StartCoroutine(CheckDelayed());
		}
	}
	
	protected IEnumerator CheckDelayed() {
		yield return Wait.ForSeconds(5);
		if(npc != null) {
			moduleTrigger.SetActive(true);
		}
	}
}
