/*
 * Activates triggerGateKeeper, if assigned, every frame once the wight found in Start has 0 or
 * fewer hitpoints.
 */
using UnityEngine;
using Boo.Lang;

public class TriggerGateKeeper : MonoBehaviour {
	public GameObject triggerGateKeeper;
	public IWight wight;

	public virtual void Start() { wight = Wight.Get(transform); }
	
	public virtual void Update() {
		if (wight.Hitpoints<=0) if (triggerGateKeeper) triggerGateKeeper.SetActive(true);
	}
}
