/// <summary>
/// Variable selection modes; ActionStateSelection aliases StateAndRankSelection, so both have value
/// 0.
/// </summary>
public enum VarSelectionType
{
	StateAndRankSelection,
	SingleSelection,
	ActionStateSelection = StateAndRankSelection
}
