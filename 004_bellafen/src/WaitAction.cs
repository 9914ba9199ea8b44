/*
 * Waits for a duration, then completes. CreateContext reads the duration from the type's second
 * part, either a single value or a low-high range, and sets a block flag when the first part is
 * "block". For blocking waits, CanExecute copies channels and priority from the calling action.
 * Execute starts a coroutine on Core that checks on each fixed update and completes the context
 * once the time has passed or the context stops executing.
 */
using UnityEngine;
using System.Collections;
using System;

public class WaitAction : WightHeadlessAction {

	public class WaitActionContext : WightActionContext {
	
		public WaitActionContext(float duration, bool block) {
			Duration = duration;
			Block = block;
		}

		public float Duration { get; protected set;	}
		
		public bool Block { get; protected set;	}
	}

	public WaitAction(WightCore core, WightModule module = null) : base(core, module) {
		Type = "Wait";
		contextType = typeof(WaitActionContext);
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters) {
		// extract type from type
		string[] cs = InternalWightActionProvider.ParseActionType(type);
		
		if (cs.Length != 2) {
			return null;
		}
		
		string res = cs[1]; // part that should contain the duration
		float duration = 0;
		
		// A range like "1.5-3" splits into "1.5" and "3", and pieces after the second are ignored.
		// A leading minus, as in "-1", gives an empty lower bound that fails to parse.
		if (res.Contains("-")) {
			// it's a range
			string[] rs = res.Split('-');
			
			// lower bound
			float low;
			if (!float.TryParse(rs[0], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out low)) {
				return null;
			}
			
			// upper bound
			float high;
			if (!float.TryParse(rs[1], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out high)) {
				return null;
			}
			
			duration = Range.Random(low, high);
		} else {
			// it's a single value
			if (!float.TryParse(cs[1], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out duration)) {
				return null;
			}
		}
		
		// Only the first part's text decides blocking; the duration is parsed the same way for any
		// first part.
		bool block = cs[0].ToLower()=="block"; 
		
		// parameters for execution
		parameters = new object[] { duration, block };
		
		return base.CreateContext(type, callingComponent, parameters);
	}
	
	public override bool CanExecute(WightActionContext context) {
		WaitActionContext waitContext = context as WaitActionContext;
		
		// A blocking wait takes on the caller's channels and priority, so it holds the same
		// channels as the action that started it. A caller that is not an action cannot start a
		// blocking wait.
		if (waitContext.Block) {
			if (waitContext.CallingComponent is IWightAction) {
				IWightAction callingAction = waitContext.CallingComponent as IWightAction;
				context.Channels = callingAction.Channels;
				context.Priority = callingAction.Priority;
			} else {
				// cannot block for non-action callers
				return false;
			}
		}
		
		return true;
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);    	
    	// Complete is not called here; the coroutine calls it when the wait ends.
    	Core.StartCoroutine( WaitCoroutine(context as WaitActionContext) );
	}

	protected IEnumerator WaitCoroutine(WaitActionContext context) {		
		// fixedTime advances in fixed steps. For example, with a start of 10 and a duration of
		// 0.5, the loop keeps waiting through fixedTime 10.5 and exits on the first step beyond
		// it.
		float startTime = Time.fixedTime;    	
		// If IsExecuting turns false, the loop exits early and Complete is still called.
		while (context.IsExecuting && startTime + context.Duration >= Time.fixedTime) {
			yield return new WaitForFixedUpdate();
		}   	
		
		Complete(context);
	}
}
