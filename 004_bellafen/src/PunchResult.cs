/*
 * Bit flags describing what a punch hit; EffectMask 15 covers the four flags HitColliders through
 * HitHurtCritical.
 */
using System;

[Flags]
public enum PunchResult {
	NoHit = 0,
	HitColliders = 1,
	HitRigidbodies = 2,
	HitHurt = 4,
	HitHurtCritical = 8,
	HitTriggers = 16,
	DropWeapon = 32,
	BreakWeapon = 64,
	EffectMask = 15,
}
