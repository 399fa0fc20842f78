/// <summary>
/// Menu item kinds; None (0) is the default, eight kinds follow.
/// </summary>
public enum MenuItemType
{
	None,
	Button,
	Text,
	KeyBinding,
	AxisBinding,
	Slider,
	GameSave,
	Toggle,
	SetLanguageButton
}
