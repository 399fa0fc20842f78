/// <summary>
/// Playback status of an event: Waiting is 0, Playing is 1 and Terminated is 2.
/// </summary>
public enum EventPlaybackStatus
{
	Waiting,
	Playing,
	Terminated
}
