/*
 * Attaches an Actor component, chosen by class name, to this object and calls its OnSpawn.
 * Spawning again first calls OnUnspawn on the previous actor and destroys it. Spawning happens
 * automatically after a prototype load with a non-empty class name, or once each time
 * debug_respawn is set.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/NPC Spawner")]
[RequireComponent(typeof(LevelObject))]
public class NPCSpawner : LevelObjectComponent
{
    public string NPCClass = string.Empty;
    public State[] ma_ParamState;

    Actor actor = null;

    public bool debug_respawn = false;

    public override string[] ComponentDataSaveMembers()
    {
        return new string[] { "NPCClass", "ma_ParamState" };
    }

    public override void AfterLoading(SaveType saveType)
    {
        if (saveType == SaveType.ProtoType)
        {
            if (NPCClass != string.Empty)
            {
                Spawn();
            }
        }
    }

    public void Spawn()
    {
        if (actor)
        {
            Unspawn();
        }

        // The added component is tracked only if it is an Actor; otherwise actor keeps its null
        // value.
        var component = gameObject.AddComponent(NPCClass);
        if (component)
        {
            var npcActor = component as Actor;
            if (npcActor)
            {
                actor = npcActor;
                actor.OnSpawn();
            }
        }
    }

    public void Unspawn()
    {
        if (actor)
        {
            actor.OnUnspawn();
            Object.Destroy(actor);
            actor = null;
        }
    }

    public void Update()
    {
        if (debug_respawn)
        {
            Spawn();
            debug_respawn = false;
        }
    }

    public void Awake()
    {
    }
}
