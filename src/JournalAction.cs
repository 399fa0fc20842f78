/*
 * Action component that, when validated, sets or toggles an integer in the game data tree under a
 * key built from m_JOURNALVarKey.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Action/Journal Action")]
[RequireComponent(typeof(LevelObject))]
public class JournalAction : Action
{
	public JournalActionType	m_Type = JournalActionType.SetValue;
	public string m_JOURNALVarKey = "LVL.N.VARIABLE.X";
	public int m_Value = 1;
	
	public override string[] ActionDataSaveMembers()
    {
        return new string[]{"m_JOURNALVarKey", "m_Type", "m_Value"};
    }
	
	/// <summary>
	/// Adds a prefix to the key, so the default key becomes JOURNAL.LVL.N.VARIABLE.X.
	/// </summary>
	public string getTargetKey()
	{
		string result = "JOURNAL." + m_JOURNALVarKey;
		
		return result;
	}
	
	public override void OnValidation(Stimulus _stimulus)
	{
		DataTree dataTree = Game.getDataTree();
		string targetKey = getTargetKey();
		
		// With no data tree the stimulus is ignored; m_Value is used only by SetValue.
		if(dataTree != null)
		{
			switch(m_Type)
			{
			case JournalActionType.SetValue:
				dataTree.setIntData(targetKey, m_Value);
				break;
			case JournalActionType.Toggle:
				dataTree.toggleIntData(targetKey);
				break;
			}
		}
	}
}
