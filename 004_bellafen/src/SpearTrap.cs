/*
 * After activationDelay, fires one RaySpear from each location, left to right, removing each
 * location as it is used and the trap five seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpearTrap : MonoBehaviour {
    #region Public Fields

    public GameObject spear;
    public Transform[] spearLocations;
    public HashSet<GameObject> hits;
    public float activationDelay = 0.1f;
    public float shootVelocity = 100.0f;

    #endregion

    #region Public Methods

    public void Activate()
    {
        this.StartCoroutine(this.ShootCoroutine());
    }

    #endregion

    #region Protected Methods

    protected IEnumerator ShootCoroutine()
    {
        yield return new WaitForSeconds(this.activationDelay);

        // Sorting by x gives the first and last spears borders -1 and 1; a lone location gets -1.
        var locations = this.spearLocations.Where(loc => loc != null).OrderBy(loc => loc.position.x).ToArray();
        // One fresh set for all spears of this volley.
        this.hits = new HashSet<GameObject>();

        for (int i = 0; i < locations.Length; i++)
        {
            var location = locations[i];

            var border = 0;
            if (i == 0)
            {
                border = -1;
            }
            else if (i == locations.Length - 1)
            {
                border = 1;
            }
            
            Sound.Play(this, "Shoot");
            var instance = Containers.CreateInstance(this.spear, location.position, location.rotation);
            // Speed is shootVelocity plus or minus up to 10, along the location's up axis.
            var velocity = location.transform.TransformDirection(Vector3.up*(this.shootVelocity + Random.Range(-10.0f, 10.0f)));

            var raySpear = instance.GetComponent<RaySpear>();
            raySpear.Shoot(velocity, this.hits, border);
            Destroy(location.gameObject);
        }

        yield return new WaitForSeconds(5.0f);

        Destroy(this.gameObject);
    }
    #endregion
}
