/*
 * Drives props and traps frame by frame, some from Level1 and some built by hand, and checks their
 * timing, physics and state changes. It covers the pressure plate's chain of delayed activations,
 * the trampoline's launch, the spear trap's hits and sticking, and the boulder's roll. It also
 * covers the moth's state components, the stick joining a moving ground, and errors when bodies
 * leave or die on trampolines. Pieces from the level are found by name; the rest are made with Box
 * inside Host.Build.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// 004's props and traps: the start's play level ("Level1") with its plate, trampoline, spear trap
/// and boulder, and the pieces no level holds (a moth critter, a stick) built in the same way.
public class PropsAndTrapsTests : HostFixture
{
	// The play level as a run reaches it: the services of the first levels live on.
	static void PlayLevel ()
	{
		Host.Build (Levels.Services);
		Levels.Register ();
		Host.LoadFirst (3);
		Host.Run (5);
	}

	/// <summary>
	/// Adds an Identity with the given id and returns the same object, so it can wrap a Box call.
	/// </summary>
	static GameObject Marked (GameObject go, string identity)
	{
		go.AddComponent<Identity> ().Id = identity;
		return go;
	}

	[Fact]
	public void ABodyOnThePlateSetsOffTheTrapTheBoulderAndTheLampInTurnAfterTheirDelays ()
	{
		PlayLevel ();
		var plate = GameObject.Find ("PressurePlate").collider.bounds;
		var boulder = GameObject.Find ("Boulder").rigidbody;
		var lamp = GameObject.Find ("Lamp");
		var body = Box ("Body", new Vector3 (26, 3, 0), body: true);
		// Each time holds Time.time of the first frame its event is seen, or -1 until then.
		float entry = -1, shot = -1, rolled = -1, off = -1;
		for (var i = 0; i < 120; i++) {
			Host.Step ();
			// Entry is the first frame the body's bounds touch the plate's bounds. The other times
			// are measured from it.
			if (entry < 0 && body.collider.bounds.Intersects (plate))
				entry = Time.time;
			if (shot < 0 && Object.FindObjectsOfType<RaySpear> ().Length > 0)
				shot = Time.time;
			if (rolled < 0 && !boulder.isKinematic)
				rolled = Time.time;
			if (off < 0 && !lamp.activeSelf)
				off = Time.time;
		}
		// Confirms the body reached the plate within 120 frames; without that, the differences
		// below mean nothing.
		Assert.True (entry > 0);
		// the message reaches the trap at 0.5 s (it shoots 0.1 s later) and the boulder 0.25 s after
		// it, the lamp goes off at 1 s; each wait ends on the first frame after its time
		Assert.InRange (shot - entry, 0.6f, 0.65f);
		// The boulder starts 0.5 + 0.25 = 0.75 s after entry, with up to 0.05 s for the frame that
		// ends the wait.
		Assert.InRange (rolled - entry, 0.75f, 0.8f);
		Assert.InRange (off - entry, 1f, 1.05f);
	}

	[Fact]
	public void TheTrampolineThrowsAFallingBodyUpFasterFromTheBottomOfItsDip ()
	{
		PlayLevel ();
		var body = Box ("Body", new Vector3 (20, 6, 0), body: true);
		// fall keeps the most negative vertical speed seen, so -fall is the top falling speed.
		// entered is the body's height when its bottom first drops below y = 1.
		float entered = -1, fall = 0, before = 0;
		// The loop runs until the body rises faster than it ever fell, or until 3 s pass. With a
		// top fall speed of 8, it stops once upward speed passes 8, and the assert then needs more
		// than 10.4.
		while (Time.time < 3 && body.rigidbody.velocity.y <= -fall) {
			// before ends as the height on the frame before the launch, which is the bottom of the
			// dip.
			before = body.transform.position.y;
			Host.Step ();
			fall = Mathf.Min (fall, body.rigidbody.velocity.y);
			if (entered < 0 && body.collider.bounds.min.y < 1)
				entered = body.transform.position.y;
		}
		Assert.True (body.rigidbody.velocity.y > -fall * 1.3f);
		// flung as soon as it stops sinking, not once it has climbed back to where it came in
		Assert.True (before < entered - 0.1f);
	}

	[Fact]
	public void TheSpearsKillACreatureInTheTrapHurtAPostAboveOnceSpareOneAsideAndStickInTheNearestPlank ()
	{
		PlayLevel ();
		var trap = GameObject.Find ("SpearTrap");
		GameObject victim = null, post = null, aside = null, near = null, far = null;
		Host.Build (() => {
			// The victim is in the trap at x 30, and the second creature at x 32.5 stands to the
			// side.
			victim = Levels.Creature (new Vector3 (30, 1, 0));
			aside = Levels.Creature (new Vector3 (32.5f, 1, 0));
			// a post that takes two hurts to break, across all three spears
			post = Marked (Box ("Post", new Vector3 (30, 3.5f, 0)), "Obstacle");
			post.transform.localScale = new Vector3 (3.5f, 0.5f, 2);
			var breaking = post.AddComponent<DestroyableObject> ();
			breaking.reactTo = HurtType.Yes;
			// With one extra hitpoint, the first hurt uses it up and a second would break the
			// post.
			breaking.additionalHitpoints = 1;
			// two planks close enough for one step of a spear's ray (the spears fly 1.8 to 2.2 a step)
			near = Marked (Box ("Near", new Vector3 (30, 7.25f, 0)), "Ground");
			far = Marked (Box ("Far", new Vector3 (30, 7.6f, 0)), "Ground");
			near.transform.localScale = far.transform.localScale = new Vector3 (4, 0.1f, 2);
		});
		// One step lets the new objects start before the trap fires.
		Host.Step ();
		trap.SendMessage ("Activate");
		Host.Run (30);
		Assert.True (victim == null);
		Assert.False (post == null || aside == null);
		// The post is still there with its extra hitpoint spent, so exactly one hurt reached it
		// across all three spears.
		Assert.Equal (0, post.GetComponent<DestroyableObject> ().additionalHitpoints);
		// The creature beside the trap still has 9 hitpoints, so no spear touched it.
		Assert.Equal (9, aside.GetComponent<WightCore> ().Hitpoints);
		var spears = Object.FindObjectsOfType<Transform> ().Where (t => t.name.StartsWith ("Spear(")).ToArray ();
		Assert.Equal (3, spears.Length);
		// Every spear ends as a child of the lower plank, the first one its ray meets, even though
		// the far plank lies within the same step.
		Assert.All (spears, s => Assert.Same (near.transform, s.parent));
	}

	[Fact]
	public void TheActivatedBoulderRollsAndKnocksDownABushInItsPathButNotABranchAboveItsMiddle ()
	{
		PlayLevel ();
		var boulder = GameObject.Find ("Boulder");
		GameObject bush = null, branch = null;
		Host.Build (() => {
			bush = Box ("Bush", new Vector3 (31, 1, 0), trigger: true);
			bush.transform.localScale = new Vector3 (0.5f, 2, 2);
			branch = Box ("Branch", new Vector3 (29, 2.25f, 0), trigger: true);
			branch.transform.localScale = new Vector3 (0.5f, 1.5f, 2);
			bush.AddComponent<DestroyableObject> ().reactTo = branch.AddComponent<DestroyableObject> ().reactTo = HurtType.Knock;
		});
		// Left alone for 30 frames, the boulder stays at x = 36 until activated.
		Host.Run (30);
		Assert.Equal (36f, boulder.transform.position.x);
		boulder.SendMessage ("Activate");
		Host.Run (40);
		// It rolls toward lower x with positive z spin, past the bush at x 31 and the branch at x
		// 29.
		Assert.True (boulder.transform.position.x < 29);
		Assert.True (boulder.rigidbody.angularVelocity.z > 0);
		Assert.True (bush == null);
		// The low bush is knocked down, while the raised branch survives.
		Assert.False (branch == null);
	}

	[Fact]
	public void AMothGoesFromNormalToTakenDroppedNormalAndDiesOfAPunch ()
	{
		MothMario moth = null;
		var target = new GameObject ("Target").transform;
		Host.Build (() => {
			var go = Box ("Moth", new Vector3 (0, 3, 0), body: true);
			go.rigidbody.useGravity = false;
			moth = go.AddComponent<MothMario> ();
			moth.wings = new GameObject ("Wings");
			moth.wings.transform.parent = go.transform;
			moth.Target = target;
			go.AddComponent<MothMarioNormal> ();
			go.AddComponent<MothMarioTaken> ();
			go.AddComponent<MothMarioDropped> ();
			go.AddComponent<MothMarioGameOver> ().dieInstantiate = Host.Prefab (new GameObject ("Puff"));
		});
		Host.Run (20);
		// Exactly one state component is enabled at a time; Single throws if none or several are.
		System.Func<MothMarioState> state = () => moth.GetComponents<MothMarioState> ().Single (s => s.enabled);
		Assert.IsType<MothMarioNormal> (state ());
		moth.SendMessage ("OnPickup", target.gameObject);
		Assert.IsType<MothMarioTaken> (state ());
		Assert.Same (target.gameObject, moth.GetState<MothMarioTaken> ().grabber);
		moth.SendMessage ("OnDrop");
		Assert.IsType<MothMarioDropped> (state ());
		// The dropped state lasts past 50 frames and gives way to the normal state before 70.
		Host.Run (50);
		Assert.IsType<MothMarioDropped> (state ());
		Host.Run (20);
		Assert.IsType<MothMarioNormal> (state ());
		// a playful hurt leaves it alive, a punch ends it
		moth.SendMessage ("OnPickup", target.gameObject);
		// After the new pickup, a playful hurt answers None, and the moth is found in its normal
		// state.
		Assert.Equal (HurtResponse.None, Hurt.Apply (moth, moth.gameObject, HurtType.Playful));
		Assert.IsType<MothMarioNormal> (state ());
		Hurt.Apply (moth, moth.gameObject, HurtType.Punch);
		Assert.IsType<MothMarioGameOver> (state ());
		// Game over removes the moth within 10 frames and leaves a copy of the puff prefab.
		Host.Run (10);
		Assert.True (moth == null);
		Assert.NotNull (GameObject.Find ("Puff(Clone)"));
	}

	[Fact]
	public void AMothInADistractorsTriggerFleesAndComesBackToNormalAfterItsFleeTime ()
	{
		MothMario moth = null;
		GameObject lamp = null;
		Host.Build (() => {
			var go = Box ("Moth", new Vector3 (0, 3, 0), body: true);
			go.rigidbody.useGravity = false;
			moth = go.AddComponent<MothMario> ();
			moth.wings = new GameObject ("Wings");
			moth.Target = new GameObject ("Target").transform;
			go.AddComponent<MothMarioNormal> ();
			go.AddComponent<MothMarioFleeing> ().fleeTime = 1;
			lamp = Box ("Lamp", new Vector3 (1, 3, 0), trigger: true);
			// Scaled by 4 and one unit away, the lamp's trigger covers the moth, so it starts
			// fleeing within 5 frames.
			lamp.transform.localScale = Vector3.one * 4;
			lamp.AddComponent<Distractor> ();
		});
		Host.Run (5);
		System.Func<MothMarioState> state = () => moth.GetComponents<MothMarioState> ().Single (s => s.enabled);
		Assert.IsType<MothMarioFleeing> (state ());
		Assert.Same (lamp.transform, moth.GetState<MothMarioFleeing> ().fleeFrom);
		// With the trigger off, the moth keeps fleeing for its fleeTime: it is still fleeing after
		// 50 frames and back to normal by 70.
		lamp.collider.enabled = false;
		Host.Run (50);
		Assert.IsType<MothMarioFleeing> (state ());
		Host.Run (20);
		Assert.IsType<MothMarioNormal> (state ());
	}

	[Fact]
	public void AFallingStickSticksToAMovingGroundAndGoesWithIt ()
	{
		GameObject stick = null, log = null;
		Host.Build (() => {
			log = Marked (Box ("Log", new Vector3 (0, 0, 0), body: true), "Ground");
			log.transform.localScale = new Vector3 (4, 1, 2);
			// The log is kinematic, so it moves only when the test moves it. Its Identity id is
			// Ground.
			log.rigidbody.isKinematic = true;
			stick = Box ("Stick", new Vector3 (0, 2, 0), body: true, trigger: true);
			stick.AddComponent<Stick> ();
		});
		Host.Run (40);
		var joint = stick.GetComponent<FixedJoint> ();
		Assert.NotNull (joint);
		Assert.Same (log.rigidbody, joint.connectedBody);
		// Once joined to the log, the Stick component is disabled.
		Assert.False (stick.GetComponent<Stick> ().enabled);
		var offset = stick.transform.position - log.transform.position;
		// Moving the log by 3 units must carry the stick along, keeping their offset within 0.1.
		log.transform.position += new Vector3 (3, 0, 0);
		Host.Run (10);
		Assert.True ((stick.transform.position - log.transform.position - offset).magnitude < 0.1f);
	}

	[Fact]
	public void ABorderSpearFlyingLevelPastABoxBehindItFliesOnWithoutErrors ()
	{
		var errors = Errors ();
		RaySpear spear = null;
		Host.Build (() => {
			// The box sits behind the spear's start, at negative x, while the spear flies toward
			// positive x.
			Box ("Box", new Vector3 (-2.5f, 0, 0));
			spear = new GameObject ("Spear").AddComponent<RaySpear> ();
			spear.activationDistance = 0f;
		});
		// The spear is shot with an empty ignore set. It must pass x = 0.5 with no logged error.
		spear.Shoot (new Vector3 (5, 0, 0), new System.Collections.Generic.HashSet<GameObject> (), 1);
		Host.Run (10);
		Assert.Empty (errors);
		Assert.True (spear.transform.position.x > 0.5f);
	}

	[Fact]
	public void APlayerMadeKinematicOnTheTrampolineGetsItsGroundingBack ()
	{
		PlayLevel ();
		var player = GameObject.Find ("Player");
		player.transform.position = new Vector3 (20, 4, 0);
		var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		// squishers is private, so reflection reads it as a dictionary that is checked for the
		// player's rigidbody.
		var squishers = (System.Collections.IDictionary)typeof(Trampoline).GetField ("squishers", flags).GetValue (Object.FindObjectOfType<Trampoline> ());
		var grounding = player.GetComponent<WightCore> ().GetHelper<GroundingHelper> ();
		for (var i = 0; i < 300 && !squishers.Contains (player.rigidbody); i++)
			Host.Step ();
		Assert.True (squishers.Contains (player.rigidbody));
		// Making the player kinematic must make the trampoline drop it within two frames.
		player.rigidbody.isKinematic = true;
		Host.Run (2);
		Assert.False (squishers.Contains (player.rigidbody));
		// the trampoline's "grounded, can't jump" override is lifted, not left on for good
		Assert.Null (typeof(GroundingHelper).GetField ("overrideGrounding", flags).GetValue (grounding));
	}

	[Fact]
	public void TheOldTrampolineForgetsABodyDestroyedOnIt ()
	{
		GameObject body = null;
		Host.Build (() => {
			var trampoline = new GameObject ("Trampoline");
			var squash = new GameObject ("SquashHelper");
			squash.transform.parent = trampoline.transform;
			new GameObject ("Visual").transform.parent = squash.transform;
			var bouncer = new GameObject ("Bouncer");
			bouncer.transform.parent = trampoline.transform;
			bouncer.AddComponent<SphereCollider> ().isTrigger = true;
			bouncer.AddComponent<TrampolineOld> ();
			// The body sits inside the bouncer's trigger without gravity, so it stays there until
			// destroyed.
			body = Box ("Body", new Vector3 (0, 0.5f, 0), body: true);
			body.rigidbody.useGravity = false;
		});
		Host.Run (2);
		// Errors are collected only after setup, so only what follows the destroy counts.
		var errors = Errors ();
		Object.Destroy (body);
		Host.Run (5);
		Assert.Empty (errors);
	}
}
