using UnityEngine;
using System.Collections;

[System.Serializable]
public class ColliderDestroyer : MonoBehaviour {
    public float lifeTime = 0.1f;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    public virtual IEnumerator Start() {
        yield return new WaitForSeconds (lifeTime);
        // Children are included, so colliders on the whole hierarchy vanish together after
        // lifeTime seconds.
        Component[] colliders = gameObject.GetComponentsInChildren (typeof(Collider));
        foreach (Collider collider in colliders) Destroy(collider);
    }

    public virtual void Main () {
    }
}
