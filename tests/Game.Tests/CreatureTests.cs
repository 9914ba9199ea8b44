using UnityEngine;
using Xunit;

/// The player's character and a creature as the start's play level builds them.
public class CreatureTests : HostFixture
{
	GameObject player, creature;

	void Scene (Vector3 playerAt, Vector3 creatureAt, int creatureHitpoints = 9)
	{
		Host.Build (() => {
			InputBoard ();
			new GameObject ("_WightGlobal").AddComponent<WightGlobal> ();
			var ground = new GameObject ("Ground");
			ground.transform.position = new Vector3 (0, -0.5f, 0);
			ground.AddComponent<BoxCollider> ().size = new Vector3 (200, 1, 10);
			ground.AddComponent<Identity> ().Id = "Ground";
			player = Levels.Player (playerAt);
			creature = Levels.Creature (creatureAt, creatureHitpoints);
		});
		Host.Run (5);
	}

	static void Hold (KeyCode key, int frames)
	{
		Input.Press (key);
		Host.Run (frames);
		Input.Release (key);
	}

	[Fact]
	public void ThePlayerWalksTurnsAndJumpsOnItsInput ()
	{
		Scene (Vector3.up, new Vector3 (40, 1, 0));
		Hold (KeyCode.RightArrow, 20);
		var x = player.transform.position.x;
		Assert.True (x > 2f);
		Assert.Equal (90f, player.transform.eulerAngles.y, 0);
		Hold (KeyCode.LeftArrow, 40);
		Assert.Equal (270f, player.transform.eulerAngles.y, 0);
		Assert.True (player.transform.position.x < x);
		Host.Run (20);
		Input.Press (KeyCode.UpArrow);
		var highest = 0f;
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
		Scene (new Vector3 (5.6f, 1, 0), new Vector3 (6.6f, 1, 0));
		var punch = player.GetComponent<WightCore> ().ExecuteAction ("punch");
		Host.Run (40);
		Assert.Equal (WightActionState.Completed, punch.State);
		Assert.Equal (8, creature.GetComponent<WightCore> ().Hitpoints);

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
		stone.transform.position = new Vector3 (-2, 0.5f, 0);
		stone.AddComponent<Rigidbody> ();
		stone.AddComponent<BoxCollider> ().size = Vector3.one * 0.5f;
		stone.AddComponent<Identity> ().Id = "Stone";
		stone.AddComponent<StrangeObject> ();
		Host.Run (2);
		var core = player.GetComponent<WightCore> ();
		core.ExecuteAction ("pickup", stone);
		Host.Run (70);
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
		var wait = core.ExecuteAction ("wait:1");
		Assert.IsType<WaitAction.WaitActionContext> (wait);
		Host.Run (50);
		Assert.True (wait.IsExecuting);
		Host.Run (15);
		Assert.Equal (WightActionState.Completed, wait.State);
		Assert.Null (core.ExecuteAction ("wait:x"));
	}

	[Fact]
	public void AChainRunsItsPartsInOrder ()
	{
		Scene (new Vector3 (5.6f, 1, 0), new Vector3 (6.6f, 1, 0));
		var core = player.GetComponent<WightCore> ();
		var chain = core.ExecuteAction ("wait:0.5 punch");
		Assert.IsType<MetaWightActionContext> (chain);
		Host.Run (20);
		Assert.Equal (9, creature.GetComponent<WightCore> ().Hitpoints);
		Host.Run (60);
		Assert.Equal (8, creature.GetComponent<WightCore> ().Hitpoints);
		Assert.Equal (WightActionState.Completed, chain.State);
	}
}
