/*
 * Resolves a LevelObject reference either from a stored one or from a LevelObject variable slot of
 * the action. Action_StringSelection uses it to find the object that carries a MapRenderer.
 */
using UnityEngine;

public class Action_LevelObjectSelection : ManifestSerializable
{
	public Action_BaseTypeSource 							source = Action_BaseTypeSource.CustomValue;
	public LevelObject 						  		customValue 	 = null;
	public int  									actionVarSlot = 0;
			
	public override string[] DataSaveMembers()
	{
		return new string[]{"source", "customValue", "actionVarSlot"};
	}
	
	public LevelObject getValue(Action action)
	{
		LevelObject result = null;
		
		switch(source)
		{
		case Action_BaseTypeSource.CustomValue:
			result = customValue;
			break;
		case Action_BaseTypeSource.ActionVarSlot:
			// The result stays null when action is null or when source matches no case.
			if(action)
			{
				result = action.getVar_LevelObject(actionVarSlot);
			}
			break;
		}
		
		return result;
	}
	
}
