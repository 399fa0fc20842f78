/*
 * Resolves a Trigger reference either from a stored one or from a Trigger variable slot of the
 * action, and defaults to null.
 */
using UnityEngine;

public class Action_TriggerSelection : ManifestSerializable
{
	public Action_BaseTypeSource 							source = Action_BaseTypeSource.CustomValue;
	public Trigger 						  			customValue 	 = null;
	public int  									actionVarSlot = 0;
			
	public override string[] DataSaveMembers()
	{
		return new string[]{"source", "customValue", "actionVarSlot"};
	}
	
	public Trigger getValue(Action action)
	{
		Trigger result = null;
		
		switch(source)
		{
		case Action_BaseTypeSource.CustomValue:
			result = customValue;
			break;
		case Action_BaseTypeSource.ActionVarSlot:
			// A null action leaves the result null.
			if(action)
			{
				result = action.getVar_Trigger(actionVarSlot);
			}
			break;
		}
		
		return result;
	}
	
}
