/*
 * Sends a named message to each target, or broadcasts it to the target and its children, without
 * requiring a receiver.
 */
using UnityEngine;

namespace bellafen.CauseAndEffect {
	public class MessageEffect : Effect {

		protected const string MESSAGES = "Activate,Deactivate,ExecuteAction";

		[StringPopup(MESSAGES)]
		public string messageName = "Activate";
		public string messageArgument;
		
		public bool broadcastMessage = false;

		
		public override void Trigger(Effects collection, GameObject target) {
			if (!broadcastMessage) {
				// An empty argument sends the message with no parameter, so receivers that take
				// none are matched; otherwise the argument is passed as a string.
				if (string.IsNullOrEmpty(messageArgument)) {
					target.SendMessage(messageName, SendMessageOptions.DontRequireReceiver);
				}
				else {
					target.SendMessage(messageName, messageArgument, SendMessageOptions.DontRequireReceiver);
				}
			}
			else {
				if (string.IsNullOrEmpty(messageArgument)) {
					target.BroadcastMessage(messageName, SendMessageOptions.DontRequireReceiver);
				}
				else {
					target.BroadcastMessage(messageName, messageArgument, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

	}

}
