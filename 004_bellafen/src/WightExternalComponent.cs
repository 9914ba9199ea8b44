using UnityEngine;

/// <summary>
/// Wight component that grabs its core from a remote location as opposed to in the hierarchy.
/// </summary> 
public class WightExternalComponent : WightComponent {
	public WightCore remoteCore;

	/// <summary>
	/// This runs in Start, so any core found earlier during enqueueing is replaced by remoteCore. A
	/// null remoteCore leaves the current core unchanged.
	/// </summary>
	protected override void Start() {
		if(remoteCore != null) {
			this.Core = remoteCore;
		}

		base.Start();
	}
}
