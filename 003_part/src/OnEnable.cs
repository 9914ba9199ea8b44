/*
 * Once, in Start, deactivates inactiveOnEnable and activates activeOnEnable; both fields must be
 * assigned, and later enables do not repeat it.
 */
using System;
using UnityEngine;

[Serializable]
public class OnEnable : MonoBehaviour
{
    public bool destroyOnEnable;
    public bool rendererOnEnable;
    public GameObject inactiveOnEnable;
    public GameObject activeOnEnable;

    public OnEnable()
    {
    }

    public virtual void Start()
    {
        inactiveOnEnable.SetActive(false);
        activeOnEnable.SetActive(true);
    }

    public virtual void Update()
    {
    }

    public virtual void Main()
    {
    }
}
