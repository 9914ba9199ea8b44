/*
 * Runs the critter as a state machine whose states are sibling BansheeMarioState components, with
 * at most one enabled at a time. SetState swaps states by calling ExitState on the old one and
 * EnterState on the new one. Update advances the active state's stateTime, which the states read
 * for their own timeouts. Hurt, pickup, drop and game-won events all go through SetState, and a
 * coroutine keeps refreshing randomForce for states to add to their movement.
 */
using UnityEngine;
using System.Collections;

public class BansheeMario : Critter
{
	
	public override HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
	{
		
		if(invincibleTimer > Time.time)
			return HurtResponse.None;
		
		// Any hurt that arrives after the invincibility window first forces the normal state, even
		// when the hurt is then ignored.
		SetState<BansheeMarioNormal>();
		
		if(type == (HurtType.Collected | HurtType.Shove))
			return HurtResponse.None;
		
		// hitpoints starts at 1, so the first counted hit takes it to 0 and ends the critter.
		hitpoints--;
		if(hitpoints < 1)
		{
			SetState<BansheeMarioGameOver>();
			return HurtResponse.Die | HurtResponse.PlaySound | HurtResponse.RemoveCollider;
		}
			
		return HurtResponse.Interrupt;
	}
	
	public Vector3 randomForce {
		get;
		private set;
	}
	
	[HideInInspector]
	public SoundCollection sounds;
	[HideInInspector]
	public bool started;
	
	// States
	private BansheeMarioState state;
	private string originalName;
	private float invincibleTimer;
	
	public float invincibleTime = 0.2f;
	public float randomForceInterval = 0.2f;
	private int hitpoints = 1;
	
	protected void Start()
	{
		if(started) return;
		
		// Initialize States
		originalName = name;
		
		// sound
		sounds = new SoundCollection (this);
		
		invincibleTimer = Time.time + invincibleTime;
		StartCoroutine(UpdateRandomForce());
		// Every state component starts disabled, so only the one that SetState enables runs its
		// Update and FixedUpdate.
		foreach(var s in GetComponents<BansheeMarioState>())
		{
			s.enabled = false;
		}
		
		SetState<BansheeMarioNormal>();
		
		started = true;
	}
	
	protected void Update()
	{
		if(state)
			state.stateTime += Time.deltaTime;
	}
	
	void OnPickup()
	{
		SetState<BansheeMarioTaken>();
	}
	
	void OnDrop()
	{
		SetState<BansheeMarioDropped>();
	}
	
	protected override void OnGameWon()
	{
		SetState<BansheeMarioGameOver>();
	}
	
	public T GetState<T>() where T : BansheeMarioState
	{
		return GetComponent<T>();
	}
	
	public void SetState<T>() where T : BansheeMarioState
	{
		print("Set State " + typeof(T));
		BansheeMarioState newState = GetComponent<T>();
		
		// Same state
		if (newState == state)
			return;
		
		if(newState == null)
		{
			Debug.LogError(newState + " missing");
		}
		
		// Exit the current state if there is one
		if (state)
		{
			state.enabled = false;
			state.ExitState(newState);
		}
		
		// Do the state change
		var oldState = state;
		state = newState;
		
		// Enter the current state if there is one
		if (state) {
			state.stateTime = 0f;
			state.EnterState(oldState);
			state.enabled = true;
		}
		
		if(newState) {
			// Renames the object to originalName followed by the active state's type in brackets,
			// so the current state shows in the scene hierarchy.
			name = string.Format("{0} ({1})", originalName, state.GetType().Name);
		}else{
			name = originalName;
		}
	}
	
	private IEnumerator UpdateRandomForce()
	{
		while(true)
		{
			Vector3 rf = Vector3.zero;
			rf.x = Random.Range(-1f,1f);
			rf.y = Random.Range(0.2f, 1);
			randomForce = rf;
			yield return new WaitForSeconds(randomForceInterval);
		}
	}
}
