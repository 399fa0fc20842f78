/// <summary>
/// Four editing modes, numbered 0 to 3; SelectFace is the default.
/// </summary>
public enum EditionMode
{
	SelectFace,
	EditMesh,
	EditMapRenderer,
	AdvancedPicking
}
