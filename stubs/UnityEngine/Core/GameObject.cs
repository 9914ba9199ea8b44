// Stand-in for the Unity engine: GameObject, a named holder of components in the scene,
// with activation, component lookup, messages and the Unity 4 shortcut properties.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A GameObject registers with Host on construction, always holds its Transform first, and
	/// answers lookups, searches and messages from its components that are not destroyed.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool keptOnLoad, isAsset;
		bool activeFlag = true;
		string tagName = "Untagged";

		public GameObject () : this ("New Game Object") { }

		public GameObject (string name) : this (name, new Type[0]) { }

		public GameObject (string name, params Type[] components)
		{
			this.name = name;
			Host.Register (this);
			AddComponent (components.Contains (typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (var type in components)
				if (!typeof(Transform).IsAssignableFrom (type))
					AddComponent (type);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return (Transform)components[0]; } }

		/// <summary>
		/// Any int is stored here, where Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public string tag {
			get { return tagName; }
			// A tag missing from the tag list is stored as it is, where Unity throws a
			// UnityException for a tag that is not defined.
			set { tagName = value; }
		}

		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy {
			get { return activeFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			if (value == activeFlag)
				return;
			var before = activeInHierarchy;
			activeFlag = value;
			Host.ActivationChanged (this, before);
		}

		public bool CompareTag (string tag) { return tagName == tag; }

		public Component AddComponent (Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes (typeof(RequireComponent), true))
				if (GetComponent (required.type) == null)
					AddComponent (required.type);
			var component = (Component)Activator.CreateInstance (type);
			if (component is MonoBehaviour)
				Cloner.InitSerialized (component);
			Attach (component);
			Host.Added (component);
			return component;
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof(T)); }

		public Component AddComponent (string className) { return AddComponent (Host.FindType (className)); }

		internal void Attach (Component component)
		{
			component.owner = this;
			components.Add (component);
		}

		IEnumerable<Component> Live () { return components.Where (c => !c.destroyed); }

		public Component GetComponent (Type type) { return Live ().FirstOrDefault (type.IsInstanceOfType); }

		public T GetComponent<T> () { return Live ().OfType<T> ().FirstOrDefault (); }

		// the class so named or one deriving from it, as the engine resolves the name to a type
		public Component GetComponent (string type)
		{
			return Live ().FirstOrDefault (c => {
				for (var t = c.GetType (); t != null; t = t.BaseType)
					if (t.Name == type)
						return true;
				return false;
			});
		}

		public Component[] GetComponents (Type type) { return Live ().Where (type.IsInstanceOfType).ToArray (); }

		public T[] GetComponents<T> () { return Live ().OfType<T> ().ToArray (); }

		internal IEnumerable<GameObject> SelfAndDescendants (bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform child in transform)
				foreach (var go in child.gameObject.SelfAndDescendants (includeInactive))
					yield return go;
		}

		public Component GetComponentInChildren (Type type)
		{
			return SelfAndDescendants (false).Select (go => go.GetComponent (type)).FirstOrDefault (c => c != null);
		}

		public T GetComponentInChildren<T> () { return SelfAndDescendants (false).SelectMany (go => go.Live ().OfType<T> ()).FirstOrDefault (); }

		public Component[] GetComponentsInChildren (Type type, bool includeInactive = false)
		{
			return SelfAndDescendants (includeInactive).SelectMany (go => go.GetComponents (type)).ToArray ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			return SelfAndDescendants (includeInactive).SelectMany (go => go.GetComponents<T> ()).ToArray ();
		}

		public Component GetComponentInParent (Type type)
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent (type) != null)
					return t.gameObject.GetComponent (type);
			return null;
		}

		public T GetComponentInParent<T> () { return (T)(object)GetComponentInParent (typeof(T)); }

		public static GameObject Find (string name)
		{
			if (name.Contains ("/")) {
				var path = name.TrimStart ('/');
				var first = path.Split ('/')[0];
				foreach (var root in Host.SceneObjects ().Where (go => go.transform.parent == null && go.name == first && go.activeInHierarchy)) {
					var found = first == path ? root.transform : root.transform.Find (path.Substring (first.Length + 1));
					if (found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
				}
				return null;
			}
			return Host.SceneObjects ().FirstOrDefault (go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject FindWithTag (string tag) { return FindGameObjectsWithTag (tag).FirstOrDefault (); }

		/// <summary>
		/// A tag that is not defined gives an empty array here, and so null from FindWithTag,
		/// unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			return Host.SceneObjects ().Where (go => go.tagName == tag && go.activeInHierarchy).ToArray ();
		}

		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Host.Send (this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName, null, options); }

		public void SendMessageUpwards (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var received = false;
			for (var t = transform; t != null; t = t.parent)
				received |= Host.Send (t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var received = false;
			foreach (var go in SelfAndDescendants (false).ToList ())
				received |= Host.Send (go, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage (string methodName, SendMessageOptions options) { BroadcastMessage (methodName, null, options); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Animation animation { get { return GetComponent<Animation> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
		public Light light { get { return GetComponent<Light> (); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem> (); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter> (); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint> (); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture> (); } }
		public GUIText guiText { get { return GetComponent<GUIText> (); } }
	}
}
