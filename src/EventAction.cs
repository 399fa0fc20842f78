/*
 * Action component that plays a cutscene node through the game's dialog player when a stimulus
 * validates it. The node is saved as action data, and Awake creates a new one when none was
 * loaded.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Action/Event Action")]
[RequireComponent(typeof(LevelObject))]
public class EventAction : Action 
{
	public CutsceneNode m_CutsceneNode;
	
	[System.NonSerialized]
	public bool gui_ShowAddEventMenu = false;
	
	public override string[] ActionDataSaveMembers()
    {
        return new string[]{"m_CutsceneNode"};
    }

	// Use this for initialization
	void Awake () {
		if(m_CutsceneNode == null)
		{
			m_CutsceneNode = new CutsceneNode(this);
		}
	}
	
	public override void OnValidation(Stimulus _stimulus)
	{
		// When the game has no dialog player nothing happens, and the node's parameters are not
		// computed either.
		DialogPlayer dialogPlayer = Game.getInstance().getDialogPlayer();
		if(dialogPlayer)
		{
			// Get params from the stimulus
			m_CutsceneNode.ComputeParamsFromSelections(this, _stimulus.getParams());

			// Play the event node 
			dialogPlayer.play(this);
		}
	}
	
	public bool HasTimeBlockingEvent()
	{
		bool res = false;
		if(m_CutsceneNode != null)
		{
			res = m_CutsceneNode.HasTimeBlockingEvent();
		}
		
		return res;
	}
	
	public CutsceneNode GetCutsceneNode()
	{
		return m_CutsceneNode;
	}
}
