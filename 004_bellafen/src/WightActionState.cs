/// <summary>
/// Five action states numbered 0 to 4, from Loading to Aborted.
/// </summary>
public enum WightActionState {
	Loading = 0,
	Executing = 1,
	Finishing = 2,
	Completed = 3,
	Aborted = 4,
}
