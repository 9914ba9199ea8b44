using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// [ KOROUTINE ]
/// A flexible Coroutine-System that can be
/// controlled outside of the executing-Object
/// itself and restarted without the need of 
/// StopCoroutine(). Additionally nested
/// routines are now possible.
/// 
public static class Koroutine {
    /// <summary>
    /// Keyed by BindIdToTarget, and each value holds the routine weakly. An entry left by a routine
    /// stopped outside this class lasts until the routine object is collected. Null until the first
    /// start with an id.
    /// </summary>
    static Dictionary<string, WeakReference> koroutines;
    static List<string> toRemove;

    /// [START KOROUTINE]
    /// Starts a Koroutine without Id/Key and hence
    /// cannot be modified anymore nor overwritten.
    /// 
    /// EXAMPLE:
    ///   Koroutine.Start(this, doStuff());
    /// 
    public static Coroutine Start(MonoBehaviour target, IEnumerator routine) {
        // No id means no entry, so Stop and IsRunning cannot reach this routine.
        return target.StartCoroutine(Wrapper(routine));
    }

    /// [START KOROUTINE]
    /// Starts a Koroutine without Id/Key and hence
    /// cannot be modified anymore nor overwritten.
    /// 
    /// Alternatively, a condition can be added (by passing 
    /// a function), which returns false if the koroutine 
    /// should stop.
    /// 
    /// EXAMPLE:
    ///   int index = 0;
    ///   Koroutine.Start(this, doStuff(), () => index < 3);
    /// 
    public static Coroutine Start(MonoBehaviour target, IEnumerator routine, Func<bool> condition) {
        return target.StartCoroutine(Wrapper(routine, condition));
    }

    /// [START KOROUTINE]
    /// Starts a Koroutine without Id/Key and hence
    /// cannot be modified anymore nor overwritten.
    /// 
    /// Alternatively, an onComplete action can be passed which
    /// is invoked after the routine finished.
    /// 
    /// EXAMPLE:
    ///   Koroutine.Start(this, doStuff(), () => Debug.Log("done!"));
    /// 
    public static Coroutine Start(MonoBehaviour target, IEnumerator routine, Action onComplete) {
        // The routine and callback become a two-item sequence. The routine runs as a nested
        // subroutine, then onComplete is met as an Action and invoked in the same frame the
        // routine ends.
        return target.StartCoroutine(Wrapper(new object[] { routine, onComplete }.GetEnumerator()));
    }

    /// [START KOROUTINE]
    /// Starts a Koroutine without Id/Key and hence
    /// cannot be modified anymore nor overwritten.
    /// 
    /// Combines both onComplete and stop-condition function
    /// (use lambdas to pass a void with arguments). The onComplete
    /// action is only invoked if the routine was not stopped by
    /// the condition.
    /// 
    /// EXAMPLE:
    ///   int index = 0;
    ///   Koroutine.Start(this, doStuff(), () => 
    ///     Debug.Log("done!"), () => index < 3);
    /// 
    public static Coroutine Start(MonoBehaviour target, IEnumerator routine, Action onComplete, Func<bool> condition) {
        // The condition is also checked just before onComplete is reached, so a false there skips
        // the callback.
        return target.StartCoroutine(Wrapper(new object[] { routine, onComplete }.GetEnumerator(), condition));
    }

    /// [START KOROUTINE]
    /// Starts a Koroutine that can be targeted via Stop()
    /// and is by default being overwritten when started again.
    ///
    /// EXAMPLE:
    ///   Koroutine.Start(this, myRoutine(), "go", false);
    ///   [...]
    ///   Koroutine.Stop(this, "go");
    /// 
    public static Coroutine Start(MonoBehaviour target, IEnumerator routine, string koroutineId, bool overwrite = true) {
        // With overwrite off and the id live, nothing starts and null is returned.
        if (!overwrite && IsRunning(target, koroutineId)) { return null; }

        // StartCoroutine runs the wrapper to its first yield at once. So the id is registered, and
        // any older routine under it superseded, before this returns.
        return target.StartCoroutine(
            Wrapper(routine, null, BindIdToTarget(target, koroutineId))
        );
    }

    /// [START KOROUTINE]
    /// Starts a Koroutine with Stop-Condition that can be targeted 
    /// via Stop() and is by default being overwritten when started 
    /// again.
    ///
    /// EXAMPLE:
    ///   int index = 0;
    ///   Koroutine.Start(this, myRoutine(), () => index < 3, "demo");
    ///   [...]
    ///   Koroutine.Stop(this, "demo");
    /// 
    public static Coroutine Start(MonoBehaviour target, IEnumerator routine, Func<bool> condition, string koroutineId, bool overwrite = true) {
        if (!overwrite && IsRunning(target, koroutineId)) { return null; }

        return target.StartCoroutine(
            Wrapper(routine, condition, BindIdToTarget(target, koroutineId))
        );
    }


    /// ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- 
    /// YIELD HELPERS
    /// ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- 
    /// 

    /// [WHILE CONDITION]
    /// This is equal to "while" but for use with Koroutines! This
    /// wraps a condition and keeps checking it until it turns FALSE.
    /// Supports YieldInstructions, such
    /// as WaitForSeconds, but cannot be on the left side (as yield
    /// cannot be invoked on return, rather this command will replace
    /// it).
    /// 
    /// EXAMPLE:
    ///   yield return Koroutine.While(() => true);
    /// 
    public static IEnumerator While(Func<bool> condition) {
        return While(condition, null);
    }

    /// [WHILE CONDITION]
    /// This is equal to "while" but for use with Koroutines! This
    /// wraps a condition and keeps checking it until it turns FALSE.
    /// Supports YieldInstructions, such
    /// as WaitForSeconds, but cannot be on the left side (as yield
    /// cannot be invoked on return, rather this command will replace
    /// it).
    /// 
    /// EXAMPLE:
    ///   yield return Koroutine.While(() => true, new WaitForSeconds(0.5f));
    /// 
    public static IEnumerator While(Func<bool> condition, YieldInstruction yieldUsing) {
        // Checked before the first yield, so a condition already false ends without yielding and
        // costs no frame inside Wrapper. A null yieldUsing waits one frame per check.
        while (condition()) {
            yield return yieldUsing;
        }
    }

    /// [UNTIL CONDITION]
    /// Similar to While() but expects a TRUE in order to finish
    /// the routine.
    ///   
    /// EXAMPLE:
    ///   yield return Koroutine.Until(() => IsFalse());
    /// 
    public static IEnumerator Until(Func<bool> condition) {
        return Until(condition, null);
    }

    /// [UNTIL CONDITION]
    /// Similar to While() but expects a TRUE in order to finish
    /// the routine.
    ///   
    /// EXAMPLE:
    ///   yield return Koroutine.Until(() => ValueIsSet(), new WaitForSeconds(0.5f));
    /// 
    public static IEnumerator Until(Func<bool> condition, YieldInstruction yieldUsing) {
        // Same timing as While, with the test inverted.
        while (!condition()) {
            yield return yieldUsing;
        }
    }

    /// [YIELD ACTION CALLBACK]
    /// By returning an Action, the given callback will be
    /// invoked immediately without consuming a frame. A returned
    /// Func<object> is invoked as well, but its result is yielded
    /// and hence counts as a frame.
    /// 
    /// EXAMPLE:
    ///   yield return Koroutine.Action(() => Debug.Log("done!"));
    /// 
    public static Action Action(Action action) {
        return action;
    }


    /// ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- 
    /// REMOVAL and QUERY METHODS
    /// ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- 
    /// 

    /// [IS RUNNING]
    /// Queries if the Koroutine with given ID is active.
    /// 
    public static bool IsRunning(MonoBehaviour target, string koroutineId) {
        koroutineId = BindIdToTarget(target, koroutineId);
        if (koroutines == null || !koroutines.ContainsKey(koroutineId)) {
            return false;
        }
        // An entry whose routine was collected is dropped here as well.
        if (!koroutines[koroutineId].IsAlive) {
            koroutines.Remove(koroutineId);
            return false;
        }
        return true;
    }

    /// [STOP KOROUTINE]
    /// Stops the Koroutine.
    /// 
    public static void Stop(MonoBehaviour target, string koroutineId) {
        koroutineId = BindIdToTarget(target, koroutineId);
        if (koroutines == null || !koroutines.ContainsKey(koroutineId)) { return; }
        // Only drops the entry. The wrapper sees this on its next resume and exits without
        // stepping the routine again.
        koroutines.Remove(koroutineId);
    }


    /// ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- 
    /// INTERNAL
    /// ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- 
    ///

    /// [CHECK IF ROUTINE IS VALID]
    /// Internal method that checks if the given IEnumerator 
    /// is still the currently stored routine for this ID.
    /// 
    static bool RoutineIsValid(string koroutineId, IEnumerator routine) {
        if (koroutines == null || routine == null) { return false; }

        WeakReference refCheck = null;
        if (!koroutines.TryGetValue(koroutineId, out refCheck)) { return false; }

        // Reference comparison: once a newer routine takes the id, the older one is invalid. A
        // collected target compares as null and fails.
        return (refCheck.Target == routine);
    }

    /// [BIND ID TO TARGET]
    /// Binds a Koroutine Id to the target Object, ie. the MonoBehaviour
    /// instance. This allows multiple objects to use the same 
    /// Koroutine Ids, even on static scope.
    ///
    static string BindIdToTarget(MonoBehaviour target, string koroutineId) {
        // Example: instance ID 42 and id "go" give the key "42go".
        return target.GetInstanceID().ToString() + koroutineId;
    }

    /// [CLEAN KOROUTINES]
    /// Removes any dead references from the Dictionary. This 
    /// happens only when a new Koroutine with ID is started.
    /// 
    static void CleanKoroutines() {
        if (toRemove == null) {
            toRemove = new List<string>();
        }
        // Keys are gathered first because removing from a Dictionary while enumerating it throws.
        // The list is reused so no new one is allocated each call.
        foreach (KeyValuePair<string, WeakReference> koroutine in koroutines) {
            if (!koroutine.Value.IsAlive) {
                toRemove.Add(koroutine.Key);
            }
        }
        for (int i = 0; i < toRemove.Count; i++) {
            koroutines.Remove(toRemove[i]);
        }
        toRemove.Clear();
    }

    /// [KOROUTINE WRAPPER]
    /// As usual: Routine is the routine to execute, condition is a 
    /// delegate callback to end the routine, koroutineId is an identifier 
    /// assigned via Start() which allows access via Stop() or
    /// by the routine itself (to check if it's still the target routine).
    /// 
    static IEnumerator Wrapper(IEnumerator routine, Func<bool> condition = null, string koroutineId = null) {
        Stack<IEnumerator> routineStack = null;

        if (koroutineId != null) {
            if (koroutines == null) {
                koroutines = new Dictionary<string, WeakReference>();
            } else {
                CleanKoroutines();
            }
            // Replaces any entry under this id; the older wrapper exits on its next resume.
            koroutines[koroutineId] = new WeakReference(routine);
        }

        while (true) {

            // Tested before every step, including the first and steps inside subroutines, so the
            // whole nested chain stops at once.
            if (condition != null && !condition()) {
                break;
            }

            // The workaround for routines that have subroutines..
            // Note I'm not using recursion, it's been found
            // to be more memory-consuming and crashes things
            // in the long run in endless recursions.
            IEnumerator coroutine;
            // Only the innermost subroutine is stepped; its parent resumes once it is exhausted.
            if (routineStack == null || routineStack.Count == 0) {
                coroutine = routine;
            } else {
                coroutine = routineStack.Peek();
            }
            if (!coroutine.MoveNext()) {
                if (coroutine == routine) {
                    break; // end of routine all-together!
                } else {
                    // An exhausted subroutine is popped and its parent stepped in the same pass,
                    // so finishing one costs no frame.
                    routineStack.Pop();
                    continue;
                }
            }

            // actual values coming back from the yield
            object instruction = coroutine.Current;

            // if is IEnumerator or IEnumerable we add it as
            // subroutine to the stack...
            if (instruction is IEnumerator ||
                instruction is IEnumerable) {
                if (routineStack == null) {
                    routineStack = new Stack<IEnumerator>();
                }
                // An object that is both IEnumerator and IEnumerable is stepped directly, not
                // restarted through GetEnumerator.
                IEnumerator subRoutine = instruction as IEnumerator;
                if (subRoutine == null) {
                    subRoutine = (instruction as IEnumerable).GetEnumerator();
                }
                routineStack.Push(subRoutine);
                continue;


                // An "Action" delegate is invoked instantly and the
                // routine continues without yielding.
            } else if (instruction is Action) {
                (instruction as Action)();
                // A routine that yields only Actions runs to its end within one frame.
                continue;


                // If it is a Func<object> delegate, its result replaces
                // the yield-return value. This means a Func still counts
                // as frame.
            } else if (instruction is Func<object>) {
                // The result goes to Unity as is; an IEnumerator returned here is not pushed onto
                // the stack.
                instruction = (instruction as Func<object>)();
            }

            yield return instruction;

            // If this is an identified routine, we need to 
            // check if it's been replaced or removed. This
            // check is made after the iteration. 
            if (koroutineId != null && !RoutineIsValid(koroutineId, routine)) {
                break;
            }

        } // end while loop

        // we only want to kill the routine if/when it is still
        // current. Otherwise, the ID belongs to a newer routine.
        if (koroutineId != null && RoutineIsValid(koroutineId, routine)) {
            // After an overwrite the entry belongs to the newer routine and must stay.
            koroutines.Remove(koroutineId);
        }
    }
}
