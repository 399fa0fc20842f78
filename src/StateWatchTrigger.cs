/*
 * Fires its actions on the frame a watched State slot crosses a threshold. Each Update shifts the
 * last sample into the previous field, reads a new one from the State, and tests the configured
 * event. When the event holds, Validate sends a fresh stimulus to the trigger's actions. Only one
 * of the boolean, int or float pairs is used, chosen by watchVartype.
 */
using System.Xml;
using System;
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Trigger/State Watch Trigger")]
public class StateWatchTrigger : Trigger
{
    #region Xml Serialization interface

    public override string[] TriggerDataSaveMembers()
    {
        return new string[] { "state"
                            , "watchVartype"
                            , "m_Event"
                            , "valueRank"
                            , "floatParam"
                            , "intParam"
                            , "booleanParam"};
    }
    public override string[] ComponentPlayerSaveMembers()
    {
        return new string[] { "previousFloatValue"
                            , "previousIntValue"
                            , "previousBooleanValue"
                            , "currentFloatValue"
                            , "currentIntValue"
                            , "currentBooleanValue"};
    }
    #endregion

    /// <summary>
    /// Unity's own serializer skips these fields; they are written through the names listed in
    /// TriggerDataSaveMembers.
    /// </summary>
    [NonSerialized]
    public State                    state;
    [NonSerialized] 
    public StateWatchTypeEnum       watchVartype;
    [NonSerialized] 
    public StateWatchEventEnum      m_Event;
    [NonSerialized] 
    public int                      valueRank;
    [NonSerialized]
    public float                    floatParam;
    [NonSerialized]
    public int                      intParam;
    [NonSerialized]
    public bool                     booleanParam;

    /// <summary>
    /// Previous and current samples of the watched slot, kept in the player save so edge detection
    /// carries on across a load. Before the first update they are 0 or false, so an event can fire
    /// on the very first sample; watching for equality with 3 on a slot already at 3 fires once at
    /// start.
    /// </summary>
    private float   previousFloatValue;
    private int     previousIntValue;
    private bool    previousBooleanValue;
     
    private float   currentFloatValue;
    private int     currentIntValue;
    private bool    currentBooleanValue;

    /// <summary>
    /// The shift must come before the read, because every Became test compares this previous and
    /// current pair.
    /// </summary>
    public void UpdateValue()
    {
        switch(watchVartype)
        {
            case StateWatchTypeEnum.Boolean :
                    previousBooleanValue = currentBooleanValue;
                    currentBooleanValue = state.getBoolean(valueRank);
            break;
            case StateWatchTypeEnum.Int :
                    previousIntValue = currentIntValue;
                    currentIntValue = state.getInt(valueRank);
            break;
            case StateWatchTypeEnum.Float :
                    previousFloatValue = currentFloatValue;
                    currentFloatValue = state.getFloat(valueRank);
            break;
                
        }
    }

    /// <summary>
    /// True only on the update where the value moves from not above the threshold to above it; with
    /// intParam 5, samples 5 then 6 fire, and a following 6 does not.
    /// </summary>
    public bool BecameHigherThan()
    {
        bool resVal = false;
        switch(watchVartype)
        {
            case StateWatchTypeEnum.Boolean :
                // Logged on every update in which this event is tested on a boolean watch, and it
                // never fires.
                Debug.Log(gameObject.name + " StateWatchTrigger : HigherThan is not available with booleans.");
            break;
            case StateWatchTypeEnum.Int :
                resVal = (currentIntValue > intParam && !(previousIntValue > intParam));
            break;
            case StateWatchTypeEnum.Float : 
                resVal = ((currentFloatValue > floatParam && previousFloatValue <= floatParam));
            break; 
        }
        return resVal;
    }

    public bool BecameLowerThan()
    {
        bool resVal = false;
        switch(watchVartype)
        {
            case StateWatchTypeEnum.Boolean :
                Debug.Log(gameObject.name + " StateWatchTrigger : .LowerThan is not available with booleans.");
            break;
            case StateWatchTypeEnum.Int :
                resVal = (currentIntValue < intParam && !(previousIntValue < intParam));
            break;
            case StateWatchTypeEnum.Float :
                resVal = ((currentFloatValue < floatParam && previousFloatValue >= floatParam));
            break; 
        }
        return resVal;
    }

    public bool BecameEqualTo()
    {
        bool resVal = false;
        switch(watchVartype)
        {
            case StateWatchTypeEnum.Boolean :
                resVal = ((currentBooleanValue == booleanParam) && !(previousBooleanValue == booleanParam));
            break;
                
            case StateWatchTypeEnum.Int :
                resVal = ((currentIntValue == intParam) && !(previousIntValue == intParam));
            break;
                
            case StateWatchTypeEnum.Float :
                // Float equality is exact, so a value that steps past floatParam without landing
                // on it never fires.
                resVal = ((currentFloatValue == floatParam) && !(previousFloatValue == floatParam));
            break;
        }
        return resVal;
    }
    /// <summary>
    /// Dispatches on m_Event; an event value outside the switch never fires.
    /// </summary>
    public bool TestEvent()
    {
        bool resVal = false;
        switch(m_Event)
        {
            case StateWatchEventEnum.BecomesHigherThan :
                resVal = BecameHigherThan();
            break;
            case StateWatchEventEnum.BecomesLowerThan :
                resVal = BecameLowerThan();
            break;
            case StateWatchEventEnum.BecomesEqualTo :
                resVal = BecameEqualTo();
            break;
        }
        return resVal;
    }

    /// <summary>
    /// Nothing is sampled or tested while no State is assigned.
    /// </summary>
    public void Update()
    {
        if(state)
        {
            UpdateValue();

            bool hasToValidate = TestEvent();
            if(hasToValidate)
            {
                Validate();
            }
        }
    }

    public void Validate()
    {
        Stimulus stim = new Stimulus();
        ValidateActions(stim);
    }
}
