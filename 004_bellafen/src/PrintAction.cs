using UnityEngine;
using System;

/// <summary>
/// Headless action that parses "print:text" commands; a message of "Break" pauses the editor when
/// executed.
/// </summary>
public class PrintAction : WightHeadlessAction {

	public class PrintActionContext : WightActionContext {
	
		public PrintActionContext(string message) {
			Message = message;
		}

		public string Message { get; protected set;	}
	}

	public PrintAction(WightCore core, WightModule module = null) : base(core, module) {
		Type = "Print";
		contextType = typeof(PrintActionContext);
	}
	
	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent, params object[] parameters) {
		// example: print:text
		string[] cs = InternalWightActionProvider.ParseActionType(callingType);
		
		// if there's only one parameter
		if (cs.Length == 1 && cs[0].EqualsIgnoreCase("interrupt")) {
			// debug break
			parameters = new object[] { "Break" };
		// if there's a text parameter, use it as the message
		} else if (cs.Length == 2) {
			// The text after the colon becomes the message, so "print:Break" also triggers a debug
			// break.
			parameters = new object[] { cs[1] };
		// handle invalid parameter count
		} else {
			// Any other shape, such as a bare "print" or extra segments, yields no context and so
			// no action.
			return null;
		}
		
		// create ation context
		return base.CreateContext(callingType, callingComponent, parameters); 
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		PrintActionContext printContext = context as PrintActionContext;
		
		// Comparison ignores case, so "break" and "BREAK" both pause.
		if (printContext.Message.EqualsIgnoreCase("Break")) {
			Debug.Break();
		} else {
			Debug.Log(printContext.Message);
		}
		
		Complete(context);
	}
}
