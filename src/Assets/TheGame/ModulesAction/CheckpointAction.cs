/*
 * When a stimulus validates this action, it resolves the selected spawnpoint object and, if one is
 * found, hands it to the game as the checkpoint of the configured type.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Action/Checkpoint")]
[RequireComponent(typeof(LevelObject))]
public class CheckpointAction: Action
{
	public CheckpointType m_Type;
	public Action_LevelObjectSelection spawnpoint = new Action_LevelObjectSelection();

	public CheckpointAction() {}
	
	/// <summary>
	/// Lists the two fields above by name so they are saved with the action's data.
	/// </summary>
	public override string[] ActionDataSaveMembers() { return new string[] {
		"spawnpoint", "m_Type"
	}; }
	
	public override void OnValidation(Stimulus _stimulus)
	{
		LevelObject levelObject = spawnpoint.getValue(this);
		if (levelObject)
		{
			Game.getInstance().SetCheckpoint(levelObject, m_Type);
		}
	}
}
