/*
 * Rope tip that grows while it flies free, then sticks to the first rigidbody it hits and pulls
 * that body and quelle toward each other. Hitting anything without a rigidbody calls Loesen, which
 * destroys the tip. Once the tip is parented, Update stops growing it and instead keeps it on the
 * parent's position and applies the pulling forces. The tip is also destroyed when the c key is
 * held or when it gets too far from quelle.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class BungieSeil : MonoBehaviour
{
    /// <summary>
    /// Compared with a squared distance in Update, so 750 allows about 27.4 units between tip and
    /// quelle.
    /// </summary>
    public int reichweite = 750;
    public Transform quelle;
    public int kraftZiel;
    public int kraftQuelle = 900;
    public int extraboost = 2000;
    public float zielHilfe = 0.5f;
    public void Start()
    {
        // Without an assigned source, the object named Player becomes quelle.
        if (quelle == null) quelle = GameObject.Find("Player").transform;
    }
    public void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody)
        {
            // Removing its own rigidbody and making the collider a trigger stops the tip from
            // being simulated or pushing the hit body, so from here on it only follows its parent.
            Destroy(rigidbody);
            collider.isTrigger = true;
            // Snaps to the hit object's position one axis at a time, so the tip sits on that
            // object's pivot rather than on the contact point.
            var toPos = transform.position;
            toPos.x = collision.transform.position.x;
            transform.position = toPos;
            toPos = transform.position;
            toPos.z = collision.transform.position.z;
            transform.position = toPos;
            toPos = transform.position;
            toPos.y = collision.transform.position.y;
            transform.position = toPos;
            // A parent switches Update from growing to following and pulling.
            transform.parent = collision.transform;
        }
        else Loesen();
    }
    public void Loesen() { Destroy(gameObject); }
    public void Update()
    {
        if (transform.parent == null)
        {
            // Each axis grows by zielHilfe every frame, not scaled by deltaTime, so at 0.5 the
            // scale rises by 30 after 60 frames; the collider grows with it.
            var toScale = transform.localScale.x + zielHilfe;
            var toPosition = transform.localScale;
            toPosition.x = toScale;
            transform.localScale = toPosition;
            toScale = transform.localScale.y + zielHilfe;
            toPosition = transform.localScale;
            toPosition.y = toScale;
            transform.localScale = toPosition;
            toScale = transform.localScale.z + zielHilfe;
            toPosition = transform.localScale;
            toPosition.z = toScale;
            transform.localScale = toPosition;
        }
        if (transform.parent != null)
        {
            // The parent keeps moving after the hit, so its position is copied again every frame.
            var toPos = transform.parent.position.x;
            var toPosition = transform.position; toPosition.x = toPos; transform.position = toPosition; toPos = transform.parent.position.z;
            toPosition = transform.position; toPosition.z = toPos; transform.position = toPosition; toPos = transform.parent.position.y;
            toPosition = transform.position; toPosition.y = toPos; transform.position = toPosition;
        }
        if (Input.GetKey("c")) Loesen();
        // Example: quelle 30 units away gives 900, which is above 750, so the tip is destroyed.
        if ((transform.position - quelle.position).sqrMagnitude > reichweite) Loesen();
        if (transform.parent != null)
        {
            // Pulling happens only while the tip is level with or above quelle. Both forces grow
            // with the distance between tip and quelle.
            if (!(quelle.position.y - transform.position.y > 0))
            {
                transform.parent.rigidbody.AddForce((quelle.position - transform.position) * kraftZiel * Time.deltaTime);
                quelle.rigidbody.AddForce((transform.position - quelle.position) * kraftQuelle * Time.deltaTime);
            }
            // The extra upward push applies only while the tip is between 0 and 1 unit above
            // quelle; for example, quelle at y 5 and tip at y 5.5 gives -0.5, so extraboost is
            // applied.
            if (!(quelle.position.y - transform.position.y < -1)) if (!(quelle.position.y - transform.position.y > 0)) quelle.rigidbody.AddForce(0, extraboost * Time.deltaTime, 0);
        }
    }
}
