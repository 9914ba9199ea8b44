using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using Bellafen.Extended;

/// <summary>
/// Eyes component, automatically finds child objects that are named "eye*" and closes/opens the renderer
/// on them.
/// </summary>
public class EyesComponent : WightComponent
{
	/// <summary>
	/// Can the eyes be open or are they closed for every other reason?
	/// </summary>
	public bool eyesAwake = true;

	/// <summary>
	/// Minimum time to keep eyes closed when blinking at full hitpoints
	/// </summary>
	public float minBlinkDuration = 0.2f;
	/// <summary>
	/// Maximum time to keep eyes closed when blinking at full hitpoints
	/// </summary>
	public float maxBlinkDuration = 0.3f;

	/// <summary>
	/// Minimum time between blinks at full hitpoints
	/// </summary>
	public float minBlinkInterval = 0.4f;
	/// <summary>
	/// Maximum time between blinks at full hitpoints
	/// </summary>
	public float maxBlinkInterval = 10f;

	/// <summary>
	/// Hitpoints at which the blinking interval stops increasing
	/// </summary>
	public int maxIntervalAtHitpoints = 5;

	/// <summary>
	/// At no hitpoints, the blink interval is scaled down by this factor
	/// </summary>
	public float minimumHitpointsFactor = 0.2f;

	/// <summary>
	/// Filled once in Initialize; a null value means nothing has been found yet and the open and
	/// close calls do nothing.
	/// </summary>
	protected Transform[] eyes;
	protected float nextBlinkTime = 0f;

	// Helpers

	[Helper]
	protected HitpointsHelper hitpoints;

	[Helper]
	protected FeatureHelper features;


	public override void Initialize ()
	{
		base.Initialize ();

		// List children with a name starting with "eye", ignoring case and allowing a leading underscore
		eyes = transform.FindAllInChildren (new Regex (@"^_?eye", RegexOptions.IgnoreCase));
		// The eyes start open only if eyesAwake is already set; CheckFeatures later corrects this
		// from the features.
		if (eyesAwake)
			OpenEyes ();
	}

	protected override void OnComponentEnable ()
	{
		base.OnComponentEnable ();

		CheckFeatures ();
	}

	protected override void UpdateConsumers(bool register)
	{
		base.UpdateConsumers (register);

		events.Consume<FeatureEventArgs>("FEATURE_STATE_CHANGED", OnFeatureChange, register);
	}

	protected void OnFeatureChange(object sender, FeatureEventArgs args) 
	{
		if (args.Feature.EqualsIgnoreCase("Awake") || args.Feature.EqualsIgnoreCase("Eyes"))
		{
			CheckFeatures ();
		}
	}

	protected void CheckFeatures()
	{
		// Both Awake and Eyes must be enabled for the eyes to open.
		bool awake = features.IsEnabled ("Awake") && features.IsEnabled ("Eyes");

		// The eyes are opened or closed only when the state changes, so repeated feature events
		// leave a blink in progress alone.
		if (awake && !eyesAwake) {
			eyesAwake = true;
			OpenEyes();
		} else if (!awake && eyesAwake) {
			eyesAwake = false;
			CloseEyes();
		}
	}

	protected void OpenEyes()
	{
		if (eyes == null)
			return;

		foreach(var eye in eyes)
		{
			if (eye != null && eye.renderer != null)
				eye.renderer.enabled = true;
		}
	}

	protected void CloseEyes()
	{
		if (eyes == null)
			return;

		foreach(var eye in eyes)
		{
			if (eye != null && eye.renderer != null)
				eye.renderer.enabled = false;
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if (eyesAwake)
			OpenEyes ();
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();

		// Closes the renderers when disabled so the eyes are not left showing; eyesAwake itself
		// keeps its value.
		if (eyesAwake)
			CloseEyes ();
	}

	// Behavior

	protected void Update()
	{
		if (!IsLoaded)
			return;
		
		// A maxBlinkInterval of 0 or less turns blinking off.
		if (Time.time >= nextBlinkTime && maxBlinkInterval > 0)
		{
			// The interval scales from minimumHitpointsFactor at 0 hitpoints up to the full value
			// at maxIntervalAtHitpoints and above. With factor 0.2 and 5 as the cap, 2 hitpoints
			// gives 0.2 + 0.8 * 0.4 = 0.52 of the rolled interval.
			float extent = UnityEngine.Random.Range (minBlinkInterval, maxBlinkInterval);
			// Reduce blinking over hitpoints
			extent *= minimumHitpointsFactor + (1f - minimumHitpointsFactor) * Mathf.Clamp01((float)hitpoints.Hitpoints / maxIntervalAtHitpoints);

			nextBlinkTime = Time.time + extent;
			StartCoroutine(BlinkCoroutine());
		}
	}

	protected IEnumerator BlinkCoroutine()
	{
		CloseEyes ();
		
		float blinkTime = UnityEngine.Random.Range (minBlinkDuration, maxBlinkDuration);
		yield return new WaitForSeconds (blinkTime);
		
		// If the eyes fell asleep during the blink they stay closed.
		if (!eyesAwake)
			yield break;
		
		OpenEyes ();
	}
}
