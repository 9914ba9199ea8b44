/*
 * Keeps this object at a fixed offset from target, captured in Start, and can remove itself once
 * the target is gone.
 */
using System;
using UnityEngine;

[Serializable]
public class Follow : MonoBehaviour
{
    public GameObject target;
    public bool onTargetNullDestroy;
    private Vector3 offset;

    public Follow() => offset = new Vector3(0, 0, 0);

    /// <summary>
    /// target must be set before Start; the offset is never recomputed.
    /// </summary>
    public virtual void Start() => offset = this.transform.position - target.transform.position;

    public virtual void Update()
    {
        if (target != null)
        {
            this.transform.position = target.transform.position + offset;
        }
        // With onTargetNullDestroy off, the object simply stays where it last followed.
        if ((onTargetNullDestroy) && (target == null))
        {
            Destroy(gameObject);
        }
    }

    public virtual void Main()
    {
    }
}
