/*
 * Resolves an integer from a constant, from an action variable slot, or from a game data tree
 * entry keyed by dataTreeVarKey. ActionVar, Action_StringSelection and LevelLinkAction use it to
 * pick ranks and spawn points.
 */
using UnityEngine;

public class Action_IntSelection : ManifestSerializable
{
	public Action_IntSource source    = Action_IntSource.CustomValue;
	public int customValue 			  = 0;
	public int actionVarSlot 		  = 0;
	public string dataTreeVarKey	  = string.Empty;
	
	public override string[] DataSaveMembers()
	{
		return new string[]{"source", "customValue", "actionVarSlot", "dataTreeVarKey"};
	}
	
	public int getValue(Action action)
	{
		int result = 0;
		
		switch(source)
		{
		case Action_IntSource.CustomValue:
			result = customValue;
			break;
		case Action_IntSource.ActionVarSlot:
			if(action)
			{
				result = action.getVar_Int(actionVarSlot);
			}
			break;
		case Action_IntSource.GameDataTree:
			// This case does not use the action, so it still gives a value when action is null.
			result = Game.getDataTree().getIntData(dataTreeVarKey);
			break;
		}
		
		return result;
	}
	
}
