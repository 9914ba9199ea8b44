/*
 * Lookup helpers that return the IWight implementation found on a GameObject, or on a component's
 * GameObject, through GetComponentImplementing.
 */
using UnityEngine;

public static class Wight
{
    public static IWight Get(GameObject target)
    {
        return target.GetComponentImplementing<IWight>();
    }
    
    public static IWight Get(Component target)
    {
        return target.gameObject.GetComponentImplementing<IWight>();
    }
}
