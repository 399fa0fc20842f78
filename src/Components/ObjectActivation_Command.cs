/// <summary>
/// Two object activation commands: SetValue is 0 and ToggleValue is 1.
/// </summary>
public enum ObjectActivation_Command
{
	SetValue,
	ToggleValue
}
