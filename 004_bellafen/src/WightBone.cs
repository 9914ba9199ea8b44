/// <summary>
/// The named bones of a wight (see BoneHelper.boneNames). The second names are the ones that
/// PickupHelper's slots, AnimationConfig's mixing and the decisions use for the same bones.
/// None has no bone.
/// </summary>
public enum WightBone {
	None = -1,
	Root = 0,
	Abdomen,
	Head,
	ArmLeft,
	ArmRight,
	HandLeft,
	HandRight,
	HandCenter,
	Hat,
	Backpiece,
	SecondBackpiece,
	MouthBase,

	RootBone = Root,
	Base = Root,
	LeftArm = ArmLeft,
	RightArm = ArmRight,
	Left = HandLeft,
	Right = HandRight,
	Center = HandCenter,
	Back = Backpiece,
	Backpack = SecondBackpiece,
	Beak = MouthBase,
}
