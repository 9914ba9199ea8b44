/*
 * Keeps one current state for a Unity component and forwards Unity's frame, physics, trigger and
 * collision messages to that state's handlers. A State is a set of optional delegates, built by
 * hand or by reflection from an object's methods. Transition checks the new state's CanEnter
 * guard, runs the old state's Exit and then the new state's Enter. A state's identity rests only
 * on its Name, so two States with the same name but different handlers count as one state.
 */
using UnityEngine;
using System;
using System.Linq;

public class StateMachine : MonoBehaviour {
    /// <summary>
    /// Any delegate here may be null. Each call site checks for null before invoking, so unset
    /// handlers are skipped.
    /// </summary>
    public struct State : IEquatable<State> {
        public string              Name;
        public Func<bool>          CanEnter;
        public Action              Enter;
        public Action              Exit;
        public Action              Update;
        public Action              FixedUpdate;
        public Action<Collider>    TriggerEnter;
        public Action<Collider>    TriggerStay;
        public Action<Collider>    TriggerExit;
        public Action<Collision>   CollisionEnter;
        public Action<Collision>   CollisionStay;
        public Action<Collision>   CollisionExit;

        public override bool Equals(object obj) {
            if (!(obj is State))
                return false;

            return Equals((State)obj);
        }

        public bool Equals(State other) {
            // Compares names only. Two default States, both with null names, are therefore equal.
            return Name == other.Name;
        }

        public override int GetHashCode() {
            // Throws when Name is null, so a nameless State can't be hashed, for example as a
            // dictionary key.
            return Name.GetHashCode();
        }

        public static bool operator == (State input1, State input2) {
            return input1.Equals(input2);
        }

        public static bool operator != (State input1, State input2) {
            return !input1.Equals(input2);
        }
    }


    // Creates a state from a declared object instance.
    // Used values should be (bool)CanEnter(), (void)Enter(), (void)Exit(), (void)Update(), (void)FixedUpdate(),
    // (void)TriggerEnter(Collider), (void)TriggerStay(Collider), (void)TriggerExit(Collider),
    // (void)CollisionEnter(Collision), (void)CollisionStay(Collision), (void)CollisionExit(Collision)
    public static State ObjectToState(string name, object target) {
        return new State {
            Name              = name,
            CanEnter          = DelegateFromObject<Func<bool>>("CanEnter", target),
            Enter             = DelegateFromObject<Action>("Enter", target),
            Exit              = DelegateFromObject<Action>("Exit", target),
            Update            = DelegateFromObject<Action>("Update", target),
            FixedUpdate       = DelegateFromObject<Action>("FixedUpdate", target),
            TriggerEnter      = DelegateFromObject<Action<Collider>>("TriggerEnter", target),
            TriggerStay       = DelegateFromObject<Action<Collider>>("TriggerStay", target),
            TriggerExit       = DelegateFromObject<Action<Collider>>("TriggerExit", target),
            CollisionEnter    = DelegateFromObject<Action<Collision>>("CollisionEnter", target),
            CollisionStay     = DelegateFromObject<Action<Collision>>("CollisionStay", target),
            CollisionExit     = DelegateFromObject<Action<Collision>>("CollisionExit", target)
        };
    }

    private static T DelegateFromObject<T>(string name, object target) where T : class {
        // Because throwOnBindFailure is false, a missing method, or one with a different
        // signature, gives null instead of an exception, and that handler stays unset. Only an
        // instance method on target whose name matches exactly, with case, can bind.
        return Delegate.CreateDelegate(typeof(T), target, name, false, false) as T;
    }

    /// <summary>
    /// Starts as the default State, with a null name and no delegates. The first transition to a
    /// named state therefore has no Exit to run.
    /// </summary>
    public State                CurrentState { get; private set; }

    // Attempt to transition to a state.
    // This will succeed unless the state is the same, or CanEnter() returns false.
    public bool Transition(State newState) {
        // The static object.Equals boxes both values and reaches State.Equals, so a state named
        // like the current one is rejected. For example, Transition(default) at start returns
        // false.
        if (Equals(newState, CurrentState))
            return false;

        // All returns true on an empty sequence, so entry is allowed if no results are collected.
        if (newState.CanEnter != null) {
            // only allow if all return true
            if (!newState.CanEnter.InvokeAndCollect().All(r => r))
                return false;
        }

        // Exit runs while CurrentState is still the old state. Enter runs after the reassignment,
        // so code inside Enter already sees the new state as current.
        if (CurrentState.Exit != null)
            CurrentState.Exit();

        CurrentState = newState;
        if (CurrentState.Enter != null)
            CurrentState.Enter();

        return true;
    }

    /// <summary>
    /// Unity calls this and the message methods below it. Each one only forwards to the current
    /// state's matching handler, if that handler is set.
    /// </summary>
    void Update() {
        if (CurrentState.Update != null)
            CurrentState.Update();
    }

    void FixedUpdate() {
        if (CurrentState.FixedUpdate != null)
            CurrentState.FixedUpdate();
    }

    void OnTriggerEnter(Collider other) {
        if (CurrentState.TriggerEnter != null)
            CurrentState.TriggerEnter(other);
    }

    void OnTriggerStay(Collider other) {
        if (CurrentState.TriggerStay != null)
            CurrentState.TriggerStay(other);
    }

    void OnTriggerExit(Collider other) {
        if (CurrentState.TriggerExit != null)
            CurrentState.TriggerExit(other);
    }

    void OnCollisionEnter(Collision collision) {
        if (CurrentState.CollisionEnter != null)
            CurrentState.CollisionEnter(collision);
    }

    void OnCollisionStay(Collision collision) {
        if (CurrentState.CollisionStay != null)
            CurrentState.CollisionStay(collision);
    }

    void OnCollisionExit(Collision collision) {
        if (CurrentState.CollisionExit != null)
            CurrentState.CollisionExit(collision);
    }
}
