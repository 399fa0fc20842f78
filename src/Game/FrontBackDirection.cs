/// <summary>
/// Side indices as plain int constants, not an enum: 0 and 1.
/// </summary>
public static class FrontBackDirection
{
	public const int Frontside = 0;

	public const int Backside = 1;
}
