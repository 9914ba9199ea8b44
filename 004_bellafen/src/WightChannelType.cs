/// <summary>
/// Channels are powers of two, so one value can name several at once; None is 0.
/// </summary>
public enum WightChannelType {
	None = 0,
	Movement = 1,
	Action = 2,
	Extra1 = 4,
	Extra2 = 8,
}
