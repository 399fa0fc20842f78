/// <summary>
/// Face shapes Square and Triangle, plus Invalid as value 2.
/// </summary>
public enum FaceType
{
	Square,
	Triangle,
	Invalid
}
