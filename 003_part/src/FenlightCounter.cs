/*
 * Counts active items through Add and Remove. It turns on each AdvancedTrigger that spawns a
 * FenlightBurning object only while the count is zero or below maxCount.
 */
using UnityEngine;

[System.Serializable]
public class FenlightCounter : MonoBehaviour {

	private System.Collections.Generic.List<AdvancedTrigger> triggers = new System.Collections.Generic.List<AdvancedTrigger>();
	private int count;
	public int maxCount;

	public  void Start (){
		AdvancedTrigger[] triggers = (AdvancedTrigger[])FindObjectsOfType(typeof(AdvancedTrigger));
		foreach (AdvancedTrigger trigger in triggers) {
			foreach (GameObject ins in trigger.instantiates)
				if(ins.GetComponent<FenlightBurning>()) this.triggers.Add(trigger);
		}
	}
	
	public  void Add (){
		count++;
		UpdateTriggers();
	}

	public  void Remove (){
		count--;
		UpdateTriggers();
	}
	
	public  void UpdateTriggers (){
		for (int i = 0; i < triggers.Count ; i++) {
			// Destroyed triggers test false and are dropped; i-- keeps the loop on the element
			// that moved into the freed slot.
			if(!triggers[i])triggers.RemoveAt(i--);
			else triggers[i].gameObject.SetActive(count== 0 || count < maxCount);
		}
	}
}
