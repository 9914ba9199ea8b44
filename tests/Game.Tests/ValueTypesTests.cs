/*
 * Checks the value types with plain asserts and no Host: Angle wrapping and comparison, RingBuffer
 * capacity, and the rolling and cumulative averages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ValueTypesTests
{
	[Fact]
	public void AngleArithmeticWrapsAndFloatOnTheLeftSubtracts ()
	{
		// 350 + 100 = 450, which wraps to 90; 90 + π radians gives 270; 10 − 40 = −30, which wraps
		// to 330; 350 and 10 are 20 apart across zero.
		Assert.Equal (90f, (new Angle (350f) + 100f).Degrees, 3);
		Assert.Equal (270f, (new Angle (90f) + Angle.FromRadians (Mathf.PI)).Degrees, 3);
		Assert.Equal (330f, (10f - new Angle (40f)).Degrees, 3);
		Assert.Equal (20f, new Angle (350f).Distance (new Angle (10f)).Degrees, 3);
	}

	[Fact]
	public void ASumPastOneTurnIsReadAsItsPlaceWithinTheTurn ()
	{
		// 350 + 190 = 540, which reads as 180, opposite 0; 350 + 50 = 400, which reads as 40, and
		// lies 30 from 10; 350 + 310 = 660, which reads as 300, and differs from 10 by 70.
		Assert.True ((new Angle (350f) + 190f).Opposite (new Angle (0f)));
		Assert.Equal (30f, (new Angle (350f) + 50f).Distance (new Angle (10f)).Degrees, 3);
		Assert.Equal (70f, (new Angle (350f) + 310f).Difference (new Angle (10f)), 3);
		// 360 and 0 are the same angle, so they are equal and hash alike.
		Assert.Contains (new Angle (0f), new HashSet<Angle> { new Angle (360f) });
	}

	[Fact]
	public void AngleComparisonsAgreeWhicheverSideTheFloatStandsOn ()
	{
		var a = new Angle (20f);
		// Each comparison written with the float on the left must agree with the same comparison
		// written with the Angle on the left.
		Assert.True (10f < a);
		Assert.False (20f < a);
		Assert.True (20f <= a);
		Assert.False (30f <= a);
		Assert.True (30f > a);
		Assert.False (20f > a);
		Assert.True (20f >= a);
		Assert.False (10f >= a);
		// wrap-aware: 10 degrees is ahead of 350
		Assert.True (new Angle (10f) > 350f);
		Assert.True (350f < new Angle (10f));
	}

	[Fact]
	public void RingBufferWrapsAroundAndRefusesOverCapacity ()
	{
		// Capacity 4: after writing 3 and reading 2, one item is left; 3 more fill the buffer, and
		// reading all returns 3, 4, 5, 6 in order.
		var ring = new RingBuffer<int> (4);
		ring.Write (new[] { 1, 2, 3 });
		var read = new int[2];
		Assert.Equal (2, ring.Read (read));
		ring.Write (new[] { 4, 5, 6 });
		Assert.Equal (4, ring.Used);
		var all = new int[8];
		Assert.Equal (4, ring.Read (all));
		Assert.Equal (new[] { 3, 4, 5, 6 }, all[..4]);
		ring.Write (new[] { 7, 8, 9, 10 });
		// Four items fill the emptied buffer, so one more is refused with an exception.
		Assert.Throws<Exception> (() => ring.Write (new[] { 11 }));
	}

	[Fact]
	public void AveragesFollowTheirWindow ()
	{
		// A window of 2 keeps only 4 and 6, so the average is 5; the cumulative average of 2, 4
		// and 6 is 4, and after Reset only the 1 counts.
		var rolling = new RollingAverage (2);
		foreach (var v in new[] { 2f, 4f, 6f })
			rolling.Ingest (v);
		Assert.Equal (5f, rolling.CurrentValue, 4);
		var cumulative = new CumulativeAverage ();
		foreach (var v in new[] { 2f, 4f, 6f })
			cumulative.Ingest (v);
		Assert.Equal (4f, cumulative.CurrentValue, 4);
		cumulative.Reset ();
		cumulative.Ingest (1f);
		Assert.Equal (1f, cumulative.CurrentValue, 4);
	}
}
