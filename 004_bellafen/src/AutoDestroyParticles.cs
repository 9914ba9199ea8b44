/*
 * Stops the attached particle system from emitting at start, then destroys its GameObject once no
 * particles remain.
 */
using System;
using UnityEngine;

public class AutoDestroyParticles : MonoBehaviour
{
    public AutoDestroyParticles()
    {
        return;
    }

    private void Start()
    {
        base.particleSystem.enableEmission = false;
        return;
    }

    private void Update()
    {
        // Checked every frame, so particles already emitted play out before destruction.
        if (!base.particleSystem.IsAlive())
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        return;
    }
}
