/*
 * While the v key is held, fires a projectile at most once per reloadTime seconds, with optional
 * sound.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class ShootBungieSeil : MonoBehaviour
{
    public Rigidbody projectile;
    public Rigidbody ich;
    public int initialSpeedH = -77;
    public int initialSpeedW = -30;
    public int reloadTime = 1;
    private float lastShot;
    public AudioClip shotSound;
    public void Update()
    {
        if (Input.GetKey("v")) Fire();
    }
    public void Fire()
    {
        // lastShot starts at 0, so there is no shot in the first reloadTime seconds. After a shot
        // at 3.0 with reloadTime 1, the next comes after 4.0.
        if (Time.time <= reloadTime + lastShot) return;
        Rigidbody rocket;
        rocket = Instantiate(projectile, transform.position + new Vector3(0, 0, 0), transform.rotation) as Rigidbody;
        // The default speeds are negated, giving a local velocity of 30 up and 77 forward.
        rocket.velocity = transform.TransformDirection(Vector3.up * -initialSpeedW + Vector3.forward * -initialSpeedH);
        Physics.IgnoreCollision(rocket.collider, ich.collider);
        lastShot = Time.time;
        if (shotSound) audio.PlayOneShot(shotSound);
    }
}
