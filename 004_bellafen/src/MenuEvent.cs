/// <summary>
/// Menu interaction events, from open to close.
/// </summary>
public enum MenuEvent {
	Open = 0,
	Move = 1,
	Cycle = 2,
	Select = 3,
	Return = 4,
	Close = 5,
}
