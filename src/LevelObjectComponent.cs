/*
 * Base for components on level objects. It adds three parent-tag fields to the members a subclass
 * lists for data saving, allows both save lists only while mb_SaveEnabled is set, and carries an
 * integer ID.
 */
using UnityEngine;

public class LevelObjectComponent : TaggedBehaviour 
{
	/// <summary>
	/// Stays -1 until setID assigns a value.
	/// </summary>
	public int mi_LevelObjectComponentID = -1;

	public override string[] DataSaveMembers()
	{
		string[] result = null;
		// When saving is disabled this logs an error and returns null instead of a member list.
		if(mb_SaveEnabled)
		{
			// The members a subclass returns from ComponentDataSaveMembers are appended after the
			// three parent fields.
			result = Utils.ArrayConcat(
				new string[]{"m_ParentTag" , "m_ParentPrefab", "m_TagInPrefab"},
			ComponentDataSaveMembers());			
		}
		else
		{
			Debug.LogError("Calling a data save callback on a save disabled obj : " + gameObject.name );
		}
		
		return result;
	}
	
	virtual public string[] ComponentDataSaveMembers()
	{
		return null;
	}
	
	public override string[] PlayerSaveMembers()
	{
		string[] result = null;
		
		if(mb_SaveEnabled)
		{
			result = ComponentPlayerSaveMembers();
		}
		else
		{
			Debug.LogError("Calling a player save callback on a save disabled obj : " + gameObject.name );
		}
		
		return result;
	}
	
	virtual public string[] ComponentPlayerSaveMembers()
	{
		return null;
	}
	
	public int getID()
	{
		return mi_LevelObjectComponentID;
	}
	
	public void setID(int _ID)
	{
		mi_LevelObjectComponentID = _ID;
	}
	
	virtual public void OnLevelLoaded()
	{
	}
}
