/*
 * Resolves a string from a constant, from a string variable of the action, or from a MapRenderer
 * found on a LevelObject chosen through loParam. For the map sources, intParam supplies the rank
 * of the face animation slot. LevelLinkAction uses this class to pick the name of its target
 * level.
 */
using UnityEngine;

public class Action_StringSelection : ManifestSerializable
{
	public Action_StringSource source    = Action_StringSource.CustomValue;
	
	public string customValue 			  = string.Empty;
	
	public int  	actionVarSlot 		  = 0;
	
	public Action_IntSelection intParam	= new Action_IntSelection();
	public Action_LevelObjectSelection loParam = new Action_LevelObjectSelection();
	
	public override string[] DataSaveMembers()
	{
		return new string[]{"source", "customValue", "actionVarSlot", "intParam", "loParam"};
	}
	
	/// <summary>
	/// Returns an empty string when the object, its MapRenderer or its Map is missing, or when
	/// source is not one of the two map sources.
	/// </summary>
	public string specialGetValueFromMR(Action action)
	{
		LevelObject mapLO 	= loParam.getValue(action);
		string res 			= string.Empty;
		
		if(mapLO)
		{
			MapRenderer mr = mapLO.GetComponent<MapRenderer>();
			if(mr)
			{
				switch(source)
				{
				case Action_StringSource.MapOccurenceFromMR:
					{
						res = mr.getFullMapOccurenceKey();
					}
					break;
				case Action_StringSource.MapAnimSlotFromMR:
					{
						Map map = mr.getMap();
						if(map != null)
						{
							// intParam is read only for the MapAnimSlotFromMR source.
							int rank = intParam.getValue(action);
							res = map.getFaceAnimSlotKey(rank);
						}
					}
					break;
				}
			}
		}
		
		return res;
	}
	
	public string getValue(Action action)
	{
		string result = string.Empty;
		
		switch(source)
		{
		case Action_StringSource.CustomValue:
			result = customValue;
			break;
		case Action_StringSource.ActionVarSlot:
			if(action)
			{
				result = action.getVar_String(actionVarSlot);
			}
			break;		
		case Action_StringSource.MapOccurenceFromMR:
		// Both map sources share one path, and specialGetValueFromMR switches on source again to
		// pick the key.
		case Action_StringSource.MapAnimSlotFromMR:
			{
				if(action)
				{
					result = specialGetValueFromMR(action);
			}
			}
			break;
		}
		
		return result;
	}
}
