/// <summary>
/// Menu item commands; None is 0, the other fourteen follow in order.
/// </summary>
public enum MenuItemCommand
{
	None,
	NewGame,
	SetMenuLanguage,
	SetGamePackLanguage,
	SetMenuAndGamePackLanguage,
	SetMenuAndGamePackLanguageAndGo,
	LoadGame,
	SaveGame,
	MenuPage,
	QuitToMainMenu,
	SkipCutscene,
	Quit,
	Play,
	Editor,
	LevelSelect
}
