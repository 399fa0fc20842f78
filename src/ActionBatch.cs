using UnityEngine;


// A list of Actions that can be executed in order. For example: if the level content designer wants the end of level potty to activate a chest, that animate itself and then open its lid and then play a magical chime... He can put in the ActionBatch an "Animation" that plays the chest animation and "ChangeStateList" that changes the chest's ChestInActiveState to its Open version along with a SoundAction that plays the main sound action.
//
// IMPORTANT: "Gotchas" while using ActionBatch and its sub-Actions. If an ActionBatch is triggered once but when trying to validate it there's an error (for example, trying to find a marker that doesn't exist) then all the actions in the actionBatch won't fire at all.
[AddComponentMenu("Manifest/LO Component/Action/Action Batch")]
[RequireComponent(typeof(LevelObject))]
public class ActionBatch : Action
{
    // Stores the lists of x-actions to be executed sequentially.
    public Action [] actionList;
    [System.NonSerialized]
    public bool guiInfo_actionList = true;
    
    public override string [] ActionDataSaveMembers()
    {
        return new string [] { "actionList" };
    }
    
    public override void OnValidation(Stimulus _stimulus)
    {
        string s_ActionList = Time.time +": ActionBatch Validation: ";
        if (actionList != null)
        {
            int i_numActions = 0;
            if (actionList != null)
            {
                i_numActions = actionList.Length;
            }
            for (int i=0; i<i_numActions; i++)
            {
                s_ActionList += i +": "+ actionList[i].description +", ";
                actionList[i].Validate(_stimulus);
            }
        }
    }
}
