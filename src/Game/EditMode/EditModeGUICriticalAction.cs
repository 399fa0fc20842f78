/// <summary>
/// Edit-mode GUI critical actions; None is 0, the default value.
/// </summary>
public enum EditModeGUICriticalAction
{
	None,
	SaveFile,
	LoadFile,
	SaveLevelFile,
	SaveBinLevel
}
