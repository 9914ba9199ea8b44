/*
 * Plays a named sound through the sound helper. "play:Name" becomes a PlaySoundContext holding
 * Name, and running it completes the action and then asks the helper to play that sound.
 */
#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Wight action that triggers a sound helper to play a sound.
/// </summary>
public class PlaySoundAction : WightHeadlessAction {
	[Helper]
	protected SoundHelper sounds;

	public PlaySoundAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "PlaySound";
		this.contextType = typeof(PlaySoundContext);
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent,
		params object[] parameters) {
		string[] sound = InternalWightActionProvider.ParseActionType(type);

		if(sound.Length != 2) {
			return null;
		}

		parameters = new object[] {
			sound[1]
		};

		return base.CreateContext(type, callingComponent, parameters);
	}

	public override bool CanExecute(WightActionContext context) {
		// No precondition is checked before running.
		return true;
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		// Completion is signalled before Play is called, and Play receives an empty string array
		// as its second argument.
		Complete(context);

		PlaySoundContext sndctx = context as PlaySoundContext;
		sounds.Play(sndctx.SoundName, new string[0]);
	}

	new public class PlaySoundContext : WightActionContext {
		public PlaySoundContext(string name) {
			this.SoundName = name;
		}

		public string SoundName { get; protected set; }
	}
}
