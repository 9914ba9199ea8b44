// Stand-in for Boo.Lang (the Boo runtime library that Unity ships): Hash, Boo's dictionary,
// a Hashtable.
using System.Collections;

namespace Boo.Lang
{
	public class Hash : Hashtable
	{
	}
}
