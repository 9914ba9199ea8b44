/*
 * Shows or hides the children and scales a legacy particle emitter according to hitpoints. On Load
 * and on every hitpoint increase or decrease, Apply maps hitpoints in minHitpoints..maxHitpoints
 * to a 0..1 factor and, when enabled, interpolates emitter energy and size from it; outside the
 * range the children are deactivated. The hidden state is remembered, so a WIGHT_DROPPED event can
 * hide the children again.
 */
using System;
using UnityEngine;
using EventArgs = System.EventArgs;

/// <summary>
/// Watch the hitpoints of attached WightHealth and apply the correct fluid size.
/// </summary>
public class HitpointsComponent : WightExternalComponent
{
	public int minHitpoints;
	public int maxHitpoints;

	public bool toggleChildrenActive = true;
	/// <summary>
	/// Holds the last result of the range check for OnDrop.
	/// </summary>
	private bool shouldBeActive = true;

	public bool setEnergy;
	public float energyAtMin;
	public float energyAtMax;
	/// <summary>
	/// NaN marks the ratio as not yet captured; the first Apply stores the emitter's max/min ratio,
	/// so later values keep that spread.
	/// </summary>
	private float energyMinMaxFactor = float.NaN;

	public bool setSize;
	public float sizeAtMin;
	public float sizeAtMax;
	private float sizeMinMaxFactor = float.NaN;

	[Helper]
	protected HitpointsHelper health;

	protected void Apply(int hitpoints)
	{
		if (toggleChildrenActive) {
			// The first child's activeSelf stands for all children, and only crossing the range
			// boundary toggles them.
			var childrenActive = transform.FirstChild().gameObject.activeSelf;
			if (childrenActive) {
				if (hitpoints < minHitpoints || hitpoints > maxHitpoints) {
					gameObject.SetChildrenActive(false);
					shouldBeActive = false;
				}
			} else if (!childrenActive) {
				if (hitpoints >= minHitpoints && hitpoints <= maxHitpoints) {
					gameObject.SetChildrenActive(true);
					shouldBeActive = true;
				}
			}
		}

		if (particleEmitter != null) {

			if (float.IsNaN(energyMinMaxFactor)) {
				energyMinMaxFactor = particleEmitter.maxEnergy / particleEmitter.minEnergy;
				sizeMinMaxFactor = particleEmitter.maxSize / particleEmitter.minSize;
			}

			// Example: a range of 0..10 with 5 hitpoints gives 0.5; values outside the range clamp
			// to 0 or 1.
			var factor = Mathf.Clamp01((float)(hitpoints - minHitpoints) / (maxHitpoints - minHitpoints));
			var emit = true;

			if (setEnergy) {
				var energy = energyAtMin + (energyAtMax - energyAtMin) * factor;
				particleEmitter.minEnergy = energy;
				particleEmitter.maxEnergy = energy * energyMinMaxFactor;
				// Emission stops once the resulting maximum energy or size is zero or less.
				emit &= (energy * energyMinMaxFactor) > 0;
			}

			if (setSize) {
				var size = sizeAtMin + (sizeAtMax - sizeAtMin) * factor;
				particleEmitter.minSize = size;
				particleEmitter.maxSize = size * sizeMinMaxFactor;
				emit &= (size * sizeMinMaxFactor) > 0;
			}

			particleEmitter.emit = emit;
		}
    }

	public override void Load()
	{
		base.Load();

		Apply(health.Hitpoints);
	}

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);

        events.Consume<HitpointsEventArgs>("HITPOINTS_DECREASED", OnHitpointsChanged, register);
        events.Consume<HitpointsEventArgs>("HITPOINTS_INCREASED", OnHitpointsChanged, register);
		events.Consume<EventArgs>("WIGHT_DROPPED", OnDrop, register);
    }

	protected void OnHitpointsChanged(object sender, HitpointsEventArgs args)
	{
		Apply(args.NewHitpoints);
	}

	protected void OnDrop(object sender, EventArgs args)
    {
		if (!shouldBeActive) {
			gameObject.SetChildrenActive(false);
		}
	}
}
