/// <summary>
/// Value types a state watch compares: Float is 0, Int is 1 and Boolean is 2.
/// </summary>
public enum StateWatchTypeEnum
{
	Float,
	Int,
	Boolean
}
