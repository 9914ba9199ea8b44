/*
 * Removes its GameObject two seconds after a collision begins; each new collision starts another
 * wait.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Branchholder : MonoBehaviour {

    public virtual IEnumerator OnCollisionEnter (Collision collision)  {
        yield return new WaitForSeconds (2);
        Destroy(gameObject);
    }

    public virtual void Main () {
    }
}
