/*
 * Short reflecting field. Reflector plays the audio, enlarges the object to scale 6 and enables
 * reflection for half a second, then shrinks it to zero and disables reflection. It runs at Start
 * and in every frame the a key is held. Bodies entering the trigger during that window are either
 * bounced back or pushed up and away.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class Reflection : MonoBehaviour
{
    public bool reflectionIsOn;
    public GameObject me;
    public void Start() { StartCoroutine(Reflector()); }
    public void Update()
    {
        // Holding the key starts a new coroutine each frame, and each one shrinks the field half a
        // second after it began.
        if (Input.GetKey("a")) StartCoroutine(Reflector());
    }
    public void OnTriggerEnter(Collider other)
    {
        if (reflectionIsOn == true && other.attachedRigidbody)
        {
            // A body moving faster than 10 along x has its x and y velocity reversed; for example,
            // (12, -3) becomes (-12, 3).
            if (other.attachedRigidbody.velocity.x > 10 || other.attachedRigidbody.velocity.x < -10)
            {
                float _x = other.attachedRigidbody.velocity.x * -1;
                var newVelocityX = other.attachedRigidbody.velocity; newVelocityX.x = _x;
                other.attachedRigidbody.velocity = newVelocityX;
                float _y = other.attachedRigidbody.velocity.y * -1;
                var newVelocityY = other.attachedRigidbody.velocity; newVelocityY.y = _y;
                other.attachedRigidbody.velocity = newVelocityY;
            }
            else if (other.transform.position.x > transform.position.x)
            {
                // Acceleration mode ignores mass. Slower bodies are pushed up and outward on their
                // own side, and a body exactly at the centre x gets no push.
                other.attachedRigidbody.AddForce(800, 800, 0, ForceMode.Acceleration);
            }
            else if (other.transform.position.x < transform.position.x)
            {
                other.attachedRigidbody.AddForce(-800, 800, 0, ForceMode.Acceleration);
            }
        }
    }
    public System.Collections.IEnumerator Reflector()
    {
        if (!audio.isPlaying) audio.Play();
        reflectionIsOn = true;
        transform.localScale = new Vector3(6, 6, 6);
        yield return new WaitForSeconds(0.5f);
        // A scale of zero also shrinks the trigger collider to nothing.
        transform.localScale = new Vector3(0, 0, 0);
        reflectionIsOn = false;
    }
}
