/// <summary>
/// Operands that combine rule tests: OR is 0 and AND is 1.
/// </summary>
public enum DialogItemRuleOperandType
{
	OR,
	AND
}
