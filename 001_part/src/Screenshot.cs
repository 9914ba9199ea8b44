/*
 * Saves a screenshot on a key press, either through Unity's own capture or by rendering every
 * camera into one render texture and writing it out as PNG. Update starts a coroutine that waits
 * for the end of the frame before either path runs. Both paths ask GetNextFileName for a path,
 * which fixes the folder on first use and then skips over numbers already taken on disk.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

[Serializable]
public enum ScreenShotType {
	Regular,
	RenderToTexture,
}

[Serializable]
public enum SaveLocation {
	SameAsApplication,
	Desktop,
	Documents,
	Pictures,
	HomeFolder,
}

[Serializable]
public class Screenshot : MonoBehaviour {
	
	public ScreenShotType shotType = ScreenShotType.RenderToTexture;
	public int shotWidth = 4096;
	public int shotHeight = 4096;
	public int superSize = 4;
	public string screenshotKey = "y";
	public SaveLocation shotDestination = SaveLocation.SameAsApplication;
	
	int shotNumber = 1;
	string shotPath;
	
	RenderTexture cameraTexture;
	Texture2D shotTexture;
	
	public void CreateRenderTexture()
	{
		cameraTexture = new RenderTexture(shotWidth, shotHeight, 24);
		shotTexture = new Texture2D(shotWidth, shotHeight, TextureFormat.RGB24, false);
	}
	
	public void Update()
	{
		if (Input.GetKeyDown(screenshotKey))
		{
			StartCoroutine(TakeCoroutine ());
		}
	}
	
	public IEnumerator TakeCoroutine()
	{
		yield return new WaitForEndOfFrame ();
		
		if (shotType == ScreenShotType.RenderToTexture) {
			TakeTextureScreenshot();
		} else {
			TakeRegularScreenshot();
		}
	}
	
	public void TakeRegularScreenshot()
	{
		Application.CaptureScreenshot(GetNextFileName(), superSize);
	}
	/// <summary>
	/// Orders cameras by ascending depth (1 when cam1 is deeper, -1 when shallower), so depth -1
	/// renders before depth 0 and later cameras draw over earlier ones.
	/// </summary>
	public int CompareDepth(Camera cam1, Camera cam2)
	{
		return (cam1.depth >= cam2.depth) ? (cam1.depth == cam2.depth) ? 0 : 1 : -1;
	}
	public IEnumerator TakeTextureScreenshot()
	{	
		// Both textures are built lazily on the first shot, so the sizes read at that moment are
		// kept for later shots.
		if (!cameraTexture) CreateRenderTexture();
		Camera[] cams= UnityEngine.Object.FindObjectsOfType(typeof(Camera)) as Camera[];
		Array.Sort(cams, new Comparison<Camera>(CompareDepth));
		
		foreach(Camera cam in cams) {
			Debug.Log ("Render " + cam.name);
			cam.targetTexture = cameraTexture;
			cam.Render ();
			cam.targetTexture = null;
		}
		
		// ReadPixels copies from the active render texture, so it must be set before reading and
		// cleared again afterwards.
		RenderTexture.active = cameraTexture;
		
		shotTexture.ReadPixels(new Rect(0, 0, shotWidth, shotHeight), 0, 0);
		byte[] pngData = shotTexture.EncodeToPNG();
		string fileName = GetNextFileName();
		File.WriteAllBytes(fileName, pngData);
		Debug.Log("Saved screenshot to " + fileName);
		
		RenderTexture.active = null;
		return null;
	}
	
	public string GetNextFileName()
	{
		////////	The shot path hasn't been set yet. This should only happen once at the first shot
		if (shotPath == null)
		{
			if (shotDestination == SaveLocation.SameAsApplication) {
				shotPath = string.Empty;
			} else if (shotDestination == SaveLocation.Desktop) {
				shotPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			} else if (shotDestination == SaveLocation.Documents) {
				shotPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			} else if (shotDestination == SaveLocation.Pictures) {
				shotPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			} else {
				shotPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			}
			
			// The empty path from SameAsApplication yields a relative Screenshots folder; a dated
			// subfolder named in yyyy-MM-dd form is then added below it.
			shotPath = (shotPath.Length == 0) ? "Screenshots" : shotPath + "/Screenshots";
			if (!Directory.Exists(shotPath))
				Directory.CreateDirectory(shotPath);
			
			shotPath += "/"+System.DateTime.Now.ToString("yyyy-MM-dd");
			
			if (!Directory.Exists(shotPath))
				Directory.CreateDirectory(shotPath);
		}	
		
		string fileName = shotPath + "/Screenshot_" + shotNumber.ToString("0000") + ".png";
		
		// If Screenshot_0001.png already exists the counter climbs to the first free number; it
		// stays there, so the next call checks that number again.
		while ( File.Exists(fileName) )
		{
			shotNumber += 1;
			fileName = shotPath + "/Screenshot_" + shotNumber.ToString("0000") + ".png";
		}
		
		return fileName;
	}
}
