/// <summary>
/// Options for creating something new; None (0) means no choice.
/// </summary>
public enum CreateNewGUIOption
{
	None,
	Map,
	TextureAtlas,
	MapRenderer
}
