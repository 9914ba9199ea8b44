/*
 * Runs the game's hurt path frame by frame through Host. A hurt on an object reaches each IHurt
 * component on it, and a second hit at once is answered Invincible until frames have passed. A
 * punch from one banshee kills another and leaves its remains, and the GAME_WON event sends the
 * surviving banshee upward. A branch tamer's branches change from sleeping to awake drag as the
 * player comes near. Each test builds its scene, steps the host, then checks the responses
 * returned and the components' state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DamageTests : HostFixture
{
	/// <summary>
	/// Records every hurt type it is given and always answers Hurt, so a test can count deliveries
	/// per component.
	/// </summary>
	class Receiver : MonoBehaviour, IHurt
	{
		public readonly List<HurtType> hurts = new List<HurtType> ();

		public HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type)
		{
			hurts.Add (type);
			return HurtResponse.Hurt;
		}
	}

	[Fact]
	public void HurtReachesEveryReceiverAndTheWindowRefusesTheNextHit ()
	{
		var target = new GameObject ("wolf");
		target.AddComponent<Identity> ().Id = "Creature";
		// Two receivers on one object show that the hurt is handed to both, not only to the first
		// one found.
		var first = target.AddComponent<Receiver> ();
		var second = target.AddComponent<Receiver> ();
		var sender = new GameObject ("spike").AddComponent<Receiver> ();
		Host.Step ();
		Assert.Equal (HurtResponse.Hurt, Hurt.Apply (sender, target, HurtType.Simple));
		Assert.Single (first.hurts);
		Assert.Single (second.hurts);
		// The same target is hit again without a frame in between; Invincible is expected and
		// nothing new is recorded.
		Assert.Equal (HurtResponse.Invincible, Hurt.Apply (sender, target, HurtType.Simple));
		Host.Run (30);
		// After 30 frames the same hit lands again, so the refusal lasts less than that.
		Assert.Equal (HurtResponse.Hurt, Hurt.Apply (sender, target, HurtType.Simple));
		// An object with no IHurt component gives NoRecipients rather than a failure.
		Assert.Equal (HurtResponse.NoRecipients, Hurt.Apply (sender, new GameObject ("rock"), HurtType.Simple));
		Assert.Equal (HurtCategory.Fire, Hurt.Category (HurtType.Thermal));
	}

	[Fact]
	public void ABansheeDiesOfAHurtAndFleesWhenTheGameIsWon ()
	{
		GameObject remains = null, banshee = null, other = null;
		Host.Build (() => {
			remains = Host.Prefab (new GameObject ("remains"));
			banshee = Box ("banshee", new Vector3 (0, 5, 0), body: true);
			// With gravity off, the upward velocity checked after GAME_WON can only come from the
			// banshee's own move.
			banshee.rigidbody.useGravity = false;
			banshee.AddComponent<Banshee> ().dieInstantiate = remains;
			other = Box ("banshee2", new Vector3 (50, 5, 0), body: true);
			other.rigidbody.useGravity = false;
			other.AddComponent<Banshee> ().dieInstantiate = remains;
		});
		Host.Run (20);
		Hurt.Apply (other.GetComponent<Banshee> (), banshee, HurtType.Punch);
		Host.Run (10);
		// Unity's overloaded == reports a destroyed object as null, so this is the check that it
		// was removed.
		Assert.True (banshee == null);
		Assert.NotNull (GameObject.Find ("remains(Clone)"));

		GlobalEvents.Bus.Fire ("GAME_WON", this, EventArgs.Empty);
		Host.Run (5);
		Assert.True (other.rigidbody.velocity.y > 0f);
	}

	[Fact]
	public void ABranchWakesWhenThePlayerComesNear ()
	{
		new GameObject ("Reference").AddComponent<Reference> ();
		var player = new GameObject ("Player");
		player.transform.position = new Vector3 (100, 0, 0);
		var tamer = new GameObject ("tree").AddComponent<BranchTamer> ();
		var branch = new GameObject ("Branch1");
		branch.transform.parent = tamer.transform;
		var body = branch.AddComponent<Rigidbody> ();
		// At x = 100 the player is too far away: the branch is expected to sleep with an angular
		// drag of 50.
		Host.Run (2);
		Assert.False (tamer.IsAwake);
		Assert.Equal (50f, body.angularDrag);
		// Moved to x = 5, the player wakes the tamer, and the drag drops to 10.
		player.transform.position = new Vector3 (5, 0, 0);
		Host.Run (2);
		Assert.True (tamer.IsAwake);
		Assert.Equal (10f, body.angularDrag);
	}
}
