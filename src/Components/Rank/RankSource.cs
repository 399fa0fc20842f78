/// <summary>
/// Source of a rank value: CustomValue is 0 and the default, ActionVar is 1.
/// </summary>
public enum RankSource
{
	CustomValue,
	ActionVar
}
