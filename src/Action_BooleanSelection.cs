/*
 * Resolves a boolean either from a stored constant or from a boolean variable slot of the calling
 * action, depending on source. The three fields in DataSaveMembers are what gets saved.
 */
using UnityEngine;

public class Action_BooleanSelection : ManifestSerializable
{
	public Action_BaseTypeSource 					source = Action_BaseTypeSource.CustomValue;
	public bool 				  customValue 	   = false;
	public int   				  actionVarSlot    = 0;
	
	public Action_BooleanSelection()
	{
	}
	
	public override string[] DataSaveMembers()
	{
		return new string[]{"source", "customValue", "actionVarSlot"};
	}
	
	public bool getValue(Action action)
	{
		bool result = false;
		
		switch(source)
		{
		case Action_BaseTypeSource.CustomValue:
			result = customValue;
			break;
		case Action_BaseTypeSource.ActionVarSlot:
			// With no action, an ActionVarSlot source falls back to false.
			if(action)
			{
				result = action.getVar_Boolean(actionVarSlot);
			}
			break;
		}
		
		return result;
	}
	
}
