/// <summary>
/// Collision flags are distinct powers of two, so they combine with bitwise OR and are tested with
/// AND; the wall variants use bits 7 to 9.
/// </summary>
public static class Global
{
	public const int c_CollisionFlag_Ground = 1;

	public const int c_CollisionFlag_Wall = 2;

	public const int c_CollisionFlag_Ceiling = 4;

	public const int c_CollisionFlag_WallGround = 128;

	public const int c_CollisionFlag_WallVertical = 256;

	public const int c_CollisionFlag_WallCeiling = 512;
}
