/// <summary>
/// Message parameter kinds, with None as value 0, the default.
/// </summary>
public enum MessageParamType
{
	None,
	Bool,
	Int,
	LevelObject
}
