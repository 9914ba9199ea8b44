/*
 * On start, launches the body with one impulse toward target, or Reference.Player if unset. It
 * aims 0–9 units above it, with force changed by -10 to 9.
 */
using UnityEngine;

[System.Serializable]
public class TargetProjectile : MonoBehaviour
{
	public float		force = 0;
	public GameObject	target;

	public virtual void Start ()
	{
		if(target == null) target = Reference.Player;
		
		var offs = Random.Range(0, 10);
		force += Random.Range(-10, 10);
		
		rigidbody.AddForce((target.transform.position + new Vector3(0, offs, 0) - transform.position).normalized * force, ForceMode.Impulse);
	}
}
