/// <summary>
/// Values are grouped by hundreds: navigation, level loading, display settings and input.
/// </summary>
public enum MenuAction {
	None = 0,
	Close = 100,
	Back = 101,
	OpenMenu = 110,
	OpenMenuUnlocked = 120,
	OpenMenuJoystick = 130,
	LoadLevel = 200,
	LoadLevelIndex = 201,
	LoadLevelUnlocked = 205,
	LoadLevelLatest = 206,
	NewGame = 207,
	Quit = 210,
	Quality = 300,
	Resolution = 310,
	Fullscreen = 320,
	Language = 330,
	Input = 400,
	Sensitivity = 410,
	Calibrate = 420,
	ResetInput = 430,
}
