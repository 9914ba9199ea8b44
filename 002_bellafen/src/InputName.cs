/// <summary>
/// The game's actions that can be set in the inspector; <see cref="InputManager.inputNames"/>
/// gives each one's output name on the switch board.
/// </summary>
public enum InputName
{
	Jump,
	PickupUse,
	DropShove,
	MenuToggle,
	MenuSelect,
	MenuLeft,
	MenuRight,
	MenuUp,
	MenuDown,
}
