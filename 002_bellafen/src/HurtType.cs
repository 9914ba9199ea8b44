using System;

/// <summary>
/// A hurt as Hurt.cs reads it: the low 20 bits name the damage type (numbered in hundreds, a
/// thousand per family), the bits above are categories. Bits 21-23 are the severity that
/// Hurt.Damage returns, bit 24 kills outright, bits 25-30 are families (explosion, fire,
/// restore, reality, timed bomb, reality timed bomb). A named type carries its category bits,
/// so Hurt.Category(type) gives them back. Names used by the different parts for one thing
/// share a value. The modifiers that the files OR onto a type are category bits.
/// </summary>
public enum HurtType
{
	Undefined = 0,
	None = Undefined,
	No = Undefined,

	// Categories: severity
	HurtCategory0 = 1 << 20,
	HurtCategory1 = 1 << 21,
	HurtCategory2 = 1 << 22,
	HurtCategory3 = 1 << 23,
	DeadlyDamage = 1 << 24,
	Ok = HurtCategory0,
	CHARACTER = HurtCategory0,
	Bounce = HurtCategory0,
	Attack = HurtCategory1,
	DAMAGE = HurtCategory1,
	EMIT_DAMAGE = HurtCategory1,
	PopOut = HurtCategory1,
	Directional = HurtCategory2,
	DirectionalHit = HurtCategory2,
	USE = HurtCategory2,
	Skydive = HurtCategory2,
	Energetic = HurtCategory3,
	Energy = HurtCategory3,
	PROJECTILE = HurtCategory3,
	RocketAttack = HurtCategory3,
	Doomed = DeadlyDamage,

	// Categories: families
	Explosion = (1 << 25) | HurtCategory3,
	ExplosionAttack = Explosion,
	ExplosiveAttack = Explosion,
	Burn = (1 << 26) | HurtCategory1,
	_Restore = 1 << 27,
	Restore = _Restore,
	RealityAttack = 1 << 28,
	TimedBombBullet = 1 << 29,
	RealityTimedBombBullet = 1 << 30,
	MapReset = DeadlyDamage | HurtCategory0,
	Fake = MapReset,
	Book = _Restore | HurtCategory0,
	Collected = (1 << 25) | HurtCategory0,
	ImpactCut = (1 << 26) | HurtCategory2,
	CutImpact = ImpactCut,
	OutImpact = (1 << 28) | HurtCategory0,
	BreakImpact = (1 << 28) | HurtCategory2,
	BulletAttack = (1 << 29) | HurtCategory1,
	BlockedStomp = (1 << 30) | HurtCategory0,
	BlockedPunch = (1 << 30) | HurtCategory1,
	Despawn = (1 << 30) | DeadlyDamage,
	Somethingisgood = _Restore | HurtCategory1,
	Somethingisclose = (1 << 29) | HurtCategory0,

	// 1000: blows of creatures and players
	Simple = HurtCategory1 | 1100,
	Punch = Simple | Directional | Energetic,
	PUNCH = Punch,
	Hit = HurtCategory1 | 1200,
	Blow = HurtCategory2 | 1300,
	Melee = HurtCategory1 | 1400,
	GenericBlunt = HurtCategory1 | 1500,
	Generic = GenericBlunt,
	BluntAttack = HurtCategory2 | 1600,
	ImpactBlunt = HurtCategory1 | 1700,
	Knock = HurtCategory1 | 1800,
	StunAttack = HurtCategory0 | 1900,
	Stun = StunAttack,
	AttackedByStrongStrike = HurtCategory2 | 1010,
	AttackedByStrongStrikeForward = HurtCategory2 | 1020,
	AttackedByWeaponStrongStrikeUp = HurtCategory3 | 1030,
	AttackedByWeaponStrongStrikeDown = HurtCategory3 | 1040,
	AttackedByWeaponStrongStrikeForward = HurtCategory3 | 1050,
	AtackedByWeaponHitLeft = HurtCategory2 | 1060,
	AtackedByWeaponHitRight = HurtCategory2 | 1070,
	Dodged = HurtCategory0 | 1080,
	StompedIntangible = HurtCategory0 | 1090,

	// 2000: cutting, piercing and thorns
	Cut = ImpactCut | 2100,
	B = ImpactCut,
	Piercing = HurtCategory2 | 2200,
	Spike = HurtCategory2 | 2300,
	Nail = HurtCategory1 | 2400,
	NailUltra = HurtCategory3 | 2500,
	Kaktus = HurtCategory1 | 2600,
	Pine = HurtCategory2 | 2700,
	Braun = HurtCategory2 | 2800,
	Pomegranate = HurtCategory1 | 2900,
	SpikeTrap = DeadlyDamage | 2010,
	SpearTrap = SpikeTrap,
	Yes = DeadlyDamage | 2020,
	LarvaBite = HurtCategory1 | 2030,
	// Boulder and Urchin OR these onto their damage type (Knock, Piercing): they are categories.
	BreakingThorns = HurtCategory2,

	// 3000: harmless contact and movement
	Thrown = HurtCategory0 | 3100,
	Fall = HurtCategory0 | 3200,
	ForceField = HurtCategory0 | 3300,
	Projectile = HurtCategory0 | 3400,
	GROUND = HurtCategory0 | 3500,
	ChargabelGround = GROUND,
	Overlap = HurtCategory0,
	Shove = HurtCategory0 | 3700,
	Playful = HurtCategory0 | 3800,
	Relative = HurtCategory0,
	SafeImpact = HurtCategory0 | 3900,
	DropdownPlatform = HurtCategory0 | 3010,
	OutsideState = HurtCategory0,
	Time = Fake | 3020,
	FakeFallDeath = Fake | 3030,
	Spawned = HurtCategory0,
	Force = HurtCategory0 | 3050,
	Dissolve = Force,

	// 4000: crushing and mechanics
	Crush = DeadlyDamage | 4100,
	Mechanical = HurtCategory2 | 4200,
	BreakingBrake = HurtCategory2,
	BreakingFeistGate = HurtCategory2,

	// 5000: energy, fire and poison
	Radiation = HurtCategory2 | 5100,
	ImpactFire = Burn | 5200,
	Thermal = Burn | 5300,
	Thermic = Thermal,
	RheaFire = Burn | 5400,
	MedeaPoison = HurtCategory1 | 5500,
	MedeaPoisonBig = HurtCategory2 | 5600,
	Honey = HurtCategory0 | 5700,
	MedeaWeapon = HurtCategory2 | 5800,
	RheaWeapon = HurtCategory2 | 5900,
	OkeanosWeapon = HurtCategory2 | 5010,

	// 6000: shots and explosions
	ShootAttack = HurtCategory1 | 6100,
	Bullet = BulletAttack | 6200,
	Swarm = BulletAttack | 6300,

	// 7000: whole objects
	All = DeadlyDamage | 7100,

	// 9000: restoring
	Healing = _Restore | 9100,
}
