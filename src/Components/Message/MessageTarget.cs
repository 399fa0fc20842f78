/// <summary>
/// Two message recipients: Player has value 0 and LOSelection has value 1.
/// </summary>
public enum MessageTarget
{
	Player,
	LOSelection
}
