using System;
using UnityEngine;

/// <summary>
/// The scene's root objects that hold everything created at runtime, so the hierarchy stays tidy.
/// Each is created the first time it is asked for, and again after a level load destroyed it;
/// Persistent alone is kept across levels.
/// </summary>
public static class Containers {
	private static GameObject persistent, singletons, instantiated, none;

	/// <summary>Kept across level loads: managers that live for the whole game.</summary>
	public static GameObject Persistent {
		get { return Get(ref persistent, "Persistent", true); }
	}

	/// <summary>The per-level single instances (indexes, collision managers).</summary>
	public static GameObject Singletons {
		get { return Get(ref singletons, "Singletons", false); }
	}

	/// <summary>Where CreateInstance and InstantiateAt put their copies unless a parent is given.</summary>
	public static GameObject Instantiated {
		get { return Get(ref instantiated, "Instantiated", false); }
	}

	/// <summary>For copies that belong to no object in particular.</summary>
	public static GameObject None {
		get { return Get(ref none, "None", false); }
	}

	private static GameObject Get(ref GameObject container, string name, bool persist) {
		if (container == null) {
			container = new GameObject(name);
			if (persist)
				UnityEngine.Object.DontDestroyOnLoad(container);
		}
		return container;
	}

	/// <summary>
	/// Copies template (a GameObject or a component, whose object is copied) and puts the copy under
	/// parent, by default Instantiated; the copy keeps the template's world position.
	/// </summary>
	public static T CreateInstance<T>(T template, GameObject parent = null) where T : UnityEngine.Object {
		T instance = UnityEngine.Object.Instantiate(template);
		Place(instance, parent);
		return instance;
	}

	public static T CreateInstance<T>(T template, Vector3 position, Quaternion rotation) where T : UnityEngine.Object {
		T instance = (T)UnityEngine.Object.Instantiate(template, position, rotation);
		Place(instance, null);
		return instance;
	}

	/// <summary>Copies prefab to position, with the prefab's own rotation.</summary>
	public static T InstantiateAt<T>(T prefab, Vector3 position) where T : UnityEngine.Object {
		return CreateInstance(prefab, position, TransformOf(prefab).rotation);
	}

	public static T InstantiateAt<T>(T prefab, Vector3 position, Quaternion rotation) where T : UnityEngine.Object {
		return CreateInstance(prefab, position, rotation);
	}

	/// <summary>Copies prefab to the position and rotation of at.</summary>
	public static T InstantiateAt<T>(T prefab, Transform at) where T : UnityEngine.Object {
		return CreateInstance(prefab, at.position, at.rotation);
	}

	public static T InstantiateAt<T>(T prefab, Transform at, Quaternion rotation) where T : UnityEngine.Object {
		return CreateInstance(prefab, at.position, rotation);
	}

	private static void Place(UnityEngine.Object instance, GameObject parent) {
		TransformOf(instance).parent = (parent != null ? parent : Instantiated).transform;
	}

	private static Transform TransformOf(UnityEngine.Object obj) {
		var go = obj as GameObject;
		if (go != null)
			return go.transform;
		var component = obj as Component;
		if (component != null)
			return component.transform;
		throw new ArgumentException("Not a GameObject or Component: " + obj);
	}
}

public static class ContainersExtensions {
	public static T InstantiateAt<T>(this T prefab, Vector3 position) where T : UnityEngine.Object {
		return Containers.InstantiateAt(prefab, position);
	}

	public static T InstantiateAt<T>(this T prefab, Transform at) where T : UnityEngine.Object {
		return Containers.InstantiateAt(prefab, at);
	}

	public static T InstantiateAt<T>(this T prefab, Transform at, Quaternion rotation) where T : UnityEngine.Object {
		return Containers.InstantiateAt(prefab, at, rotation);
	}
}
