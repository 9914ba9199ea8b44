/*
 * Finds the closest object within searchRadius that matches searchRelations. CanExecute stores it
 * in the context, and Execute hands it on as the parameter for the follow-up action. CanExecute
 * therefore has to run on the same context before Execute.
 */
using UnityEngine;

public class FindAction : WightAction
{
    [HelperAttribute]
    protected ProximityHelper proximity;

    public float searchRadius = 5f;
    public string[] searchRelations;

    public FindAction()
    {
        contextType = typeof(EmptyTargetWightActionContext);
    }

    public override bool CanExecute(WightActionContext context)
    {
        EmptyTargetWightActionContext emptyTargetContext = (EmptyTargetWightActionContext)context;
        // Side effect: the search result overwrites the context's target, even when nothing is
        // found.
        emptyTargetContext.ContextTarget = proximity.FindClosest(searchRadius, searchRelations);
        return emptyTargetContext.HasTarget;
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        EmptyTargetWightActionContext emptyTargetContext = (EmptyTargetWightActionContext)context;
        // Follow-up actions receive the found target as their single parameter.
        context.followUpActionParameters = new object[] { emptyTargetContext.Target };
        Complete(context);
    }
}
