/*
 * Holds one inspector-assignable Transform field and has no behaviour of its own.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class AttachInstead : MonoBehaviour
{
    public Transform target;
}
