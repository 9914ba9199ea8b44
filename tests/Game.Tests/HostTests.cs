/*
 * Checks the game's runtime helpers on Host. StateMachine accepts or refuses transitions by asking
 * the state's CanEnter, calls Enter and Exit, and calls only the current state's Update each
 * frame. Koroutine runs a routine with waits and then a completion callback, and stops a named
 * routine. A trigger zone turns a hinge motor on, and a fast collision swaps a crate for its
 * debris.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HostTests : HostFixture
{
	/// <summary>
	/// A plain object turned into a state through StateMachine.ObjectToState: allowed is what
	/// CanEnter answers, the log records Enter and Exit, and updates counts Update calls.
	/// </summary>
	class Walker
	{
		public readonly List<string> log = new List<string> ();
		public bool allowed = true;
		public int updates;

		public bool CanEnter () { return allowed; }
		public void Enter () { log.Add ("enter"); }
		public void Exit () { log.Add ("exit"); }
		public void Update () { updates++; }
	}

	[Fact]
	public void StateMachineTransitionsAndRunsTheStateFromUpdate ()
	{
		var machine = new GameObject ("creature").AddComponent<StateMachine> ();
		var idle = new Walker ();
		var walk = new Walker { allowed = false };
		Assert.True (machine.Transition (StateMachine.ObjectToState ("idle", idle)));
		// A transition to the state that is already current returns false.
		Assert.False (machine.Transition (StateMachine.ObjectToState ("idle", idle)));
		// walk's CanEnter answers false, so the machine stays in idle.
		Assert.False (machine.Transition (StateMachine.ObjectToState ("walk", walk)));
		Host.Run (3);
		Assert.Equal (3, idle.updates);
		walk.allowed = true;
		Assert.True (machine.Transition (StateMachine.ObjectToState ("walk", walk)));
		Host.Run (2);
		Assert.Equal (new[] { "enter", "exit" }, idle.log);
		// idle's count stays at 3 after the switch, so only the current state is updated.
		Assert.Equal (3, idle.updates);
		Assert.Equal (2, walk.updates);
	}

	/// <summary>
	/// Records the frame number, then waits 0.1 seconds, three times over.
	/// </summary>
	static IEnumerator Count (List<int> seen)
	{
		for (var i = 0; i < 3; i++) {
			seen.Add (Time.frameCount);
			yield return new WaitForSeconds (0.1f);
		}
	}

	[Fact]
	public void KoroutineRunsANestedRoutineThenItsCompletionAndStopsById ()
	{
		var owner = new GameObject ("owner").AddComponent<MonoBehaviour> ();
		var seen = new List<int> ();
		var done = false;
		Koroutine.Start (owner, Count (seen), () => done = true);
		Host.Run (30);
		Assert.Equal (3, seen.Count);
		// The 0.1-second wait keeps two records at least six frames apart.
		Assert.True (seen[1] - seen[0] >= 6);
		Assert.True (done);

		var stopped = new List<int> ();
		Koroutine.Start (owner, Count (stopped), "count");
		Assert.True (Koroutine.IsRunning (owner, "count"));
		Koroutine.Stop (owner, "count");
		Host.Run (30);
		// One record means the routine ran up to its first wait at Start, and Stop kept it from
		// running further.
		Assert.Single (stopped);
	}

	[Fact]
	public void ATriggerSwitchesAHingeMotorByMessage ()
	{
		GameObject wheel = null;
		Host.Build (() => {
			wheel = new GameObject ("wheel");
			wheel.AddComponent<HingeJoint> ();
			wheel.GetComponent<Rigidbody> ().useGravity = false;
			var m = wheel.AddComponent<motor> ();
			// The motor fields are used as named; the values set here are the ones checked once
			// the motor is on.
			m.motorBeiAn = true;
			m.motorgeschwindigkeitAn = 90;
			m.motorkraftAn = 50;
			var zone = Box ("zone", new Vector3 (0, 0, 0), trigger: true);
			zone.AddComponent<triggerAnAus> ().ziele = new[] { wheel };
			// The stone falls onto the trigger zone at the origin, and that is what turns the
			// motor on.
			Box ("stone", new Vector3 (0, 3, 0), body: true);
		});
		var hinge = wheel.GetComponent<HingeJoint> ();
		Host.Run (2);
		// Two frames in, the stone has not reached the zone yet.
		Assert.False (hinge.useMotor);
		Host.Run (60);
		Assert.True (hinge.useMotor);
		Assert.Equal (90f, hinge.motor.targetVelocity);
	}

	[Fact]
	public void AFastCollisionDestroysTheCrateAndPutsItsDebrisInItsPlace ()
	{
		GameObject crate = null;
		Host.Build (() => {
			Box ("ground", new Vector3 (0, -0.5f, 0)).transform.localScale = new Vector3 (20, 1, 20);
			var debris = Box ("debris", Vector3.zero, body: true);
			Host.Prefab (debris);
			// Dropped from a height of 30, the crate hits the ground well above minForce.
			crate = Box ("crate", new Vector3 (0, 30, 0), body: true);
			var breaker = crate.AddComponent<DestroyOnCollision> ();
			breaker.instantiateObject = debris;
			breaker.minForce = 5f;
		});
		Host.Run (200);
		Assert.True (crate == null);
		var piece = GameObject.Find ("debris(Clone)");
		Assert.NotNull (piece);
		// The debris copy appears near the ground where the crate broke, not up at its starting
		// height.
		Assert.True (piece.transform.position.y < 5f);
	}
}
