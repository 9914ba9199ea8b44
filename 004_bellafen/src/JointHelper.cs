using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Joint event args.
/// </summary>
public class JointEventArgs : System.EventArgs, ITargetEventArgs
{
	public JointEventArgs (string name, Joint joint, GameObject connectedTo = null)
	{
		JointName = name;
		Joint = joint;
		ConnectedTo = connectedTo;
	}
	
	public string JointName { get; protected set; }
	public Joint Joint { get; protected set; }
	public GameObject ConnectedTo { get; protected set; }
	
	public GameObject Target { get { return ConnectedTo; } }
}


/// <summary>
/// A system that manages the creation of joints.
/// </summary>
public class JointHelper : WightHelper
{
	// Events
	protected EventPublication<JointEventArgs> JointCreated;
	protected EventPublication<JointEventArgs> JointDestroyed;
	

	// Joints list, maps names to joints
	protected Dictionary<string, Joint> joints = new Dictionary<string, Joint>();

	// Connected object
	protected Dictionary<string, GameObject> connections = new Dictionary<string, GameObject>();


	//-----
	// Implementation
	//-----

	public override void Initialize ()
	{
		base.Initialize();

		// Register bus events
		JointCreated = events.Publish<JointEventArgs>("JOINT_CREATED", JointCreated);
		JointDestroyed = events.Publish<JointEventArgs>("JOINT_DESTROYED", JointDestroyed);
	}

	/// <summary>
	/// Check whether a joint exists.
	/// </summary>
	public bool HasJoint ()
	{
		// Entries whose Unity object was destroyed compare equal to null and are not counted.
		return joints.Count(p => p.Value != null) > 0;
	}
	
	/// <summary>
	/// Check whether a joint exists.
	/// </summary>
	public bool HasJoint (string name)
	{
		CheckJoint(name);
		return joints.ContainsKey(name);
	}

	/// <summary>
	/// Checks the joint and removes it if the joint has expired.
	/// </summary>
	/// <returns><c>true</c>, if the joint check succeeded (i.e. it exists), <c>false</c> otherwise.</returns>
	protected bool CheckJoint (string name)
	{
		if (joints.ContainsKey(name))
		{
			// A joint destroyed outside this helper compares equal to null and is removed here,
			// firing the destroy event.
			if (joints[name] == null)
			{
				RemoveJoint(name);
				return false;
			}
			return true;
		}
		return false;
	}

	protected void ConnectJoint (string name, Joint joint, GameObject connectTo)
	{
		if (connectTo != null)
		{
			connections[name] = connectTo;
			if (connectTo.rigidbody != null)
				joint.connectedBody = connectTo.rigidbody;

			// Collisions with the connected object are ignored with no time limit until
			// DisconnectJoint ends it.
			IgnoreCollision.For(Core.gameObject, connectTo, float.PositiveInfinity);
		}
	}

	protected void DisconnectJoint (string name)
	{
		if (connections.ContainsKey(name))
		{
			IgnoreCollision.Nomore(Core.gameObject, connections[name]);
			connections.Remove(name);
		}
	}
	
	/// <summary>
	/// Create a new joint.
	/// </summary>
	public T AddJoint<T> (string name, GameObject connectTo = null) where T: Joint
	{
		// An existing live joint with this name causes null to be returned rather than a
		// replacement.
		if (CheckJoint(name))
			return null;
		
		T joint = Core.gameObject.AddComponent<T>();
		joints[name] = joint;
		
		ConnectJoint(name, joint, connectTo);

		JointCreated.Fire(this, new JointEventArgs(name, joint, connectTo));
		return joint;
	}

	/// <summary>
	/// Update the connection for a joint.
	/// </summary>
	/// <param name="name">The joint to modify.</param>
	/// <param name="connectTo">The new connection.</param>
	public void UpdateConnection (string name, GameObject connectTo)
	{
		if (!CheckJoint(name))
			return;

		DisconnectJoint(name);
		// The old connection's collision ignore is lifted before the new one is set; a null target
		// leaves the joint's connectedBody unchanged.
		ConnectJoint(name, joints[name], connectTo);
	}
	
	/// <summary>
	/// Get a joint's component.
	/// </summary>
	public T GetJoint<T> (string name) where T: Joint
	{
		if (!CheckJoint(name))
			return null;

		if (joints[name] is T)
			return joints[name] as T;
		return null;
	}
	
	/// <summary>
	/// Remove a joint.
	/// </summary>
	public void RemoveJoint (string name)
	{
		if (!joints.ContainsKey(name))
			return;

		DisconnectJoint(name);
		Object.Destroy(joints[name]);
		joints.Remove(name);

		// The event carries a null joint because the component has just been scheduled for
		// destruction.
		JointDestroyed.Fire(this, new JointEventArgs(name, null));
	}
}
