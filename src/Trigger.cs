/*
 * Base class for triggers: it holds the actions to run and an optional State passed to them as
 * parameters, and runs or tests those actions with a stimulus.
 */
using UnityEngine;

[RequireComponent(typeof(LevelObject))]
public class Trigger : LevelObjectComponent
{
    #region Variables
    /// <summary>
    /// Fallback action parameters, placed on a stimulus only when it arrives without its own.
    /// </summary>
    public State m_ActionParams;
    /// <summary>
    /// Actions run in array order, and every slot must hold an Action, since ValidateActions and
    /// HasValidAction call into each entry.
    /// </summary>
    public Action[] m_Action = new Action[1];
    #endregion

    #region Editor Variables
    public bool m_dbg_SetSelfAsActionParams;
    public bool m_dbg_ValidateNow;
    #endregion

    #region SaveLoad
    /// <summary>
    /// Saves the actions and their parameters together with whatever fields a subclass names in
    /// TriggerDataSaveMembers.
    /// </summary>
    public override string[] ComponentDataSaveMembers()
    {
        return Utils.ArrayConcat<string>( 
            new string[] { "m_Action"
                         , "m_ActionParams" }
            , TriggerDataSaveMembers());
    }

    virtual public string[] TriggerDataSaveMembers()
    {
        return null;
    }
    #endregion

    #region Functions
    /// <summary>
    /// Parameters already on the stimulus win over m_ActionParams, with a warning when both exist;
    /// the caller's stimulus object is changed in place.
    /// </summary>
    public void PatchStimulus(Stimulus _stimulus)
    {
        if (_stimulus.m_Params != null)
        {
            if (m_ActionParams != null)
            {
                Debug.LogWarning("A hard set trigger action params is overriden by a stimulus. Check this is correct behaviour");
            }
        }
        else
        {
            if (m_ActionParams != null)
            {
                _stimulus.m_Params = m_ActionParams;
            }
        }
    }

    public void ValidateActions(Stimulus _stimulus)
    {
        PatchStimulus(_stimulus);

        int nbActions = m_Action.Length;
        for (int ii = 0; ii < nbActions; ++ii)
        {
            Action action = m_Action[ii];
            action.Validate(_stimulus);
        }
    }

    public void LateUpdate()
    {
        if (m_dbg_ValidateNow)
        {
            m_dbg_ValidateNow = false;
            Stimulus stim = new Stimulus();
            ValidateActions(stim);
        }
        // Debug switch that makes this object's own State the action parameters, or null if it has
        // none.
        if (m_dbg_SetSelfAsActionParams)
        {
            m_dbg_SetSelfAsActionParams = false;
            m_ActionParams = GetComponent<State>();
        }
    }

    /// <summary>
    /// Returns true at the first action whose conditions all pass; like ValidateActions, it patches
    /// the stimulus first.
    /// </summary>
    public bool HasValidAction(Stimulus _stimulus)
    {
        PatchStimulus(_stimulus);

        int nbActions = m_Action.Length;
        for (int ii = 0; ii < nbActions; ++ii)
        {
            Action action = m_Action[ii];
            if (action.TestAllConditions(_stimulus))
            {
                return true;
            }
        }

        return false;
    }
    #endregion
}
