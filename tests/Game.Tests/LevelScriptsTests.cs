/*
 * Checks 003's level scripts, either in the start's play level loaded through Levels or in small
 * scenes built on Host. Most tests place a body or the player, step frames until a trigger or hurt
 * has acted, and then check hurts, joints, motors, springs or spawned copies. HurtLog records the
 * hurts an object is given. Errors() and log messages capture anything a script logs while it
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// 003's level scripts: creatures, traps, triggers, relays, crates and ropes, in the start's play
/// level or in small scenes built the same way.
public class LevelScriptsTests : HostFixture
{
	/// <summary>
	/// Records every hurt type it is given and always answers Received.
	/// </summary>
	class HurtLog : MonoBehaviour, IHurt
	{
		public readonly List<HurtType> hurts = new List<HurtType> ();
		public HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type) { hurts.Add (type); return HurtResponse.Received; }
	}

	/// The start's play level, with the input board that the title leaves; returns the player.
	static GameObject Level1 ()
	{
		Levels.Register ();
		// Level index 3 loads first; building the input board afterwards supplies what the title
		// would have left behind.
		Host.LoadFirst (3);
		Host.Build (() => InputBoard ());
		return GameObject.Find ("Player");
	}

	static GameObject Hinge (string name)
	{
		var go = new GameObject (name);
		go.AddComponent<HingeJoint> ();
		// HingeJoint brings its own Rigidbody, which is used at once; gravity is switched off so
		// that the body stays in place.
		go.rigidbody.useGravity = false;
		return go;
	}

	[Fact]
	public void TheGnatImpalesThePlayerWhenItDivesFastOntoHim ()
	{
		var player = Level1 ();
		var hurts = player.AddComponent<HurtLog> ().hurts;
		var gnat = GameObject.Find ("Gnat").GetComponent<Gnat> ();
		Host.Run (5);
		gnat.taken = true;
		gnat.canImpale = true;
		foreach (var speed in new[] { 20f, 60f }) {
			gnat.transform.position = player.transform.position + new Vector3 (0, 3, 0);
			gnat.rigidbody.velocity = new Vector3 (0, -speed, 0);
			Host.Run (10);
			// hurts builds up across both dives: 20 must not impale, and 60 must.
			Assert.Equal (speed > 40, hurts.Contains (HurtType.GenericBlunt));
		}
	}

	[Fact]
	public void ThePitHurtsWhatFallsInAndPinsACrateThatSlidesIn ()
	{
		var errors = Errors ();
		GameObject stone = null, crate = null;
		Host.Build (() => {
			var pit = new GameObject ("Pit");
			pit.AddComponent<PitfallOld> ();
			var spikes = Box ("Spikes", Vector3.zero, trigger: true);
			spikes.transform.localScale = new Vector3 (10, 1, 2);
			spikes.transform.parent = pit.transform;
			// The stone falls from y = 4 onto the spikes at the origin and must be hurt exactly
			// once, with Time.
			stone = Box ("Stone", new Vector3 (-3, 4, 0), body: true);
			stone.AddComponent<HurtLog> ();
			crate = Box ("Crate", new Vector3 (8, 0.6f, 0), body: true);
			crate.AddComponent<Identity> ().Id = "Crate";
			crate.rigidbody.useGravity = false;
			// With gravity off, the crate slides in from x = 8 at -6 units per second, and the pit
			// holds it with a hinge limited to 5.
			crate.rigidbody.velocity = new Vector3 (-6, 0, 0);
		});
		Host.Run (90);
		Assert.Equal (new[] { HurtType.Time }, stone.GetComponent<HurtLog> ().hurts);
		var joint = crate.GetComponent<HingeJoint> ();
		Assert.NotNull (joint);
		Assert.Equal (5f, joint.limits.max);
		Assert.Empty (errors);
	}

	[Fact]
	public void ThePlayerWalkingIntoTheRockTriggerFreesTheRock ()
	{
		var player = Level1 ();
		var rock = GameObject.Find ("Rock").rigidbody;
		GameObject.Find ("RockTrigger").GetComponent<AdvancedTrigger> ().forceUp = 6;
		Host.Run (5);
		Input.Press (KeyCode.LeftArrow);
		// Walks left until the rock is freed, for at most 120 frames.
		for (var i = 0; i < 120 && rock.isKinematic; i++)
			Host.Step ();
		Input.Release (KeyCode.LeftArrow);
		Assert.False (rock.isKinematic);
		Assert.True (rock.velocity.y > 4f);
		Assert.True (player.transform.position.x < -4f);
	}

	[Fact]
	public void AnAdvancedTriggerFiresOnABlowAndNotOnAPunch ()
	{
		GameObject lid = null;
		AdvancedTrigger bell = null;
		Host.Build (() => {
			lid = Box ("Lid", new Vector3 (0, 3, 0), body: true);
			lid.rigidbody.isKinematic = true;
			bell = Box ("Bell", Vector3.zero).AddComponent<AdvancedTrigger> ();
			bell.targets = new[] { lid };
			bell.activatePhysics = true;
		});
		Host.Run (2);
		Hurt.Apply (bell, bell.gameObject, HurtType.Punch);
		Host.Run (5);
		// A punch leaves the lid kinematic, and only the blow afterwards frees it.
		Assert.True (lid.rigidbody.isKinematic);
		Hurt.Apply (bell, bell.gameObject, HurtType.Blow);
		Host.Run (5);
		Assert.False (lid.rigidbody.isKinematic);
	}

	[Fact]
	public void ARelaySwitchesAMotorOnAndOffItsTimeAfterRelease ()
	{
		var errors = Errors ();
		GameObject wheel = null, stone = null;
		Host.Build (() => {
			wheel = Hinge ("wheel");
			var m = wheel.AddComponent<motor> ();
			m.motorBeiAn = true;
			m.motorgeschwindigkeitAn = 90;
			m.motorkraftAn = 50;
			var relay = Box ("plate", Vector3.zero, trigger: true).AddComponent<triggerAnSelbstAus> ();
			relay.ziele = new[] { wheel };
			relay.timer = 0.5f;
			stone = Box ("stone", new Vector3 (0, 5, 0), body: true);
			stone.rigidbody.isKinematic = true;
		});
		var hinge = wheel.GetComponent<HingeJoint> ();
		Host.Run (40);
		Assert.False (hinge.useMotor);
		stone.transform.position = Vector3.zero;
		// Moving the stone onto the plate turns the motor on within a few frames.
		Host.Run (3);
		Assert.True (hinge.useMotor);
		Assert.Equal (90f, hinge.motor.targetVelocity);
		stone.transform.position = new Vector3 (0, 5, 0);
		Host.Run (20);
		// Twenty frames after the stone leaves, the 0.5-second timer has not run out yet; twenty
		// more frames switch the motor off.
		Assert.True (hinge.useMotor);
		Host.Run (20);
		Assert.False (hinge.useMotor);
		Assert.Empty (errors);
	}

	[Fact]
	public void AHurtBreaksTheCrateIntoItsPartsAndItsAppleButAnExplosionDoesNot ()
	{
		var player = Level1 ();
		Host.Run (5);
		var crate = GameObject.Find ("Crate");
		var sender = player.GetComponent<WightCore> ();
		// An explosion is answered None and leaves the crate whole.
		Assert.Equal (HurtResponse.None, Hurt.Apply (sender, crate, HurtType.Explosion));
		Host.Run (30);
		Assert.False (crate == null);
		Assert.Null (GameObject.Find ("CrateParts(Clone)"));
		// The answer is tested as a flag with &, since a blow can return Broken combined with
		// other flags.
		Assert.True ((Hurt.Apply (sender, crate, HurtType.Blow) & HurtResponse.Broken) != 0);
		Host.Run (15);
		Assert.True (crate == null);
		Assert.NotNull (GameObject.Find ("CrateParts(Clone)"));
		Assert.NotNull (GameObject.Find ("Apple(Clone)"));
	}

	[Fact]
	public void TheBungeeRopeHooksABodyPullsThePlayerAndLetsGoOnC ()
	{
		GameObject player = null, branch = null;
		Host.Build (() => {
			PlayGround ();
			player = Levels.Player (Vector3.up);
			branch = Box ("Branch", new Vector3 (8, 4, 0), body: true);
			branch.rigidbody.isKinematic = true;
			var rope = Box ("Rope", Vector3.zero, body: true);
			rope.AddComponent<BungieSeil> ();
			Host.Prefab (rope);
			var shooter = player.AddComponent<ShootBungieSeil> ();
			shooter.projectile = rope.rigidbody;
			shooter.ich = player.rigidbody;
		});
		// Seventy frames let the player settle before the starting x is taken.
		Host.Run (70);
		var x = player.transform.position.x;
		Input.Press (KeyCode.V);
		Host.Step ();
		Input.Release (KeyCode.V);
		Host.Run (30);
		var hooked = GameObject.Find ("Rope(Clone)");
		// The rope that was shot has attached itself to the branch, and the player is pulled more
		// than one unit toward it.
		Assert.Equal (branch.transform, hooked.transform.parent);
		Assert.True (player.transform.position.x > x + 1f);
		Input.Press (KeyCode.C);
		Host.Run (2);
		Assert.True (hooked == null);
	}

	[Fact]
	public void ABlockTriggerTellsTheLarvaWhichSideIsBlocked ()
	{
		var said = new List<string> ();
		Application.logMessageReceived += (message, trace, type) => {
			if (message.StartsWith ("blockDirection = "))
				said.Add (message.Substring (17));
		};
		GameObject segment = null;
		Host.Build (() => {
			var larva = new GameObject ("Larva").AddComponent<LarvaAI> ();
			segment = Box ("Middle", new Vector3 (0, 10, 0), body: true);
			segment.rigidbody.isKinematic = true;
			segment.AddComponent<Identity> ().Id = "Larva";
			segment.transform.parent = larva.transform;
			larva.head = larva.middle = larva.tail = segment;
			foreach (var d in new[] { BlockDirection.Left, BlockDirection.None, BlockDirection.Right })
				Box ("Block" + d, new Vector3 (4 * (int)d, 0, 0), trigger: true).AddComponent<LarvaBlockTrigger> ().blockDirection = d;
		});
		// Each visit enters one block and then leaves it, so two lines are logged per visit: the
		// side on entering and 0 on leaving.
		foreach (var x in new[] { 0, 4, 8 }) {
			segment.transform.position = new Vector3 (x, 0, 0);
			Host.Run (2);
			segment.transform.position = new Vector3 (x, 10, 0);
			Host.Run (2);
		}
		Assert.Equal (new[] { "-1", "0", "0", "0", "1", "0" }, said);
	}

	[Fact]
	public void ASpringHearsBothOffNamesAndATwoStageTriggerSwitchesBothSprings ()
	{
		GameObject first = null, second = null, player = null;
		Host.Build (() => {
			first = Hinge ("first");
			second = Hinge ("second");
			var spring = first.AddComponent<feder> ();
			spring.federBeiAn = true;
			spring.federkraftAn = 200;
			var stages = Box ("Stages", Vector3.zero, trigger: true).AddComponent<TriggerGameObject1> ();
			stages.switchSpringOnOff1 = first;
			stages.switchSpringOnOff2 = second;
			stages.delay = 0.2f;
			player = Box ("Player", new Vector3 (0, 10, 0), body: true);
			player.rigidbody.isKinematic = true;
		});
		Host.Run (2);
		var hinge = first.GetComponent<HingeJoint> ();
		// Both off names, Deaktivieren and Deactivate, must clear the spring that Activate sets.
		foreach (var off in new[] { "Deaktivieren", "Deactivate" }) {
			first.SendMessage ("Activate");
			Assert.True (hinge.useSpring);
			Assert.Equal (200f, hinge.spring.spring);
			first.SendMessage (off);
			Assert.False (hinge.useSpring);
		}
		player.transform.position = Vector3.zero;
		// After the 0.2-second delay, the player stepping in has switched on the springs of both
		// hinges.
		Host.Run (30);
		Assert.True (hinge.useSpring);
		Assert.True (second.GetComponent<HingeJoint> ().useSpring);
	}

	[Fact]
	public void ACollisionTriggerThrowsTheCopyItMakesNotThePrefab ()
	{
		GameObject shard = null;
		Host.Build (() => {
			shard = Host.Prefab (Box ("Shard", Vector3.zero, body: true));
			var block = Box ("Block", Vector3.zero).AddComponent<CollsionGameObject> ();
			block.instantiates = new[] { shard };
			block.instantiatesPosition = new GameObject ("Spawn");
			block.instantiatesPosition.transform.position = new Vector3 (20, 0, 0);
			block.specificActuator = Box ("Ball", new Vector3 (0, 2, 0), body: true);
		});
		Host.Run (60);
		// The copy is thrown at 500 along x, while the prefab's body keeps zero velocity.
		Assert.Equal (500f, GameObject.Find ("Shard(Clone)").rigidbody.velocity.x);
		Assert.Equal (Vector3.zero, shard.rigidbody.velocity);
	}

	[Fact]
	public void AFenfireWithOnlyADeathlightLeavesItThreeTimesAsItDies ()
	{
		Host.Build (() => {
			var light = Host.Prefab (new GameObject ("Deathlight"));
			var wisp = Box ("Fenfire", new Vector3 (0, 5, 0), body: true);
			wisp.rigidbody.useGravity = false;
			var fenfire = wisp.AddComponent<Fenfire> ();
			fenfire.deathlight = light.transform;
			fenfire.Target = new GameObject ("Target").transform;
		});
		Host.Run (40);
		// The fenfire is gone within 40 frames, and its single deathlight prefab was copied three
		// times.
		Assert.Null (GameObject.Find ("Fenfire"));
		Assert.Equal (3, Object.FindObjectsOfType<Transform> ().Count (t => t.name == "Deathlight(Clone)"));
	}

	[Fact]
	public void ASpearShooterShootsItsSpearUpAndGoesAway ()
	{
		SpearShooter shooter = null;
		GameObject pseudo = null;
		Host.Build (() => {
			var spear = Host.Prefab (new GameObject ("Spear"));
			spear.AddComponent<RaySpear> ();
			var go = new GameObject ("Shooter");
			go.AddComponent<AudioSource> ();
			shooter = go.AddComponent<SpearShooter> ();
			shooter.Spear = spear;
			shooter.PseudoSpear = pseudo = new GameObject ("PseudoSpear");
		});
		Host.Run (2);
		shooter.SendMessage ("Activate");
		Host.Run (15);
		Assert.True (GameObject.Find ("Spear(Clone)").transform.position.y > 5f);
		// After firing, both the pseudo spear and the shooter have been destroyed.
		Assert.True (pseudo == null);
		Assert.True (shooter == null);
	}

	[Fact]
	public void AOneShotStageTriggerFiresOnceWhenThePlayerStepsInTwiceDuringItsDelay ()
	{
		GameObject player = null;
		Host.Build (() => {
			var stages = Box ("Stages", Vector3.zero, trigger: true).AddComponent<TriggerGameObject1> ();
			stages.instantiate1 = Host.Prefab (new GameObject ("Spark"));
			stages.delay = 2;
			player = Box ("Player", new Vector3 (0, 10, 0), body: true);
			player.rigidbody.isKinematic = true;
		});
		Host.Run (2);
		player.transform.position = Vector3.zero;
		Host.Run (10);
		player.transform.position = new Vector3 (0, 10, 0);
		Host.Run (10);
		player.transform.position = Vector3.zero;
		Host.Run (10);
		// Entering, leaving and entering again within the 2-second delay still makes only one
		// spark.
		Assert.Equal (1, Object.FindObjectsOfType<Transform> ().Count (t => t.name == "Spark(Clone)"));
	}
}
