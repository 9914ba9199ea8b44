using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using bellafen.Workbench;

/// <summary>
/// Collision behavior.
/// 
/// Let's execute actions if an object collides with this object.
/// This is useful in case we want some actions execute in accordance with collisions
/// such as an enemy and a player attack each other or item collision.
/// 
/// Furthermore, each collision behavior has its own way to handle collisions based on relations of another object.
/// CollisionBehavior.CollisionRule is to determine what we want to do in Collision event.
/// 
/// </summary>
public class CollisionBehavior : WightBehavior
{
    // Collision rules.
    // We have some collision rules.
    public CollisionRule[] actions;

    // We need to update the consumer of events.
    // In our case, we need to distinguish game object which has collided with the object.
    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);
        // Only the enter event is consumed, so the rules run once on first contact.
        events.Consume<CollisionEventArgs>("COLLISION_ENTER", CollisionEnter, register);
    }

    // Process collision if this component is enabled.
    public void CollisionEnter(object sender, CollisionEventArgs args)
    {
        if (!enabled) {
            return;
        }

        // Exact game object that collided with the object.
        GameObject obj = args.Collision.collider.PhysicsRoot();

        // Identities of "obj"
        // We will compare each identity of objects in action list which we will execute in collision.
        // This helps to decide which collision rule we will apply for this collision component.
        IEnumerable<string> identities = Relations.IdentitiesOf(obj);
        List<string> executeActions = new List<string>();

        // Now, we will apply each collision rule.
        // In the loop, calcaulte which identities was in actions.
        foreach (var action in actions) {
            // Rules are matched by identity with Relations.Comparer; every matching rule adds all
            // its actions, so one identity can feed several rules into the pool.
            if (identities.Contains(action.relation, Relations.Comparer)) {
                executeActions.AddRange(action.actions);
            }
        }

        // No rule matched this object's identities, so nothing runs.
        if (executeActions.Count == 0) {
            return;
        }

        // Evaluate which action will be executed for the action count.
        string target = null;
        // One candidate is used directly; with several, each entry in the pool has an equal
        // chance, so an action listed twice is twice as likely.
        if (executeActions.Count == 1) {
            target = executeActions[0];
        } else {
            // Which action will people execute in random?
            target = executeActions[UnityEngine.Random.Range(0, executeActions.Count)];
        }

        if (target != null) {
            // Execute selected action for collision behavior.
            Core.ExecuteAction(
                target,
                this,
                new object[] {
                    obj
                }
            );
        }
    }

    // Component for collision action.
    // For each identity, we will execute dedicated actions.
    // It's possible that one identities having several collision actions.
    [Serializable]
    public class CollisionRule
    {
        // Identities that this object will compare.
        public string relation;
        /// <summary>
        /// Candidate action names added to the random pool when the relation matches.
        /// </summary>
        public string[] actions;
    }
}
