/*
 * Builds a small play scene through Host (a ground box, the WightGlobal object, a player and a
 * creature) and drives it with simulated keys, ExecuteAction calls and frame runs. Each test then
 * checks positions, hitpoints, action states or logged messages. Scene is the shared entry: it
 * fills the player and creature fields inside Host.Build and runs five frames, so both objects
 * exist and have started before a test acts. Its optional setup callback runs inside the same
 * build, after both exist, so it can change their components before their first frame. Tests that
 * build a second scene call Host.Reset and ResetInput first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// The player's character and a creature as the start's play level builds them.
public class CreatureTests : HostFixture
{
	/// <summary>
	/// Set by every Scene call; once the creature is destroyed, this field compares equal to null
	/// through Unity's overloaded equality, which the death tests rely on.
	/// </summary>
	GameObject player, creature;

	/// <summary>
	/// The creature starts with 9 hitpoints unless told otherwise, so one punch leaves 8 in the
	/// tests below.
	/// </summary>
	void Scene (Vector3 playerAt, Vector3 creatureAt, int creatureHitpoints = 9, System.Action setup = null)
	{
		Host.Build (() => {
			InputBoard ();
			new GameObject ("_WightGlobal").AddComponent<WightGlobal> ();
			var ground = new GameObject ("Ground");
			// The box is 1 high and centred at y -0.5, so its top lies at y 0; its 200-unit width
			// keeps the walking tests on solid ground.
			ground.transform.position = new Vector3 (0, -0.5f, 0);
			ground.AddComponent<BoxCollider> ().size = new Vector3 (200, 1, 10);
			ground.AddComponent<Identity> ().Id = "Ground";
			player = Levels.Player (playerAt);
			creature = Levels.Creature (creatureAt, creatureHitpoints);
			// Runs after the player and creature are created, so the callback can read and change
			// both.
			if (setup != null)
				setup ();
		});
		// Five frames let every built object start before the test gives its first input.
		Host.Run (5);
	}

	/// <summary>
	/// Only messages logged after this call reach the list, so tests call it just before the
	/// actions whose prints they check.
	/// </summary>
	static List<string> Logged ()
	{
		var logged = new List<string> ();
		Application.logMessageReceived += (message, trace, type) => logged.Add (message);
		return logged;
	}

	/// <summary>
	/// Presses the key, runs the given frames and releases it; the release is seen on the next
	/// frame run.
	/// </summary>
	static void Hold (KeyCode key, int frames)
	{
		Input.Press (key);
		Host.Run (frames);
		Input.Release (key);
	}

	[Fact]
	public void ThePlayerWalksTurnsAndJumpsOnItsInput ()
	{
		// The creature stands 40 units away so it plays no part in the walking.
		Scene (Vector3.up, new Vector3 (40, 1, 0));
		Hold (KeyCode.RightArrow, 20);
		var x = player.transform.position.x;
		Assert.True (x > 2f);
		// Facing right is 90 degrees about y and facing left is 270; the last argument is the
		// decimal precision.
		Assert.Equal (90f, player.transform.eulerAngles.y, 0);
		Hold (KeyCode.LeftArrow, 40);
		Assert.Equal (270f, player.transform.eulerAngles.y, 0);
		Assert.True (player.transform.position.x < x);
		// Twenty idle frames let the player stop before the jump.
		Host.Run (20);
		Input.Press (KeyCode.UpArrow);
		var highest = 0f;
		// The key is released after the first step, so this measures the jump from a single tap;
		// starting at y 1, its peak must pass 2.
		for (var i = 0; i < 40; i++) {
			Host.Step ();
			Input.Release (KeyCode.UpArrow);
			highest = Mathf.Max (highest, player.transform.position.y);
		}
		Assert.True (highest > 2f);
	}

	[Fact]
	public void APunchHurtsACreatureInReachAndNotOneOutOfIt ()
	{
		// One unit apart is within punch reach; the second scene puts ten units between them, out
		// of reach.
		Scene (new Vector3 (5.6f, 1, 0), new Vector3 (6.6f, 1, 0));
		var punch = player.GetComponent<WightCore> ().ExecuteAction ("punch");
		Host.Run (40);
		Assert.Equal (WightActionState.Completed, punch.State);
		Assert.Equal (8, creature.GetComponent<WightCore> ().Hitpoints);

		// Clears the first scene and its input so the second Scene builds from nothing.
		Host.Reset ();
		ResetInput ();
		Scene (new Vector3 (0, 1, 0), new Vector3 (10, 1, 0));
		player.GetComponent<WightCore> ().ExecuteAction ("punch");
		Host.Run (40);
		Assert.Equal (9, creature.GetComponent<WightCore> ().Hitpoints);
	}

	[Fact]
	public void ACreatureWhoseHitpointsRunOutDies ()
	{
		// With 1 hitpoint, one punch empties it, and 60 frames leave time for the creature to be
		// destroyed.
		Scene (new Vector3 (5.6f, 1, 0), new Vector3 (6.6f, 1, 0), 1);
		player.GetComponent<WightCore> ().ExecuteAction ("punch");
		Host.Run (60);
		Assert.True (creature == null);
	}

	[Fact]
	public void APickedUpStoneHangsOnTheSlotUntilDropped ()
	{
		Scene (Vector3.up, new Vector3 (40, 1, 0));
		var stone = new GameObject ("Stone");
		// The half-unit box starts with its bottom 0.25 above the ground top and falls onto it
		// under its Rigidbody.
		stone.transform.position = new Vector3 (-2, 0.5f, 0);
		stone.AddComponent<Rigidbody> ();
		stone.AddComponent<BoxCollider> ().size = Vector3.one * 0.5f;
		stone.AddComponent<Identity> ().Id = "Stone";
		stone.AddComponent<StrangeObject> ();
		// Two frames let the stone start before the pickup targets it.
		Host.Run (2);
		var core = player.GetComponent<WightCore> ();
		core.ExecuteAction ("pickup", stone);
		Host.Run (70);
		// Picking up reparents the stone under the player's CenterPickupSlot object, and dropping
		// clears the parent.
		Assert.Equal ("CenterPickupSlot", stone.transform.parent.name);
		var drop = core.ExecuteAction ("drop");
		Host.Run (40);
		Assert.Null (stone.transform.parent);
		Assert.Equal (WightActionState.Completed, drop.State);
	}

	[Fact]
	public void AHeadlessWaitRunsForItsTimeAndABadArgumentMakesNone ()
	{
		Scene (Vector3.up, new Vector3 (40, 1, 0));
		var core = player.GetComponent<WightCore> ();
		// The number after the colon sets the wait; the test checks that it is still running after
		// 50 frames and completed after 65.
		var wait = core.ExecuteAction ("wait:1");
		Assert.IsType<WaitAction.WaitActionContext> (wait);
		Host.Run (50);
		Assert.True (wait.IsExecuting);
		Host.Run (15);
		Assert.Equal (WightActionState.Completed, wait.State);
		// A non-numeric argument gives no context at all, so the result is null.
		Assert.Null (core.ExecuteAction ("wait:x"));
	}

	[Fact]
	public void AChainRunsItsPartsInOrder ()
	{
		Scene (new Vector3 (5.6f, 1, 0), new Vector3 (6.6f, 1, 0));
		var core = player.GetComponent<WightCore> ();
		// Space-separated names make a chain context whose parts run in turn: after 20 frames the
		// wait still blocks the punch, and after 80 in all the punch has landed.
		var chain = core.ExecuteAction ("wait:0.5 punch");
		Assert.IsType<MetaWightActionContext> (chain);
		Host.Run (20);
		Assert.Equal (9, creature.GetComponent<WightCore> ().Hitpoints);
		Host.Run (60);
		Assert.Equal (8, creature.GetComponent<WightCore> ().Hitpoints);
		Assert.Equal (WightActionState.Completed, chain.State);
	}

	[Fact]
	public void AChainHandsWhatAPartFoundToTheNextPart ()
	{
		Scene (Vector3.up, new Vector3 (40, 1, 0), setup: () => {
			// The FindAction searches the "Stone" relation and, in the chain, passes what it finds
			// to the turn that follows.
			var find = player.AddComponent<FindAction> ();
			find.type = "find";
			find.searchRelations = new[] { "Stone" };
			var stone = Box ("Stone", new Vector3 (-2, 0.5f, 0), body: true);
			stone.AddComponent<Identity> ().Id = "Stone";
			stone.AddComponent<StrangeObject> ();
		});
		// the stone behind the player is found, and the turn turns to it
		var chain = player.GetComponent<WightCore> ().ExecuteAction ("find turn");
		// The stone lies at x -2, so the turn ends facing 270 degrees, toward negative x.
		Host.Run (30);
		Assert.Equal (WightActionState.Completed, chain.State);
		Assert.Equal (270f, player.transform.eulerAngles.y, 0);
	}

	[Fact]
	public void AHigherPriorityTakesTheChannelAndALowerOneIsDropped ()
	{
		Scene (Vector3.up, new Vector3 (40, 1, 0), setup: () => {
			// Without turning to a target, the punch leaves the rotation alone, so the final 270
			// comes from the turn only.
			player.GetComponent<PunchAction> ().turnToTarget = false;
			var turn = player.GetComponent<TurnAction> ();
			// Putting the turn on the Action channel with priority 1 makes it contend with the
			// punch for that channel.
			turn.channels = WightChannelType.Action;
			turn.priority = 1;
		});
		var core = player.GetComponent<WightCore> ();
		var punch = core.ExecuteAction ("punch");
		// A freshly executed action is Loading until frames run.
		Assert.Equal (WightActionState.Loading, punch.State);
		Host.Run (2);
		Assert.True (punch.IsExecuting);

		var turn = core.ExecuteAction ("turn", Vector3.left);
		Host.Run (2);
		// The higher-priority turn takes the channel and aborts the running punch.
		Assert.Equal (WightActionState.Aborted, punch.State);
		Assert.True (turn.IsExecuting);

		var lower = core.ExecuteAction ("punch");
		Host.Run (2);
		// While the turn holds the channel, a new lower-priority punch is aborted instead of
		// waiting.
		Assert.Equal (WightActionState.Aborted, lower.State);
		Assert.True (turn.IsExecuting);
		Host.Run (20);
		Assert.Equal (WightActionState.Completed, turn.State);
		Assert.Equal (270f, player.transform.eulerAngles.y, 0);
	}

	[Fact]
	public void TheBaseAndTheInitialStateLoadTheirModules ()
	{
		// The states wake before the core, which loads them when it is enabled.
		GameObject wight = null, senses = null, fight = null;
		Host.Build (() => {
			// Gravity is off because this scene has no ground to stand on.
			wight = Box ("Wight", Vector3.up, body: true);
			wight.rigidbody.useGravity = false;
			senses = Module ("Senses", wight);
			// Renaming each module's TurnAction gives it its own action name, so a successful
			// "face" shows that the Fight module was loaded.
			senses.AddComponent<TurnAction> ().type = "look";
			fight = Module ("Fight", wight);
			fight.AddComponent<TurnAction> ().type = "face";
			var beast = new GameObject ("Beast");
			beast.transform.parent = wight.transform;
			// Both states sit on one child object: "base" loads Senses and "active" loads Fight.
			State (beast, "base", senses);
			State (beast, "active", fight);
			wight.AddComponent<WightCore> ();
		});
		Host.Run (5);
		Assert.True (senses.activeInHierarchy);
		Assert.True (fight.activeInHierarchy);
		var face = wight.GetComponent<WightCore> ().ExecuteAction ("face", Vector3.left);
		Host.Run (20);
		Assert.Equal (WightActionState.Completed, face.State);
		Assert.Equal (270f, wight.transform.eulerAngles.y, 0);
	}

	/// <summary>
	/// Makes a child of the given object carrying a WightModule, which State looks up later.
	/// </summary>
	static GameObject Module (string name, GameObject core)
	{
		var go = new GameObject (name);
		go.transform.parent = core.transform;
		go.AddComponent<WightModule> ();
		return go;
	}

	/// <summary>
	/// Adds a WightState of the given name to the object, with a single module entry taken from the
	/// module's WightModule; the module must already carry one, or the entry holds null.
	/// </summary>
	static void State (GameObject core, string name, GameObject module)
	{
		var state = core.AddComponent<WightState> ();
		state.stateName = name;
		state.modules = new List<WightState.StateModuleConfig> {
			new WightState.StateModuleConfig { module = module.GetComponent<WightModule> () }
		};
	}

	[Fact]
	public void ARayDecisionRunsTheBranchOfWhatItsRayMeets ()
	{
		RayDecision ledge = null;
		Scene (Vector3.up, new Vector3 (40, 1, 0), setup: () => {
			// A ray 2 units down from the player reaches the ground box and runs hitAction, which
			// prints "ground"; cast upward it meets nothing and runs missAction, which prints
			// "air".
			ledge = player.AddComponent<RayDecision> ();
			ledge.type = "ledge";
			ledge.rayDirection = Vector3.down;
			ledge.rayDistance = 2;
			ledge.hitAction = "print:ground";
			ledge.missAction = "print:air";
		});
		var logged = Logged ();
		var core = player.GetComponent<WightCore> ();
		var decision = core.ExecuteAction ("ledge");
		// The decision completes within the ExecuteAction call itself, since no frame runs before
		// this check or before the second call logs.
		Assert.Equal (WightActionState.Completed, decision.State);
		// The field is read on each execution, so the second call casts upward.
		ledge.rayDirection = Vector3.up;
		core.ExecuteAction ("ledge");
		Assert.Equal (new[] { "ground", "air" }, logged);
	}

	[Fact]
	public void TheSlotsAndAnimationsNameBonesTheBoneHelperFinds ()
	{
		Scene (Vector3.up, new Vector3 (40, 1, 0), setup: () => {
			// Adds a child for every bone name except CenterPickupSlot, which the pickup test
			// shows the player already has.
			foreach (var name in BoneHelper.boneNames.Values.Where (n => n != "CenterPickupSlot"))
				new GameObject (name).transform.parent = player.transform;
		});
		var bones = player.GetComponent<WightCore> ().GetHelper<BoneHelper> ();
		// Gathers every bone a pickup slot names and every bone in the mixing lists of the
		// animation setups (setups without a mixing list are skipped); each must resolve to an
		// object.
		var named = PickupHelper.slotToBone.Values.Concat (new AnimationConfig ().setups.Values
			.Where (s => s.mixing != null).SelectMany (s => s.mixing));
		foreach (var bone in named)
			Assert.True (bones.GetBone (bone) != null, bone.ToString ());
		// WightBone.None resolves to no object.
		Assert.Null (bones.GetBone (WightBone.None));
	}

	[Fact]
	public void CrossingADivisionIsCriticalAndRunsThePunchsCriticalAction ()
	{
		// With 2 hitpoints, the first punch logs only "hit"; the second empties the hitpoints,
		// logs "critical" in place of "hit", and destroys the creature.
		Scene (new Vector3 (5.6f, 1, 0), new Vector3 (6.6f, 1, 0), 2, () => {
			var punch = player.GetComponent<PunchAction> ();
			punch.hitAction = "print:hit";
			punch.hitCriticalAction = "print:critical";
		});
		var logged = Logged ();
		var core = player.GetComponent<WightCore> ();
		core.ExecuteAction ("punch");
		Host.Run (40);
		Assert.Equal (new[] { "hit" }, logged);
		core.ExecuteAction ("punch");
		Host.Run (40);
		Assert.Equal (new[] { "hit", "critical" }, logged);
		Assert.True (creature == null);
	}

	/// <summary>
	/// An action that counts its runs and completes within the same call, so each key fire adds
	/// exactly one.
	/// </summary>
	public class CountingAction : WightAction
	{
		public int runs;

		public override void Execute (WightActionContext context)
		{
			base.Execute (context);
			runs++;
			Complete (context);
		}
	}

	[Fact]
	public void AKeyReleasedWhileTheBoardIsPausedNoLongerFiresItsAction ()
	{
		Scene (Vector3.up, new Vector3 (40, 1, 0), setup: () => {
			player.AddComponent<CountingAction> ().type = "count";
			// An infinite sustain time keeps the held key firing the action on every repeat.
			player.GetComponent<ControlBehavior> ().keys = new[] {
				new ControlBehavior.KeyInputMapping { key = "k", action = "count", sustainTime = float.PositiveInfinity }
			};
		});
		var counter = player.GetComponent<CountingAction> ();
		Input.Press (KeyCode.K);
		Host.Run (5);
		Assert.True (counter.runs > 0);
		// The board is paused before the key is released, so the release happens while input is
		// frozen.
		bellafen.Input.Switch.Board.IsPaused = true;
		Input.Release (KeyCode.K);
		// Two frames let any run already under way finish before the count is taken; 30 more must
		// add none.
		Host.Run (2);
		var runs = counter.runs;
		Host.Run (30);
		Assert.Equal (runs, counter.runs);
	}

	[Fact]
	public void AHurtBlurCutShortByDisablingEndsAndTheNextHurtBlursAgain ()
	{
		Camera camera = null;
		Scene (Vector3.up, new Vector3 (40, 1, 0), setup: () => {
			camera = Levels.CameraRig ();
			new GameObject ("Reference").AddComponent<Reference> ();
			// The motion blur starts off, so an enabled blur can only come from the hurt blur.
			camera.gameObject.AddComponent<CameraMotionBlur> ().enabled = false;
			camera.gameObject.AddComponent<CameraHurtBlur> ();
		});
		var blur = camera.GetComponent<CameraMotionBlur> ();
		var core = player.GetComponent<WightCore> ();
		// A hitpoint drop from 9 to 8 is fired on the bus directly, with the player's core as
		// sender.
		GlobalEvents.Bus.Fire ("HITPOINTS_DECREASED", core, new HitpointsEventArgs (9, 8));
		Host.Run (5);
		Assert.True (blur.enabled);
		// Deactivating the camera mid-blur and then activating it again must leave the blur off
		// rather than stuck on.
		camera.gameObject.SetActive (false);
		Host.Run (2);
		camera.gameObject.SetActive (true);
		Host.Run (2);
		Assert.False (blur.enabled);
		// A second drop, from 8 to 7, must blur again after the interrupted one.
		GlobalEvents.Bus.Fire ("HITPOINTS_DECREASED", core, new HitpointsEventArgs (8, 7));
		Host.Run (5);
		Assert.True (blur.enabled);
	}

	[Fact]
	public void CreaturesWithoutAWalkTargetIdleWithoutErrors ()
	{
		// Taken before Scene so errors raised while building count too.
		var errors = Errors ();
		Scene (Vector3.up, new Vector3 (40, 1, 0), setup: () => {
			creature.AddComponent<FollowBehavior> ().followRelation = "Player";
			var beacon = new GameObject ("Beacon").AddComponent<NewBeacon> ();
			beacon.transform.position = new Vector3 (80, 1, 0);
			// A third creature, at x -40, moves by beacons toward one at x 80.
			var walker = Levels.Creature (new Vector3 (-40, 1, 0)).AddComponent<BeaconMovementBehaviour> ();
			walker.beacons = new[] { beacon };
			walker.idleAction = "idle";
			walker.followAction = "follow";
			walker.avoidAction = "avoid";
		});
		// After 120 frames of idling, following and beacon walking, no error may have been logged.
		Host.Run (120);
		Assert.Empty (errors);
	}

	[Fact]
	public void AClipPlayedOverAPlayOnceOnItsDataIsNotStoppedByTheFormersEnd ()
	{
		GameObject wight = null;
		Host.Build (() => {
			wight = Box ("Wight", Vector3.up, body: true);
			wight.rigidbody.useGravity = false;
			var model = new GameObject ("Model");
			model.transform.parent = wight.transform;
			var animation = model.AddComponent<Animation> ();
			// The 0.5-second "once" clip is far shorter than the 5-second "loop".
			animation.AddClip (new AnimationClip { length = 0.5f }, "once");
			animation.AddClip (new AnimationClip { length = 5f }, "loop");
			wight.AddComponent<WightCore> ();
		});
		Host.Run (2);
		var animator = wight.GetComponent<WightCore> ().GetHelper<AnimationHelper> ();
		var data = animator.PlayOnce (new AnimationDef { animations = new[] { new AnimationClipDef { animation = "once" } } });
		// Passing PlayOnce's data makes the loop play over that same data, so the once clip's end
		// must not stop it.
		animator.Play (new AnimationDef { animations = new[] { new AnimationClipDef { animation = "loop" } } }, true, null, data);
		Host.Run (60);
		// After 60 frames, which is past the once clip's length, the data still points at the
		// enabled loop state.
		Assert.Equal ("loop", data.selectedState.name);
		Assert.True (data.selectedState.enabled);
	}
}
