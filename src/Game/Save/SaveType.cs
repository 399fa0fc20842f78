/// <summary>
/// Common and ProtoType are aliases of Data, so all three equal 0.
/// </summary>
public enum SaveType
{
	Data,
	Player,
	Resource,
	Common = Data,
	ProtoType = Data
}
