/// <summary>
/// An action without an end of its own (e.g. carrying): it runs until its channel is taken or it
/// is finished, and being finished counts as its success.
/// </summary>
public class WightContinuousAction : WightAction {
	public override void Finish(WightActionContext context) {
		Complete(context);
	}
}
