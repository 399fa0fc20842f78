/// <summary>
/// Four asset storage formats, with Xml as the default zero value.
/// </summary>
public enum AssetFormat
{
	Xml,
	Bin,
	CompressedBin,
	Raw
}
