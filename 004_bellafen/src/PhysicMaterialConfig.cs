/*
 * Holds the list of physic materials, each tagged as either a stand or a walk material.
 */
using System;
using UnityEngine;

public class PhysicMaterialConfig : WightConfig
{
	public enum MaterialType
	{
		StandMaterial,
		WalkMaterial
	}

	[Serializable]
	public class MaterialConfig
	{
		public MaterialType type;

		public PhysicMaterial material;
	}

	public MaterialConfig[] materials;
}
