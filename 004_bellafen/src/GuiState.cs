/// <summary>
/// Seven GUI states numbered 0 to 6, running from inactive to done.
/// </summary>
internal enum GuiState {
	inactive = 0,
	delay = 1,
	attack = 2,
	decay = 3,
	sustain = 4,
	release = 5,
	done = 6,
}
