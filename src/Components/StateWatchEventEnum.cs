/// <summary>
/// Three watch conditions on a state value, numbered 0 to 2.
/// </summary>
public enum StateWatchEventEnum
{
	BecomesHigherThan,
	BecomesLowerThan,
	BecomesEqualTo
}
