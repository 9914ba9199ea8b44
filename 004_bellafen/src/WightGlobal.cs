using UnityEngine;

/// <summary>
/// Settings that all wights share, held by one object in the scene: the particles of a punch by
/// the relation of what it hits, the effect a hurt creature shows, and the physic materials by type.
/// </summary>
public class WightGlobal : MonoBehaviour
{
	public PunchParticles[] punchParticles;
	public GameObject hurtInstantiate;
	public PhysicMaterialConfig.MaterialConfig[] physicMaterials = new PhysicMaterialConfig.MaterialConfig[0];

	private static WightGlobal _sharedInstance;

	public static WightGlobal SharedInstance
	{
		get
		{
			if (_sharedInstance == null)
			{
				_sharedInstance = (WightGlobal)FindObjectOfType(typeof(WightGlobal));
			}
			return _sharedInstance;
		}
	}
}
