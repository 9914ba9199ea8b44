/*
 * Runs game scripts that rely on engine messages and lookups, each in a small scene built on Host.
 * The tests cover a camera post effect's material, a swing that switches itself on and off with
 * camera visibility, a pendulum weight held by locked joints, an Effects group that disables a
 * collider, and a creature that spawns a prefab when it loses hitpoints. Where the state under
 * test is private, the test reads it by reflection.
 */
using System.Reflection;
using bellafen.CauseAndEffect;
using UnityEngine;
using Xunit;

/// What the engine sends and resolves for the game's scripts: the cameras' messages, joints, lookups by name and serialized fields.
public class EngineMessagesTests : HostFixture
{
	[Fact]
	public void APostEffectOnTheCameraSetsItsMaterialEachFrame ()
	{
		FeistPostEffect effect = null;
		Host.Build (() => {
			effect = new GameObject ("Main Camera", typeof(Camera)).AddComponent<FeistPostEffect> ();
			effect.postEffectShader = Shader.Find ("Hidden/FeistPostEffect");
			effect.noiseTexture = new Texture2D (64, 64);
		});
		Host.Step ();
		// postEffectMaterial is private, so the test reads it by reflection to look at the texture
		// bound to _Bloom.
		var material = (Material)typeof(FeistPostEffect).GetField ("postEffectMaterial", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (effect);
		// The bloom texture is expected at half the screen width.
		Assert.Equal (Screen.width / 2, material.GetTexture ("_Bloom").width);
	}

	[Fact]
	public void ASwingStopsOutOfTheCamerasViewAndGoesOnInIt ()
	{
		new GameObject ("Camera").AddComponent<Camera> ();
		var swing = new GameObject ("swing");
		// At z = 10 the swing is in front of the camera; at x = 100 it is out of view.
		swing.transform.position = new Vector3 (0, 0, 10);
		swing.AddComponent<MeshRenderer> ();
		var rotation = swing.AddComponent<SwingRotation> ();
		Host.Run (5);
		swing.transform.position = new Vector3 (100, 0, 10);
		Host.Step ();
		Assert.False (rotation.enabled);
		swing.transform.position = new Vector3 (0, 0, 10);
		Host.Step ();
		// Back in view, the rotation switches itself on again.
		Assert.True (rotation.enabled);
	}

	[Fact]
	public void APendulumsWeightSwingsOnItsSegmentsInsteadOfFallingAway ()
	{
		GameObject weight = null;
		Host.Build (() => {
			new GameObject ("Reference").AddComponent<Reference> ();
			new GameObject ("Player");
			var above = new GameObject ("anchor").AddComponent<Rigidbody> ();
			above.isKinematic = true;
			var pendulum = new GameObject ("pendulum");
			for (var i = 2; i >= 0; i--) {
				var segment = new GameObject ("Rope" + i);
				segment.transform.parent = pendulum.transform;
				// Segment heights are i - 3, giving -1, -2 and -3 below the anchor at the origin,
				// with the weight at -4.
				segment.transform.position = new Vector3 (0, i - 3, 0);
				segment.AddComponent<Identity> ().Id = "Rope";
				var joint = segment.AddComponent<ConfigurableJoint> ();
				joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Locked;
				joint.connectedBody = above;
				above = segment.rigidbody;
			}
			weight = new GameObject ("weight", typeof(Rigidbody));
			weight.transform.position = new Vector3 (0, -4, 0);
			var swinging = pendulum.AddComponent<Pendulum> ();
			swinging.weightObject = weight;
			swinging.wakeUpForceMin = 5f;
		});
		// the wake-up push swings the weight to both sides, on its segments from the kinematic anchor
		float left = 0, right = 0;
		for (var i = 0; i < 240; i++) {
			Host.Step ();
			left = Mathf.Min (left, weight.transform.position.x);
			right = Mathf.Max (right, weight.transform.position.x);
			// The weight starts 4 units from the anchor at the origin, so staying within 4.01
			// shows that it swings on its segments and does not drop away.
			Assert.True (weight.transform.position.magnitude < 4.01f);
		}
		// It must reach more than one unit to each side within the 240 frames.
		Assert.True (left < -1f && right > 1f);
	}

	[Fact]
	public void AnEnableEffectOnColliderSwitchesOffABoxCollider ()
	{
		var door = Box ("door", Vector3.zero);
		var lever = new GameObject ("lever");
		var effects = lever.AddComponent<Effects> ();
		var off = lever.AddComponent<EnableEffect> ();
		// Disable together with the type name Collider, aimed by Targets at the door's
		// BoxCollider.
		off.action = EnableEffect.Action.Disable;
		off.enableType = "Collider";
		effects.targetsType = Effects.TargetsType.Targets;
		effects.targets = new[] { door };
		effects.groups = new[] { new Effects.Group { effects = new Effect[] { off } } };
		Host.Step ();
		// Triggering with an empty array still applies the group to the fixed targets.
		effects.Trigger (new GameObject[0]);
		Assert.False (door.collider.enabled);
	}

	[Fact]
	public void AGlobalEventBehaviorActsOnAHurt ()
	{
		GameObject player = null;
		Host.Build (() => {
			PlayGround ();
			// The player at x = 5.6 and the creature at x = 6.6 are one unit apart, within reach
			// of a punch.
			player = Levels.Player (new Vector3 (5.6f, 1, 0));
			var creature = Levels.Creature (new Vector3 (6.6f, 1, 0));
			var spawn = creature.AddComponent<ArgumentAction> ();
			spawn.type = "spawn";
			spawn.instantiate = Host.Prefab (new GameObject ("blood"));
			var listener = creature.AddComponent<GlobalEventBehavior> ();
			// A loss of hitpoints runs the creature's action named spawn, which makes a copy of
			// the blood prefab.
			listener.listenFor = GlobalEventTypes.HitpointsDecreased;
			listener.action = "spawn";
		});
		Host.Run (5);
		player.GetComponent<WightCore> ().ExecuteAction ("punch");
		Host.Run (40);
		Assert.NotNull (GameObject.Find ("blood(Clone)"));
	}
}
