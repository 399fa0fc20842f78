/*
 * Makes the stored world render settings the current ones each time this action is validated; the
 * settings are saved with level data.
 */
using UnityEngine;

[RequireComponent(typeof(LevelObject))]
[AddComponentMenu("Manifest/LO Component/Action/Time Of Day")]
public class TimeOfDayAction : Action
{
    public WorldRenderSettings m_WorldRenderSettings = new WorldRenderSettings();

    public override string[] ActionDataSaveMembers()
    {
        return new string[] { "m_WorldRenderSettings" };
    }

    public override void OnValidation(Stimulus _stimulus)
    {
        m_WorldRenderSettings.SetAsCurrent(); 
    }
}
