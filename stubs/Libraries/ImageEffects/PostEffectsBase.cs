// Stand-in for Unity's Standard Assets image effects: PostEffectsBase, the base of the camera
// effects. Nothing is rendered; it checks for missing shaders and makes the materials as the real
// one does, and counts image effects and shaders as supported.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
	protected bool isSupported = true;

	public virtual void OnEnable () { isSupported = true; }

	public virtual bool CheckResources ()
	{
		Debug.LogWarning ("CheckResources () for " + ToString () + " should be overwritten.");
		return isSupported;
	}

	public bool CheckSupport (bool needDepth)
	{
		isSupported = true;
		return true;
	}

	public Material CheckShaderAndCreateMaterial (Shader s, Material m2Create)
	{
		if (!s) {
			Debug.Log ("Missing shader in " + ToString ());
			enabled = false;
			return null;
		}
		if (m2Create && m2Create.shader == s)
			return m2Create;
		m2Create = new Material (s);
		m2Create.hideFlags = HideFlags.DontSave;
		return m2Create;
	}

	protected void ReportAutoDisable ()
	{
		Debug.LogWarning ("The image effect " + ToString () + " has been disabled as it's not supported on the current platform.");
	}
}
