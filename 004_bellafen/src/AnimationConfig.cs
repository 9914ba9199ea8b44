/*
 * Builds the table of animation setup parameters, keyed by SetupType. Each entry sets a layer,
 * speed, fade and extra times, a wrap mode and, for some entries, a list of WightBone values.
 * Entries leave any field they do not set at the SetupConfig defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationConfig : IWightConfig
{
	/// <summary>
	/// Intermission and Drop have explicit values. Members after IntermissionFullBody (14) continue
	/// counting from it, so Hurt is 15 and no member has 12. Inserting a member renumbers every
	/// member after it.
	/// </summary>
	public enum SetupType
	{
		Default, 
		Walk, 
		Carry, 
		Jump, 
		Fly, 
		Land, 
		Punch, 
		PunchShort, 
		Shoot, 
		Pickup, 
		Throw, 
		Intermission = 13, 
		Drop = 11, 
		IntermissionFullBody = 14, 
		Hurt, 
		HurtFullBody, 
		WalkStand, 
		WalkWeaponLeft, 
		WalkWeaponRight, 
		Eat, 
		PunchPlayer, 
		WalkPush, 
		Turn, 
		PunchPlayerFullBody, 
		PlayerHollowTree, 
		PunchLegs, 
		PunchUpperBody
	}

	/// <summary>
	/// Fields not set in an initializer keep their defaults: speed 0, times 0, mixing null, and
	/// wrapMode Loop.
	/// </summary>
	public class SetupConfig
	{
		/// <summary>
		/// Only the Walk entry sets this. Every other entry leaves it false.
		/// </summary>
		public bool enabled;

		public int layer;

		public float speed;

		/// <summary>
		/// Entries without a bone list, such as Punch or HurtFullBody, leave this null.
		/// </summary>
		public WightBone[] mixing;

		public float fadeInTime;

		public float fadeOutTime;

		/// <summary>
		/// Entries use both signs here: Pickup has 0.2 and PunchLegs has -0.5.
		/// </summary>
		public float extraTime;

		public WrapMode wrapMode = WrapMode.Loop;

		public bool dontFinishFades;

		public bool reuseStates;

		public AnimationHelper.SelectorType selector;

		public AnimationHelper.HandlerType handler;
	}

	/// <summary>
	/// There is one entry per added SetupType. Default has no entry, so looking it up finds
	/// nothing.
	/// </summary>
	public Dictionary<SetupType, SetupConfig> setups;

	public AnimationConfig()
	{
		// Dictionary.Add throws on a duplicate key, so adding a second entry for a SetupType makes
		// the constructor fail.
		Dictionary<SetupType, SetupConfig> dictionary = new Dictionary<SetupType, SetupConfig>();

		// Walk sets no speed, so its speed stays 0. It is the only entry that sets a selector and
		// a handler.
		dictionary.Add(SetupType.Walk, new SetupConfig
		{
			enabled = true,
			layer = 50,
			fadeInTime = 1f / 6f,
			fadeOutTime = 2f / 3f,
			reuseStates = true,
			selector = AnimationHelper.SelectorType.Velocity,
			handler = AnimationHelper.HandlerType.Step
		});

		// WalkStand uses the reverse of Walk's fades: fade in over 2/3 and fade out over 1/6. It
		// also sets dontFinishFades.
		dictionary.Add(SetupType.WalkStand, new SetupConfig
		{
			layer = 51,
			speed = 1f,
			fadeInTime = 2f / 3f,
			fadeOutTime = 1f / 6f,
			wrapMode = WrapMode.Loop,
			dontFinishFades = true
		});

		dictionary.Add(SetupType.WalkPush, new SetupConfig
		{
			layer = 52,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 3f
		});

		// Turn shares layer 52 with WalkPush.
		dictionary.Add(SetupType.Turn, new SetupConfig
		{
			layer = 52,
			speed = 1f,
			fadeInTime = 0.5f,
			fadeOutTime = 0.5f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		dictionary.Add(SetupType.WalkWeaponLeft, new SetupConfig
		{
			layer = 53,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 6f,
			mixing = new WightBone[1] { WightBone.LeftArm }
		});

		dictionary.Add(SetupType.WalkWeaponRight, new SetupConfig
		{
			layer = 61,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 6f,
			mixing = new WightBone[1] { WightBone.RightArm }
		});

		dictionary.Add(SetupType.Fly, new SetupConfig
		{
			layer = 62,
			speed = 1f,
			fadeInTime = 0.25f,
			fadeOutTime = 1f / 12f,
			wrapMode = WrapMode.PingPong
		});

		// Jump sets no fade times, so both stay 0.
		dictionary.Add(SetupType.Jump, new SetupConfig
		{
			layer = 60,
			speed = 1f,
			wrapMode = WrapMode.ClampForever
		});

		dictionary.Add(SetupType.Land, new SetupConfig
		{
			layer = 60,
			speed = 1f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever
		});

		// Carry uses layer 125, above the punch entries at 100. It mixes both arms.
		dictionary.Add(SetupType.Carry, new SetupConfig
		{
			layer = 125,
			speed = 1f,
			fadeOutTime = 1f / 12f,
			wrapMode = WrapMode.PingPong,
			mixing = new WightBone[2]
			{
				WightBone.LeftArm,
				WightBone.RightArm
			}
		});

		dictionary.Add(SetupType.Punch, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever
		});

		dictionary.Add(SetupType.PunchUpperBody, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		// PunchLegs sits one layer below Punch (99 against 100) and is the only entry with a
		// negative extraTime.
		dictionary.Add(SetupType.PunchLegs, new SetupConfig
		{
			layer = 99,
			speed = 1f,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever,
			extraTime = -0.5f
		});

		dictionary.Add(SetupType.PunchPlayer, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 30f,
			fadeOutTime = 0.5f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		dictionary.Add(SetupType.PunchPlayerFullBody, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 30f,
			fadeOutTime = 0.5f,
			wrapMode = WrapMode.ClampForever
		});

		dictionary.Add(SetupType.PunchShort, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 12f,
			fadeOutTime = 0.5f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		dictionary.Add(SetupType.Shoot, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 3f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever
		});

		dictionary.Add(SetupType.Pickup, new SetupConfig
		{
			layer = 150,
			speed = 1f,
			fadeInTime = 1f / 12f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever,
			extraTime = 0.2f,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		dictionary.Add(SetupType.Throw, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 6f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		dictionary.Add(SetupType.Drop, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 6f,
			fadeOutTime = 1f / 6f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[2]
			{
				WightBone.LeftArm,
				WightBone.RightArm
			}
		});

		dictionary.Add(SetupType.Eat, new SetupConfig
		{
			layer = 90,
			speed = 1f,
			fadeInTime = 1f / 3f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[2]
			{
				WightBone.LeftArm,
				WightBone.RightArm
			}
		});

		dictionary.Add(SetupType.Intermission, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 3f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.PingPong,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		dictionary.Add(SetupType.IntermissionFullBody, new SetupConfig
		{
			layer = 100,
			speed = 1f,
			fadeInTime = 1f / 3f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.PingPong
		});

		// Hurt and HurtFullBody share the highest layer in the table, 200.
		dictionary.Add(SetupType.Hurt, new SetupConfig
		{
			layer = 200,
			speed = 1f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		dictionary.Add(SetupType.HurtFullBody, new SetupConfig
		{
			layer = 200,
			speed = 1f,
			fadeOutTime = 2f / 3f,
			wrapMode = WrapMode.ClampForever
		});

		dictionary.Add(SetupType.PlayerHollowTree, new SetupConfig
		{
			layer = 190,
			speed = 1f,
			fadeInTime = 1f / 3f,
			fadeOutTime = 1f / 3f,
			wrapMode = WrapMode.ClampForever,
			mixing = new WightBone[1] { WightBone.RootBone }
		});

		// The dictionary is filled completely before it is assigned to setups.
		setups = dictionary;
	}
}
