using UnityEngine;

/// <summary>
/// Evaluates one configured test by comparing a source value (a ranked slot of a state, or a single
/// selection) against the matching parameter selection.
/// </summary>
public class ActionCondition : ManifestSerializable
{
	public VarSelectionType				sourceSelectionType 	= VarSelectionType.ActionStateSelection;
	public Action_StateSelection 		stateSelection 			= new Action_StateSelection();
	public Action_IntSelection			intSourceSelection 		= new Action_IntSelection();
	public Action_BooleanSelection		booleanSourceSelection 	= new Action_BooleanSelection();
	public Action_FloatSelection		floatSourceSelection 	= new Action_FloatSelection();
	public Action_IntSelection 			valueRankSelection 		= new Action_IntSelection();
	
	public ActionConditionTest 			conditionTest;
	public Action_IntSelection			intParamSelection 		= new Action_IntSelection();
	public Action_StateSelection		stateParamSelection		= new Action_StateSelection();
	public Action_LevelObjectSelection	loParamSelection 		= new Action_LevelObjectSelection();
	public Action_FloatSelection		floatParamSelection		= new Action_FloatSelection();
	
	/// <summary>
	/// Names of the persisted fields. A field left off this list is not saved.
	/// </summary>
	public override string[] DataSaveMembers()
	{
        return new string[]{"stateSelection", "conditionTest", "valueRankSelection", "intParamSelection", "stateParamSelection", "loParamSelection", "sourceSelectionType", "intSourceSelection", "booleanSourceSelection", "floatSourceSelection", "floatParamSelection"};
	}
	
 	/// <summary>
 	/// Returns -1 when the source state is missing or the selection type is neither handled case,
 	/// so int tests then compare against -1.
 	/// </summary>
 	private int GetSourceInt(Action action, State actionParams)
	{
		int result = -1;
		
		if(sourceSelectionType == VarSelectionType.ActionStateSelection)
		{
			State sourceState = stateSelection.getValue(action, actionParams);
			int rank 			= valueRankSelection.getValue(action);
			if(sourceState)
			{
				result = sourceState.getInt(rank);
			}
		}
		else if(sourceSelectionType == VarSelectionType.SingleSelection)
		{
			result = intSourceSelection.getValue(action);
		}
		
		return result;
	}
	
	/// <summary>
	/// Falls back to false in the same cases where GetSourceInt gives -1.
	/// </summary>
	public bool GetSourceBoolean(Action action, State actionParams)
	{
		bool result = false;
		
		if(sourceSelectionType == VarSelectionType.ActionStateSelection)
		{
			State sourceState = stateSelection.getValue(action, actionParams);
			int rank 			= valueRankSelection.getValue(action);
			if(sourceState)
			{
				result = sourceState.getBoolean(rank);
			}
		}
		else if(sourceSelectionType == VarSelectionType.SingleSelection)
		{
			result = booleanSourceSelection.getValue(action);
		}
		
		return result;
	}
	
	/// <summary>
	/// Falls back to 0 in the same cases where GetSourceInt gives -1.
	/// </summary>
	public float GetSourceFloat(Action action, State actionParams)
	{
		float result = 0.0f;
		
		if(sourceSelectionType == VarSelectionType.ActionStateSelection)
		{
			State sourceState = stateSelection.getValue(action, actionParams);
			int rank 			= valueRankSelection.getValue(action);
			if(sourceState)
			{
				result = sourceState.getFloat(rank);
			}
		}
		else if(sourceSelectionType == VarSelectionType.SingleSelection)
		{
			result = floatSourceSelection.getValue(action);
		}
		
		return result;
	}
	
	/// <summary>
	/// Every parameter selection is resolved up front, whatever the test, so each one is evaluated
	/// on every call.
	/// </summary>
	public bool test(Action action, State actionParams)
	{
		bool result = false;
		
		State sourceState 			= stateSelection.getValue(action, actionParams);
		int  rank 					= valueRankSelection.getValue(action);
		int  intParam				= intParamSelection.getValue(action);
		float floatParam			= floatParamSelection.getValue(action);
		State stateParam			= stateParamSelection.getValue(action, actionParams);
		LevelObject loParam 			= loParamSelection.getValue(action);
		
		switch(conditionTest)
		{
		case ActionConditionTest.BooleanEq:
			{
				// Any nonzero intParam counts as true. For example, intParam 5 matches a true
				// source and 0 matches a false one.
				int sourceBoolean = (GetSourceBoolean(action, actionParams)) ? 1 : 0;
				int param = (intParam == 0) ? 0 : 1;
				result = (sourceBoolean == param);
			}
			break;
		case ActionConditionTest.IntEq:
			{
				int sourceInt = GetSourceInt(action, actionParams);
				result = (intParam == sourceInt);
			}
			break;
		case ActionConditionTest.IntNotEq:
			{
				int sourceInt = GetSourceInt(action, actionParams);
				result = (intParam != sourceInt);
			}
			break;
		// In/NotIn tests read stateSelection directly and ignore sourceSelectionType. With no
		// source state, both In and NotIn give false.
		case ActionConditionTest.StateIn:
			if(sourceState)
			{
				result = sourceState.hasState(stateParam);
			}
			break;
		case ActionConditionTest.StateNotIn:
			if(sourceState)
			{
				result = !sourceState.hasState(stateParam);
			}
			break;
		case ActionConditionTest.IntIn:
			if(sourceState)
			{
				result = sourceState.hasInt(intParam);
			}
			break;
		case ActionConditionTest.IntNotIn:
			if(sourceState)
			{
				result = !sourceState.hasInt(intParam);
			}
			break;
		case ActionConditionTest.IntSup:
			{
				int sourceInt = GetSourceInt(action, actionParams);
				result = (sourceInt > intParam);
			}
			break;
		case ActionConditionTest.IntSupEq:
			{
				int sourceInt = GetSourceInt(action, actionParams);
				result = (sourceInt >= intParam);
			}
			break;
		case ActionConditionTest.IntInf:
			{
				int sourceInt = GetSourceInt(action, actionParams);
				result = (sourceInt < intParam);
			}
			break;
		case ActionConditionTest.IntInfEq:
			{
				int sourceInt = GetSourceInt(action, actionParams);
				result = (sourceInt <= intParam);
			}
			break;
			
		case ActionConditionTest.FloatInf:
			{
				float sourceFloat = GetSourceFloat(action, actionParams);
				result = (sourceFloat < floatParam);
			}
			break;
		case ActionConditionTest.FloatInfEq:
			{
				float sourceFloat = GetSourceFloat(action, actionParams);
				result = (sourceFloat <= floatParam);
			}
			break;
		case ActionConditionTest.FloatSup:
			{
				float sourceFloat = GetSourceFloat(action, actionParams);
				result = (sourceFloat > floatParam);
			}
			break;
		case ActionConditionTest.FloatSupEq:
			{
				float sourceFloat = GetSourceFloat(action, actionParams);
				result = (sourceFloat >= floatParam);
			}
			break;

		case ActionConditionTest.LevelObjectIn:
			if(sourceState)
			{
				result = sourceState.hasLevelObject(loParam);
			}
			break;
		case ActionConditionTest.LevelObjectNotIn:
			if(sourceState)
			{
				result = !sourceState.hasLevelObject(loParam);
			}
			break;
		// Null tests look only at the resolved value. A test value not listed here leaves result
		// false.
		case ActionConditionTest.StateNotNull:
			result = sourceState != null;
			break;
		case ActionConditionTest.StateNull:
			result = sourceState == null;
			break;
		case ActionConditionTest.LevelObjectNotNull:
			result = loParam != null;
			break;
		case ActionConditionTest.LevelObjectNull:
			result = loParam == null;
			break;
		}
		
		return result;
	}
}
