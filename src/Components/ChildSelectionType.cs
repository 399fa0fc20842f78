/// <summary>
/// Three ways to select a child, numbered 0 to 2 in declaration order.
/// </summary>
public enum ChildSelectionType
{
	NodeSubKey,
	RuleBranch,
	PlayerChoice
}
