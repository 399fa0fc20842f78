/// <summary>
/// Audio actions Play, Loop, Pause, Stop, numbered 0 through 3 in order.
/// </summary>
public enum AudioActionType
{
	Play,
	Loop,
	Pause,
	Stop
}
