/// <summary>
/// Kinds of persisted tree node, with None as the zero default.
/// </summary>
public enum PersistentTreeNodeType
{
	None,
	String,
	Int,
	Dialog
}
