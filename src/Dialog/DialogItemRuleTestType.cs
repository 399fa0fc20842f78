/// <summary>
/// Six rule test kinds, running from isEqual at 0 to isFalse at 5.
/// </summary>
public enum DialogItemRuleTestType
{
	isEqual,
	isNotEqual,
	isSuperiorTo,
	isInferiorTo,
	isTrue,
	isFalse
}
