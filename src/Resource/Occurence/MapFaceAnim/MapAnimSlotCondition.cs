/// <summary>
/// Animation slot lookup rules: None (0), FindByRank (1), FindByKey (2).
/// </summary>
public enum MapAnimSlotCondition
{
	None,
	FindByRank,
	FindByKey
}
