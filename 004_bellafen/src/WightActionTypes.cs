using UnityEngine;

/// <summary>
/// Names of the action commands that characters understand.
/// </summary>
public static class WightActionTypes {

	// special actions
	
	// put character into stand position (standing, idle, may not move)
	public const string STAND = "stand";
	
	// turn character to face a gameobject
	public const string TURN = "turn";
	
	// move into a direction on the ground
	public const string WALK = "walk";
	
	// move into a direction in the air
	public const string FLY = "fly";
	
	// move into a direction off of the ground
	public const string JUMP = "jump";

	// put character into idle (do nothing)
	public const string IDLE = "idle";
	
	// put character into empty (do nothing, allow overriding by all actions)
	public const string EMPTY = "empty";
	
	// characters are not reacting to stimuli, entering intermissions
	public const string INTERMISSION = "intermission";

	// hurt characters to death
	public const string HURTMENOW = "hurtmenow";
	
	// hit target from direction provided
	public const string PUNCH = "punch";
	
	// hit target with weapon that is equipped
	public const string TIMEDPUNCH = "timedpunch";
	
	// shoot target from direction provided
	public const string SHOOT = "shoot";
	
	// pick up first item facing the wight entity
	public const string PICKUP = "pickup";

	// hold an item overhead
	public const string CARRY = "carry";
	
	// throw item held, only functional in conjunction with "carry" - normal throw otherwise
	public const string THROW = "throw";
	
	// drop currently held item
	public const string DROP = "drop";
	
	// knock out WightCharacter
	public const string KNOCKOUT = "knockout";
	
	// kill WightCharacter
	public const string DIE = "die";

	// eat item
	public const string EAT = "eat";

	// can see
	public const string SEE = "see";

	// actions that are used to construct other actions
	private static readonly string[] conceptualActions = new string[] { "see" };

	// returns true if the action is possible wightentity-animation-wise
	public static bool IsConcrete(string action) {
		// Actions listed in conceptualActions, only "see" for now, have no animation of their own;
		// the comparison is case sensitive.
		return System.Array.IndexOf(conceptualActions, action) == -1;
	}
}
