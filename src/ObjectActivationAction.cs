/*
 * Exposes target, value and command fields, but validating it only logs an error and changes
 * nothing in the scene.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Action/Object Activation")]
[RequireComponent(typeof(LevelObject))]
public class ObjectActivationAction : Action
{
    public Action_LevelObjectSelection  target = new Action_LevelObjectSelection();
    public Action_BooleanSelection      valueToSet = new Action_BooleanSelection();
    public ObjectActivation_Command     command;

    public override void OnValidation(Stimulus _stimulus)
    {
        Debug.LogError("This component is obsolete and will be banned soon. New serialization discards its variables, validation does nothing.");
    }
}
