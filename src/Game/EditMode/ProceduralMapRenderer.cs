/// <summary>
/// Procedural map renderer choice: None (0) or GeodesicSphere (1) only.
/// </summary>
public enum ProceduralMapRenderer
{
	None,
	GeodesicSphere
}
