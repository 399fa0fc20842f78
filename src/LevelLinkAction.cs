/*
 * Action component that, when validated, moves the game to another level and spawn point. Both are
 * chosen through selections that may read this action's own variables. It also reports the target
 * level as a dependency when that level is a fixed name.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Action/Level Link")]
[RequireComponent(typeof(LevelObject))]
public class LevelLinkAction : Action
{
	public Action_StringSelection 	m_TargetLevel		= new Action_StringSelection();
	public Action_IntSelection		m_TargetSpawnPoint	= new Action_IntSelection();

	public override string[] ActionDataSaveMembers()
    {
        return new string[]{"m_TargetLevel", "m_TargetSpawnPoint"};
    }

	public override List<string> GetDependencies()
	{
		var dependencies = new List<string>();
		// Only a constant level name can be known ahead of time; any other source yields an empty
		// list and a warning.
		if (m_TargetLevel.source == Action_StringSource.CustomValue)
		{
			dependencies.Add(m_TargetLevel.customValue);
		}
		else
		{
			Debug.LogWarning(gameObject.name + " cannot resolve its level dependency because it uses some selection logic. You must add all potential levels to the list of extra dependencies in the levelcontent.");
		}
		
		return dependencies;
	}

	public override void AfterLoading(SaveType saveType)
	{
		// The stored level name is converted after loading even when the source is not
		// CustomValue.
		m_TargetLevel.customValue = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Level, m_TargetLevel.customValue);
	}
	
	public override void OnValidation(Stimulus _stimulus)
	{
		// Passes this action so that slot-based selections read its own variables.
		string targetLevel  		= m_TargetLevel.getValue(this);
		int    targetSptPt			= m_TargetSpawnPoint.getValue(this);

		Game.getInstance().LevelLink(targetLevel, targetSptPt);
	}
}
