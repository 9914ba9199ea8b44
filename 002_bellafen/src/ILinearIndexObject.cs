/// <summary>
/// An object kept in a LinearBucketIndex: it covers Position plus or minus Extent.
/// </summary>
public interface ILinearIndexObject {
	float Position { get; }
	float Extent { get; }
}
