using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Aggregate value that averages all values the set WindowSize.
/// </summary>
public class RollingAverage : IAggregateValue {

	protected int windowSize;
	public int WindowSize {
		get {
			return windowSize;
		}
		set {
			windowSize = value;
			// Shrinking the window drops the oldest samples and recomputes the average.
			while (samples.Count > windowSize) {
				samples.Dequeue();
			}
			samples.TrimExcess();
			float sum = 0;
			foreach (var sample in samples) {
				sum += sample;
			}
			average = samples.Count > 0 ? sum / samples.Count : 0;
		}
	}

	protected Queue<float> samples;
	protected float average;

	public RollingAverage (int windowSize)
	{
		this.windowSize = windowSize;
		samples = new Queue<float>(windowSize);
	}

	public void Ingest (float value)
	{
		samples.Enqueue(value);
		// Updates the mean over the new count before any removal, e.g. window 2 holding 2 and 4
		// (mean 3), adding 6: 3 + 3/3 = 4.
		average += (value - average) / samples.Count;

		if (samples.Count > windowSize) {
			var dequeued = samples.Dequeue();
			// Removes the oldest sample from the mean: 4 - (2 - 4) / 2 = 5, the mean of 4 and 6.
			average -= (dequeued - average) / samples.Count;
		}
	}

	public void Reset ()
	{
		samples.Clear();
		average = 0;
	}

	public float CurrentValue {
		get {
			return average;
		}
	}
}
