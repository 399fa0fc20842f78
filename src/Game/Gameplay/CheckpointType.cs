/// <summary>
/// Checkpoint kinds: Soft is 0 and the default, Hard is 1.
/// </summary>
public enum CheckpointType
{
	Soft,
	Hard
}
