/*
 * A placeholder action that plays its "Empty" sound and then completes, either at once or after
 * idleTime seconds through a coroutine.
 */
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

public class EmptyAction : WightAction
{
    [HelperAttribute]
    protected SoundHelper sounds;

    /// <summary>
    /// At zero or below, Execute completes in the same call.
    /// </summary>
    public float idleTime = 0f;

    public EmptyAction()
    {
        if (null == type)
        {
            type = "empty";
        }
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        sounds.Play(this, "Empty");
        if (idleTime > 0f)
        {
            StartCoroutine(EmptyCoroutine(context));
        }
        else
        {
            Complete(context);
        }
    }

    protected IEnumerator EmptyCoroutine(WightActionContext context)
    {
        yield return new WaitForSeconds(idleTime);
        Complete(context);
    }
}
