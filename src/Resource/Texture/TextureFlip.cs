/// <summary>
/// Texture flip modes; HVFlip (3) applies both horizontal and vertical flips.
/// </summary>
public enum TextureFlip
{
	NoFlip,
	HFlip,
	VFlip,
	HVFlip
}
