/// <summary>
/// Parser states Free, Tag, Content and Error, numbered 0 to 3.
/// </summary>
public enum ParserStatus
{
	Free,
	Tag,
	Content,
	Error
}
