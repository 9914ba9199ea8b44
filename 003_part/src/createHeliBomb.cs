/*
 * Drives a short-lived homing projectile. Start schedules KillMe, randomizes updrift and finds the
 * Player if no target was set. While the target is within sichtradius, Update turns toward it and
 * calls Antrieb every reloadTime seconds to add forward thrust, lift and a cosine wobble.
 * OnTriggerStay hurts the player, jostles the projectile randomly near objects related as fenfire,
 * and once vulnerable spawns blitzlicht and pushes other bodies upward.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;

[Serializable]
public class createHeliBomb : MonoBehaviour
{
    public Transform myTarget;
    public float reloadTime = 0.2f;
    public int rueckstoss = 400;
    public int auftriebskraft = 60;
    public Transform blitzlicht;
    public bool aktive;
    public int sichtradius = 25;
    public int updrift = 600;
    public bool vulnerable;
    public float power = 0.1f;
    public float snakespeed = 0.05f;
    public int snakemovement = 600;
    private float zaehler;

    public IEnumerator Start()
    {
        StartCoroutine(KillMe());
        // Adds up to 100, so each instance gets a different upward drift.
        updrift = (int)(updrift + UnityEngine.Random.value * 100);
        if (myTarget == null) myTarget = GameObject.Find(@"Player").transform;
        yield return new WaitForSeconds(0.5f);
        vulnerable = true;
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(3);
        if (blitzlicht) Instantiate(blitzlicht, transform.position, transform.rotation);
    }

    public IEnumerator KillMe()
    {
        // Lifetime is 0.2 + 2 × power seconds, 0.4 s with the default power of 0.1.
        yield return new WaitForSeconds(0.2f + power * 2);
        Destroy(gameObject);
    }

    public void Update()
    {
        // Activates on entering the radius, and the next block deactivates it on leaving, so the
        // state follows the distance each frame.
        if (!aktive)
            if ((((myTarget.position - transform.position).magnitude <= sichtradius)))
            {
                aktive = true;
            }
        if (aktive == true)
        {
            if ((((myTarget.position - transform.position).magnitude > sichtradius)))
            {
                aktive = false;
            }
            transform.LookAt(myTarget);
            // zaehler accumulates frame time. When it reaches reloadTime, Antrieb fires and resets
            // it to 0, giving one burst every 0.2 s by default.
            if (zaehler <= reloadTime)
            {
                zaehler += 1 * Time.deltaTime;
                if ((((zaehler >= reloadTime))))
                {
                    Antrieb();
                }
            }
        }
    }

    public void Antrieb()
    {
        rigidbody.AddRelativeForce(Vector3.forward * rueckstoss / 2);
        rigidbody.AddRelativeForce(Vector3.up * 150);
        // The wobble scales by cos(time / snakespeed) / π. With snakemovement 600 the lift swings
        // between about ±191, with a period of 2π × 0.05 ≈ 0.31 s.
        rigidbody.AddRelativeForce(Vector3.up * snakemovement * (Mathf.Cos(Time.realtimeSinceStartup / snakespeed) / Mathf.PI));
        zaehler = 0;
    }

    public void OnCollisionEnter(Collision collider)
    {
    }

    public void OnTriggerStay(Collider other)
    {
        if (Relations.Is(other.gameObject, new string[]
        {
            @"player"
        }))
            Hurt.Apply(this, other.gameObject, HurtType.Thermic);
        if (Relations.Is(other.gameObject, new string[]
        {
            @"fenfire"
        }))
            rigidbody.AddForce(((UnityEngine.Random.value - 0.5f) * 1500), ((UnityEngine.Random.value - 0.5f) * 1500), 0);
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(other.attachedRigidbody, false))
            rigidbody.AddForce(Vector3.up * updrift);
        if (vulnerable == true)
        {
            if (!other.isTrigger)
            {
                if (blitzlicht) Instantiate(blitzlicht, transform.position, transform.rotation);
                // Each contact adds 800 upward to the other body's rigidbody, if it has one.
                if (other.attachedRigidbody) other.attachedRigidbody.AddForce(0, 800, 0);
            }
        }
    }

    public IEnumerator Die()
    {
        // Zeroing updrift and rueckstoss removes the upward drift and forward thrust for the final
        // second before destruction.
        updrift = 0;
        rueckstoss = 0;
        yield return new WaitForSeconds(1);
        if (blitzlicht) Instantiate(blitzlicht, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
