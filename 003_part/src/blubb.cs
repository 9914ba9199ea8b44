/*
 * Receives collision callbacks on its object and does nothing with them.
 */
using UnityEngine;

[System.Serializable]
public class blubb : MonoBehaviour
{
	public virtual void OnCollisionEnter (Collision collision)
	{
	}
}
