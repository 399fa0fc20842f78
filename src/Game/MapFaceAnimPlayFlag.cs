/// <summary>
/// Face animation play modes; None (0) precedes the two finite-animation variants.
/// </summary>
public enum MapFaceAnimPlayFlag
{
	None,
	FiniteAnim_AutoStop,
	FiniteAnim_Loop
}
