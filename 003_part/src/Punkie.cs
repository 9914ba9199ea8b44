/*
 * Buzzing creature that wakes within 30 units and, while awake, is pulled by a damped spring
 * toward a target point while random pushes jitter it. SetTarget makes it follow an object and
 * UnsetTarget anchors it where it is; hurts above Ok, or being eaten, replace it with the
 * destroyed prefab.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Punkie : DistanceActivatedMonoBehaviour, IHurt {

	private bool readyForRandomMove;

	public GameObject targetObject;
	private Vector3 targetPos;
	
	public float damping;
	public float spring;
	
	public GameObject destroyed;
	
	public HurtType eatHurt;
	

	
	public Punkie ()
	{
		readyForRandomMove = true;
		damping = 0.3f;
		spring = 1f;
	}
	
	protected override void Start ()
	{		
		activeDistance = 30;
		
		base.Start();
		targetPos = this.gameObject.transform.position;
	}
	
	protected override void OnWakeUp ()
	{
		Sound.Play(this, "Buzz");
	}
	
	protected override void OnSleep ()
	{
		Sound.Stop(this, "Buzz");
	}
	
	
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
		if(!IsAwake) return;

		// The flag keeps only one RandomMove running; it resets after a random wait of up to a
		// second.
		if(readyForRandomMove == true)
		{
			readyForRandomMove = false;
			StartCoroutine(RandomMove());
		}

		if (targetObject)
		{
			targetPos = targetObject.transform.position;
			if(this.gameObject.GetComponent("SpringJoint"))
			{
				// Following an object removes any SpringJoint, leaving the force below to do the
				// pulling.
				Destroy(this.gameObject.GetComponent("SpringJoint"));
			}
		}

	
		Vector3 springPower = targetPos - this.transform.position;
		
		// Damped spring, e.g. a target 2 units above and zero velocity give a force of 2 up with
		// the default settings.
		Vector3 pullingForce =  spring * springPower - damping * rigidbody.velocity;




		rigidbody.AddForce(pullingForce);


		
	}

	public virtual void SetTarget (GameObject _targetObject)
	{
		targetObject = _targetObject;
	}

	public virtual void UnsetTarget ()
	{
		targetPos = this.transform.position;
		targetObject = null;
	}

	public virtual void FixedUpdate ()
	{

	}
	
	public virtual HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type)
	{
		if ((int)Hurt.Category(type) > (int)(HurtType.Ok))
			DestroyAfterTime(0);
		// Always returns Ignored, even when the hurt destroys it.
		return HurtResponse.Ignored;
	}
	

	public virtual void DestroyAfterTime (float time)
	{
		if (destroyed)
			Containers.InstantiateAt<GameObject>(destroyed, this.transform);
		Destroy(this.gameObject);
	}
	
	public virtual void OnTriggerEnter (Collider other)
	{
		// Entering any trigger kicks it upward by 500, with a random sideways part of up to 400.
		rigidbody.AddForce((Random.value - 0.5f) * 800, 500, 0);
	}
	
	public virtual IEnumerator RandomMove ()
	{
		
		rigidbody.AddForce((Random.value - 0.5f) * 600, (Random.value - 0.5f) * 800, 0);
		
		yield return new WaitForSeconds(Random.value * 1);
		readyForRandomMove = true;
		
	}
	



	
	public virtual void OnEat (GameObject eater)
	{
		if (destroyed)
			Containers.InstantiateAt<GameObject>(destroyed, this.transform);
		
		if (eater)
			Hurt.Apply(this, eater, eatHurt);

		Destroy(this.gameObject);
	}
	
	

}
