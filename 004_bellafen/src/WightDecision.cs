/// <summary>
/// An action that decides: it runs other actions by name (passing its context as caller) and
/// completes, or refuses, by CanExecute or a null context, so that a chain stops there.
/// </summary>
public class WightDecision : WightAction {
}
