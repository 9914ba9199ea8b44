// Stand-in for the Unity engine: the Font and TextAsset assets. A font is only its name; a text
// asset holds the text it was made with.
namespace UnityEngine
{
	public sealed class Font : Object
	{
	}

	public class TextAsset : Object
	{
		public TextAsset () : this ("") { }

		public TextAsset (string text) { this.text = text; }

		public string text { get; private set; }
	}
}
