/*
 * Keeps the ordered list of GuiTextureEvent elements currently showing and holds the shared fade
 * timings and colours. On every OnGUI call it steps each element's fade through SetOrder, passing
 * its list position.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiController : MonoBehaviour {
	private List<GuiTextureEvent> currentTexS = new List<GuiTextureEvent> ();
	public float attackTime = 0.8f;
	public float decayTime = 0.3f;
	public float minSustainTime = 3.0f;
	public float releaseTime = 0.5f;
	public Color clearColor;
	[HideInInspector]
	public Color maxColor;
	public Color defaultColor;

	void Start () {
		gameObject.transform.position = Vector3.zero;
		gameObject.transform.rotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;		

		maxColor = defaultColor;
	}

	void OnGUI() {
		int order = 0;
		// The loop walks a copy because SetOrder can call Remove, and changing the list inside
		// foreach would throw.
		foreach (GuiTextureEvent guiTexE in currentTexS.ToArray()) {
			guiTexE.SetOrder (order++);
		}
	}
	
	/// <summary>
	/// Returns false for an element already in the list, so each element appears at most once.
	/// </summary>
	public bool Add(GuiTextureEvent guiElement) {
		if (!currentTexS.Contains (guiElement)) {
			Debug.Log("GuiController.Add: "+guiElement);
			currentTexS.Add(guiElement);
			return true;
		}
		return false;
	}
	
	public void Remove(GuiTextureEvent guiElement) {
		currentTexS.Remove(guiElement);
	}
}
