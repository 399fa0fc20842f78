/// <summary>
/// Collider trigger condition: None (0) or OnAction (1), nothing else.
/// </summary>
public enum ColliderTriggerCondition
{
	None,
	OnAction
}
