/// <summary>
/// Menu page ids; Count is 11, the number of pages declared before it, and None is 12.
/// </summary>
public enum MenuPageId
{
	Main,
	LoadGame,
	SaveGame,
	LevelSelect,
	Options,
	InitialLanguage,
	Language,
	Controls,
	ControlsKeyboard,
	ControlsMouseJoysticks,
	Accessibility,
	Count,
	None
}
