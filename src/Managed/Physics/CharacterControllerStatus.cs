/// <summary>
/// Character controller states; Normal (0) is default, then four limiting rules.
/// </summary>
public enum CharacterControllerStatus
{
	Normal,
	CrouchRule,
	SlideRule,
	HeadUpwardLimited,
	HeadLateralLimited
}
