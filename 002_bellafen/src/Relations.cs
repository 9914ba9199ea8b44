/*
 * Classifies game objects by string identities arranged in a fixed tree, where an object also
 * counts as every ancestor of each identity it reports. RawIdentitiesOf gathers the names reported
 * by an object's IIdentifiable components. IdentitiesOf adds their ancestors through the lazily
 * compiled Parents map and caches the result per object. Is, ChildIdentitiesOf and the filtered
 * IdentitiesOf answer questions on top of that. Lookups first turn a collider's object into its
 * attached rigidbody's object, so a compound body acts as one entity, and all name matching
 * ignores case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Relations {
    /// <summary>
    /// One node of the identity tree; the tree is only walked the first time Parents is read, so
    /// edits to relations after that have no effect.
    /// </summary>
    public struct RelationNode {
        public string          name;
        public RelationNode[]  children;
    }

    /// <summary>
    /// Given to an object whose components report no identity at all, so such an object counts as
    /// GrassGround and, through the tree, as Ground and Immoveable. Setting it to null turns this
    /// off.
    /// </summary>
    public static string defaultIdentity = "GrassGround";

    /// <summary>
    /// A name may sit under several parents: Blaze is under both Small and Peril, so it ends up
    /// with the ancestors Small, Peril, Detached, Object and Moveable.
    /// </summary>
    public static RelationNode[]  relations = new[] {
        Id("Moveable",  new[] {
            Id("Creature",  new[] {
                Id("Player",    new RelationNode[0]),
                Id("NPC",       new[] {
                    Id("Bear",  new RelationNode[0]),
                    Id("Cat",   new RelationNode[0]),
                    Id("Pig",   new RelationNode[0]),
                    Id("Rat",   new RelationNode[0])
                })
            }),
            Id("Weapon",    new[] {
                Id("WeaponSmall",   new[] {
                    Id("Stick", new RelationNode[0])
                }),
                Id("WeaponBig",     new[] {
                    Id("Mace",      new RelationNode[0]),
                    Id("StickBig",  new RelationNode[0]),
                    Id("Sword",     new RelationNode[0])
                })
            }),
            Id("Object",    new[] {
                Id("Attached",  new[] {
                    Id("Branch",    new RelationNode[0]),
                    Id("Flower",    new RelationNode[0])
                }),
                Id("Detached",  new[] {
                    Id("Small",     new[] {
                        Id("Blaze",         new RelationNode[0]),
                        Id("Bomb",          new RelationNode[0]),
                        Id("Bondingball",   new RelationNode[0]),
                        Id("Fruit",         new RelationNode[0]),
                        Id("Nut",           new RelationNode[0]),
                        Id("Log",           new RelationNode[0]),
                        Id("Pine",          new RelationNode[0]),
                        Id("Sticker",       new RelationNode[0]),
                        Id("Stone",         new RelationNode[0])
                    }),
                    Id("Big",       new[] {
                        Id("Crate",         new RelationNode[0]),
                        Id("CrateHanging",  new RelationNode[0]),
                        Id("Cage",          new RelationNode[0]),
                        Id("LogBig",        new RelationNode[0]),
                        Id("PineBig",       new RelationNode[0]),
                        Id("StoneBig",      new RelationNode[0]),
                        Id("Boulder",       new RelationNode[0])
                    }),
                    Id("Critter",   new[] {
                        Id("BallOfThorns",  new RelationNode[0]),
                        Id("Larva",         new RelationNode[0]),
                        Id("Banshee",       new RelationNode[0]),
                        Id("Fenfire",       new RelationNode[0]),
                        Id("Fenlight",      new RelationNode[0]),
                        Id("Gnat",          new RelationNode[0]),
                        Id("Inchworm",      new RelationNode[0]),
                        Id("Midge",         new RelationNode[0]),
                        Id("Moth",          new RelationNode[0]),
                        Id("Fly",           new RelationNode[0]),
                        Id("Tack",          new RelationNode[0])
                    }),
                    Id("Peril",     new[] {
                        Id("Blaze",         new RelationNode[0]),
                        Id("Spear",         new RelationNode[0])
                    }),
                    Id("Headgear",  new[] {
                        Id("Crown",         new RelationNode[0]),
                        Id("Helmet",        new RelationNode[0])
                    })
                }),
                Id("Powerup",   new[] {
                    Id("Blitzer",       new RelationNode[0]),
                    Id("Heiler",        new RelationNode[0]),
                    Id("Punkie",        new RelationNode[0]),
                    Id("Seilwerfer",    new RelationNode[0])
                })
            }),
            Id("Projectile",    new[] {
                Id("Spit",      new RelationNode[0]),
                Id("Sting",     new RelationNode[0])
            })
        }),
        Id("Immoveable",    new[] {
            Id("Obstacle",      new RelationNode[0]),
            Id("Danger",        new[] {
                Id("Abyss",     new RelationNode[0])
            }),
            Id("Ground",        new[] {
                Id("MudGround",     new RelationNode[0]),
                Id("GrassGround",   new RelationNode[0]),
                Id("WoodGround",    new RelationNode[0]),
                Id("TimberGround",  new RelationNode[0]),
                Id("RockGround",    new RelationNode[0])
            })
        })
    };

    protected static RelationNode Id(string name, params RelationNode[] children) {
        return new RelationNode { name=name,  children=children };
    }

    /// <summary>
    /// Shared by every set and dictionary here and by StrangeIndex, so "player" and "Player" are
    /// the same identity.
    /// </summary>
    public static readonly IEqualityComparer<string> Comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// ", " is tried before ",", so "A, B" and "A,B" both split into A and B; empty pieces such as
    /// the one in "A,,B" are dropped.
    /// </summary>
    public static string[] SplitStrings = { ", ", "," };

    /// <summary>
    /// Full identity sets, ancestors included, keyed by the rigidbody's object when there is one.
    /// An entry is never refreshed on its own; it stays until Invalidate or ClearCache removes it.
    /// </summary>
    private static Dictionary<GameObject, HashSet<string>>  CachedIdentities = new Dictionary<GameObject, HashSet<string>>();

    public static bool Compare(string id1, string id2) {
        return Comparer.Equals(id1, id2);
    }

    public static string[] SplitIdentities(string identities) {
        return identities.Split(SplitStrings, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Redirects to the rigidbody's object, as IdentitiesOf does, because that is the key the entry
    /// was stored under; removing a child collider's object would miss it.
    /// </summary>
    public static void Invalidate(GameObject target) {
        if (target.collider != null && target.collider.attachedRigidbody != null)
            target = target.collider.attachedRigidbody.gameObject;

        CachedIdentities.Remove(target);
    }

    public static void ClearCache() {
        CachedIdentities.Clear();
    }

    /// <summary>
    /// Returns only directly reported identities, without ancestors, and skips the cache, so
    /// component changes show at once. A null target gives an empty sequence.
    /// </summary>
    public static IEnumerable<string>  RawIdentitiesOf(GameObject target) {
        if (target == null)
            return Enumerable.Empty<string>();

        Collider col = target.collider;

        if (col != null) {
            Rigidbody  rb = col.attachedRigidbody;

            if (rb != null)
                target = rb.gameObject;
        }

        HashSet<string> identities = new HashSet<string>(Comparer);

        IEnumerable<IIdentifiable> components = target.GetComponentsImplementing<IIdentifiable>();

        foreach (IIdentifiable component in components) {
            foreach (string identity in component.GetIdentities())
                identities.Add(identity);
        }

        // The default applies only when nothing was reported, so an object that reports any
        // identity never also gets GrassGround.
        if (identities.Count == 0 && defaultIdentity != null)
            identities.Add(defaultIdentity);

        return identities;
    }

    /// <summary>
    /// Lazily yields the ancestors of each given identity; names outside the tree yield nothing.
    /// Ancestors shared by several inputs come once per input, so {Cat, Pig} yields NPC, Creature
    /// and Moveable twice each.
    /// </summary>
    public static IEnumerable<string>  ParentsOf(IEnumerable<string> identities) {
        foreach (string identity in identities) {
            HashSet<string> parents;

            if (Parents.TryGetValue(identity, out parents)) {
                foreach (string parent in parents)
                    yield return parent;
            }
        }
    }

    public static IEnumerable<string>  IdentitiesOf(GameObject target) {
        HashSet<string> identities;

        // The cache key is the rigidbody's object, as in RawIdentitiesOf and Invalidate, so a
        // child collider and its root share one cache entry.
        if (target != null && target.collider != null && target.collider.attachedRigidbody != null)
            target = target.collider.attachedRigidbody.gameObject;

        if (CachedIdentities.TryGetValue(target, out identities))
            return identities;

        identities = new HashSet<string>(RawIdentitiesOf(target), Comparer);

        // ToList takes a snapshot first: ParentsOf is lazy, and UnionWith would otherwise change
        // the set while it is still being enumerated, which throws. Example: raw {Bear} becomes
        // {Bear, NPC, Creature, Moveable}.
        identities.UnionWith(ParentsOf(identities.ToList()));

        CachedIdentities[target] = identities;

        return identities;
    }

    /// <summary>
    /// Yields each name in limitTo that the object has, ancestors included, in limitTo's order; a
    /// name repeated in limitTo is yielded once for each repetition.
    /// </summary>
    public static IEnumerable<string>  IdentitiesOf(GameObject target, IEnumerable<string> limitTo) {
        HashSet<string> identities = new HashSet<string>(IdentitiesOf(target), Comparer);

        foreach (var search in limitTo) {
            if (identities.Contains(search))
                yield return search;
        }
    }

    /// <summary>
    /// True if the object has any of the names, ancestors included, so Is(bear, "Creature") is
    /// true. No names, or a single null or empty one, gives false.
    /// </summary>
    public static bool Is(GameObject target, params string[] relations) {
        if (relations.Length == 0 || (relations.Length == 1 && string.IsNullOrEmpty(relations[0])))
            return false;

        // Only a lone argument is split: Is(go, "Player, NPC") tests both names, while separate
        // arguments are each taken whole.
        if (relations.Length == 1 && relations[0].IndexOf(',') >= 0)
            relations = SplitIdentities(relations[0]);

        HashSet<string> identities = new HashSet<string>(IdentitiesOf(target), Comparer);

        foreach (var searching in relations) {
            if (identities.Contains(searching))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns reported identities that have parentIdentity anywhere among their ancestors, not
    /// only as the direct parent: reported {MudGround, Crate} gives MudGround for both "Ground" and
    /// "Immoveable". A name is not its own ancestor, so a reported Ground does not match "Ground".
    /// </summary>
    public static IEnumerable<string>  ChildIdentitiesOf(GameObject target, string parentIdentity) {
        if (string.IsNullOrEmpty(parentIdentity))
            return Enumerable.Empty<string>();

        IEnumerable<string>  identities = RawIdentitiesOf(target);

        if (!identities.Any())
            return Enumerable.Empty<string>();

        List<string> matched = new List<string>();

        foreach (string id in identities) {
            if (Parents.ContainsKey(id) && Parents[id].Contains(parentIdentity))
                matched.Add(id);
        }

        return matched;
    }

    // Maps each identity to all of its ancestors for fast run-time lookup. If an identity
    // appears in multiple places in the hierarchy, the ancestors from all places are consolidated.

    protected static Dictionary<string, HashSet<string>> Parents {
        get {
            if (_parents == null)
                CompileRelations();

            return _parents;
        }
    }
    private static Dictionary<string, HashSet<string>>   _parents;

    private static void CompileRelations() {
        var compiled = new Dictionary<string, HashSet<string>>(Comparer);
        var parents  = new Stack<string>();

        foreach (RelationNode node in relations)
            CompileRelationsRecursive(node, parents, compiled);

        _parents = compiled;
    }

    /// <summary>
    /// Depth-first walk that keeps the path from the root on the stack; each node gets every
    /// stacked name as an ancestor, so Cat gets NPC, Creature and Moveable. Roots get an empty set,
    /// so they are keys too. A name seen again, like Blaze, keeps its earlier ancestors and gains
    /// the new ones. Popping after the children stops siblings from inheriting each other.
    /// </summary>
    private static void CompileRelationsRecursive(RelationNode current, Stack<string> parents, Dictionary<string, HashSet<string>> compiled) {
        if (!compiled.ContainsKey(current.name))
            compiled[current.name] = new HashSet<string>(Comparer);

        foreach (var parentId in parents)
            compiled[current.name].Add(parentId);

        parents.Push(current.name);

        foreach (RelationNode child in current.children)
            CompileRelationsRecursive(child, parents, compiled);

        parents.Pop();
    }
}
