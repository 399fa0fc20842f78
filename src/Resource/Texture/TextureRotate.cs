/// <summary>
/// Texture rotations in 90-degree steps, so value times 90 gives degrees.
/// </summary>
public enum TextureRotate
{
	Rotate0,
	Rotate90,
	Rotate180,
	Rotate270
}
