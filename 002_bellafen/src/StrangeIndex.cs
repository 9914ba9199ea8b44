/*
 * Keeps a separate range index for each tracked identity, so callers can find objects of a kind
 * between two positions without scanning the scene. RegisterObject files an object under each of
 * its Relations identities, ancestors included, that appears in trackedIdentities. Find and
 * FindAll read the matching indexes, and FixedUpdate lets every index refresh. One shared instance
 * is found or created on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StrangeIndex : MonoBehaviour {
    public const float bucketWidth = 25;

    /// <summary>
    /// Only these names get an index. Mate and PlayerDead are not in the Relations tree, so objects
    /// are filed under them only if a component reports them directly.
    /// </summary>
    public static string[] trackedIdentities = new[] {
        "Big",
        "Cage",
        "Critter",
        "Danger",
        "Fenfire",
        "Fenlight",
        "Fly",
        "Inchworm",
        "Larva",
        "Log",
        "Mate",
        "Midge",
        "NPC",
        "Nut",
        "Pine",
        "Player",
        "PlayerDead",
        "Powerup",
        "Small",
        "Stick",
        "Sticker",
        "Stone",
        "Tack",
        "WeaponBig"
    };

    /// <summary>
    /// An index is created for an identity when its first object registers, so a tracked name that
    /// never had an object has no entry.
    /// </summary>
    private Dictionary<string, LinearBucketIndex<IIdentifiable>>  indexes = new Dictionary<string, LinearBucketIndex<IIdentifiable>>(Relations.Comparer);

    // Singleton

    private static StrangeIndex  _instance;

    public static StrangeIndex  SharedInstance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<StrangeIndex>();

                if (_instance == null) {
                    GameObject obj = new GameObject("StrangeIndex");
                    obj.transform.parent = Containers.Singletons.transform;
                    _instance = obj.AddComponent<StrangeIndex>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Returns the instance without searching or creating one; it stays null until SharedInstance
    /// has run.
    /// </summary>
    public static StrangeIndex  LazyShardInstance {
        get {
            return _instance;
        }
    }

    public void  RegisterObject(IIdentifiable obj) {
        IEnumerable<string> identities = Relations.IdentitiesOf(obj.Target.gameObject);

        foreach (string identity in identities) {
            if (!IsTracked(identity))
                continue;

            if (!indexes.ContainsKey(identity))
                indexes[identity] = new LinearBucketIndex<IIdentifiable>(bucketWidth);

            indexes[identity].Add(obj);
        }
    }

    /// <summary>
    /// Identities are computed again at removal, so an object is only taken out of the indexes of
    /// the names it has at that moment.
    /// </summary>
    public void  UnregisterObject(IIdentifiable obj) {
        IEnumerable<string> identities = Relations.IdentitiesOf(obj.Target.gameObject);

        foreach (string identity in identities) {
            if (!indexes.ContainsKey(identity))
                continue;

            indexes[identity].Remove(obj);
        }
    }

    public static bool  IsTracked(string identity) {
        return trackedIdentities.Contains(identity, Relations.Comparer);
    }

    /// <summary>
    /// An object that matches several of the names is yielded once per name. Untracked names are
    /// logged and skipped.
    /// </summary>
    public IEnumerable<IIdentifiable>  Find(float start, float end, params string[] relations) {
        foreach (string relation in relations) {
            if (!IsTracked(relation)) {
                Debug.LogWarning("StrangeIndex: Relation " + relation + " not tracked.");
                continue;
            }

            LinearBucketIndex<IIdentifiable> index;

            if (!indexes.TryGetValue(relation, out index))
                continue;

            foreach (IIdentifiable obj in index.Query(start, end))
                yield return obj;
        }
    }

    public IEnumerable<IIdentifiable>  FindAll(params string[] relations) {
        foreach (string relation in relations) {
            if (!IsTracked(relation)) {
                Debug.LogWarning("StrangeIndex: Relation " + relation + " not tracked.");
                continue;
            }

            LinearBucketIndex<IIdentifiable> index;

            if (!indexes.TryGetValue(relation, out index))
                continue;

            foreach (IIdentifiable obj in index.QueryAll())
                yield return obj;
        }
    }

    void FixedUpdate() {
        foreach (LinearBucketIndex<IIdentifiable> index in indexes.Values)
            index.Update();
    }
} 
