/*
 * Runs its actions when players enter, stay on or leave this object. Each player reported through
 * AckPlayer, optionally filtered by the map animation slot under the hit triangle, goes into a
 * per-step list. FixedUpdate compares that list with the players already tracked, and validates on
 * exit, on entry or on every step while staying, depending on m_TriggerEvent. Actions run only
 * while Game reports physics triggers enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Manifest.Serialization;

[AddComponentMenu("Manifest/LO Component/Trigger/Walk On Trigger")]
public class WalkOnTrigger : Trigger
{
    /// <summary>
    /// Awake moves the object onto this layer, and the matching mask is 1 &lt;&lt; 9 = 512.
    /// </summary>
    public const int c_Layer = 9;
    public const int c_LayerMask = 0x1 << c_Layer;


    #region SaveLoad

    public ColliderTriggerEvent  m_TriggerEvent = ColliderTriggerEvent.OnEnter;
    public MapAnimSlotCondition  m_TriggerAnimSlotCondition;
    public String                m_TargetAnimSlotKey = string.Empty;
    /// <summary>
    /// The key is used with FindByKey and the rank with FindByRank.
    /// </summary>
    public int                   m_TargetAnimSlotRank;


    public override string[] TriggerDataSaveMembers()
    {
        return new string[]{ "m_TriggerEvent"
                           , "m_TriggerAnimSlotCondition"
                           , "m_TargetAnimSlotRank"
                           ,"m_TargetAnimSlotKey"};
    }

    #endregion

    /// <summary>
    /// Players acknowledged since the last FixedUpdate, cleared after each pass, versus the players
    /// currently considered on the trigger. Duplicates in the first list are harmless because
    /// additions check Contains.
    /// </summary>
    private List<InteractionPlayer> m_FixedUpdateEncounteredPlayers = new List<InteractionPlayer>();
    private List<InteractionPlayer> m_TrackedPlayers = new List<InteractionPlayer>();

    public void Awake()
    {
        base.gameObject.layer = c_Layer;
    }
    /// <summary>
    /// The player argument is not used; each call validates all actions once with an empty
    /// stimulus.
    /// </summary>
    private void Validate(InteractionPlayer player)
    {
        if (Game.ArePhysicsTriggerEnabled())
        {
            Stimulus st = new Stimulus();
            ValidateActions(st);
        }
    }

    public void FixedUpdate()
    {
        //remove untracked players
        if(m_TrackedPlayers.Count > 0)
        {
            // Removals are gathered first because m_TrackedPlayers cannot be changed while it is
            // being enumerated. A tracked player not acknowledged in this step counts as gone.
            List<InteractionPlayer> toRemove = new List<InteractionPlayer>();
            foreach (InteractionPlayer tracked in m_TrackedPlayers)
            {
                if (!m_FixedUpdateEncounteredPlayers.Contains(tracked))
                {
                    toRemove.Add(tracked);
                }
            }

            foreach (InteractionPlayer player in toRemove)
            {
                if (m_TriggerEvent == ColliderTriggerEvent.OnExit)
                {
                    Validate(player);
                }
                m_TrackedPlayers.Remove(player);
            }
        }

        //add new players
        if (m_FixedUpdateEncounteredPlayers.Count > 0)
        {
            // Runs after removal, so a player acknowledged again simply stays tracked and fires
            // nothing new.
            foreach (InteractionPlayer player in m_FixedUpdateEncounteredPlayers)
            {
                if (!m_TrackedPlayers.Contains(player))
                {
                    m_TrackedPlayers.Add(player);

                    if(m_TriggerEvent == ColliderTriggerEvent.OnEnter)
                    {
                        Validate(player);
                    }
                }
            }
            m_FixedUpdateEncounteredPlayers.Clear();
        }

        //action
        if(m_TrackedPlayers.Count > 0 && m_TriggerEvent == ColliderTriggerEvent.OnStay)
        {
            foreach(InteractionPlayer player in m_TrackedPlayers)
            {
                Validate(player);
            }
        }       
    }

    /// <summary>
    /// Finds the face hit through the ray's triangle index and checks that the side hit carries the
    /// target anim slot. It returns false without a MapRenderer or map, or when no face matches,
    /// and it warns when the slot rank is -1 or not below the key count.
    /// </summary>
    public bool TestAnimSlot(RaycastHit hit)
    {
        bool mapAnimSlotReturnValue = false;
        MapRenderer mr = gameObject.GetComponent<MapRenderer>();
        if(mr != null)
        {
            Map map = mr.getMap();
            if(map != null)
            {
                int targetAnimSlotRank = -1;
                switch (m_TriggerAnimSlotCondition)
                {
                    case MapAnimSlotCondition.FindByKey:
                        targetAnimSlotRank = map.getFaceAnimSlot(m_TargetAnimSlotKey);
                        break;
                    case MapAnimSlotCondition.FindByRank:
                        targetAnimSlotRank = m_TargetAnimSlotRank;
                        break;
                }
                if (targetAnimSlotRank != -1 && targetAnimSlotRank < map.getFaceAnimSlotKeyCount())
                {
                    int triangleId = hit.triangleIndex;
                    Face hitFace = map.findFaceByTriangleId(triangleId);
                    if (hitFace != null)
                    {
                        RenderInfo actRenderInfo = hitFace.getRenderInfo();
                        int side = hitFace.findSideByTriangleid(triangleId);

                        mapAnimSlotReturnValue = (actRenderInfo.getFaceAnimSlot(side) == targetAnimSlotRank);
                    }
                    else
                    {
                        Debug.LogWarning("WalkOnTrigger failed to find face id " + triangleId + " in map " + map);
                    }
                }
                else
                {
                    Debug.LogWarning("WalkOnTrigger " + gameObject + " cannot find target anim slot, WalkOn will never return true");
                }
            }
        }
        return mapAnimSlotReturnValue;
    }


    /// <summary>
    /// With condition None every hit counts; otherwise the player is recorded only if TestAnimSlot
    /// passes.
    /// </summary>
    public void AckPlayer(InteractionPlayer player, RaycastHit hit)
    {
        bool fail = !(m_TriggerAnimSlotCondition == MapAnimSlotCondition.None);
        bool animSlotSuccess = false;
        if(fail)
        {
            animSlotSuccess = TestAnimSlot(hit);
        }

        if(!fail || animSlotSuccess)
        {
            m_FixedUpdateEncounteredPlayers.Add(player);
        }
    }

}
