/*
 * Component with one identity string that registers itself in StrangeIndex while it is enabled and
 * has colliders. It caches its colliders and the largest half-size of their combined bounds for
 * that index. Changing Id takes it out of the index, invalidates Relations for its GameObject, and
 * registers it again. GetIdentities splits the stored string through Relations.SplitIdentities.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Identity : MonoBehaviour, ILinearIndexObject, IIdentifiable
{
    /// <summary>
    /// A shared empty array, returned whenever no colliders apply, so that case allocates nothing.
    /// </summary>
    protected static Collider[] NoColliders = new Collider[0];
    
    [SerializeField] protected string identity;

    protected Collider[] _colliders;
    
    public string Id {
        get {
            return identity;
        }
        set {
            // Setting the same value skips the unregister and register round trip.
            if (identity == value) {
                return;
            }
            // Unregistering happens while the old value is still set. Registering happens only
            // after the new value is stored and Relations is invalidated.
            StrangeIndex.SharedInstance.UnregisterObject(this);
            identity = value;
            Relations.Invalidate(gameObject);
            StrangeIndex.SharedInstance.RegisterObject(this);
        }
    }
    
    public bool IsAlive { 
        get {
            return this != null;
        }
    }
    
    public Transform Target { 
        get {
            return transform;
        }
    }
    
    public Collider[] Colliders { 
        get {
            // An inactive object reports no colliders and leaves the cache untouched.
            if (!gameObject.activeInHierarchy) {
                return NoColliders;
            }
            if (_colliders == null) {
                LoadColliders();
            }
            else {
                // A single destroyed entry, which Unity reports as null, triggers a full reload of
                // the array.
                for (int i = 0; i < _colliders.Length; ++i) {
                    if (_colliders[i] == null) {
                        LoadColliders();
                        break;
                    }
                }
            }
            return _colliders;
        }
    }
    
    protected virtual void LoadColliders() {
        // The colliders attached to the rigidbody take precedence over this object's own collider.
        if (rigidbody != null) {
            _colliders = rigidbody.AttachedColliders();
        }
        else if (collider != null) {
            _colliders = new[] { collider };
        }
        else {
            _colliders = NoColliders;
        }
    }
    
    public void ClearColliders() {
        _colliders = null;
    }
    
    public float Position {
        get {
            return transform.position.x;
        }
    }
    
    public float Extent { 
        get;
        protected set;
    }
    
    public IEnumerable<string> GetIdentities() {
        if (string.IsNullOrEmpty(identity)) {
            return Enumerable.Empty<string>();
        }
        return Relations.SplitIdentities(identity);
    }

    protected bool LoadExtents() {
        // Reset first, so a failed load leaves Extent at 0.
        Extent = 0;
        LoadColliders();
        if (_colliders.Length == 0) {
            return false;
        }
        // Merges all collider bounds and keeps the largest half-size axis. Combined extents of (1,
        // 3, 2) give an Extent of 3.
        var b = _colliders[0].bounds;
        for (int i = 1; i < _colliders.Length; ++i) {
            b.Encapsulate(_colliders[i].bounds);
        }
        Extent = b.extents.x;
        if(Extent < b.extents.y) {
            Extent = b.extents.y;
        }
        if (Extent < b.extents.z) {
            Extent = b.extents.z;
        }
        return true;
    }
    
    protected virtual void OnEnable () {
        // Registers only when at least one collider exists.
        if(LoadExtents()){
            StrangeIndex.SharedInstance.RegisterObject(this);
        }
    }
    
    protected virtual void OnDisable () {
        if(StrangeIndex.LazyShardInstance != null){
            StrangeIndex.LazyShardInstance.UnregisterObject(this);
        }
    }
}
