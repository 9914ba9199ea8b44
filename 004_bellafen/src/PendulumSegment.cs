/*
 * Passes hurts and activation of a rope segment to the Pendulum among its parents, as a burn or
 * cut of this segment.
 */
using UnityEngine;

public class PendulumSegment : MonoBehaviour, IHurt
{
	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType)
	{
		// Only a hurt type equal to HurtType.B and HurtType.Cut combined burns the segment.
		if (hurtType == (HurtType.B
			| HurtType.Cut))
		{
			Deactivate(burn: true);
			return HurtResponse.Destroyed;
		}
		return HurtResponse.None;
	}

	protected void Activate()
	{
		Deactivate();
	}

	protected void Deactivate()
	{
		Deactivate(burn: false);
	}

	protected void Deactivate(bool burn)
	{
		Pendulum componentInParents = base.gameObject.GetComponentInParents<Pendulum>(true);
		if (burn)
		{
			componentInParents.OnBurn(base.gameObject);
		}
		else
		{
			componentInParents.OnCut(base.gameObject);
		}
	}
}
