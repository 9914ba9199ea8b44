/*
 * Destroys this object once none of the renderers found at Start is visible to any camera.
 */
using UnityEngine;

public class DestroyOnInvisible : MonoBehaviour {
	
	protected Renderer[] childRenderers;
	
	protected bool firstUpdate = true;
	
	protected void Start () {
		childRenderers = GetComponentsInChildren<Renderer>();
	}
	
	protected void Update () {
		if(childRenderers != null) {
			// The first Update after Start is skipped, so checks begin only on the second frame.
			if(firstUpdate) {
				firstUpdate = false;
			}
			else {
				foreach(Renderer childRenderer in childRenderers) {
					if(childRenderer.isVisible) {
						return;
					}
				}
				// With an empty renderer array the loop finds nothing visible, so the object is
				// destroyed on the second Update.
				Destroy(gameObject);
			}
		}
	}
}
