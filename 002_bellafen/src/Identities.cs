/*
 * Component that holds a serialized list of identity strings and exposes it, with its transform
 * and liveness, through the identifiable and index-object interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Identities : MonoBehaviour, ILinearIndexObject, IIdentifiable
{
    public string[] identities;

    public bool IsAlive { 
        get {
            // Relies on Unity's overloaded equality, so this turns false once the component is
            // destroyed, even though the C# reference still exists.
            return this != null;
        }
    }
    
    public Transform Target { 
        get {
            return transform;
        }
    }
    
    public float Position {
        get {
            throw new NotImplementedException();
        }
    }
    
    public float Extent {
        get {
            throw new NotImplementedException();
        }
    }
    
    public Collider[] Colliders { 
        get {
            throw new NotImplementedException();
        }
    }

    public void ClearColliders() {
        throw new NotImplementedException();
    }
    
    public IEnumerable<string> GetIdentities() {
        // A null or empty array yields an empty sequence and never null. Otherwise the array
        // itself is returned.
        if (identities == null || identities.Length == 0) {
            return Enumerable.Empty<string>();
        }
        return identities;
    }
}
