/// <summary>
/// A value made of all the samples ingested since the last Reset.
/// </summary>
public interface IAggregateValue {
	void Ingest (float value);
	void Reset ();
	float CurrentValue { get; }
}
