/*
 * Unity component holding only public serialized data fields, with no methods.
 */
using UnityEngine;

public class PickupHandle : MonoBehaviour
{
    public Vector3 randomIncrements;
    public Vector3 randomRotation;
	public bool matchRotation = true;
}
