/// <summary>
/// Trigger events; None shares value 0 with All, so the two compare equal.
/// </summary>
public enum ColliderTriggerEvent
{
	All,
	OnStay,
	OnEnter,
	OnExit,
	None = All
}
