/*
 * Measures frame rate from unscaled time. Update adds up frames and seconds after the first
 * ignoreStartFrames frames. OnGUI turns each elapsed updateInterval into an FPS sample and shows
 * it beside 10- and 100-sample rolling averages. OnDisable logs the overall average for the last
 * loaded level.
 */
using System;
using UnityEngine;


#region Class FantasticStatistics
public class FantasticStatistics : MonoBehaviour {
	
	public bool						showFPS				= true;

	public bool						logAverageFPS		= true;

	public int						ignoreStartFrames	= 5;
	
	public float					updateInterval		= 1f;
	protected GUIStyle				fpsStyle			= null;
	protected Rect					fpsSize;
	protected GUIContent			fpsContent			= new GUIContent();
	
	protected float					totalTime;
	protected int					totalFrames;
	
	protected int					intervalCount;
	protected float					lastInterval;
	protected int					lastFrameCount;
	
	protected RollingAverage		rolling1			= new RollingAverage(10);
	protected RollingAverage		rolling2			= new RollingAverage(100);
	protected float					lastRollingValue1;
	protected float					lastRollingValue2;
	
	protected string				lastLevelName;
	
	#region Mono
	#region Mono/Base
	protected void OnEnable () {
		totalTime		= 0;
		totalFrames		= 0;
		
		lastLevelName	= Application.loadedLevelName;
	}
	
	protected void OnLevelWasLoaded () {
		lastLevelName = Application.loadedLevelName;
	}

	protected void OnDisable () {
		if (logAverageFPS) {
			Debug.Log(String.Format("Average FPS: {0:F2} (over {1:F0} seconds in {2})", totalFrames / totalTime, totalTime, lastLevelName));
		}

		rolling1.Reset();
		rolling2.Reset();
	}
	#endregion Mono/Base


	#region Mono/Update
	protected void Update () {
		// Time.frameCount counts from application start, so with the default of 5 no startup frame
		// is counted; after a re-enable this check already passes.
		if (Time.frameCount <= ignoreStartFrames) {
			return;
		}
	
		totalTime += Time.unscaledDeltaTime;
		totalFrames++;
	}
	#endregion Mono/Update


	#region Mono/GUI
	protected void OnGUI () {
		if (!showFPS) { return; }

		#region Style initalization
		if (fpsStyle == null) {
			fpsStyle = new GUIStyle(GUI.skin.label);
			fpsStyle.fontSize		= 14;
			fpsStyle.fontStyle 	= FontStyle.Bold;
		}
		#endregion

		// A sample is taken only once a full interval of counted time has passed; e.g. frames 300
		// to 360 over seconds 5.0 to 6.0 give 60 FPS.
		if (lastInterval + updateInterval <= totalTime) {
			float value = (float) (((totalFrames - lastFrameCount)) / (totalTime - lastInterval));
			rolling1.Ingest(value);
			rolling2.Ingest(value);

			// Each arrow compares an average with its value at the previous sample: ↑ for equal or
			// higher, ↓ for lower.
			fpsContent.text 	= String.Format("{0:F0} FPS  ({1:F0}{2}  {3:F0}{4})", value, rolling1.CurrentValue, rolling1.CurrentValue >= lastRollingValue1 ? "↑" : "↓", rolling2.CurrentValue, rolling2.CurrentValue >= lastRollingValue2 ? "↑" : "↓");
			Vector2 s 		= fpsStyle.CalcSize(fpsContent);
			fpsSize 		= new Rect(10f, 10f, s.x, s.y);
			
			lastInterval	= totalTime;
			lastFrameCount	= totalFrames;
			intervalCount	++;

			lastRollingValue1 = rolling1.CurrentValue;
			lastRollingValue2 = rolling2.CurrentValue;
		}
		
		// Between samples the label redraws the last text and rect, which stay empty until the
		// first sample.
		GUI.Label(fpsSize, fpsContent, fpsStyle);
	}
	#endregion Mono/GUI
	#endregion Mono
	


}
#endregion Class FantasticStatistics
