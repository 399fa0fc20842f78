/*
 * Runs an action in three steps: the stimulus's params (null when there is no stimulus) go first
 * to every ActionVar's UpdateValue, then to each condition, and only when all conditions pass does
 * the derived OnValidation run. Typed getVar_ accessors read variable slots by rank and return a
 * default for a missing slot. The warningCheck_ methods scan varList for slot setups that the
 * editor reports as warnings.
 */
using UnityEngine;

// Base class for actions: checks its conditions, updates its variables and then runs OnValidation.
public class Action : LevelObjectComponent
{
	[System.NonSerialized]
	public bool guiInfo_expanded;
	[System.NonSerialized]
	public bool guiInfo_varListExpanded;
	[System.NonSerialized]
	public bool guiInfo_conditionListExpanded;

	public ActionCondition [] conditionList;
	public ActionVar [] varList;
	public string description = "New Action";

	public override string [] ComponentDataSaveMembers()
	{
		// The base saves its conditions, variables and description, and each derived action adds
		// its own member names through ActionDataSaveMembers.
		return Utils.ArrayConcat<string>(new string [] { "conditionList", "varList", "description" }, ActionDataSaveMembers());
	}

	// Members saved by the derived action.
	public virtual string [] ActionDataSaveMembers()
	{
		return null;
	}

	public bool TestAllConditions(Stimulus _stimulus)
	{
		State actionParams = null;
		if (_stimulus != null)
		{
			actionParams = _stimulus.getParams();
		}
		// Variables are refreshed before the conditions run, because conditions get this action
		// and so can read values computed for the current stimulus.
		UpdateVarList(this, actionParams);
		return testConditionList(actionParams);
	}

	public void Validate(Stimulus _stimulus)
	{
		bool conditionsMet = TestAllConditions(_stimulus);
		if (conditionsMet)
		{
			OnValidation(_stimulus);
		}
	}

	public virtual void OnValidation(Stimulus _stimulus)
	{
	}

	public ActionVar getVar(int rank)
	{
		ActionVar result = null;
		// A rank outside the list gives null. For example, rank 3 on a three-slot list returns
		// null instead of throwing.
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank];
		}
		return result;
	}

	public int getVar_Int(int rank)
	{
		// Out of range gives 0, so a missing slot looks the same as a stored zero.
		int result = 0;
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank].getIntValue();
		}
		return result;
	}

	public bool getVar_Boolean(int rank)
	{
		bool result = false;
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank].getBooleanValue();
		}
		return result;
	}

	public float getVar_Float(int rank)
	{
		float result = 0f;
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank].getFloatValue();
		}
		return result;
	}

	public LevelObject getVar_LevelObject(int rank)
	{
		LevelObject result = null;
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank].getLevelObjectValue();
		}
		return result;
	}

	public State getVar_State(int rank)
	{
		State result = null;
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank].getStateValue();
		}
		return result;
	}

	public Trigger getVar_Trigger(int rank)
	{
		Trigger result = null;
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank].getTriggerValue();
		}
		return result;
	}

	public string getVar_String(int rank)
	{
		// Out of range gives an empty string, not null.
		string result = string.Empty;
		if (varList != null && rank >= 0 && rank < varList.Length)
		{
			result = varList[rank].getStringValue();
		}
		return result;
	}

	public void UpdateVarList(Action action, State actionParams)
	{
		int numVars = 0;
		if (varList != null)
		{
			numVars = varList.Length;
			// Slots update in index order, so a slot that reads an earlier slot sees that slot's
			// fresh value. This is why the forward-reference check flags slots that read
			// themselves or later ones.
			for (int i = 0; i < numVars; i++)
			{
				varList[i].UpdateValue(action, actionParams);
			}
		}
	}

	// Returns true when every condition passes; stops at the first failing one.
	public bool testConditionList(State actionParams)
	{
		bool success = true;
		if (conditionList != null)
		{
			int numConditions = conditionList.Length;
			// A null or empty conditionList leaves success true, so the action validates.
			for (int i = 0; i < numConditions && success; i++)
			{
				success = conditionList[i].test(this, actionParams);
			}
		}
		return success;
	}

	// True if a variable reads from its own slot or a later one.
	public bool warningCheck_ActionVarForwardReference()
	{
		bool warning = false;
		int numVars = 0;
		if (varList != null)
		{
			numVars = varList.Length;
			for (int i = 0; i < numVars; i++)
			{
				ActionVar actionVar = varList[i];
				if (actionVar != null)
				{
					// For example, the variable at index 2 warns if it reads slot 2 or slot 5, but
					// not if it reads slot 1.
					if (actionVar.stateSelection.stateSource == Action_StateSource.ActionVarSlot && i <= actionVar.stateSelection.actionVarSlot)
					{
						warning = true;
					}
					if (actionVar.valueRankSelection.source == Action_IntSource.ActionVarSlot && i <= actionVar.valueRankSelection.actionVarSlot)
					{
						warning = true;
					}
				}
			}
		}
		return warning;
	}

	// True if a variable uses a custom state but none is set.
	public bool warningCheck_ActionVarMissingRequiredState()
	{
		bool warning = false;
		int numVars = 0;
		if (varList != null)
		{
			numVars = varList.Length;
			for (int i = 0; i < numVars; i++)
			{
				ActionVar actionVar = varList[i];
				if (actionVar != null && actionVar.stateSelection.stateSource == Action_StateSource.CustomValue && actionVar.stateSelection.customValue == null)
				{
					warning = true;
				}
			}
		}
		return warning;
	}

	public bool warningCheck_ActionVarSelectionTypeCheck()
	{
		bool warning = false;
		return warning;
	}
}
