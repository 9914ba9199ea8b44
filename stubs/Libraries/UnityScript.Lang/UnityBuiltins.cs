// Stand-in for UnityScript.Lang (the UnityScript runtime library that Unity ships). The game's
// files only name the namespace (`using UnityScript.Lang;`); this empty class gives it a type
// so that it exists.
namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
	}
}
