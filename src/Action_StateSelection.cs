/*
 * Chooses which State an action reads from: a stored State, the parameters passed with the action,
 * or an action variable that holds either a State or a LevelObject. ActionVar uses it to find the
 * source of its value, and ActionParams is the default.
 */
using UnityEngine;

public class Action_StateSelection : ManifestSerializable
{
	public Action_StateSource stateSource = Action_StateSource.ActionParams;
	public State 			  customValue;
	public int  			  actionVarSlot = 0;
	
	public override string[] DataSaveMembers()
	{
		return new string[]{"stateSource", "customValue", "actionVarSlot"};
	}
	
	public State getValue(Action action, State actionParams)
	{
		State result = null;
		
		switch(stateSource)
		{
		case Action_StateSource.CustomValue:
			result = customValue;
			break;
		case Action_StateSource.ActionParams:
			result = actionParams;
			break;
		case Action_StateSource.ActionVarSlot:
			// This case dereferences action directly, so action must not be null here.
			ActionVar actionVar = action.getVar(actionVarSlot);
			if(actionVar != null)
			{
				ActionVarType varType = actionVar.getType();
				// Only LevelObject and State variables can yield a State; a variable of any other
				// type leaves the result null.
				switch(varType)
				{
				case ActionVarType.LevelObject:
					{
						LevelObject levelObj = action.getVar_LevelObject(actionVarSlot);
						if(levelObj)
						{
							// A LevelObject variable yields the State component on that object, or
							// null if the object has none.
							result = levelObj.GetComponent<State>();
						}
					}
					break;
				case ActionVarType.State:
					result = action.getVar_State(actionVarSlot);
					break;
				}
			}
			else
			{
				Debug.Log("StateSel get value: actionVar " + actionVarSlot + " is null in action [" + action.description + "]");
			}
			break;
		}
		
		return result;
	}
}
