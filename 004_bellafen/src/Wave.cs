using System;
using UnityEngine;

/// <summary>
/// A sine wave stepped through time: center + amplitude * sin(2 pi * (frequency * t + phase)).
/// </summary>
[Serializable]
public class Wave {
	public float center = 0f;
	public float amplitude = 1f;
	/// <summary>Cycles per second.</summary>
	public float frequency = 1f;
	/// <summary>Where the wave starts, in cycles.</summary>
	public float phase = 0f;

	private float time;

	/// <summary>The values the wave can take.</summary>
	public Range AmplitudeRange {
		get { return new Range(center - Mathf.Abs(amplitude), center + Mathf.Abs(amplitude)); }
	}

	/// <summary>Advances the wave by delta seconds and returns its value there.</summary>
	public float Next(float delta) {
		time += delta;
		return center + amplitude * Mathf.Sin(2f * Mathf.PI * (frequency * time + phase));
	}
}
