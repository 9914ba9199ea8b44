using UnityEngine;

/// <summary>
/// Pushes matching bodies sideways out of the trigger, away from its center.
/// </summary>
public class DontGoUnderMe : MonoBehaviour
{
	public string relation;
	public float strength;
	
	private void OnTriggerStay(Collider other)
	{
		if (other.attachedRigidbody == null || !other.gameObject.Is(relation)) return;
		
		// Relatively assuming the x is already crushed to a plain
		float side = Mathf.Sign(other.transform.position.x - transform.position.x);
		other.attachedRigidbody.AddForce(Vector3.right * side * strength, ForceMode.Acceleration);
	}
}
