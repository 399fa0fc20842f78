/// <summary>
/// One texture flag, Climbable, value 0; not marked as bit flags.
/// </summary>
public enum TextureFlag
{
	Climbable
}
