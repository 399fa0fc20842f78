using System;
using UnityEngine;

/// <summary>
/// This Action has the ability to broadcast a message to Actors on other objects, optionally with a specific param
/// </summary>
[AddComponentMenu("Manifest/LO Component/Action/Message")]
[RequireComponent(typeof(LevelObject))]
public class MessageAction : Action
{
    public MessageTarget            m_TargetType;                          // Allow us to target either the Player or a custom Target LO
    public MessageParamType         m_ParamType;                           // Tells us what type of param must be sent
    public Action_LevelObjectSelection m_TargetLO           = new Action_LevelObjectSelection(); // TargetLO on which to send the param, relevant only with TargetType = LOSelection
    public string                   m_Message               = "OnCustomAction";             // for testing purposes
    public Action_IntSelection      m_IntParam              = new Action_IntSelection();    // the int Param managed by a selector we use to either assign a fixed number or use NPCWatcher informations
    public Action_BooleanSelection  m_BoolParam             = new Action_BooleanSelection();      // the boolean Param managed by a selector we use to either assign a fixed number or use NPCWatcher informations
    public Action_LevelObjectSelection m_LOParam            = new Action_LevelObjectSelection();    // the LevelObject managed by a selector we use to either assign a fixed number or use NPCWatcher informations

    /// <summary>
    /// Names must match the fields above exactly. A renamed field that is not updated here drops
    /// out of saves.
    /// </summary>
    public override string[] ActionDataSaveMembers()
    {
        return new string[]
        {
            "m_TargetType",
			"m_TargetLO",
            "m_Message",
            "m_ParamType",
            "m_BoolParam",
            "m_IntParam",
            "m_LOParam",
        };
    }

    public override void OnValidation(Stimulus _stimulus)
    {
        GameObject target = null;

        // The player target resolves only while a GameMode_PigKilla mode exists and has a player;
        // otherwise the warning below is logged.
        if (m_TargetType == MessageTarget.Player)
        {
            GameMode playMode = Game.getInstance().getMode(typeof(GameMode_PigKilla));
            if (playMode != null)
            {

                Player actor = playMode.GetPlayer();
                if (actor != null)
                {
                    target = actor.gameObject;
                }
            }
        }
        else if (m_TargetType == MessageTarget.LOSelection)
        {
            var lo = m_TargetLO.getValue(this);
            if (lo != null)
                target = lo.gameObject;
        }

        if (target != null)
        {
            // BroadcastMessage reaches the target and all its children. DontRequireReceiver means
            // no error when nobody handles the message. The receiver's parameter must match the
            // param type sent.
            switch (m_ParamType)
            {
                case MessageParamType.Int:
                    target.BroadcastMessage(m_Message, m_IntParam.getValue(this), SendMessageOptions.DontRequireReceiver);
                    break;
                case MessageParamType.Bool:
                    target.BroadcastMessage(m_Message, m_BoolParam.getValue(this), SendMessageOptions.DontRequireReceiver);
                    break;
                case MessageParamType.LevelObject:
                    var lo = m_LOParam.getValue(this);

                    Debug.Log("Broadcast attempts to send message [" + m_Message + "] with paramType " + m_ParamType + " and param " + lo);

                    target.BroadcastMessage(m_Message, lo, SendMessageOptions.DontRequireReceiver);
                    break;
                // Sent without an argument, so receivers need a parameterless method.
                case MessageParamType.None:
                    target.BroadcastMessage(m_Message, SendMessageOptions.DontRequireReceiver);
                    break;
            }
        }
        else
        {
            Debug.LogWarning("Message Action has no Target to send Message to");
        }
    }
}
