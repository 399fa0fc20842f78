/*
 * Holds one typed variable of an action, read from a State picked by stateSelection at the index
 * given by valueRankSelection. UpdateValue pulls the value into the cached field that matches
 * type, and the typed getters return those fields. A getter therefore reflects only the last
 * UpdateValue call made while that type was set. Only the four members named by DataSaveMembers
 * are saved, and the cached values are not among them.
 */
using UnityEngine;

public class ActionVar : ManifestSerializable
{
	/// <summary>
	/// Picks which State accessor UpdateValue calls and which cached field it fills; the fields for
	/// other types keep their earlier values.
	/// </summary>
	public ActionVarType type = ActionVarType.Int;
	
	public string name = "Unnamed";

	public Action_StateSelection stateSelection 		= new Action_StateSelection();
	public Action_IntSelection valueRankSelection 		= new Action_IntSelection();
	
	private int intValue = 0;
	private float floatValue = 0;
	private string stringValue = string.Empty;
	private bool booleanValue = false;
	
	public LevelObject loValue = null;
	public State stateValue = null;
	public Trigger triggerValue = null;

	
	public override string[] DataSaveMembers()
	{
        return new string[]{"name", "stateSelection", "type", "valueRankSelection"};
	}
	
	/// <summary>
	/// Returns null when stateSelection is null, which UpdateValue treats as a missing source.
	/// </summary>
	public State getSourceState(Action action, State actionParams)
	{
		State result = null;
		
		if(stateSelection != null)
		{
			result = stateSelection.getValue(action, actionParams);
		}
		
		return result;
	}
	
	public void UpdateValue(Action action, State actionParams)
	{
		State src = getSourceState(action, actionParams);
		string debugStr = "Action[" + action.description + "] Var[" + name + "=";
		
		if(src)
		{
			// The rank is passed as the index to the State getter of the matching type, so a
			// valueRankSelection holding the custom value 2 reads index 2 of that type.
			int rank = valueRankSelection.getValue(action);
			switch(type)
			{
			case ActionVarType.Int:
				intValue = src.getInt(rank);
				debugStr += intValue;
				break;
			case ActionVarType.Bool:
				booleanValue = src.getBoolean(rank);
				debugStr += booleanValue;
				break;
			case ActionVarType.Float:
				floatValue = src.getFloat(rank);
				debugStr += floatValue;
				break;
			case ActionVarType.LevelObject:
				loValue = src.getLevelObject(rank);
				debugStr += loValue;
				break;
			case ActionVarType.State:
				stateValue = src.getState(rank);
				debugStr += stateValue;
				break;
			case ActionVarType.Trigger:
				triggerValue = src.getTrigger(rank);
				debugStr += triggerValue;
				break;
			case ActionVarType.String:
				stringValue = src.getString(rank);
				debugStr += stringValue;
				break;
			}
		}	
		else
		{
			// On a missing source nothing is cached, so the getters keep returning the earlier
			// values.
			Debug.Log("Action variables value update fails because it has no source state");
		}
		
		debugStr += "]";
	}

	public int getIntValue()
	{
		return intValue;
	}
	public float getFloatValue()
	{
		return floatValue;
	}
	public LevelObject getLevelObjectValue()
	{
		return loValue;
	}
	public bool getBooleanValue()
	{
		return booleanValue;
	}
	public State getStateValue()
	{
		return stateValue;
	}
	public Trigger getTriggerValue()
	{
		return triggerValue;
	}
	public string getStringValue()
	{
		return stringValue;
	}
	
	public ActionVarType getType()
	{
		return type;
	}

}
