// Stand-in for the Unity engine's player loop: the host's part. It keeps the scene's objects,
// calls the components' messages by name (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnGUI, OnDisable, OnDestroy, OnLevelWasLoaded, ...), runs coroutines and Invoke, destroys at the
// end of the frame, loads the levels that the start registers and quits at the end of a run.
// The start and the tests call Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal class Invocation
		{
			public string methodName;
			public float due, repeatRate;
		}

		class PendingDestroy
		{
			public Object target;
			public float due;
		}

		static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<PendingDestroy> destroys = new List<PendingDestroy> ();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();
		static readonly List<Component> deferredAwake = new List<Component> ();
		static int building;
		static int pendingLevel = -1;
		static AsyncOperation pendingLoad;

		/// The levels of the game, by build index: a name and the code that builds its objects.
		public static readonly List<KeyValuePair<string, Action>> Levels = new List<KeyValuePair<string, Action>> ();

		/// The real time that one frame takes.
		public static float FrameTime = 1f / 60f;

		/// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		/// The folder that holds the game's data (dataPath, persistentDataPath and PlayerPrefs lie below it).
		public static string DataFolder {
			get { return dataFolder; }
			set {
				dataFolder = value;
				PlayerPrefs.Reload ();
			}
		}
		static string dataFolder = System.IO.Path.Combine (System.IO.Path.GetTempPath (), "unity-host");

		/// Clears the scene, the assets alive, the time and the input for a new run.
		public static void Reset ()
		{
			// again for what the teardown made (e.g. an OnDisable that starts a tween makes the runner)
			for (var pass = 0; objects.Count > 0 && pass < 10; pass++)
				foreach (var go in objects.ToArray ())
					DestroyNow (go);
			objects.Clear ();
			destroys.Clear ();
			deferredAwake.Clear ();
			Levels.Clear ();
			pendingLevel = -1;
			pendingLoad = null;
			QuitRequested = false;
			Object.alive.Clear ();
			Time.Reset ();
			Input.Reset ();
			Application.Reset ();
		}

		/// Runs build with the Awake and OnEnable of every component it adds held back until it returns,
		/// as Unity wakes a scene's objects once all of them are loaded.
		public static void Build (Action build)
		{
			building++;
			try {
				build ();
			} finally {
				if (--building == 0) {
					var pending = deferredAwake.ToArray ();
					deferredAwake.Clear ();
					foreach (var c in pending)
						if (!c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy)
							Wake (c);
				}
			}
		}

		/// Takes a GameObject out of the scene and keeps it as a prefab, an asset to instantiate.
		public static GameObject Prefab (GameObject go)
		{
			objects.Remove (go);
			foreach (Transform child in go.transform)
				Prefab (child.gameObject);
			go.isAsset = true;
			return go;
		}

		internal static void Register (GameObject go) { objects.Add (go); }

		internal static IEnumerable<GameObject> SceneObjects () { return objects.Where (go => !go.destroyed).ToList (); }

		internal static Type FindType (string className)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				var type = assembly.GetTypes ().FirstOrDefault (t => t.Name == className && typeof(Component).IsAssignableFrom (t));
				if (type != null)
					return type;
			}
			throw new ArgumentException ("No component class named " + className);
		}

		// a message takes one argument or none, or, with arguments 2, two (OnRenderImage, OnAudioFilterRead)
		internal static MethodInfo FindMethod (Type type, string name, int arguments = 1)
		{
			var key = type.FullName + ":" + name + ":" + arguments;
			MethodInfo method;
			if (methods.TryGetValue (key, out method))
				return method;
			for (var t = type; t != null && method == null; t = t.BaseType)
				method = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (m => m.Name == name && (arguments == 2 ? m.GetParameters ().Length == 2 : m.GetParameters ().Length <= 1) && !m.IsGenericMethod);
			methods[key] = method;
			return method;
		}

		/// Calls a message on a component if its class has it; true if it had.
		internal static bool Call (Component c, string name, object arg = null)
		{
			var method = FindMethod (c.GetType (), name);
			if (method == null)
				return false;
			var parameters = method.GetParameters ();
			if (parameters.Length == 1 && arg != null && !parameters[0].ParameterType.IsInstanceOfType (arg))
				return false;
			Invoke (c, method, parameters.Length == 0 ? null : new[] { arg });
			return true;
		}

		/// Calls a message of two arguments on a component if its class has it; true if it had.
		internal static bool Call (Component c, string name, object arg, object arg2)
		{
			var method = FindMethod (c.GetType (), name, 2);
			if (method != null)
				Invoke (c, method, new[] { arg, arg2 });
			return method != null;
		}

		static void Invoke (Component c, MethodInfo method, object[] args)
		{
			try {
				var result = method.Invoke (c, args);
				if (result is IEnumerator && c is MonoBehaviour)
					((MonoBehaviour)c).StartCoroutine ((IEnumerator)result);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
			}
		}

		internal static bool Send (GameObject go, string name, object value)
		{
			var received = false;
			foreach (var c in go.components.ToArray ())
				if (!c.destroyed && c is MonoBehaviour)
					received |= Call (c, name, value);
			return received;
		}

		static void Wake (Component c)
		{
			if (!c.awoken) {
				c.awoken = true;
				Call (c, "Awake");
			}
			var b = c as Behaviour;
			if (b != null && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
				Call (c, "OnEnable");
		}

		static void Sleep (Component c)
		{
			var b = c as Behaviour;
			if (b != null && b.enabled && c.awoken)
				Call (c, "OnDisable");
			var mb = c as MonoBehaviour;
			if (mb != null)
				mb.StopAllCoroutines ();
		}

		internal static void Added (Component c)
		{
			if (c.gameObject.isAsset || !c.gameObject.activeInHierarchy)
				return;
			if (building > 0)
				deferredAwake.Add (c);
			else
				Wake (c);
		}

		// the objects of go's subtree whose activity follows go's own
		static IEnumerable<GameObject> Following (GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf)
					foreach (var g in Following (child.gameObject))
						yield return g;
		}

		internal static void ActivationChanged (GameObject go, bool wasActive)
		{
			if (go.activeInHierarchy == wasActive || go.transform.root.gameObject.isAsset)
				return;
			foreach (var g in Following (go).ToList ())
				foreach (var c in g.components.ToArray ())
					if (wasActive)
						Sleep (c);
					else
						Added (c);
		}

		internal static void EnabledChanged (Behaviour b)
		{
			if (!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
				return;
			Call (b, b.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy (Object target, float delay)
		{
			if (!target.pendingDestroy || delay <= 0f)
				destroys.Add (new PendingDestroy { target = target, due = Time.time + delay });
			target.pendingDestroy = true;
		}

		internal static void DestroyNow (Object target)
		{
			if (target.destroyed)
				return;
			var go = target as GameObject;
			var c = target as Component;
			if (go != null) {
				foreach (Transform child in go.transform)
					DestroyNow (child.gameObject);
				if (go.activeInHierarchy)
					foreach (var comp in go.components.ToArray ())
						Sleep (comp);
				foreach (var comp in go.components.ToArray ()) {
					if (comp.awoken)
						Call (comp, "OnDestroy");
					comp.destroyed = true;
				}
				if (go.transform.parent != null)
					go.transform.parent.children.Remove (go.transform);
				objects.Remove (go);
			} else if (c != null && !(c is Transform)) {
				if (c.gameObject.activeInHierarchy)
					Sleep (c);
				if (c.awoken)
					Call (c, "OnDestroy");
				c.gameObject.components.Remove (c);
			}
			target.destroyed = true;
		}

		static IEnumerable<MonoBehaviour> Running ()
		{
			foreach (var go in SceneObjects ())
				if (go.activeInHierarchy)
					foreach (var c in go.components.ToArray ()) {
						var mb = c as MonoBehaviour;
						if (mb != null && mb.started && mb.enabled && !mb.destroyed && go.activeInHierarchy)
							yield return mb;
					}
		}

		static void CallAll (string message)
		{
			foreach (var mb in Running ().ToList ())
				if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
					Call (mb, message);
		}

		static void ResumeCoroutines (Coroutine.Phase phase)
		{
			foreach (var go in SceneObjects ())
				foreach (var c in go.components.ToArray ()) {
					var mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed)
						continue;
					foreach (var co in mb.coroutines.ToArray ())
						if (co.Ready (phase))
							co.Advance ();
				}
		}

		static void RunInvocations ()
		{
			foreach (var mb in SceneObjects ().SelectMany (go => go.components.OfType<MonoBehaviour> ()).ToList ())
				foreach (var inv in mb.invocations.ToArray ()) {
					if (mb.destroyed || inv.due > Time.time || !mb.invocations.Contains (inv))
						continue;
					if (inv.repeatRate > 0f)
						inv.due += inv.repeatRate;
					else
						mb.invocations.Remove (inv);
					Call (mb, inv.methodName);
				}
		}

		static void StartPending ()
		{
			List<MonoBehaviour> pending;
			while ((pending = SceneObjects ().Where (go => go.activeInHierarchy).SelectMany (go => go.components.OfType<MonoBehaviour> ())
				.Where (mb => mb.awoken && !mb.started && mb.enabled && !mb.destroyed).ToList ()).Count > 0)
				foreach (var mb in pending) {
					mb.started = true;
					Call (mb, "Start");
				}
		}

		/// Runs one frame of the player loop.
		public static void Step ()
		{
			Time.BeginFrame (FrameTime);
			StartPending ();
			var frameDelta = Time.deltaTime;
			while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f) {
				Time.BeginFixed ();
				CallAll ("FixedUpdate");
				Physics.Simulate (Time.fixedDeltaTime);
				ResumeCoroutines (Coroutine.Phase.Fixed);
			}
			Time.deltaTime = frameDelta;
			// what the fixed steps added starts before this frame's Update, as in Unity
			StartPending ();
			CallAll ("Update");
			ResumeCoroutines (Coroutine.Phase.Update);
			RunInvocations ();
			CallAll ("LateUpdate");
			AudioSource.Advance (Time.unscaledDeltaTime);
			AudioListener.Filter (Time.unscaledDeltaTime);
			Animation.Advance (Time.deltaTime);
			ParticleEmitter.Advance (Time.deltaTime);
			ParticleSystem.Advance (Time.deltaTime);
			Camera.RenderFrame ();
			GUI.BeginFrame ();
			CallAll ("OnGUI");
			ResumeCoroutines (Coroutine.Phase.EndOfFrame);
			foreach (var d in destroys.Where (d => d.due <= Time.time).ToList ()) {
				destroys.Remove (d);
				DestroyNow (d.target);
			}
			if (pendingLevel >= 0)
				LoadPending ();
			Input.EndFrame ();
		}

		/// Runs frames until count have run or the game quits.
		public static void Run (int count)
		{
			for (var i = 0; i < count && !QuitRequested; i++)
				Step ();
		}

		/// The engine's quit at the end of a run (the last frame, or after Application.Quit):
		/// OnApplicationQuit to the scene's objects, then each disabled and destroyed.
		public static void Quit ()
		{
			foreach (var go in SceneObjects ())
				Send (go, "OnApplicationQuit", null);
			foreach (var go in SceneObjects ())
				DestroyNow (go);
		}

		internal static AsyncOperation RequestLevel (int index)
		{
			if (index < 0 || index >= Levels.Count) {
				Debug.LogError ("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return new AsyncOperation { isDone = true };
			}
			pendingLevel = index;
			return pendingLoad = new AsyncOperation ();
		}

		internal static int LevelIndex (string name) { return Levels.FindIndex (l => l.Key == name); }

		internal static bool IsLoadingLevel { get { return pendingLevel >= 0; } }

		static void LoadPending ()
		{
			var index = pendingLevel;
			foreach (var go in SceneObjects ().Where (go => go.transform.parent == null && !go.keptOnLoad))
				DestroyNow (go);
			Application.loadedLevel = index;
			Application.loadedLevelName = Levels[index].Key;
			Time.LevelLoaded ();
			Build (Levels[index].Value);
			pendingLevel = -1;
			pendingLoad.isDone = true;
			foreach (var go in SceneObjects ().Where (go => go.activeInHierarchy))
				Send (go, "OnLevelWasLoaded", index);
		}

		/// Builds level index at once (the first scene of a run).
		public static void LoadFirst (int index)
		{
			RequestLevel (index);
			LoadPending ();
		}
	}
}
