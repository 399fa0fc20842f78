/// <summary>
/// Audio source states; Stopped is 0, so it is the default.
/// </summary>
public enum AudioSourceStatus
{
	Stopped,
	Playing,
	Paused
}
