// Stand-in for the Unity engine: Material and Shader; a material keeps its shader and the values
// of its named properties (colours, floats, vectors, textures) in a dictionary, nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader> ();

		internal Shader (string name) { this.name = name; }

		public static Shader Find (string name)
		{
			Shader shader;
			if (!found.TryGetValue (name, out shader))
				found[name] = shader = new Shader (name);
			return shader;
		}

		public bool isSupported { get { return true; } }

		// Unity's built-in transparent and particle shaders draw in the Transparent queue
		public int renderQueue { get { return name.Contains ("Transparent") || name.StartsWith ("Particles/") ? 3000 : 2000; } }
	}

	public class Material : Object
	{
		Dictionary<string, object> values = new Dictionary<string, object> ();
		int queue = -1;

		public Material () { }

		public Material (Shader shader) { this.shader = shader; }

		public Material (Material source)
		{
			name = source.name;
			shader = source.shader;
			queue = source.queue;
			values = new Dictionary<string, object> (source.values);
		}

		// a shader's source text: the material gets a shader named as the text names it
		public Material (string contents)
		{
			var match = Regex.Match (contents, "Shader\\s*\"([^\"]*)\"");
			shader = new Shader (match.Success ? match.Groups[1].Value : "");
		}

		public Shader shader { get; set; }

		public int renderQueue {
			get { return queue >= 0 || shader == null ? queue : shader.renderQueue; }
			set { queue = value; }
		}

		public Vector2 mainTextureOffset {
			get { return Get ("_MainTex_Offset", Vector2.zero); }
			set { values["_MainTex_Offset"] = value; }
		}

		public Vector2 mainTextureScale {
			get { return Get ("_MainTex_Scale", Vector2.one); }
			set { values["_MainTex_Scale"] = value; }
		}

		T Get<T> (string property, T otherwise)
		{
			object value;
			return values.TryGetValue (property, out value) && value is T ? (T)value : otherwise;
		}

		public void SetColor (string propertyName, Color color) { values[propertyName] = color; }

		public Color GetColor (string propertyName) { return Get (propertyName, new Color (0f, 0f, 0f, 0f)); }

		public void SetFloat (string propertyName, float value) { values[propertyName] = value; }

		public void SetVector (string propertyName, Vector4 vector) { values[propertyName] = vector; }

		public void SetTexture (string propertyName, Texture texture) { values[propertyName] = texture; }

		public Texture GetTexture (string propertyName) { return Get<Texture> (propertyName, null); }

		public bool SetPass (int pass) { return true; }

		// colours and floats that both materials have are blended; the rest is left as it is
		public void Lerp (Material start, Material end, float t)
		{
			foreach (var pair in start.values) {
				object other;
				if (!end.values.TryGetValue (pair.Key, out other))
					continue;
				if (pair.Value is Color && other is Color)
					values[pair.Key] = Color.Lerp ((Color)pair.Value, (Color)other, t);
				else if (pair.Value is float && other is float)
					values[pair.Key] = Mathf.Lerp ((float)pair.Value, (float)other, t);
			}
		}
	}
}
