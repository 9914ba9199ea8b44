/// <summary>
/// Runs every non-empty follow-up action in array order, each with the same context and parameters,
/// then completes the context.
/// </summary>
public class RunMultipleDecision : WightDecision
{
	public string[] followUpActions;

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		string[] array = followUpActions;
		foreach (string text in array)
		{
			if (!string.IsNullOrEmpty(text))
			{
				Core.ExecuteAction(text, context, context.Parameters);
			}
		}
		Complete(context);
	}
}
