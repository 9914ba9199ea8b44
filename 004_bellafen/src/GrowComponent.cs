/*
 * Drives the object's local scale every frame from two sources: a continuous sine pulse around the
 * scale captured at Initialize, and a growth multiplier. The multiplier ramps up while an
 * EXECUTE_ACTION event of type growAction runs and ramps back down after its context raises
 * ActionFinished.
 */
using UnityEngine;

/// <summary>
/// Pulses the game object and grows it while the configured action is executed.
/// </summary>
public class GrowComponent : WightComponent
{
    public Vector3 pulseAmount = new Vector3(0, 0, 0);
    public float pulseSpeed = 1.0f;
    public string growAction;
    public float growAmount;
    public float growTime;

    public float shrinkTime;
    
    protected float pulseOffset = 0.0f;
    protected Vector3 initialScale;
    protected bool growing;
    protected float growStart;

    public override void Initialize()
    {
        base.Initialize();

        initialScale = transform.localScale;
        // A random phase means several instances do not pulse in step.
        pulseOffset = 2 * Mathf.PI * Random.value;
    }

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);
        events.Consume<ExecuteActionEventArgs>("EXECUTE_ACTION", OnExecuteAction, register);
        events.Consume<System.EventArgs>("WIGHT_PICKED_UP", OnWightPickedUp, register);
    }

    protected void OnExecuteAction(object sender, ExecuteActionEventArgs args)
    {
		// The growing flag ignores further matching actions until the current one finishes.
		if (args.Action.Type == growAction && !growing) {
				var context = args.Context;
				growing = true;
				growStart = Time.time;

				System.EventHandler<WightActionContext.WightActionContextEventArgs> handler = null;
			// The handler removes itself after one call, and resetting growStart makes the shrink
			// branch ramp from full size back down over shrinkTime.
			handler = (s,a) => {
					(s as WightActionContext).ActionFinished -= handler;
					growing = false;
					growStart = Time.time;
				};
				context.ActionFinished += handler;
		}
    }

    protected void OnWightPickedUp(object sender, System.EventArgs args)
    {
        transform.localScale = initialScale;
    }

    protected void Update()
    {
        if (!IsLoaded)
            return;

        Vector3 newScale = transform.localScale;
        // pulseSpeed is the period in seconds: with 2, the sine completes one cycle every 2 s.
        newScale = initialScale + Mathf.Sin(Time.time * 2 * Mathf.PI / pulseSpeed + pulseOffset) * pulseAmount;

        if (growing)
        {
		        // Example: with growAmount 0.5 and growTime 2, one second in gives f 0.5 and a
		        // scale factor of 1.25.
		        var f = Mathf.Clamp01((Time.time - growStart) / growTime);
            newScale *= 1 + growAmount * f;
        }
        else if (!growing && Time.time - growStart <= shrinkTime)
        {
			var f = 1.0f - Mathf.Clamp01((Time.time - growStart) / shrinkTime);
            newScale *= 1 + growAmount * f;
        }
        transform.localScale = newScale;
    }
}
