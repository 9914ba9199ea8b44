// The host's scene data: each level of the game as the objects and components it holds, with the
// values a scene file would give them. The tests build the same objects through these methods.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using bellafen.CauseAndEffect;
using bellafen.Input;
using UnityEngine;

/// <summary>
/// Builds every level of the game in code. Register pairs each name in Names with a builder in
/// Host.Levels, and each builder creates GameObjects, adds components and sets their fields the way
/// a scene file would. Splash and Title first call Services, which makes the sound, input and
/// platform objects; Play and Titles start from CameraRig. Menus, the crate's parts, the apple, the
/// gnat's explosion and the spear are passed to Host.Prefab, so other code can use them as
/// templates. The helpers Box, Body, Id, Entry and Menu hold the setup shared by several levels.
/// </summary>
public static class Levels
{
	/// <summary>
	/// A level's index in this array is its number: Splash's loadLevel 1 is "Title", and the level
	/// menu's arguments "2", "3" and "4" are Intro, Level1 and Credits. The same array is handed to
	/// LevelManager, so reordering it renumbers every level.
	/// </summary>
	public static readonly string[] Names = { "SplashScreen", "Title", "Intro", "Level1", "Credits" };

	public static void Register ()
	{
		Host.Levels.Add (new KeyValuePair<string, System.Action> (Names[0], Splash));
		Host.Levels.Add (new KeyValuePair<string, System.Action> (Names[1], Title));
		Host.Levels.Add (new KeyValuePair<string, System.Action> (Names[2], Intro));
		Host.Levels.Add (new KeyValuePair<string, System.Action> (Names[3], Play));
		// Credits needs a lambda because Titles takes arguments; it plays credits.txt and then
		// loads the title level, while Intro plays titles.txt and then loads the next level.
		Host.Levels.Add (new KeyValuePair<string, System.Action> (Names[4], () => Titles ("credits.txt", bellafen.Titles.FantasticTitles.EndAction.LoadTitleLevel)));
	}

	// The services that live across the levels; a level that holds them again keeps the first ones.
	public static void Services ()
	{
		// The channels hang under SoundSystem as children, with Effect nested one level deeper,
		// inside Ingame.
		var sounds = new GameObject ("SoundSystem");
		sounds.AddComponent<SoundSystem> ();
		// the channels that the game's code names: the music, and the level's sounds (the effects among them)
		new GameObject ("Music").AddComponent<SoundChannel> ().transform.parent = sounds.transform;
		var ingame = new GameObject ("Ingame").AddComponent<SoundChannel> ();
		ingame.transform.parent = sounds.transform;
		new GameObject ("Effect").AddComponent<SoundChannel> ().transform.parent = ingame.transform;
		new GameObject ("Translations").AddComponent<Translations> ();

		var input = new GameObject ("Input");
		input.AddComponent<Switch> ();
		// The default preset maps axis 0 to walking (negative for left, positive for right) and
		// buttons 0, 1, 2 and 7 to jump, pick up, drop and the menu.
		var manager = input.AddComponent<InputManager> ();
		var preset = ScriptableObject.CreateInstance<GamepadMapping> ();
		preset.gamepadName = "Default";
		preset.mappings = new GamepadMapping.Mapping[] {
			new GamepadMapping.Mapping { type = GamepadMapping.InputType.AxisNegative, number = 0, action = InputManager.WalkLeft },
			new GamepadMapping.Mapping { type = GamepadMapping.InputType.AxisPositive, number = 0, action = InputManager.WalkRight },
			new GamepadMapping.Mapping { type = GamepadMapping.InputType.Button, number = 0, action = InputManager.Jump },
			new GamepadMapping.Mapping { type = GamepadMapping.InputType.Button, number = 1, action = InputManager.PickupUse },
			new GamepadMapping.Mapping { type = GamepadMapping.InputType.Button, number = 2, action = InputManager.DropShove },
			new GamepadMapping.Mapping { type = GamepadMapping.InputType.Button, number = 7, action = InputManager.MenuToggle },
		};
		// An empty array is given rather than leaving the field null.
		preset.displayNames = new GamepadMapping.DisplayName[0];
		manager.defaultPreset = preset;

		// Without their ids the platform services stay idle.
		var services = new GameObject ("_Services");
		services.AddComponent<AchievementManager> ();
		services.AddComponent<Steam> ();
		services.AddComponent<GOGGalaxy> ();
		services.AddComponent<UnityCloud> ();
		services.AddComponent<GameplayStats> ();
	}

	/// <summary>
	/// The rig carries FollowCamera, and its child is the tagged main camera with the listener and
	/// fader; the Camera component is added last and returned, though no caller here uses the
	/// return value.
	/// </summary>
	public static Camera CameraRig ()
	{
		var rig = new GameObject ("CameraRig");
		rig.AddComponent<FollowCamera> ();
		var camera = new GameObject ("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.parent = rig.transform;
		camera.AddComponent<AudioListener> ();
		camera.AddComponent<CameraFader> ();
		camera.AddComponent<CameraTransparencySortMode> ();
		return camera.AddComponent<Camera> ();
	}

	static void Splash ()
	{
		Services ();
		// The splash level builds a bare camera of its own, with no rig and no follow component.
		var camera = new GameObject ("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		camera.AddComponent<CameraFader> ();
		var splash = new GameObject ("Splash").AddComponent<SplashScreen> ();
		splash.loadLevel = 1;
		// After a one-second fade, level 1 ("Title") is loaded.
		splash.fadeTime = 1f;
	}

	static FantasticMenu.MenuEntry Entry (string text, MenuAction action, string argument = null)
	{
		// The argument stays null for actions that need none, such as Back or Quit.
		return new FantasticMenu.MenuEntry { text = text, action = action, argument = argument };
	}

	static T Menu<T> (string name, params FantasticMenu.MenuEntry[] entries) where T : FantasticMenu
	{
		var go = new GameObject (name);
		var menu = go.AddComponent<T> ();
		// a menu opens when it is enabled
		menu.enabled = false;
		// menuName is the GameObject's name, and the OpenMenu arguments "Options" and "Controls"
		// use that name to find the menu.
		menu.menuName = name;
		menu.entries = entries;
		menu.pause = false;
		Host.Prefab (go);
		return menu;
	}

	static void Title ()
	{
		Services ();
		var levels = new GameObject ("LevelManager").AddComponent<LevelManager> ();
		// The manager gets the same Names array, so level numbers agree everywhere.
		levels.levelNames = Names;
		levels.FeistVersion = "start";

		CameraRig ();
		var listener = new GameObject ("FollowListener");
		listener.AddComponent<AudioListener> ();
		listener.AddComponent<FollowListener> ();
		new GameObject ("ListenerPosition");
		var gui = new GameObject ("_GUI");
		gui.AddComponent<GuiController> ();
		gui.AddComponent<FantasticStatistics> ().showFPS = false;
		new GameObject ("Reference").AddComponent<Reference> ();

		// Each menu is built as a disabled prefab, and the manager below receives the four of them
		// as its "Base" set.
		var main = Menu<FantasticTitleMenu> ("Main",
			Entry ("Continue", MenuAction.LoadLevelLatest),
			Entry ("New Game", MenuAction.NewGame),
			Entry ("Levels", MenuAction.OpenMenuUnlocked, "2_Levels"),
			Entry ("Options", MenuAction.OpenMenu, "Options"),
			Entry ("Quit", MenuAction.Quit));
		main.titleTexture = new Texture2D (256, 128);
		main.titleTextureScale = 1f;
		main.titlePadding = 1f;
		main.titleStayDuration = 0.5f;
		main.titleLiftDuration = 0.5f;
		var select = Menu<FantasticMenu> ("Levels",
			Entry ("Intro", MenuAction.LoadLevelUnlocked, "2"),
			Entry ("Level 1", MenuAction.LoadLevelUnlocked, "3"),
			Entry ("Credits", MenuAction.LoadLevelUnlocked, "4"),
			Entry ("Back", MenuAction.Back));
		var options = Menu<FantasticMenu> ("Options",
			Entry ("Language", MenuAction.Language),
			Entry ("Quality", MenuAction.Quality),
			Entry ("Fullscreen", MenuAction.Fullscreen),
			Entry ("Resolution", MenuAction.Resolution),
			Entry ("Controls", MenuAction.OpenMenu, "Controls"),
			Entry ("Back", MenuAction.Back));
		var controls = Menu<FantasticMenu> ("Controls",
			Entry ("Walk", MenuAction.Input, "Keyboard_Walk"),
			Entry ("Jump", MenuAction.Input, "Keyboard_Jump"),
			Entry ("Pick up", MenuAction.Input, "Keyboard_PickupUse"),
			Entry ("Drop", MenuAction.Input, "Keyboard_DropShove"),
			Entry ("Reset", MenuAction.ResetInput),
			Entry ("Back", MenuAction.Back));

		var menus = new GameObject ("Menus").AddComponent<FantasticMenuManager> ();
		menus.menuSets = new FantasticMenuManager.MenuSet[] {
			new FantasticMenuManager.MenuSet { setName = "Base", menuPrefabs = new FantasticMenu[] { main, select, options, controls } },
			new FantasticMenuManager.MenuSet { setName = "Release", menuPrefabs = new FantasticMenu[0] },
		};
		// The empty "Release" set is the default, and "Main" is the menu this scene opens; the key
		// "default" also points to "Main".
		menus.defaultSet = "Release";
		menus.sceneMenu = "Main";
		menus.keys = new FantasticMenuManager.MenuKeyConfig[] {
			new FantasticMenuManager.MenuKeyConfig { key = "default", menu = "Main" },
		};
		// the menu's sounds by MenuEvent, each a blank placeholder clip of a fifth of a second
		foreach (var name in System.Enum.GetNames (typeof(MenuEvent))) {
			// One Sound component is added per MenuEvent name, and the enum name doubles as the
			// sound's name.
			var sound = menus.gameObject.AddComponent<Sound> ();
			sound.soundName = name;
			// The clip has 8820 samples, mono, at 44100 Hz (8820 / 44100 = 0.2 s), and is not
			// streamed.
			sound.sound.items.Add (new SoundDef.SoundItem { clip = AudioClip.Create ("menu " + name, 8820, 1, 44100, false) });
		}
	}

	static void Intro ()
	{
		// Intro adds a CutsceneManager before building its titles.
		new GameObject ("CutsceneManager").AddComponent<CutsceneManager> ();
		Titles ("titles.txt", bellafen.Titles.FantasticTitles.EndAction.LoadNextLevel);
	}

	// A level of titles: the script in the data folder plays, then the level ends as onEnd says.
	static void Titles (string script, bellafen.Titles.FantasticTitles.EndAction onEnd)
	{
		CameraRig ();
		var titles = new GameObject ("Titles").AddComponent<bellafen.Titles.FantasticTitles> ();
		// The script is read from disk while the level is built, so File.ReadAllText throws if the
		// file is not in Host.DataFolder.
		titles.script = new TextAsset (File.ReadAllText (Path.Combine (Host.DataFolder, script)));
		titles.playOnStart = true;
		titles.onEnd = onEnd;
	}

	// An identity as a scene file sets it, in its serialized field: the index takes the object in once, when it is enabled.
	static void Id (GameObject go, string identity)
	{
		// The private field is found by its name through reflection and set on the new component;
		// if the field were renamed, GetField would return null and the call would throw.
		typeof(Identity).GetField ("identity", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (go.AddComponent<Identity> (), identity);
	}

	static GameObject Box (string name, Vector3 position, Vector3 size, bool body = false, bool trigger = false)
	{
		var go = new GameObject (name);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider> ();
		// The size is in local units about the object's position, which is the box's center.
		box.size = size;
		box.isTrigger = trigger;
		if (body)
			go.AddComponent<Rigidbody> ();
		return go;
	}

	// A creature's body: it stands upright and stays in the level's plane.
	static GameObject Body (string name, Vector3 position, float yaw, string identity)
	{
		// Bodies are 1 by 2 by 1 boxes, and the yaw sets their facing: the player's 90 turns
		// forward (+z) toward +x, and the creature's 270 toward -x, so the creature at x 12 faces
		// the player at x 0.
		var go = Box (name, position, new Vector3 (1, 2, 1), true);
		go.transform.eulerAngles = new Vector3 (0, yaw, 0);
		go.rigidbody.drag = 5;
		// Freezing rotation keeps the body upright, and freezing Z keeps it on the plane z = 0.
		go.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		Id (go, identity);
		go.AddComponent<WightCore> ();
		go.AddComponent<CollisionGroundingSensor> ();
		var hurt = go.AddComponent<HurtBehaviour> ();
		// A single hurt config is given, for punches, with modifier -1.
		hurt.hurts = new[] { new HurtBehaviour.HurtConfig { type = HurtType.Punch, modifier = -1 } };
		go.AddComponent<TurnAction> ();
		// Only the punch is put on the Action channel; TurnAction keeps its default channels.
		go.AddComponent<PunchAction> ().channels = WightChannelType.Action;
		return go;
	}

	/// The player's character: walks, turns, jumps, punches, picks up and drops on the game's input.
	public static GameObject Player (Vector3 position)
	{
		var player = Body ("Player", position, 90, "Player");
		var hitpoints = player.AddComponent<HitpointsConfig> ();
		// The player gets 9 hitpoints, the creature's default, but no divisions, so nothing here
		// calls an action when they run out.
		hitpoints.hitpoints = 9;
		player.AddComponent<WalkAction> ();
		player.AddComponent<JumpAction> ();
		// "find" hands the nearest small thing on to "pickup"; once it is held, "shove" drops it instead of punching
		var find = player.AddComponent<FindAction> ();
		find.type = "find";
		// Only things with the "Small" relation are searched for.
		find.searchRelations = new[] { "Small" };
		player.AddComponent<PickupAction> ().channels = WightChannelType.Action;
		player.AddComponent<DropAction> ().channels = WightChannelType.Action;
		var shove = player.AddComponent<BranchDecision> ();
		shove.type = "shove";
		shove.defaultAction = "punch";
		shove.branchAction = "drop";
		// "shove" runs "punch" by default, or "drop" once the branch is set; resetAfterBranch is
		// turned on.
		shove.resetAfterBranch = true;
		var control = player.AddComponent<ControlBehavior> ();
		control.moveAction = "walk";
		control.inputs = new[] {
			new ControlBehavior.ActionInputMapping { inputName = InputName.Jump, action = "jump" },
			new ControlBehavior.ActionInputMapping { inputName = InputName.PickupUse, action = "find pickup shove:branch" },
			new ControlBehavior.ActionInputMapping { inputName = InputName.DropShove, action = "shove" },
		};
		var slot = new GameObject ("CenterPickupSlot");
		slot.transform.parent = player.transform;
		// The slot is a child that sits 0.5 up and 0.7 forward of the body's center, in the body's
		// own axes.
		slot.transform.localPosition = new Vector3 (0, 0.5f, 0.7f);
		return player;
	}

	/// A creature that fights the player and dies when its hitpoints run out.
	public static GameObject Creature (Vector3 position, int hitpoints = 9)
	{
		var creature = Body ("Creature", position, 270, "NPC");
		var config = creature.AddComponent<HitpointsConfig> ();
		config.hitpoints = hitpoints;
		// The one division, at 0 hitpoints, calls "die", which is the type of the DieAction added
		// next.
		config.divisions = new[] { new HitpointsHelper.Division { hitpoints = 0, action = "die" } };
		creature.AddComponent<DieAction> ();
		var combat = creature.AddComponent<CombatBehavior> ();
		// The relation "Player" matches the identity that Body gives the player, and "punch" is
		// the PunchAction every body has.
		combat.relation = "Player";
		combat.punches = new[] { "punch" };
		return creature;
	}

	static void Play ()
	{
		// Play does not call Services, so it uses the objects that an earlier level created.
		CameraRig ();
		new GameObject ("Reference").AddComponent<Reference> ();
		new GameObject ("_WightGlobal").AddComponent<WightGlobal> ();
		var ground = Box ("Ground", new Vector3 (20, -0.5f, 0), new Vector3 (100, 1, 10));
		Id (ground, "Ground");
		new GameObject ("Entrance").AddComponent<LevelEntrance> ().transform.position = new Vector3 (0, 1, 0);
		// the level's exit, left past the jump pad: the player in it wins the game, which loads the ending
		var win = Player (new Vector3 (0, 1, 0)).AddComponent<GlobalEventAction> ();
		win.type = "win";
		win.globalEvent = GlobalEventTypes.GameWon;
		var exit = Box ("Exit", new Vector3 (-26, 1, 0), new Vector3 (2, 4, 2), trigger: true);
		exit.AddComponent<GameWonLevelLoad> ();
		var reached = exit.AddComponent<ColliderCause> ();
		// The exit fires when the player enters its trigger; the message effect then sends
		// "ExecuteAction" with "win".
		reached.triggerOnEnter = reached.playerActuator = true;
		var say = exit.AddComponent<MessageEffect> ();
		say.messageName = "ExecuteAction";
		say.messageArgument = "win";
		reached.effects = new[] { exit.AddComponent<Effects> () };
		// This indexes the first group of the new Effects, so it relies on Effects starting out
		// with at least one group.
		reached.effects[0].groups[0].effects = new Effect[] { say };
		Creature (new Vector3 (12, 1, 0));

		// 003: a crate that breaks when hurt, a trigger that frees a rock, a jump pad and a gnat
		var parts = Host.Prefab (Box ("CrateParts", Vector3.zero, Vector3.one * 0.5f, true));
		parts.AddComponent<CrateDestroyed> ();
		var apple = Host.Prefab (Box ("Apple", Vector3.zero, Vector3.one * 0.3f, true));
		Id (apple, "Fruit");
		apple.AddComponent<StrangeObject> ();
		// The crate sits at x 5, between the player's start (0) and the creature (12), and holds
		// the apple prefab as its content.
		var crate = Box ("Crate", new Vector3 (5, 0.5f, 0), Vector3.one, true);
		Id (crate, "Crate");
		var breaking = crate.AddComponent<Crate> ();
		breaking.crateDestroyed = parts;
		breaking.content = apple;
		var rock = Box ("Rock", new Vector3 (-6, 4, 0), Vector3.one, true);
		// The rock stays kinematic until the zone below, which fires only once, activates its
		// physics.
		rock.rigidbody.isKinematic = true;
		var zone = Box ("RockTrigger", new Vector3 (-6, 1, 0), new Vector3 (2, 2, 2), trigger: true).AddComponent<AdvancedTrigger> ();
		zone.playerActuator = true;
		zone.targets = new[] { rock };
		zone.activatePhysics = true;
		zone.triggerOnlyOnce = true;
		Box ("JumpPad", new Vector3 (-12, 0.25f, 0), new Vector3 (2, 0.5f, 2), trigger: true).AddComponent<TrampolineJumpForce> ();
		var gnat = Box ("Gnat", new Vector3 (8, 6, 0), Vector3.one * 0.5f, true);
		// With gravity off, the gnat hovers at height 6 until its own script moves it.
		gnat.rigidbody.useGravity = false;
		// the body's mass is the default, 1, so the dive's thrusts (impalepower * deltaTime) move it; the arming sound is a blank placeholder clip
		gnat.AddComponent<AudioSource> ().clip = AudioClip.Create ("gnat arming", 8820, 1, 44100, false);
		var fur = new GameObject ("fur");
		fur.transform.parent = gnat.transform;
		fur.AddComponent<AudioSource> ();
		var gnatScript = gnat.AddComponent<Gnat> ();
		// Both fur fields point to the same child object.
		gnatScript.fur = gnatScript.fur2 = fur;
		// its explosion is a blank placeholder prefab
		gnatScript.explosion2 = Host.Prefab (new GameObject ("GnatExplosion"));

		// 004: a trampoline, and a plate whose cause sets off a spear trap and a boulder
		var trampoline = new GameObject ("Trampoline");
		trampoline.transform.position = new Vector3 (20, 0, 0);
		var squash = new GameObject ("SquashHelper");
		squash.transform.parent = trampoline.transform;
		squash.transform.localPosition = Vector3.zero;
		new GameObject ("Visual").transform.parent = squash.transform;
		var bouncer = new GameObject ("Bouncer");
		bouncer.transform.parent = trampoline.transform;
		bouncer.transform.localPosition = Vector3.zero;
		var sphere = bouncer.AddComponent<SphereCollider> ();
		sphere.radius = 1f;
		sphere.isTrigger = true;
		// A single bounce config with an empty relation, threshold 0, factor 1.5 and a range of 5
		// to 20.
		bouncer.AddComponent<Trampoline> ().bounces = new[] {
			new Trampoline.BounceConfig { relation = "", threshold = 0, factor = 1.5f, range = new Range (5, 20) }
		};

		var spear = new GameObject ("Spear");
		spear.AddComponent<RaySpear> ();
		Host.Prefab (spear);
		var trap = new GameObject ("SpearTrap").AddComponent<SpearTrap> ();
		trap.transform.position = new Vector3 (30, 0, 0);
		trap.spear = spear;
		var locations = new List<Transform> ();
		for (var i = -1; i <= 1; i++) {
			var location = new GameObject ("SpearLocation").transform;
			location.parent = trap.transform;
			// The three spear locations sit at local x -1, 0 and 1, 0.5 up, which puts them at
			// world x 29, 30 and 31 under a trap at x 30.
			location.localPosition = new Vector3 (i, 0.5f, 0);
			locations.Add (location);
		}
		trap.spearLocations = locations.ToArray ();
		var boulder = new GameObject ("Boulder");
		boulder.transform.position = new Vector3 (36, 1.5f, 0);
		boulder.AddComponent<SphereCollider> ().radius = 1f;
		boulder.AddComponent<Rigidbody> ().isKinematic = true;
		var rolling = boulder.AddComponent<Boulder> ();
		// The boulder rests at x 36, and the force of -12 along x sends it back toward the trap
		// and the plate.
		rolling.activationForce = new Vector3 (-12, 0, 0);
		rolling.activationTorque = 5;

		var plate = Box ("PressurePlate", new Vector3 (26, 0.5f, 0), new Vector3 (2, 1, 2), trigger: true);
		var cause = plate.AddComponent<ColliderCause> ();
		cause.triggerOnEnter = true;
		var effects = new GameObject ("TrapEffects");
		var trapEffects = effects.AddComponent<Effects> ();
		var message = effects.AddComponent<MessageEffect> ();
		message.messageName = "Activate";
		trapEffects.targetsType = Effects.TargetsType.Targets;
		trapEffects.targets = new[] { trap.gameObject, boulder };
		// The message "Activate" goes to the trap and the boulder, with a start delay of 0.5 s and
		// 0.25 s between effects.
		trapEffects.groups = new[] { new Effects.Group { startDelay = 0.5f, inbetweenDelay = 0.25f, effects = new Effect[] { message } } };
		var lamp = new GameObject ("Lamp");
		var lampEffects = lamp.AddComponent<Effects> ();
		var off = lamp.AddComponent<EnableEffect> ();
		off.action = EnableEffect.Action.Disable;
		lampEffects.targetsType = Effects.TargetsType.Self;
		// The lamp targets itself, and its only effect disables it one second after the cause
		// fires.
		lampEffects.groups = new[] { new Effects.Group { startDelay = 1f, effects = new Effect[] { off } } };
		// A single enter on the plate starts both sets of effects, the traps' and the lamp's.
		cause.effects = new[] { trapEffects, lampEffects };
	}
}
