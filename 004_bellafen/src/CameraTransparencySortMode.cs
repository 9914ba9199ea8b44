	/*
	 * Sets the attached camera's transparency sort mode on enable, also in edit mode.
	 */
	using UnityEngine;
	
	[ExecuteInEditMode()]
	public class CameraTransparencySortMode : MonoBehaviour {
		public TransparencySortMode sortMode =	TransparencySortMode.Default;
		
		protected void OnEnable () {
			// Later sortMode edits take effect only after re-enabling.
			camera.transparencySortMode = sortMode;
		}
	}
