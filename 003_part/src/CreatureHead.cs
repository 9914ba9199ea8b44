/*
 * Creature head that winks and optionally spits at a target, by default the object named Player.
 * If the target or either eye cannot be found under its path, the component disables itself. While
 * the target is within sichtradius, a counter runs toward reloadTime. In the last 0.7 seconds
 * before reloadTime, the eye materials blend further toward augenMaterial2 each frame. At
 * reloadTime, Fire resets the eyes and the counter and spawns a projectile when kannSpucken is
 * set.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class CreatureHead : MonoBehaviour
{
    public bool kannSpucken;
    public Rigidbody projectile;
    public Rigidbody ich;
    public int initialSpeedH;
    public int initialSpeedW;
    public Transform target;
    public int sichtradius = 30;
    private float zaehler;
    public int reloadTime = 4;
    public Material augenMaterial1;
    public Material augenMaterial2;
    public float lerp = 0.1f;
    public string auge1Pfad = "greifer/kopfB/mundB/Eye1";
    public string auge2Pfad = "greifer/kopfB/mundB/Eye2";
    private Transform auge1;
    private Transform auge2;
    public void Start()
    {
        if (target == null)
        {
            var player = GameObject.Find("Player");
            if (player) target = player.transform;
        }
        auge1 = transform.Find(auge1Pfad);
        auge2 = transform.Find(auge2Pfad);
        if (!(target) || !(auge1) || !(auge2)) { enabled = false; Debug.Log("CreatureHead: Player oder Augen nicht gefunden."); }
    }
    public void Update()
    {
        if (zaehler > reloadTime) return;
        // Out of range, the counter pauses rather than resetting.
        if ((target.position - transform.position).magnitude > sichtradius) return;
        zaehler += 1 * Time.deltaTime;
        // With reloadTime 4, from 3.3 seconds on, lerp gains 0.05 per frame, so the blend depends
        // on the frame rate.
        if (zaehler >= reloadTime - 0.7f) { lerp += 0.05f; AugenZu(); }
        if (zaehler >= reloadTime) Fire();
    }
    public void AugenZu()
    {
        auge1.renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
        auge2.renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
    }
    public void AugenAuf()
    {
        lerp = 0;
        auge1.renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
        auge2.renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
    }
    public void Fire()
    {
        AugenAuf();
        if (kannSpucken)
        {
            Rigidbody rocket;
            // Spawned one unit below the head; the negated speeds in local axes become world
            // velocity through TransformDirection.
            rocket = Instantiate(projectile, transform.position + new Vector3(0, -1, 0), transform.rotation) as Rigidbody;
            rocket.velocity = transform.TransformDirection(Vector3.up * -initialSpeedW + Vector3.forward * -initialSpeedH);
            // Keeps the projectile from colliding with the creature's own body ich.
            Physics.IgnoreCollision(rocket.collider, ich.collider);
        }
        zaehler = 0;
    }
}
