/// <summary>
/// Lighting setting choice between Game (0) and Editor (1) values.
/// </summary>
public enum LightsSetting
{
	Game,
	Editor
}
