/*
 * Holds one cutscene step: an event type plus typed parameter arrays whose lengths come from the
 * static tables GUI_GetTypeParamCount and GUI_GetTypeParamInfo. Each kind of parameter (string,
 * float, int, bool, LevelObject, Trigger, State) has a value array, and when the event belongs to
 * an Action it also has a parallel selection array, which ComputeParamsFromSelections uses to
 * overwrite the values. The owner action must be set before SetEventType, because
 * ResizeParamArrays only builds selection arrays when action mode is already on. Events form a
 * doubly linked chain, but saving stores only the previous event's rank, and loading resizes the
 * arrays to match the type's table. Playback status and the move start transform are runtime state
 * that callers set and read on the event.
 */
using UnityEngine;

/// <summary>
/// Cutscene events are class containers describing single actions triggering during a cutscene
/// by cutscene events we will understand either calling movements, or changes in cameras, or animations, etc...
/// </summary>
public class CutsceneEvent : ManifestSerializable
{
    /// <summary>
    /// This should be the only constructor to use for adding a cutscene event MANUALLY to a cutscene, do not forget to add it to the array !
    /// This constructor should be only called in null mode without action, either in editor, or when creating a node by default.
    /// </summary>
    public CutsceneEvent()
    {
    }

    /// <summary>
    /// Through this constructor, you add an event to an action. Not null action mode)
    /// </summary>
    public CutsceneEvent(Action action)
    {
        // This goes through setOwnerAction so that m_ActionMode follows whether action is null.
        // The parameter arrays stay unset until SetEventType or ResizeParamArrays runs.
        setOwnerAction(action);
    }

    //! If this action is a part of an action (in action mode). This boolean is serialized so the parameters are right iwhen using deserialization
    public bool				m_ActionMode;
    //! Where the action is stored if we are working in action mode. Serialized by nopde manager
    public Action			m_Action;

    /// <summary>
    /// The type of the cutscene event, which is also the description of the parameters that are linked to this event
    /// </summary>
    public CutsceneEventType m_Type				= CutsceneEventType.WaitTimer;

    //! String parameters
    public string[]			ma_StringParam;
    //! @see m_FloatParam
    public float[]			ma_FloatParam;
    //! @see m_IntParam
    public int[]			ma_IntParam;
    //! @see m_BoolParam
    public bool[]			ma_BoolParam;
    //! @see m_LOParam
    public LevelObject[]	ma_LOParam;
    //! @see m_TriggerParam
    public Trigger[]		ma_TriggerParam;
    //! @see m_StateParam
    public State[]			ma_StateParam;

    //! Action selection used when we are in action mode and there are parameters which can be standard, or modified by sub actions. Float parameters 
    public Action_FloatSelection[]	ma_FloatParamSel;
    /// <summary>
    /// These are float-array ranks of the duration for each type. GetDuration and
    /// GUI_GetTypeParamInfo both read them, so changing one of these static fields moves where both
    /// look. All three are 0, the first float of their type.
    /// </summary>
    public static int				c_CharMove_DurationFloatRank				= 0;
    public static int				c_CamSet_DurationFloatRank					= 0;
    public static int				c_WaitTimer_DurationFloatRank				= 0;
    //! @see m_FloatParamSel, Int parameters
    public Action_IntSelection[]	ma_IntParamSel;
    //! @see m_FloatParamSel, Boolean parameters
    public Action_BooleanSelection[]	ma_BoolParamSel;
    //! @see m_FloatParamSel, LevelObject parameters
    public Action_LevelObjectSelection[]	ma_LOParamSel;
    //! @see m_FloatParamSel, Trigger parameters
    public Action_TriggerSelection[]	ma_TriggerParamSel;
    //! @see m_FloatParamSel, State parameters
    public Action_StateSelection[]	ma_StateParamSel;
    //! @see m_FloatParamSel, String parameters
    public Action_StringSelection[]	ma_StringParamSel;

    /// <summary>
    /// Last seen dialog key. Used for lip synch, we need to know
    /// if something changed (ie. the dialog key) to recompute datas on a event used multiple times
    /// </summary>
    public string			m_LastKnownDialogKey				= string.Empty;


    /// <summary>
    /// GUI helper. Used for the node editor instance of the event. The parameter of this rank was chosen for params context menu
    /// </summary>
    public int				gui_ShowDataTreeOptionsOnParam		= -1;

    //! GUI helper to the node editor, if the event has to be deleted.
    public bool				gui_FlaggedForDeletion;


    /// <summary>
    /// These link to neighbouring events in a doubly linked chain. Each Chain_Set method sets only
    /// one side, so callers must set both directions themselves to keep the links consistent.
    /// </summary>
    public CutsceneEvent m_Chain_PreviousEvent;
    public CutsceneEvent m_Chain_NextEvent;


    // ------------------------------------------------------------------------
    // serialization


    int							m_MyRankInNode						= -1;
    /// <summary>
    /// This is the rank of m_Chain_PreviousEvent, captured in BeforeSave and written to the save in
    /// place of the reference. A value of -1 means there is no previous event or that event never
    /// received a rank. m_MyRankInNode itself is not saved.
    /// </summary>
    int							m_Chain_PreviousEventRank			= -1;


    /// <summary>
    /// The rank of this event inside its node. It must be assigned before any event chained after
    /// this one runs BeforeSave, because that event reads it through DataSaveGetRank.
    /// </summary>
    public void				DataSaveSetRank									(int rank)
    {
        m_MyRankInNode = rank;
    }
    public int				DataSaveGetRank									()
    {
        return m_MyRankInNode;
    }

    //! Pre serialization, stores the rank of the chained previous event
    public override void	BeforeSave										(SaveType saveType)
    {
        // Resetting first means an event whose link was removed saves -1 instead of a rank left
        // over from an earlier save.
        m_Chain_PreviousEventRank = -1;
        if(m_Chain_PreviousEvent != null)
        {
            // If the previous event never got a rank through DataSaveSetRank, this stays -1, the
            // error is logged, and the link is saved as if it were absent.
            m_Chain_PreviousEventRank = m_Chain_PreviousEvent.DataSaveGetRank();
            // No rank correctly assigned, set a bug but assign it anyway to correct data
            if(m_Chain_PreviousEventRank == -1)
            {
                Debug.LogError("Incorrect initialization of chained event rank in cutscene event serialization. Correct information will be lost");
            }
        }
    }
    //! Post deserialization repairing, used for size change
    public override void	AfterLoading									(SaveType saveType)
    {
        // Only data saves trigger the resize, so arrays loaded by other save types keep whatever
        // lengths they were stored with.
        if(saveType == SaveType.Data)
        {
            AfterLoadingCheckParamArraysSize();
        }
    }

    /// <summary>
    /// These are the field names the serializer writes. The chain references, m_MyRankInNode, the
    /// move fields and the playback status are not listed, so after loading the chain is known only
    /// through the rank returned by SerializedData_GetChainPrevEventRank.
    /// </summary>
    public override string[]DataSaveMembers									()
    {
        return new string[]
        {
            "m_Type"
            ,"m_ActionMode"
            ,"m_Action"
            ,"ma_StringParam"
            ,"ma_FloatParam"
            ,"ma_IntParam"
            ,"ma_BoolParam"
            ,"ma_LOParam"
            ,"ma_TriggerParam"
            ,"ma_StateParam"
            ,"ma_FloatParamSel"
            ,"ma_IntParamSel"
            ,"ma_BoolParamSel"
            ,"ma_LOParamSel"
            ,"ma_TriggerParamSel"
            ,"ma_StateParamSel"
            ,"ma_StringParamSel"
            ,"m_Chain_PreviousEventRank"
        };
    }

    public int				SerializedData_GetChainPrevEventRank			()
    {
        return m_Chain_PreviousEventRank;
    }

    // ------------------------------------------------------------------------
    // Chaining

    public void				Chain_SetPrevEvent								(CutsceneEvent cutsceneEvent)
    {
        m_Chain_PreviousEvent = cutsceneEvent;
    }

    public void 			Chain_SetNextEvent								(CutsceneEvent cutsceneEvent)
    {
        m_Chain_NextEvent = cutsceneEvent;
    }

    public bool				Chain_HasPrevEvent								()
    {
        return(m_Chain_PreviousEvent != null);
    }

    public bool				Chain_HasNextEvent								()
    {
        return(m_Chain_NextEvent != null);
    }
    public CutsceneEvent	Chain_GetPrevEvent								()
    {
        return m_Chain_PreviousEvent;
    }
    public CutsceneEvent	Chain_GetNextEvent								()
    {
        return m_Chain_NextEvent;
    }

    /// <summary>
    /// Walks backwards through previous links, then forwards through next links, comparing each
    /// neighbour by reference. This event itself is never compared, so without a loop in the chain,
    /// passing this returns false. A null eventToFind returns true, because each walk ends on a
    /// null link that matches it.
    /// </summary>
    public bool				Chain_UpDownFind								(CutsceneEvent eventToFind)
    {
        bool				found = false;

        CutsceneEvent		eventTest = this;

        // up
        while((eventTest != null) && !found)
        {
            // The step happens before the comparison, so the first value compared is the previous
            // event, not this one.
            eventTest = eventTest.Chain_GetPrevEvent();
            if(eventTest == eventToFind)
            {
                found = true;
            }
        }

        // back on test
        eventTest = this;
        // down
        while((eventTest != null) && !found)
        {
            eventTest = eventTest.Chain_GetNextEvent();
            if(eventTest == eventToFind)
            {
                found = true;
            }
        }

        return found;
    }

    // ------------------------------------------------------------------------
    // Game Play :

    //! Gets the cutscene event current playback status. This is used both by the cutscene AND and the sub cutscene events (ex: Blending, which is a step in CamSet)
    public EventPlaybackStatus GetPlaybackStatus						()
    {
        return playbackStatus;
    }
    //! Sets the current playback status
    public void				SetPlaybackStatus							(EventPlaybackStatus status)
    {
        playbackStatus = status;
    }

    /// <summary>
    /// This is the runtime start transform of a move. It is not among DataSaveMembers, so only code
    /// that calls this setter fills it in.
    /// </summary>
    public void				Move_SetInitTransform						(Vector3 pos, Quaternion rot)
    {
        move_initPosition = pos;
        move_initRotation = rot;
    }

    public Vector3			Move_GetInitPosition						()
    {
        return move_initPosition;
    }

    public Quaternion		Move_GetInitRotation						()
    {
        return move_initRotation;
    }

    /// <summary>
    /// Only WaitTimer, CamSet and FPSLookAt are blocking. CharMove has a duration in GetDuration
    /// but is not blocking, and every other type returns false.
    /// </summary>
    public bool				IsTimeBlocking								()
    {
        bool				blocking = false;
        switch(m_Type)
        {
            case(CutsceneEventType.WaitTimer):
            case(CutsceneEventType.CamSet):
            case(CutsceneEventType.FPSLookAt):
            {
                blocking = true;
                break;
            }
        }

        return blocking;
    }

    /// <summary>
    /// Reads the float at the type's duration rank. For example, a WaitTimer whose ma_FloatParam is
    /// {2.5} returns 2.5, while FPSLookAt and the other types return 0. The three duration types
    /// need a non-empty float array, because GetFloatParam indexes it without a bounds check.
    /// </summary>
    public float			GetDuration									()
    {
        float				duration = 0.0f;
        switch(m_Type)
        {
            case(CutsceneEventType.WaitTimer):
            {
                duration = GetFloatParam(c_WaitTimer_DurationFloatRank);
                break;
            }
            case(CutsceneEventType.CharMove):
            {
                duration = GetFloatParam(c_CharMove_DurationFloatRank);
                break;
            }
            case(CutsceneEventType.CamSet):
            {
                duration = GetFloatParam(c_CamSet_DurationFloatRank);
                break;
            }
        }
        return duration;
    }

    // ------------------------------------------------------------------------
    // Lazy Getters, Setters
    public void				setOwnerAction								(Action action)
    {
        // Action mode is derived from the reference, so passing null also turns action mode off.
        // Existing selection arrays are left as they are; only a later resize rebuilds or clears
        // them.
        m_Action = action;
        m_ActionMode = m_Action != null;
    }
    public Action			getAction									()
    {
        return m_Action;
    }

    public CutsceneEventType GetEventType								()
    {
        return m_Type;
    }

    public void				SetEventType								(CutsceneEventType type)
    {
        m_Type = type;
        // This is an overwriting resize. All previous values and selections are discarded, even
        // when the new type equals the old one, and the arrays are rebuilt from the new type's
        // table.
        ResizeParamArrays(true);
    }

    //! Sets a param for this CutsceneEvent
    public void				SetParam									(System.Type paramType, int paramRank, bool paramValue)
    {
        // paramRank is the rank within ma_BoolParam, not the parameter's position in the type
        // table. Any non-bool type drops the value and logs an error.
        if(paramType == typeof(bool))
        {
            ma_BoolParam[paramRank] = paramValue;
        }
        else
        {
            Debug.LogError("Cast error in cutscene set param, bool assumed, " + paramType.ToString() + " was the correct answer. Did not last minute fix it.");
        }
    }
    //! Sets a param for this CutsceneEvent
    public void				SetParam									(System.Type paramType, int paramRank, int paramValue)
    {
        // An int aimed at a float parameter is widened and stored in ma_FloatParam at the same
        // rank. Any other type is ignored without a log.
        if(paramType == typeof(int))
        {
            ma_IntParam[paramRank] = paramValue;
        }
        else if(paramType == typeof(float))
        {
            Debug.Log("Cast error in cutscene set param, int assumed, float was the correct answer");
            ma_FloatParam[paramRank] = paramValue;
        }
    }
    //! Sets a param for this CutsceneEvent
    public void				SetParam									(System.Type paramType, int paramRank, float paramValue)
    {
        // A float aimed at an int parameter is truncated toward zero by the cast, so 2.9 stores 2
        // and -2.9 stores -2. Any other type is ignored without a log.
        if(paramType == typeof(float))
        {
            ma_FloatParam[paramRank] = paramValue;
        }
        else if(paramType == typeof(int))
        {
            Debug.Log("Cast error in cutscene set param, float assumed, int was the correct answer");
            ma_IntParam[paramRank] = (int)paramValue;
        }
    }
    //! Sets a param for this CutsceneEvent
    public void				SetParam									(System.Type paramType, int paramRank, string paramValue)
    {
        if(paramType == typeof(string))
        {
            ma_StringParam[paramRank] = paramValue;
        }
        else
        {
            Debug.Log("Cast error in cutscene set param, string was the correct answer but we were given " + paramType);
        }
    }
    //! Sets a param for this CutsceneEvent
    public void				SetParam									(System.Type paramType, int paramRank, UnityEngine.Object paramValue)
    {
        // The as casts yield null when paramValue is another object type, so a mismatched object
        // clears the slot instead of throwing.
        if(paramType == typeof(LevelObject))
        {
            ma_LOParam[paramRank] = paramValue as LevelObject;
        }
        else if(paramType == typeof(Trigger))
        {
            ma_TriggerParam[paramRank] = paramValue as Trigger;
        }
        else if(paramType == typeof(State))
        {
            ma_StateParam[paramRank] = paramValue as State;
        }
        else
        {
            Debug.Log("Cast error in cutscene set param, object was guessed but answer was " + paramType);
        }
    }


    //! Gets the reference from the param selection rank
    public Action_IntSelection		GetIntSelection						(int rank)
    {
        // These use direct indexing, so they throw when the selection array is null, which happens
        // after an overwriting resize outside action mode or for a kind the type has none of.
        return ma_IntParamSel[rank];
    }
    //! Gets the reference from the param selection rank
    public Action_FloatSelection	GetFloatSelection					(int rank)
    {
        return ma_FloatParamSel[rank];
    }
    //! Gets the reference from the param selection rank
    public Action_StateSelection	GetStateSelection					(int rank)
    {
        return ma_StateParamSel[rank];
    }
    //! Gets the reference from the param selection rank
    public Action_TriggerSelection	GetTriggerSelection					(int rank)
    {
        return ma_TriggerParamSel[rank];
    }
    //! Gets the reference from the param selection rank
    public Action_StringSelection	GetStringSelection					(int rank)
    {
        return ma_StringParamSel[rank];
    }
    //! Gets the reference from the param selection rank
    public Action_LevelObjectSelection GetLevelObjectSelection			(int rank)
    {
        return ma_LOParamSel[rank];
    }
    //! Gets the reference from the param selection rank
    public Action_BooleanSelection	GetBooleanSelection					(int rank)
    {
        return ma_BoolParamSel[rank];
    }

    /// <summary>
    /// Computes the params values using the selection (if in action mode)
    /// </summary>
    public void				ComputeParamsFromSelections					(Action action, State actionParams)
    {
        // Each non-null selection array overwrites the value array index by index. This relies on
        // both arrays having the same length, which ResizeParamArrays and
        // AfterLoadingCheckParamArraysSize keep true. A kind with no selections keeps its stored
        // values.
        int	i;

        // int
        if(ma_IntParamSel != null)
        {
            for(i=0 ; i<ma_IntParamSel.Length ; i++)
            {
                ma_IntParam[i] = ma_IntParamSel[i].getValue(action);
            }
        }

        // float
        if(ma_FloatParamSel != null)
        {
            for(i=0 ; i<ma_FloatParamSel.Length ; i++)
            {
                ma_FloatParam[i] = ma_FloatParamSel[i].getValue(action);
            }
        }

        // bool
        if(ma_BoolParamSel != null)
        {
            for(i=0 ; i<ma_BoolParamSel.Length ; i++)
            {
                ma_BoolParam[i] = ma_BoolParamSel[i].getValue(action);
            }
        }

        // LO
        if(ma_LOParamSel != null)
        {
            for(i=0 ; i<ma_LOParamSel.Length ; i++)
            {
                ma_LOParam[i] = ma_LOParamSel[i].getValue(action);
            }
        }

        // Trigger
        if(ma_TriggerParamSel != null)
        {
            for(i=0 ; i<ma_TriggerParamSel.Length ; i++)
            {
                ma_TriggerParam[i] = ma_TriggerParamSel[i].getValue(action);
            }
        }

        // State
        if(ma_StateParamSel != null)
        {
            for(i=0 ; i<ma_StateParamSel.Length ; i++)
            {
                // State selections are the only ones that also receive actionParams.
                ma_StateParam[i] = ma_StateParamSel[i].getValue(action, actionParams);
            }
        }
        
        // String
        if(ma_StringParamSel != null)
        {
            for(i=0 ; i<ma_StringParamSel.Length ; i++)
            {
                ma_StringParam[i] = ma_StringParamSel[i].getValue(action);
            }
        }
    }

    //! Gets a param value
    public string			GetStringParam								(int paramRank)
    {
        // Unlike the other getters, a negative or too-large rank or a missing array gives
        // string.Empty and a log line instead of an exception. A null entry inside the array is
        // still returned as null.
        string				param = string.Empty;
        if(paramRank >= 0 && ma_StringParam != null && paramRank < ma_StringParam.Length)
        {
            param = ma_StringParam[paramRank];
        }
        else
        {
            Debug.Log("CutsceneEvent GUI error : string Param Rank " + paramRank + " does not exist");
        }
        return param;
    }
    //! Gets a param value
    public float			GetFloatParam								(int paramRank)
    {
        // There is no bounds check here, and the same holds for the getters below. A rank outside
        // the array or a null array throws.
        return ma_FloatParam[paramRank];
    }
    //! Gets a param value
    public int				GetIntParam									(int paramRank)
    {
        return ma_IntParam[paramRank];
    }
    //! Gets a param value
    public bool				GetBoolParam								(int paramRank)
    {
        return ma_BoolParam[paramRank];
    }
    //! Gets a param value
    public LevelObject		GetLevelObjectParam							(int paramRank)
    {
        return ma_LOParam[paramRank];
    }
    //! Gets a param value
    public Trigger			GetTriggerParam								(int paramRank)
    {
        return ma_TriggerParam[paramRank];
    }
    //! Gets a param value
    public State			GetStateParam								(int paramRank)
    {
        return ma_StateParam[paramRank];
    }

    // ------------------------------------------------------------------------
    // Actions

    //! Is this event part of an action ? (action mode)
    public bool				IsPartOfAnAction							()
    {
        return m_ActionMode;
    }

    // ------------------------------------------------------------------------
    // Type/Param infos

    //! Checks if all param array have the desired size, called only AFTER loading
    public void				AfterLoadingCheckParamArraysSize			()
    {
        int					stringParams = 0;
        int					floatParams = 0;
        int					intParams = 0;
        int					LOParams = 0;
        int					boolParams = 0;
        int					triggerParams = 0;
        int					stateParams = 0;

        // Counts the parameters of each kind from the type table, the same way ResizeParamArrays
        // does. A rank whose info carries none of the seven types counts toward nothing. For
        // example, CharAnimSet gives 2 strings, 3 bools and zero of every other kind.
        int						paramsCount = CutsceneEvent.GUI_GetTypeParamCount(m_Type);
        CutsceneEventParamInfo	info;

        for(int i = 0; i < paramsCount; i++)
        {
            info = CutsceneEvent.GUI_GetTypeParamInfo(m_Type, i);

            if(info.m_ParamType == typeof(string))
            {
                stringParams++;
            }
            else if(info.m_ParamType == typeof(float))
            {
                floatParams++;
            }
            else if(info.m_ParamType == typeof(int))
            {
                intParams++;
            }
            else if(info.m_ParamType == typeof(bool))
            {
                boolParams++;
            }
            else if(info.m_ParamType == typeof(LevelObject))
            {
                LOParams++;
            }
            else if(info.m_ParamType == typeof(Trigger))
            {
                triggerParams++;
            }
            else if(info.m_ParamType == typeof(State))
            {
                stateParams++;
            }
        }


        // Every value array goes through Utils.ResizeStaticArray with its target count, so data
        // saved under an older table for this type is brought to the current length. The as casts
        // give null if the helper returns a different array type.
        string	resizeOperationString = "CutsceneEvent Param Change";
        // actual params
        ma_StringParam = Utils.ResizeStaticArray(ma_StringParam, typeof(string), stringParams, true, true, resizeOperationString) 
            as string[];
        ma_FloatParam = Utils.ResizeStaticArray(ma_FloatParam, typeof(float), floatParams, true, true, resizeOperationString) 
            as float[];
        ma_IntParam = Utils.ResizeStaticArray(ma_IntParam, typeof(int), intParams, true, true, resizeOperationString) 
            as int[];
        ma_LOParam = Utils.ResizeStaticArray(ma_LOParam, typeof(LevelObject), LOParams, true, true, resizeOperationString) 
            as LevelObject[];
        ma_BoolParam = Utils.ResizeStaticArray(ma_BoolParam, typeof(bool), boolParams, true, true, resizeOperationString) 
            as bool[];
        ma_TriggerParam = Utils.ResizeStaticArray(ma_TriggerParam, typeof(Trigger), triggerParams, true, true, resizeOperationString) 
            as Trigger[];
        ma_StateParam = Utils.ResizeStaticArray(ma_StateParam, typeof(State), stateParams, true, true, resizeOperationString) 
            as State[];

        // selections
        if(m_ActionMode)
        {
            // Selection arrays are resized only in action mode. Outside it, they keep the lengths
            // they were loaded with.
            ma_StringParamSel =  Utils.ResizeStaticArray(ma_StringParamSel, typeof(Action_StringSelection), stringParams, true, true, resizeOperationString) 
                as Action_StringSelection[];
            ma_FloatParamSel =  Utils.ResizeStaticArray(ma_FloatParamSel, typeof(Action_FloatSelection), floatParams, true, true, resizeOperationString) 
                as Action_FloatSelection[];
            ma_IntParamSel =  Utils.ResizeStaticArray(ma_IntParamSel, typeof(Action_IntSelection), intParams, true, true, resizeOperationString) 
                as Action_IntSelection[];
            ma_LOParamSel =  Utils.ResizeStaticArray(ma_LOParamSel, typeof(Action_LevelObjectSelection), LOParams, true, true, resizeOperationString)
                as Action_LevelObjectSelection[];
            ma_BoolParamSel =  Utils.ResizeStaticArray(ma_BoolParamSel, typeof(Action_BooleanSelection), boolParams, true, true, resizeOperationString) 
                as Action_BooleanSelection[];
            ma_TriggerParamSel =  Utils.ResizeStaticArray(ma_TriggerParamSel, typeof(Action_TriggerSelection), triggerParams, true, true, resizeOperationString) 
                as Action_TriggerSelection[];
            ma_StateParamSel =  Utils.ResizeStaticArray(ma_StateParamSel, typeof(Action_StateSelection), stateParams, true, true, resizeOperationString) 
                as Action_StateSelection[];
        }
    }

    //! Resizes param arrays when the event type is changing
    public void				ResizeParamArrays							(bool b_Overwrite)
    {
        // With b_Overwrite, every array is cleared first, so any kind the new type lacks ends up
        // null. Without it, kinds with a zero count keep their old arrays, but kinds with a
        // positive count are still replaced by fresh arrays, so their old values are lost either
        // way.
        int					paramCount = CutsceneEvent.GUI_GetTypeParamCount(m_Type);

        if(b_Overwrite)
        {
            ma_StringParam = null;
            ma_FloatParam = null;
            ma_IntParam = null;
            ma_LOParam = null;
            ma_BoolParam = null;
            ma_TriggerParam = null;
            ma_StateParam = null;

            ma_StringParamSel = null;
            ma_FloatParamSel = null;
            ma_IntParamSel = null;
            ma_LOParamSel = null;
            ma_BoolParamSel = null;
            ma_TriggerParamSel = null;
            ma_StateParamSel = null;
        }


        int					stringParams = 0;
        int					floatParams = 0;
        int					intParams = 0;
        int					LOParams = 0;
        int					boolParams = 0;
        int					triggerParams = 0;
        int					stateParams = 0;
        CutsceneEventParamInfo	paramInfo;

        for(int i = 0; i < paramCount; i++)
        {
            paramInfo = CutsceneEvent.GUI_GetTypeParamInfo(m_Type, i);

            if(paramInfo.m_ParamType == typeof(string))
            {
                stringParams++;
            }
            else if(paramInfo.m_ParamType == typeof(float))
            {
                floatParams++;
            }
            else if(paramInfo.m_ParamType == typeof(int))
            {
                intParams++;
            }
            else if(paramInfo.m_ParamType == typeof(bool))
            {
                boolParams++;
            }
            else if(paramInfo.m_ParamType == typeof(LevelObject))
            {
                LOParams++;
            }
            else if(paramInfo.m_ParamType == typeof(Trigger))
            {
                triggerParams++;
            }
            else if(paramInfo.m_ParamType == typeof(State))
            {
                stateParams++;
            }
        }

        // Each kind with a positive count gets a fresh array of default values. In action mode it
        // also gets a selection array filled with new objects, so ComputeParamsFromSelections
        // never meets a null entry. For example, CamSet yields ma_LOParam and ma_FloatParam of
        // length 1 each and leaves the rest as they were.
        if(stringParams > 0)
        {
            if(m_ActionMode)
            {
                ma_StringParamSel = new Action_StringSelection[stringParams];
                for(int i = 0; i < stringParams; i++)
                {
                    ma_StringParamSel[i] = new Action_StringSelection();
                }
            }
            ma_StringParam = new string[stringParams];
        }
        if(floatParams > 0)
        {
            if(m_ActionMode)
            {
                ma_FloatParamSel = new Action_FloatSelection[floatParams];
                for(int i = 0; i < floatParams; i++)
                {
                    ma_FloatParamSel[i] = new Action_FloatSelection();
                }
            }
            ma_FloatParam = new float[floatParams];
        }
        if(intParams > 0)
        {
            if(m_ActionMode)
            {
                ma_IntParamSel = new Action_IntSelection[intParams];
                for(int i = 0; i < intParams; i++)
                {
                    ma_IntParamSel[i] = new Action_IntSelection();
                }
            }
            ma_IntParam = new int[intParams];
        }
        if(boolParams > 0)
        {
            if(m_ActionMode)
            {
                ma_BoolParamSel = new Action_BooleanSelection[boolParams];
                for(int i = 0; i < boolParams; i++)
                {
                    ma_BoolParamSel[i] = new Action_BooleanSelection();
                }
            }
            ma_BoolParam = new bool[boolParams];
        }
        if(LOParams > 0)
        {
            if(m_ActionMode)
            {
                ma_LOParamSel = new Action_LevelObjectSelection[LOParams];
                for(int i = 0; i < LOParams; i++)
                {
                    ma_LOParamSel[i] = new Action_LevelObjectSelection();
                }
            }
            ma_LOParam = new LevelObject[LOParams];
        }
        if(triggerParams > 0)
        {
            if(m_ActionMode)
            {
                ma_TriggerParamSel = new Action_TriggerSelection[triggerParams];
                for(int i = 0; i < triggerParams; i++)
                {
                    ma_TriggerParamSel[i] = new Action_TriggerSelection();
                }
            }
            ma_TriggerParam = new Trigger[triggerParams];
        }
        if(stateParams > 0)
        {
            if(m_ActionMode)
            {
                ma_StateParamSel = new Action_StateSelection[stateParams];
                for(int i = 0; i < stateParams; i++)
                {
                    ma_StateParamSel[i] = new Action_StateSelection();
                }
            }
            ma_StateParam = new State[stateParams];
        }
    }

    // ------------------------------------------------------------------------
    // Static colors
    static Color			c_CamEventGUIColor							= new Color(0.5f, 0.5f, 1.0f,1.0f);
    static Color			c_AnimEventGUIColor							= new Color(1.0f, 0.5f, 0.5f,1.0f);
    static Color			c_TextAnimGUIColor							= new Color(1.0f, 0.75f, 0.25f,1.0f);
    static Color			c_InteractionEventColor						= new Color(0.5f, 1.0f, 0.5f, 1.0f);
    static Color			c_SystemEventColor							= Color.grey;

    //! Gets the GUI color linked to the type. Used gor quicket filtering
    public static Color		GUI_GetTypeColor							(CutsceneEventType eventType)
    {
        // Types with no case below fall back to white. The colours are static and shared by every
        // event.
        Color				col = Color.white;
        switch(eventType)
        {
            case(CutsceneEventType.CamSet):
            case(CutsceneEventType.FPSLookAt):
            {
                col = c_CamEventGUIColor;
                break;
            }
            case(CutsceneEventType.CharAnimSet):
            case(CutsceneEventType.MapOccurenceFaceAnimSet):
            case(CutsceneEventType.CharMove):
            case(CutsceneEventType.RenderEnable):
            {
                col = c_AnimEventGUIColor;
                break;
            }
            case(CutsceneEventType.TriggerValidate):
            {
                col = c_InteractionEventColor;
                break;
            }
            case(CutsceneEventType.WaitTimer):
            {
                col = c_SystemEventColor;
                break;
            }
            case(CutsceneEventType.Spectacular):
            {
                col = c_TextAnimGUIColor;
                break;
            }
        }
        return col;
    }

    //! Gets the GUI display name for the associated type
    public static string	GUI_GetTypeDisplayName						(CutsceneEventType eventType)
    {
        // Returns null for a type without a case.
        string				ret = null;
        switch(eventType)
        {
            case(CutsceneEventType.CamSet):
                ret = "Set Camera";
                break;
            case(CutsceneEventType.FPSLookAt):
                ret = "Set Player Look At Target";
                break;
            case(CutsceneEventType.CharAnimSet):
                ret = "Set Character Anim";
                break;
            case(CutsceneEventType.MapOccurenceFaceAnimSet):
                ret = "Play Map Occurence Face Anim";
                break;
            case(CutsceneEventType.CharMove):
                ret = "Move Character";
                break;
            case(CutsceneEventType.TriggerValidate):
                ret = "Validate Trigger";
                break;
            case(CutsceneEventType.WaitTimer):
                ret = "Wait Timer";
                break;
            case(CutsceneEventType.Spectacular):
                ret = "Spc Text Anim";
                break;
            case(CutsceneEventType.RenderEnable):
                ret = "Render Enable";
                break;
        }

        return ret;
    }

    //! Gets the parameter count for the desired event type
    public static int		GUI_GetTypeParamCount						(CutsceneEventType eventType)
    {
        // This must match the ranks handled in GUI_GetTypeParamInfo for the same type. Both resize
        // methods loop from 0 to this count and size the arrays from the info returned, so a count
        // larger than the cases adds ranks with an empty info that count toward no array.
        int					count = 0;
        switch(eventType)
        {
            case(CutsceneEventType.CamSet):
            {
                count = 2;
                break;
            }
            case(CutsceneEventType.FPSLookAt):
            {
                count = 1;
                break;
            }
            case(CutsceneEventType.CharAnimSet):
            {
                count = 5;
                break;
            }
            case(CutsceneEventType.MapOccurenceFaceAnimSet):
            {
                count = 5;
                break;
            }
            case(CutsceneEventType.CharMove):
            {
                count = 3;
                break;
            }
            case(CutsceneEventType.TriggerValidate):
            {
                count = 2;
                break;
            }
            case(CutsceneEventType.WaitTimer):
            {
                count = 1;
                break;
            }
            case(CutsceneEventType.Spectacular):
            {
                count = 5;
                break;
            }
            case(CutsceneEventType.RenderEnable):
            {
                count = 2;
                break;
            }
        }
        return count;
    }

    //! Gets the type parameter info.
    public static CutsceneEventParamInfo	GUI_GetTypeParamInfo			(CutsceneEventType eventType, int paramRank)
    {
        // Each case maps a parameter position to a display label, a value type and a rank inside
        // that kind's array. Ranks restart at 0 for each kind, so CharAnimSet positions 2 to 4 are
        // bools 0 to 2. Ranks must stay contiguous per kind, or the counted array length will not
        // cover them.
        CutsceneEventParamInfo	info = new CutsceneEventParamInfo();
        switch(eventType)
        {
            case(CutsceneEventType.CamSet):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Viewpoint", typeof(LevelObject), 0);
                        break;
                    }
                    case(1):
                    {
                        // The blend time sits at the duration rank, so GetDuration returns it for
                        // CamSet; the label says 0 gives a cut.
                        info.Set("Blend Time (0.0f for cut)", typeof(float), c_CamSet_DurationFloatRank);
                        break;
                    }
                }
                break;
            }
            case(CutsceneEventType.FPSLookAt):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Target", typeof(LevelObject), 0);
                        break;
                    }
                }
                break;
            }
            case(CutsceneEventType.CharAnimSet):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Character Key", typeof(string), 0, "CHAR");
                        break;
                    }
                    case(1):
                    {
                        info.Set("Anim Key", typeof(string), 1, "ANIM");
                        break;
                    }
                    case(2):
                    {
                        info.Set("Loop", typeof(bool), 0);
                        break;
                    }
                    case(3):
                    {
                        info.Set("No Blend", typeof(bool), 1);
                        break;
                    }
                    case(4):
                        {
                            info.Set("Queue", typeof(bool), 2);
                            break;
                        }
                }
                break;
            }
            case(CutsceneEventType.MapOccurenceFaceAnimSet):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Map Occurence Key", typeof(string), 0, "MAPOCCURENCE");
                        break;
                    }
                    case(1):
                    {
                        info.Set("Anim Slot Key", typeof(string), 1, "MAPANIM*.SLOT.");
                        break;
                    }
                    case(2):
                    {
                        info.Set("Face Anim Key", typeof(string), 2, "MAPANIM*.ANIM.");
                        break;
                    }
                    case(3):
                    {
                        info.Set("Finite Anim : Loop", typeof(bool), 0);
                        break;
                    }
                    case(4):
                    {
                        info.Set("Finite Anim : AutoStop", typeof(bool), 1);
                        break;
                    }
                }
                break;
            }
            case(CutsceneEventType.CharMove):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Character Key", typeof(string), 0, "CHAR");
                        break;
                    }
                    case(1):
                    {
                        info.Set("Target", typeof(LevelObject), 0);
                        break;
                    }
                    case(2):
                    {
                        // This float is CharMove's duration for GetDuration, though IsTimeBlocking
                        // does not treat CharMove as blocking.
                        info.Set("Time", typeof(float), c_CharMove_DurationFloatRank);
                        break;
                    }
                }
                break;
            }
            case(CutsceneEventType.TriggerValidate):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Trigger", typeof(Trigger), 0);
                        break;
                    }
                    case(1):
                    {
                        // TriggerValidate ends up with one Trigger and one State, each at rank 0
                        // of its own array.
                        info.Set("State Param (opt)", typeof(State), 0);
                        break;
                    }
                }
                break;
            }
            case(CutsceneEventType.WaitTimer):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Duration", typeof(float), c_WaitTimer_DurationFloatRank);
                        break;
                    }
                }
                break;
            }
            case(CutsceneEventType.Spectacular):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Spectacular Text Key", typeof(string), 0, "TEXT.SPECTACULAR");
                        break;
                    }
                    case(1):
                    {
                        // Spectacular uses three floats at positions 1, 3 and 4 (ranks 0 to 2),
                        // plus one string and one bool. Because its durations are not listed in
                        // GetDuration, that method returns 0 for it.
                        info.Set("Page Timer", typeof(float), 0);
                        break;
                    }
                    case(2):
                    {
                        info.Set("Word By Word", typeof(bool), 0);
                        break;
                    }
                    case(3):
                    {
                        info.Set("Word Timer", typeof(float), 1);
                        break;
                    }
                    case(4):
                    {
                        info.Set("Size Ratio", typeof(float), 2);
                        break;
                    }
                }
                break;
            }
            case(CutsceneEventType.RenderEnable):
            {
                switch(paramRank)
                {
                    case(0):
                    {
                        info.Set("Level Object", typeof(LevelObject), 0);
                        break;
                    }
                    case(1):
                    {
                        info.Set("Target Visibility", typeof(bool), 0);
                        break;
                    }
                }
                break;
            }
        }

        // An unknown type or rank returns the info as constructed, with nothing set through Set.
        return info;
    }

    // ------------------------------------------------------------------------
    // Move

    public Vector3			move_initPosition							= Vector3.zero;
    public Quaternion		move_initRotation							= Quaternion.identity;

    /// <summary>
    /// Track the playback status of the current cutscene event.
    /// </summary>
    public EventPlaybackStatus playbackStatus;
}
