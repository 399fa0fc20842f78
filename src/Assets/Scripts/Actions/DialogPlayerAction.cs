/*
 * Plays a dialog item when this action is validated, but only if the item reports itself
 * available, and names that item as the only member saved with the action.
 */
using UnityEngine;

/// <summary>
/// Action playing a dialog item when validated.
/// </summary>
[AddComponentMenu("Manifest/LO Component/Action/Dialog Player Action")]
[RequireComponent (typeof(LevelObject))]
public class DialogPlayerAction : Action {

	public DialogItem m_DialogItem = new DialogItem();

	override public void OnValidation(Stimulus _stimulus) {
		Debug.Log("Validating dialog player action " + this.name);
		if (m_DialogItem.IsAvailable()) 
		{
			Debug.Log("dialog item is available for " + this.name);
			m_DialogItem.Play(null);
		}
	}

    public override string[] ActionDataSaveMembers()
    {
        return new string[]
        {
            "m_DialogItem"
        };
    }
}
