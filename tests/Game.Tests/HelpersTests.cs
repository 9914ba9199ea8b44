/*
 * Checks helpers against Host's frame loop: the containers that decide what outlives a level load,
 * waits in scaled and unscaled time, the rotation lock on an object without a body, and a
 * multi-action that turns physics on for its target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelpersTests : HostFixture
{
	[Fact]
	public void PersistentObjectsOutliveALevelLoadAndSingletonsDoNot ()
	{
		Host.Levels.Add (new KeyValuePair<string, System.Action> ("One", () => new GameObject ("one")));
		Host.Levels.Add (new KeyValuePair<string, System.Action> ("Two", () => new GameObject ("two")));
		// Two levels are registered by index, and the first, "One", is loaded.
		Host.LoadFirst (0);
		var kept = new GameObject ("kept");
		// Children of Persistent survive the load, while children of Singletons are destroyed even
		// though that container itself remains.
		kept.transform.parent = Containers.Persistent.transform;
		var lost = new GameObject ("lost");
		lost.transform.parent = Containers.Singletons.transform;
		// CreateInstance parents the copy under the Instantiated container instead of the
		// original's parent.
		var copy = Containers.CreateInstance (kept);
		Assert.Same (Containers.Instantiated.transform, copy.transform.parent);
		Application.LoadLevel (1);
		Host.Run (2);
		Assert.Equal ("Two", Application.loadedLevelName);
		Assert.True (kept != null);
		Assert.True (lost == null);
		Assert.True (Containers.Singletons != null);
	}

	/// <summary>
	/// Each coroutine waits one second and then sets its flag; the unscaled wait takes the
	/// behaviour that runs it.
	/// </summary>
	class Waiter : MonoBehaviour
	{
		public bool scaledDone, unscaledDone;

		public IEnumerator Scaled ()
		{
			yield return Wait.ForSeconds (1f);
			scaledDone = true;
		}

		public IEnumerator Unscaled ()
		{
			yield return Wait.ForUnscaledSeconds (this, 1f);
			unscaledDone = true;
		}
	}

	[Fact]
	public void UnscaledWaitsEndWhileTheGameIsPaused ()
	{
		var waiter = new GameObject ("waiter").AddComponent<Waiter> ();
		waiter.StartCoroutine (waiter.Scaled ());
		waiter.StartCoroutine (waiter.Unscaled ());
		// A time scale of 0 freezes the scaled wait, while 70 frames are enough for the unscaled
		// second to pass; the scale is set back to 1 so the scaled wait can finish.
		Time.timeScale = 0f;
		Host.Run (70);
		Assert.True (waiter.unscaledDone);
		Assert.False (waiter.scaledDone);
		Time.timeScale = 1f;
		Host.Run (70);
		Assert.True (waiter.scaledDone);
	}

	[Fact]
	public void AnObjectWithoutABodyKeepsFacingTheSideItsRotationIsLockedTo ()
	{
		GameObject post = null;
		Host.Build (() => {
			post = new GameObject ("Post");
			post.transform.eulerAngles = new Vector3 (0, 180, 0);
			// The post has no Rigidbody, and with limitRotation set it must keep the 180 degrees
			// it starts with.
			post.AddComponent<StrangeObject> ().limitRotation = true;
		});
		Host.Run (3);
		Assert.Equal (180f, post.transform.eulerAngles.y, 0);
	}

	[Fact]
	public void AMultiActionWithPhysicsLetsItsKinematicTargetMove ()
	{
		var lid = new GameObject ("Lid").AddComponent<Rigidbody> ();
		lid.isKinematic = true;
		var lever = new GameObject ("Lever").AddComponent<Identity> ();
		// The lever is the trigger's source and the lid its target; with activatePhysics the
		// kinematic lid is released to the physics engine.
		new TargetsMultiAction { activatePhysics = true, instantiate = new GameObject[0] }.Trigger (lever, lid.gameObject);
		Host.Run (2);
		Assert.False (lid.isKinematic);
	}
}
