/// <summary>
/// Asset location: FileSystem is 0 and the default, Embedded is 1.
/// </summary>
public enum AssetLocation
{
	FileSystem,
	Embedded
}
