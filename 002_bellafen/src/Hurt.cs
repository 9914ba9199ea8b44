/*
 * Routes hurt and restore requests to every IHurt component on a target through a singleton
 * component that is found in the scene, or created under Containers.Singletons when none exists.
 * HurtType packs a type in its low 20 bits and category flags above them, and the static helpers
 * split, compare and normalise those parts. Before a damaging request is delivered, the target
 * gets a per-object invincibility window whose length depends on its identity. Update drops a
 * window once its end time has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Hurt : MonoBehaviour
{
    /// <summary>
    /// One target's invincibility window: the time it ends, and the severity and type of the hit
    /// that opened it.
    /// </summary>
    protected struct Invincibility
    {
        public float endTime;
        public int severity;
        public HurtType hurtType;
        
        public bool IsInvincible(int otherSeverity)
        {
            // A severity of 0 is never blocked. Any other hit is blocked unless its severity is
            // strictly greater than the stored one, so a stronger hit gets through and an equal or
            // weaker one does not.
            return otherSeverity > 0 && !(otherSeverity > severity);
        }
    }
    
    protected struct InvincibilityConfig
    {
        public string identity;
        public float invincibilityTime;
    }
    
    /// <summary>
    /// The complement of damageTypes, so bits 20 and up hold category flags and bits 0 to 19 hold
    /// the type.
    /// </summary>
    public const HurtType damageCategories = (HurtType)(~0xFFFFF);
    public const HurtType damageTypes = (HurtType)0xFFFFF;

    public const HurtType Book = HurtType.Book;
    public const HurtType Fall = HurtType.Fall;
    public const HurtType Somethingisgood = HurtType.Somethingisgood;
    public const HurtType Somethingisclose = HurtType.Somethingisclose;
    public class HurtCategory : global::HurtCategory { }

    /// <summary>
    /// Searched in order and the first identity match wins. Critter gets the float default of 0, so
    /// its window covers only hits within the same frame, and only until Update runs.
    /// </summary>
    protected static Hurt.InvincibilityConfig[] defaultInvincibility = {
        new Hurt.InvincibilityConfig { identity = "Critter" },
        new Hurt.InvincibilityConfig { identity = "Creature", invincibilityTime = 0.4f },
        new Hurt.InvincibilityConfig { identity = "Moveable", invincibilityTime = 0.4f }
    };
    
    public static HurtResponse Apply(MonoBehaviour sender, GameObject target, HurtType hurtType)
    {
        // Returns before touching Instance, so a null argument never creates the singleton.
        if (sender == null || target == null)
        {
            return HurtResponse.None;
        }
        
        return Instance.ApplyInternal(sender, target, hurtType);
    }

    // Check type and category types
    public static bool Is(HurtType type, HurtType category)
    {
        // Undefined on either side returns false before the mask test. Otherwise the result is
        // true only when every bit of category is set in type.
        if (type == HurtType.Undefined || category == HurtType.Undefined) {
            return false;
        }
        return (type & category) == category;
    }
    
    // Compare type regardless of category
    public static bool Equals(HurtType first, HurtType second){
        // Masks away the category bits, so two values with the same low 20 bits compare equal
        // whatever their categories.
        return ((first & ~damageCategories) == (second & ~damageCategories));
    }

    // Returns the category of the first item. HurtType.Undefined if missing.
    public static HurtType Category(HurtType type) {
        return type & damageCategories;
    }
    
    // Check if given type is a category itself
    public static bool IsCategory(HurtType type) {
        int numType = (int)type;
        // n & -n isolates the lowest set bit, so it equals n only when a single bit is set. The
        // second test requires that bit to be above 0xFFFFF. For example 0x100000 passes and
        // 0x100001 fails. The sign bit fails because it reads as a negative int.
        return (numType & -numType) == numType && 
            numType > (int)damageTypes;
    }
    
    // Should the target stop and play a hurt animation? Return strength
    public static int Damage(HurtType type) {
        // The highest category is checked first, so a type carrying both HurtCategory3 and
        // HurtCategory1 returns 3.
        if ((type & HurtType.HurtCategory3) != 0) {
            return 3;
        }
        if ((type & HurtType.HurtCategory2) != 0) {
            return 2;
        }
        if ((type & HurtType.HurtCategory1) != 0) {
            return 1;
        }
        
        return 0;
    }
    
    public static HurtType FixHurt(HurtType hurt){
        // A defined value is returned unchanged. Otherwise only the low 20 bits are matched
        // against the defined members, so unknown category bits are dropped, and the first member
        // that GetValues yields with the same type bits wins.
        if(System.Enum.IsDefined(typeof(HurtType), hurt) ){
            return hurt;
        }
        
        HurtType trueVersion = damageTypes;
        HurtType typeVersion = hurt & trueVersion; 
        
        foreach(HurtType type in SystemExtensions.GetValues<HurtType>(HurtType.Undefined)) {
            if((type & trueVersion) == typeVersion){
                return type;
            }
        }
        
        Debug.LogWarning("HurtType " + hurt + " (" + typeVersion + " / " + (int)Category(hurt) + ") not found.");
        return HurtType.Undefined;
    }
    
    private static Hurt _instance;
    protected static Hurt Instance {
        get 
        {
            // Unity's bool conversion treats a destroyed instance as missing, so a destroyed
            // singleton is searched for, or created, again.
            if(!_instance) {
                _instance = FindObjectOfType(typeof(Hurt)) as Hurt;
                if (!_instance)
                {
                    GameObject obj = new GameObject("Hurt");
                    obj.transform.parent = Containers.Singletons.transform;
                    _instance = obj.AddComponent<Hurt>();
                }
            }
            
            return _instance;
        }
    }

    /// <summary>
    /// Keyed by the object that Apply resolves, which is the rigidbody's GameObject when the
    /// collider has one.
    /// </summary>
    protected Dictionary<GameObject, Invincibility> invincibles = new Dictionary<GameObject, Invincibility>();
    
    protected HurtResponse ApplyInternal(MonoBehaviour sender, GameObject target, HurtType hurtType) {
        if (hurtType == HurtType.Undefined) {
            return HurtResponse.None;
        }
        
        // Convenient shims for numeric-like bitmask values
        if (!hurtType.IsDefined())
        {
            hurtType = FixHurt(hurtType);
            if (hurtType == HurtType.Undefined) {
                return HurtResponse.None;
            }
        }
        
        // A restore skips both the invincibility check and the creation of a window.
        bool restore = Category(hurtType) == HurtType._Restore;

        if(target.collider && target.collider.attachedRigidbody){
            // Redirects to the rigidbody owner so that all colliders of one body share a single
            // invincibility entry and the same IHurt set.
            target = target.collider.attachedRigidbody.gameObject;
        }

        int severity = 0;
        if (!restore) {
            // Severity is the raw category bits as an int, so IsInvincible ranks hits by which
            // category bits are set, not by Damage strength.
            severity = (int)(hurtType & damageCategories);
            if (invincibles.ContainsKey(target)) {
                if (invincibles[target].IsInvincible(severity)) {
                    // This object is invincible
                    return HurtResponse.Invincible;
                }
            }
        }
        
        var targets = target.GetComponentsImplementing<IHurt>();
        // Returns before a window is recorded, so hitting an object with no IHurt leaves it open
        // to later hits.
        if (!targets.Any()) {
            // Didn't have anything to hurt.
            return HurtResponse.NoRecipients;
        }
        
        if (!restore) {
            // Any two IHurts would have been hit together, if
            // the first one was hit, so shortcut:
            var identities = Relations.IdentitiesOf(target);
            float invincibilityTime = 0;
            foreach (var config in defaultInvincibility) {
                if (identities.Contains(config.identity)) {
                    invincibilityTime = config.invincibilityTime;
                    break;
                }
            }
            
            // Overwrites any earlier entry, so a stronger hit resets the end time and raises the
            // stored severity.
            invincibles[target] = new Invincibility {
                endTime = Time.time + invincibilityTime,
                severity = severity,
                hurtType = hurtType
            };
        }

        HurtResponse responseTotal = HurtResponse.None;
        
        foreach (var hurt in targets) {
            // Responses are combined as flags, so the result holds every response bit that any
            // recipient returned.
            responseTotal |= hurt.ReceiveHurt(sender, hurtType);
        }

        return responseTotal;
    }

    protected void Update()
    {
        // Keys are copied with ToArray because removing entries while enumerating the live key
        // collection would throw.
        foreach (var key in invincibles.Keys.ToArray()) {
            if (invincibles[key].endTime <= Time.time) {
                invincibles.Remove(key);
            }
        }
    }
}
