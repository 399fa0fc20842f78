/// <summary>
/// A dialog rule element is either an Operand, value 0, or a Test, value 1.
/// </summary>
public enum DialogItemRuleType
{
	Operand,
	Test
}
