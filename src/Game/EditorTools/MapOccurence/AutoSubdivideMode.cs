/// <summary>
/// Three auto-subdivide modes; Meters, value 0, is the default.
/// </summary>
public enum AutoSubdivideMode
{
	Meters,
	SubDivOnAB,
	OnGrid
}
