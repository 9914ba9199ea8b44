/*
 * Listens for FEATURE_STATE_CHANGED and reacts only when the changed feature matches featureName,
 * ignoring case. If setChildrenActive is set, it switches the components on its own GameObject
 * (when enableComponents is set) and activates or deactivates its direct children. Otherwise it
 * switches components on itself and its descendants.
 */
using UnityEngine;


public class FeatureComponent : WightComponent
{
	public string featureName;

	public bool setChildrenActive;
	public bool enableComponents;

	protected override void UpdateConsumers(bool register)
	{
		base.UpdateConsumers (register);

		events.Consume<FeatureEventArgs>("FEATURE_STATE_CHANGED", OnFeatureChange, register);
	}

	protected void OnFeatureChange(object sender, FeatureEventArgs args) 
	{
		if (args.Feature.EqualsIgnoreCase (featureName))
			SetFeature(args.IsEnabled);
	}

	protected void SetFeature(bool enabled)
	{
		if(setChildrenActive)
		{
			if(enableComponents)
				SetComponents(GetComponents<Component>(), enabled);
			foreach(Transform child in transform)
				child.gameObject.SetActive(enabled);
		}
		else
		{
			if(enableComponents)
				SetComponents(GetComponentsInChildren<Component>(), enabled);
		}
	}

	/// <summary>
	/// Skips itself, so the handler never disables the component that receives the feature events.
	/// Only Behaviour, Renderer, Collider and the two particle types are switched; any other
	/// component type is left as it is.
	/// </summary>
	protected void SetComponents(Component[] targets, bool enabled)
	{
		foreach(Component t in targets)
		{
			if(t == this)
				continue;

			if(t is Behaviour)
				(t as Behaviour).enabled = enabled;
			else if(t is Renderer)
				(t as Renderer).enabled = enabled;
			else if(t is Collider)
				(t as Collider).enabled = enabled;
			else if(t is ParticleEmitter)
				(t as ParticleEmitter).emit = enabled;
			else if(t is ParticleSystem)
				(t as ParticleSystem).enableEmission = enabled;
		}
	}
}
