using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A system that provides named access to common bones.
/// </summary>
public class BoneHelper : WightHelper, IWightBoneProvider
{
	/// <summary>
	/// Keys are looked up by exact name among the root's descendants; a WightBone with no entry
	/// here (None) has no bone, except Root.
	/// </summary>
	public static Dictionary<WightBone, string> boneNames = new Dictionary<WightBone, string>
	{
		{ WightBone.Abdomen,        "bauchB"              },
		{ WightBone.Head,           "HeadBase"            },
		{ WightBone.ArmLeft,        "L_armoB"             },
		{ WightBone.HandLeft,       "LeftPickupSlot"      },
		{ WightBone.Hat,            "HatPickupSlot"       },
		{ WightBone.HandCenter,     "CenterPickupSlot"    },
		{ WightBone.ArmRight,       "R_armoB"             },
		{ WightBone.HandRight,      "RightPickupSlot"     },
		{ WightBone.Backpiece,      "BackPickupSlot"      },
		{ WightBone.MouthBase,      "Mouth"               },
		{ WightBone.SecondBackpiece, "BackpackPickupSlot" }
	};


	protected Dictionary<WightBone, Transform> bones = new Dictionary<WightBone, Transform>();


	//-----
	// Implementation
	//-----

	/// <summary>
	/// Get the bone for the WightBone type specified.
	/// Will return null if no bone exists for the type.
	/// </summary>
	public Transform GetBone (WightBone type)
	{
		// warnMissing is passed as true but GetBone never reads it.
		return GetBone(type, true);
	}
	
	/// <summary>
	/// Get the bone for the WightBone type specified.
	/// Will return null if no bone exists for the type.
	/// </summary>
	public Transform GetBone (WightBone type, bool warnMissing)
	{
		// Return root for WightBone.Root
		if (type == WightBone.Root)
			return Core.transform;
		
		// Namelookup for missing bones
		if (!bones.ContainsKey(type))
		{
			Transform result = boneNames.ContainsKey(type) ? Core.transform.FindInChildren(boneNames[type], false) : null;
			// A miss is cached as null, so a bone added to the hierarchy later is never found by
			// this helper.
			bones[type] = result;
		}
		return bones[type];
	}
}
