using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cutscene node is a class which contains a
/// collection of cutscene events and a bunch
/// of helper functions. Each cutscene on an LO
/// is a cutscene node
/// </summary>
public class CutsceneNode : ManifestSerializable
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CutsceneNode"/> class.
    /// </summary>
    public CutsceneNode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CutsceneNode"/> class.
    /// </summary>
    /// <param name="targetNodeSubKey">Target node sub key.</param>
    public CutsceneNode(string targetNodeSubKey)
    {
        m_targetNodeSubkey = targetNodeSubKey;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CutsceneNode"/> class.
    /// </summary>
    /// <param name="action">Action.</param>
    public CutsceneNode(Action action)
    {
        m_Action = action;
    }

    /// <summary>
    /// The list of cutscene events that belong to this cutscene node
    /// </summary>
    public List<CutsceneEvent> ma_CutsceneEvent;

    /// <summary>
    /// Instantiate ma_CutsceneEvent, do this before loading.
    /// </summary>
    public void Instantiate_ma_CutsceneEvent()
    {
        // This replaces any existing list, so events already added are dropped.
        ma_CutsceneEvent = new List<CutsceneEvent>();
    }

    /// <summary>
    /// GUI helper for the node editor. Controls 
    /// whether or not the window showing all the possible
    /// action choices is displayed.
    /// </summary>
    public bool gui_ShowAddEventMenu;

    /// <summary>
    /// The event for which a chain request was made, if any.
    /// </summary>
    public CutsceneEvent m_ChainRequestEvent;

    /// <summary>
    /// For an HUD node, the target subkey is the object that you want to show (such as "DOOR") 
    /// while the node's key (ie. HUD.OVERALL) denotes that this object should be shown when the state
    /// machine is in the overall HUD state.
    /// </summary>
    public string m_targetNodeSubkey = string.Empty;

    /// <summary>
    /// The action owning this cutscene node
    /// </summary>
    public Action m_Action;

    // ------------------------------------------------------------------------
    // Serialization

    /// <summary>
    /// Computes the proper events array index since that is used to chain events
    /// </summary>
    public void UpdateCutsceneEventsRanks()
    {
        int eventCount = GetEventCount();
        CutsceneEvent cutsceneEvent;
        for (int eventToFix = 0; eventToFix < eventCount; eventToFix++)
        {
            cutsceneEvent = ma_CutsceneEvent[eventToFix];
            if (cutsceneEvent != null)
            {
                // The rank is the event's current list index. Null entries get no rank, but they
                // still take up an index, so later ranks stay in step with the list.
                cutsceneEvent.DataSaveSetRank(eventToFix);
            }
        }
    }

    /// <summary>
    /// Recreates the events pointer using the rank information
    /// </summary>
    public void RechainEvents()
    {
        int eventCount = GetEventCount();
        CutsceneEvent cutsceneEvent;
        for (int eventToFix = 0; eventToFix < eventCount; eventToFix++)
        {
            cutsceneEvent = ma_CutsceneEvent[eventToFix];
            if (cutsceneEvent != null)
            {
                int prevRank = cutsceneEvent.SerializedData_GetChainPrevEventRank();
                // -1 marks an event with no predecessor, the same value GetEventRank returns when
                // an event is not found.
                if (prevRank != -1)
                {
                    // The saved rank is used directly as a list index, so the list must be in the
                    // same order as at save time. A rank at or past the count throws.
                    CutsceneEvent prevEvent = ma_CutsceneEvent[prevRank];
                    if (prevEvent != null)
                    {
                        // Only the previous rank is read here, so each forward link is rebuilt
                        // from its successor's back link.
                        prevEvent.Chain_SetNextEvent(cutsceneEvent);
                        cutsceneEvent.Chain_SetPrevEvent(prevEvent);
                    }
                    else
                    {
                        Debug.LogError("RechainEvents: Back chaining an event that doesn't exists");
                    }
                }
            }
        }
    }

    public override void BeforeSave(SaveType saveType)
    {
        // Ranks go stale whenever RemoveEvent shifts the list, so they are recomputed just before
        // saving rather than kept up to date.
        UpdateCutsceneEventsRanks();
    }
    //! Post deserialization repairing, rebuilds the event chain
    public override void AfterLoading(SaveType saveType)
    {
        // Chain links are object references and are not saved directly; they are rebuilt from the
        // saved ranks after the list is loaded.
        RechainEvents();
    }

    public override string[] DataSaveMembers()
    {
        // These strings must match the field names exactly, so renaming a field means updating
        // this list. The chain request and the GUI flag are not saved.
        return new string[]
        {
            "m_targetNodeSubkey"
            ,"ma_CutsceneEvent"
            ,"m_Action"
        };
    }

    /// <summary>
    /// Returns the object's action, not the action of a specific event
    /// </summary>
    /// <returns>The action.</returns>
    public Action getAction()
    {
        return m_Action;
    }
    /// <summary>
    /// Checks if a chain request was made for this node.
    /// </summary>
    /// <returns><c>true</c>, if a chain request is available, <c>false</c> otherwise.</returns>
    public bool ChainRequestAvailable()
    {
        return (m_ChainRequestEvent != null);
    }
    /// <summary>
    /// Sets a chain request for this node. If set, this will indicate that we want to force the next action to play.
    /// </summary>
    /// <param name="cutsceneEvent">Cutscene event.</param>
    public void SetChainRequest(CutsceneEvent cutsceneEvent)
    {
        m_ChainRequestEvent = cutsceneEvent;
    }
    /// <summary>
    /// Gets the event for which we had a chain request.
    /// </summary>
    /// <returns>The chain request source.</returns>
    public CutsceneEvent GetChainRequestSource()
    {
        return m_ChainRequestEvent;
    }

    /// <summary>
    /// Adds an event to the this cutscene's list of events.
    /// </summary>
    public void AddEvent(CutsceneEvent cutsceneEvent)
    {
        // The list is created lazily, so adding works before Instantiate_ma_CutsceneEvent. A null
        // event is stored as given, and the loops in this class skip it.
        if (ma_CutsceneEvent == null)
        {
            ma_CutsceneEvent = new List<CutsceneEvent>();
        }
        ma_CutsceneEvent.Add(cutsceneEvent);
    }

    /// <summary>
    /// Returns the event count for this cutscene, which is essentially the number of actions involved in this cutscene.
    /// </summary>
    /// <returns>The event count.</returns>
    public int GetEventCount()
    {
        int eventCount = 0;
        // A null list counts as empty, which lets every loop here run before the list exists.
        if (ma_CutsceneEvent != null)
        {
            eventCount = ma_CutsceneEvent.Count;
        }
        return eventCount;
    }
    /// <summary>
    /// Retrieves an action belonging to this cutscene.
    /// </summary>
    /// <returns>The event.</returns>
    /// <param name="rank">Rank.</param>
    public CutsceneEvent GetEvent(int rank)
    {
        CutsceneEvent cutsceneEvent = null;
        // Only the upper bound is checked, so rank must not be negative. A null list or a rank
        // past the end returns null.
        if (ma_CutsceneEvent != null && rank < ma_CutsceneEvent.Count)
        {
            cutsceneEvent = ma_CutsceneEvent[rank];
        }
        return cutsceneEvent;
    }
    /// <summary>
    /// Removes an event from this cutscene node.
    /// </summary>
    /// <param name="rank">The index of the item.</param>
    public void RemoveEvent(int rank)
    {
        if (ma_CutsceneEvent != null)
        {
            CutsceneEvent cutsceneEvent = ma_CutsceneEvent[rank];
            if (cutsceneEvent != null)
            {
                // The neighbours are linked to each other so the chain skips the removed event,
                // e.g. A→B→C becomes A→C.
                CutsceneEvent previousEvent = cutsceneEvent.Chain_GetPrevEvent();
                CutsceneEvent nextEvent = cutsceneEvent.Chain_GetNextEvent();

                // back chain
                if (previousEvent != null)
                {
                    previousEvent.Chain_SetNextEvent(nextEvent);
                    cutsceneEvent.Chain_SetPrevEvent(null);
                }

                // chain
                if (nextEvent != null)
                {
                    nextEvent.Chain_SetPrevEvent(previousEvent);
                    cutsceneEvent.Chain_SetNextEvent(null);
                }

                // A pending chain request must not keep pointing at an event that is no longer in
                // the node.
                if (m_ChainRequestEvent == cutsceneEvent)
                {
                    m_ChainRequestEvent = null;
                }
            }

            // Every later event moves down one index, so saved ranks are only valid again after
            // UpdateCutsceneEventsRanks. A null entry is still removed, and a rank out of range
            // throws.
            ma_CutsceneEvent.RemoveAt(rank);
        }
    }

    /// <summary>
    /// Sets the cutscene's target action, see comment on m_targetNodeSubkey for more explanation
    /// </summary>
    /// <param name="subKey">Sub key.</param>
    public void SetTargetNodeSubKey(string subKey)
    {
        m_targetNodeSubkey = subKey;
    }
    /// <summary>
    /// For an HUD node, the target subkey is the object that you want to show (such as "DOOR") 
    /// while the node's key (ie. HUD.OVERALL) denotes that this object should be shown when the state
    /// machine is in the overall HUD state.
    /// </summary>
    /// <returns>The target node sub key.</returns>
    public string GetTargetNodeSubKey()
    {
        return m_targetNodeSubkey;
    }


    /// <summary>
    /// Determines whether this cutscene node contains
    /// a blocking event
    /// </summary>
    /// <returns></returns>
    public bool HasTimeBlockingEvent()
    {
        int eventCount = GetEventCount();
        bool foundTimeBlocking = false;
        // The loop stops at the first time-blocking event and skips null entries.
        for (int i = 0; i < eventCount && !foundTimeBlocking; i++)
        {
            CutsceneEvent currEvent = ma_CutsceneEvent[i];
            foundTimeBlocking = currEvent != null && currEvent.IsTimeBlocking();
        }
        return foundTimeBlocking;
    }

    //! Gets the event rank inside this cutscene node
    public int GetEventRank(CutsceneEvent cutsceneEvent)
    {
        int eventCount = GetEventCount();
        int ret = -1;
        for (int i = 0; i < eventCount && ret == -1; i++)
        {
            // This compares references and stops at the first match.
            if (ma_CutsceneEvent[i] == cutsceneEvent)
            {
                ret = i;
            }
        }
        return ret;
    }

    // ------------------------------------------------------------------------
    // Action mode

    /// <summary>
    /// Computes all the actions within this cutscene node.
    /// </summary>
    public void ComputeParamsFromSelections(Action action, State actionParams)
    {
        int eventCount = GetEventCount();
        for (int i = 0; i < eventCount; i++)
        {
            if (ma_CutsceneEvent[i] != null)
            {
                // The action passed in is used, not m_Action.
                ma_CutsceneEvent[i].ComputeParamsFromSelections(action, actionParams);
            }
        }
    }
}
