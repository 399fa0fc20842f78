/// <summary>
/// Four compass directions in clockwise order: North is 0, East is 1, South is 2 and West is 3.
/// </summary>
public enum CardinalDirection
{
	North,
	East,
	South,
	West
}
