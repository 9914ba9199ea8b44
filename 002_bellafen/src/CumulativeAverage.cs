/// <summary>
/// Aggregate value that averages all values since the last Reset.
/// </summary>
public class CumulativeAverage : IAggregateValue {

	protected float average;
	/// <summary>
	/// Stored as uint; the count starts again at zero once it passes uint.MaxValue.
	/// </summary>
	protected uint samples;

	public CumulativeAverage () {}

	public void Ingest (float value)
	{
		samples++;
		// Incremental mean: after 2 and 4, the average is 2 then 2 + (4 - 2) / 2 = 3.
		average += (value - average) / samples;
	}

	public void Reset ()
	{
		average = 0;
		samples = 0;
	}

	public float CurrentValue
	{
		get {
			return average;
		}
	}

}
