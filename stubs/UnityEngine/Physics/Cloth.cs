// Stand-in for the Unity engine: the cloth components, kept only as types (nothing simulates cloth).
namespace UnityEngine
{
	public class Cloth : Component { }

	public class InteractiveCloth : Cloth { }

	public class SkinnedCloth : Cloth { }

	public struct ClothSkinningCoefficient { }
}
