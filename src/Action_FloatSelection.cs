/*
 * Resolves a float either from a stored constant or from a float variable slot of the given
 * action, chosen by source.
 */
using UnityEngine;

public class Action_FloatSelection : ManifestSerializable
{
	public Action_BaseTypeSource 					source = Action_BaseTypeSource.CustomValue ;
	public float 				  customValue 	   = 0.0f;
	public int  				  actionVarSlot	   = 0;
	
	public override string[] DataSaveMembers()
	{
		return new string[]{"source", "customValue", "actionVarSlot"};
	}
	
	public float getValue(Action action)
	{
		float result = 0.0f;
		
		switch(source)
		{
		case Action_BaseTypeSource.CustomValue:
			result = customValue;
			break;
		case Action_BaseTypeSource.ActionVarSlot:
			// A null action leaves the result at 0.0, as does any source value the switch does not
			// handle.
			if(action)
			{
				result = action.getVar_Float(actionVarSlot);
			}
			break;
		}
		
		return result;
	}
	
}
