public enum VarSelectionType
{
	StateAndRankSelection,
	SingleSelection
}
