public enum SaveType
{
	Data,
	Player,
	Resource
}
