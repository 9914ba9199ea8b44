using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Binary stream helpers for the sound logs: cookies that mark each record, lists, vectors and
/// references to Unity objects, which are written by name.
/// </summary>
public static class SerializationExtensions {
	/// <summary>
	/// Raised for every non-null Unity object written, with the name that stands for it.
	/// </summary>
	public static event Action<BinaryWriter, UnityEngine.Object, string> OnWroteUnityReference;

	/// <summary>
	/// Number of bytes WriteCookie writes for this cookie.
	/// </summary>
	public static int CookieLength (this string cookie) {
		return Encoding.ASCII.GetByteCount(cookie);
	}

	/// <summary>
	/// The cookie's characters, without a length, so a reader can check where it stands.
	/// </summary>
	public static void WriteCookie (this BinaryWriter stream, string cookie) {
		stream.Write(Encoding.ASCII.GetBytes(cookie));
	}

	public static void VerifyCookie (this BinaryReader stream, string cookie) {
		var read = Encoding.ASCII.GetString(stream.ReadBytes(cookie.CookieLength()));
		if (read != cookie) {
			throw new InvalidDataException(String.Format("Expected cookie {0} but read {1}", cookie, read));
		}
	}

	/// <summary>
	/// A null list is written as count -1 and read back as null.
	/// </summary>
	public static void Write<T> (this BinaryWriter stream, List<T> list, Action<BinaryWriter, T> write) {
		if (list == null) {
			stream.Write(-1);
			return;
		}
		stream.Write(list.Count);
		foreach (var item in list) {
			write(stream, item);
		}
	}

	public static List<T> ReadList<T> (this BinaryReader stream, Func<BinaryReader, T> read) {
		var count = stream.ReadInt32();
		if (count < 0) {
			return null;
		}
		var list = new List<T>(count);
		for (int i = 0; i < count; i++) {
			list.Add(read(stream));
		}
		return list;
	}

	public static void Write (this BinaryWriter stream, Vector3 value) {
		stream.Write(value.x);
		stream.Write(value.y);
		stream.Write(value.z);
	}

	public static Vector3 ReadVector3 (this BinaryReader stream) {
		return new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
	}

	public static void Write (this BinaryWriter stream, Quaternion value) {
		stream.Write(value.x);
		stream.Write(value.y);
		stream.Write(value.z);
		stream.Write(value.w);
	}

	public static Quaternion ReadQuaternion (this BinaryReader stream) {
		return new Quaternion(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
	}

	/// <summary>
	/// Writes the object's name, or an empty string for null.
	/// </summary>
	public static void WriteUnityObject (this BinaryWriter stream, UnityEngine.Object obj) {
		if (obj == null) {
			stream.Write(String.Empty);
			return;
		}
		var value = obj.name;
		stream.Write(value);
		if (OnWroteUnityReference != null) {
			OnWroteUnityReference(stream, obj, value);
		}
	}

	/// <summary>
	/// Finds the loaded object of type T with the written name; null when there is none.
	/// </summary>
	public static T ReadUnityObject<T> (this BinaryReader stream) where T : UnityEngine.Object {
		var value = stream.ReadString();
		if (String.IsNullOrEmpty(value)) {
			return null;
		}
		return Resources.FindObjectsOfTypeAll(typeof(T)).OfType<T>().FirstOrDefault(o => o.name == value);
	}
}
