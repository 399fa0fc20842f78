/// <summary>
/// Two haptic control targets, Feet (0) and Head (1), by name.
/// </summary>
public enum Ctrl
{
	Feet,
	Head
}
