/// <summary>
/// Card kinds; Weapon, with value 0, is the only member and the default.
/// </summary>
public enum CardType
{
	Weapon
}
