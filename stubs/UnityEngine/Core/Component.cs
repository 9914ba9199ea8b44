// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour, the parts of a
// GameObject; MonoBehaviour's coroutines and Invoke are run by the Host's frame step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Components reach everything through their owning GameObject; Behaviour's enabled switch
	/// reports to Host, which calls OnEnable or OnDisable, and MonoBehaviour keeps its coroutines
	/// and Invoke queue for Host.Step to run.
	/// </summary>
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken, started;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner == null ? null : owner.transform; } }

		public override string name {
			get { return owner == null ? base.name : owner.name; }
			set { if (owner != null) owner.name = value; }
		}

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag (string tag) { return owner.CompareTag (tag); }

		public Component GetComponent (Type type) { return owner.GetComponent (type); }
		public T GetComponent<T> () { return owner.GetComponent<T> (); }
		public Component GetComponent (string type) { return owner.GetComponent (type); }
		public Component[] GetComponents (Type type) { return owner.GetComponents (type); }
		public T[] GetComponents<T> () { return owner.GetComponents<T> (); }
		public Component GetComponentInChildren (Type type) { return owner.GetComponentInChildren (type); }
		public T GetComponentInChildren<T> () { return owner.GetComponentInChildren<T> (); }
		public Component[] GetComponentsInChildren (Type type, bool includeInactive = false) { return owner.GetComponentsInChildren (type, includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return owner.GetComponentsInChildren<T> (includeInactive); }
		public Component GetComponentInParent (Type type) { return owner.GetComponentInParent (type); }
		public T GetComponentInParent<T> () { return owner.GetComponentInParent<T> (); }

		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessage (methodName, value, options);
		}

		public void SendMessage (string methodName, SendMessageOptions options) { owner.SendMessage (methodName, null, options); }

		public void SendMessageUpwards (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessageUpwards (methodName, value, options);
		}

		public void BroadcastMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.BroadcastMessage (methodName, value, options);
		}

		public void BroadcastMessage (string methodName, SendMessageOptions options) { owner.BroadcastMessage (methodName, null, options); }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Animation animation { get { return owner.animation; } }
		public Camera camera { get { return owner.camera; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }
		public HingeJoint hingeJoint { get { return owner.hingeJoint; } }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (value == enabledFlag)
					return;
				enabledFlag = value;
				Host.EnabledChanged (this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && owner != null && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine> ();
		internal readonly List<Host.Invocation> invocations = new List<Host.Invocation> ();

		public static void print (object message) { Debug.Log (message); }

		/// <summary>
		/// This stub starts the coroutine and runs it to its first yield even on an inactive
		/// GameObject, unlike Unity, which logs an error and starts nothing there.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine)
		{
			var coroutine = new Coroutine (this, routine);
			coroutines.Add (coroutine);
			coroutine.Advance ();
			return coroutine;
		}

		public Coroutine StartCoroutine_Auto (IEnumerator routine) { return StartCoroutine (routine); }

		public void StopCoroutine (IEnumerator routine)
		{
			foreach (var c in coroutines.ToArray ())
				if (c.routine == routine)
					c.Stop ();
		}

		public void StopCoroutine (Coroutine routine)
		{
			if (routine != null)
				routine.Stop ();
		}

		public void StopAllCoroutines ()
		{
			foreach (var c in coroutines.ToArray ())
				c.Stop ();
		}

		/// <summary>
		/// A method name that the class lacks is dropped silently when due, because Host.Call just
		/// returns false, where Unity logs that the Invoke couldn't be called.
		/// </summary>
		public void Invoke (string methodName, float time) { InvokeRepeating (methodName, time, -1f); }

		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			invocations.Add (new Host.Invocation { methodName = methodName, due = Time.time + time, repeatRate = repeatRate });
		}

		public void CancelInvoke () { invocations.Clear (); }

		public void CancelInvoke (string methodName) { invocations.RemoveAll (i => i.methodName == methodName); }

		public bool IsInvoking (string methodName) { return invocations.Exists (i => i.methodName == methodName); }

		public bool IsInvoking () { return invocations.Count > 0; }
	}
}
