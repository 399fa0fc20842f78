/// <summary>
/// Position offset reference frames: Global (0), Local (1), FatherLocal (2).
/// </summary>
public enum PosOffsetterSystem
{
	Global,
	Local,
	FatherLocal
}
