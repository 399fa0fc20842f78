/*
 * Applies one configured operation to a slot of a State component whenever this action is
 * validated. The target State comes from stateSelection, which may draw on the stimulus
 * parameters, and every parameter selection is evaluated on each validation whether or not the
 * chosen operation uses it. The operations toggle, set, add, cycle or oscillate a slot value,
 * store a State or LevelObject reference, or copy arrays from a second State. Bad ranks fall
 * through to State's bounds-checked accessors, which ignore the request with a log message.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(LevelObject))]
[AddComponentMenu("Manifest/LO Component/Action/State Operation")]
public class StateOperationAction : Action
{
    #region Public
    /// <summary>
    /// Selects which case of the switch in OnValidation runs.
    /// </summary>
    public StateOperationEnum operation;
    public Action_StateSelection    stateSelection  =   new Action_StateSelection();
    public Action_IntSelection      valueRankSelection = new Action_IntSelection();
    public Action_IntSelection      intParamSelection = new Action_IntSelection();
    public Action_IntSelection      intParam2Selection = new Action_IntSelection();
    public Action_IntSelection      intParam3Selection = new Action_IntSelection();
    public Action_FloatSelection    floatParamSelection = new Action_FloatSelection();
    public Action_StateSelection    stateParamSelection = new Action_StateSelection();

    /// <summary>
    /// Slot type whose array length in stateParam bounds the ArrayCursorCycleInt cursor.
    /// </summary>
    public StateVariableType stateVariableTypeParam = StateVariableType.Int;

    public Action_LevelObjectSelection loParamSelection = new Action_LevelObjectSelection();

    /// <summary>
    /// Current step of WaveInt, either +1 or -1. It is kept in the player save, so an oscillation
    /// resumes in the same direction after loading. This single field serves the action whatever
    /// State or rank it targets.
    /// </summary>
    private int waveIncrement = 1;
    #endregion

    #region XML Serialization interface

    /// <summary>
    /// Authored configuration saved with level data; waveIncrement is runtime state and goes in the
    /// player save instead.
    /// </summary>
    public override string[] ActionDataSaveMembers()
    {
        return new string[]{"stateSelection", 
                            "operation",
                            "valueRankSelection",
                            "intParamSelection",
                            "intParam2Selection",
                            "intParam3Selection",
                            "floatParamSelection",
                            "stateParamSelection",
                            "stateVariableTypeParam",
                            "loParamSelection"};
    }
    public override string[] ComponentPlayerSaveMembers()
    {
        return new string[] { "waveIncrement" };
    }
    #endregion

    public override void OnValidation(Stimulus _stimulus)
    {
        string debugStr = gameObject.name + ".State Operation Action : ";
        debugStr += operation.ToString() + " ";

        State stimulusParams = null;
        if(_stimulus != null)
        {
            stimulusParams = _stimulus.getParams();
        }

        State actState = this.stateSelection.getValue(this, stimulusParams);

        // Unity object truth test: false when no State was selected or it has been destroyed, and
        // then nothing is changed.
        if(actState)
        {
            int rank = valueRankSelection.getValue(this);
            int val = 0;
            int intParam = intParamSelection.getValue(this);
            int intParam2 = intParam2Selection.getValue(this);
            int intParam3 = intParam3Selection.getValue(this);
            float floatParam = floatParamSelection.getValue(this);
            State stateParam = stateParamSelection.getValue(this, stimulusParams);
            LevelObject loParam = loParamSelection.getValue(this);
            float lastVal;
            int arrayEltCount;
            int actVal;
            switch (this.operation)
            {
                case StateOperationEnum.ToggleBool:
                    actState.toggleBoolean(rank);
                    debugStr += " rank " + rank;
                    break;
                case StateOperationEnum.AddInt:
                    val = actState.getInt(rank);
                    actState.setInt(rank, val + intParam);
                    debugStr += " rank " + rank + " new value = " + val + "+" + intParam + "=" + (val + intParam);
                    break;
                case StateOperationEnum.AddFloat:
                    lastVal = actState.getFloat(rank);
                    actState.setFloat(rank, lastVal + floatParam);
                    debugStr += " rank " + rank + " new value = " + lastVal + "+" + floatParam + "=" + (lastVal + floatParam);
                    break;

                case StateOperationEnum.SetInt:
                    actState.setInt(rank, intParam);
                    debugStr += " rank " + rank + " value " + intParam;
                    break;
                case StateOperationEnum.SetFloat:
                    actState.setFloat(rank, floatParam);
                    debugStr += " rank " + rank + " value " + floatParam;
                    break;
                // Counts up and wraps to intParam once the value passes intParam2, so both bounds
                // are included: with intParam 1 and intParam2 3 the values go 1, 2, 3, 1.
                case StateOperationEnum.CycleInt:
                    val = actState.getInt(rank);
                    val++;
                    if(val > intParam2)
                        val = intParam;
                    actState.setInt(rank, val);
                    debugStr += " rank " + rank + " new value " + val;
                    break;
                // Steps a cursor through another State's array and wraps to intParam on reaching
                // the element count; with 4 elements and intParam 0 the cursor goes 0, 1, 2, 3, 0.
                // Nothing happens without a stateParam.
                case StateOperationEnum.ArrayCursorCycleInt:
                    if(stateParam)
                    {
                        arrayEltCount = stateParam.GetValueCount(stateVariableTypeParam);
                        val = actState.getInt(rank);
                        val++;
                        if (val >= arrayEltCount)
                            val = intParam;
                        actState.setInt(rank, val);
                        debugStr += " rank " + rank + " new value " + val;
                    }
                    break;
                // Bounces between intParam and intParam2: the direction flips when a bound is
                // reached, and then the step is applied. With bounds 0 and 2, starting at 0 and
                // going up, the values go 1, 2, 1, 0, 1.
                case StateOperationEnum.WaveInt:
                    actVal = actState.getInt(rank);
                    if(actVal >= intParam2 && waveIncrement > 0)
                    {
                        waveIncrement = -1;
                    }
                    else if(actVal <= intParam && waveIncrement < 0)
                    {
                        waveIncrement = 1;
                    }
                    actVal += waveIncrement;
                    actState.setInt(rank, actVal);
                    debugStr += " rank " + rank + " new value " + actVal;
                    break;
                case StateOperationEnum.SetState:
                    actState.setState(rank, stateParam);
                    debugStr += " rank " + rank + " new value " + stateParam;
                    break;
                case StateOperationEnum.SetLevelObject:
                    actState.setLevelObject(rank, loParam);
                    debugStr += " rank " + rank + " new value " + loParam;
                    break;
                // Parameters map onto the ranged copy as source start intParam2, source count
                // intParam3, target start rank and target count intParam. With intParam2 0,
                // intParam3 2, rank 5 and intParam 4, source ranks 0, 1, 0, 1 are written to
                // target ranks 5 to 8.
                case StateOperationEnum.IntArrayCopy:
                    actState.intArrayCopy(stateParam,
                                         intParam2,
                                         intParam3,
                                         rank,
                                         intParam);
                    break;
                case StateOperationEnum.FloatArrayCopy:
                    actState.floatArrayCopy(stateParam,
                                         intParam2,
                                         intParam3,
                                         rank,
                                         intParam);
                    break;
                // Copies every current array of stateParam into the target, each up to the shorter
                // length.
                case StateOperationEnum.StateCopy:
                    actState.copy(stateParam);
                    break;

            }
            debugStr += " on State w/descr: " + actState.description;
        }
        else
        {
            debugStr += " ! Has no State to operate on : ABORTED !";
        }
    }

}
