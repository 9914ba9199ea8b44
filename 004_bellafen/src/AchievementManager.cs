/*
 * Singleton that passes achievement identifiers to every registered IAchieve service, queuing them
 * while there are no services or any service is not ready. Identifiers arrive from
 * Achievement.Achieved or from the global ACHIEVED event. Update flushes the queue to all services
 * once every one of them reports ready, and then empties it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    // Handling of pending achievements.
    public List<string> pending;

    // List of registered players.
    public HashSet<IAchieve> services = new HashSet<IAchieve>();

    // Singleton instance.
    public static AchievementManager Instance { get; protected set; }

    public void RegisterService(IAchieve service)
    {
        services.Add(service);
    }

    public void RemoveService(IAchieve service)
    {
        services.Remove(service);
    }

    public void Achieved(string identifier)
    {
        // If no player has registered or one is not ready for achieving yet, queue it.
        if (services.Count == 0 || services.Any(s => !s.IsReady)) {
            if (pending == null) {
                pending = new List<string>();
            }
            // The queue is a list, so an identifier queued twice is delivered twice, in arrival
            // order.
            pending.Add(identifier);
            return;
        }

        foreach (IAchieve service in services) {
            service.Achieved(identifier);
        }
    }

    protected void OnEnable()
    {
        // A second manager destroys its whole GameObject. The first one is moved under the
        // persistent container so it survives level loads.
        if (Instance != null && Instance != this) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        transform.parent = Containers.Persistent.transform;

        // Listen to global event system.
        GlobalEvents.Bus.Consume<AchievedEventArgs>("ACHIEVED", OnAchieved, true);
    }

    protected void Update()
    {
        if (pending != null && pending.Count > 0) {
            if (services.Count > 0 && services.All(s => s.IsReady)) {
                foreach (string achieve in pending) {
                    foreach (IAchieve service in services) {
                        service.Achieved(achieve);
                    }
                }
                pending.Clear();
            }
        }
    }

    protected void OnAchieved(System.Object sender, AchievedEventArgs args)
    {
        Achieved(args.Identifier);
    }
}
