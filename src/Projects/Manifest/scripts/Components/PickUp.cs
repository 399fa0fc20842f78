/*
 * Displays an item's prefab as a spinning pickup on a level object, hands the item to the main
 * player on contact, and respawns it after a timer, up to a limit. FixedUpdate drives the cycle:
 * ShouldSpawn gates Spawn, the respawn timer counts down and the displayed object turns.
 * OnTriggerStay gives the item to the player and then calls UnSpawn, which starts the timer.
 * Player saves record whether the item was shown, and AfterLoading creates or destroys the display
 * to match.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/PickUp")]
[RequireComponent(typeof(LevelObject))]
public class PickUp : LevelObjectComponent
{
    public string m_ItemFile = string.Empty;
    public int m_ItemVariant = 0;

    private Item m_Item;
    protected int m_CurrentSpawnCount;
    protected float m_CurrentRespawnTimer;
    public bool m_UseSpawnLimitCount = true;
    /// <summary>
    /// With the default limit of 1, the item spawns once; after pickup the timer still runs, but
    /// ShouldSpawn stays false because the count of 1 is not below 1.
    /// </summary>
    public int m_SpawnLimitCount = 1;
    public float m_RespawnTimer = 30f;

    private bool m_IsSpawned;
    private LevelObject m_ItemPrefabLO;
    public bool m_DbgSpawn;

    /// <summary>
    /// Path of the item currently held in m_Item, so RawSpawn reloads only when m_ItemFile changes
    /// or an earlier load failed.
    /// </summary>
    private string m_LoadedItem = string.Empty;

    private SphereCollider m_Collider;

    public override string[] ComponentDataSaveMembers()
    {
        return new string[] {
            "m_ItemFile",
            "m_ItemVariant",
            "m_UseSpawnLimitCount",
            "m_SpawnLimitCount",
            "m_RespawnTimer",
        };
    }

    public override string[] ComponentPlayerSaveMembers()
    {
        return new string[] {
            "m_CurrentSpawnCount",
            "m_CurrentRespawnTimer",
            "m_IsSpawned",
        };
    }

    public override List<string> GetDependencies()
    {
        List<string> l = new List<string>();

        l.Add(m_ItemFile);

        return l;
    }

    public override void BeforeSave(SaveType saveType)
    {
        if (saveType == SaveType.Player)
        {
            // Only player saves refresh the flag from the live display.
            m_IsSpawned = m_ItemPrefabLO != null;
        }
    }

    public override void AfterLoading(SaveType saveType)
    {
        m_ItemFile = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Item, m_ItemFile);

        // The raw variants restore the saved state without changing the spawn count or the respawn
        // timer.
        if (IsSpawned() != m_IsSpawned)
        {
            if (m_IsSpawned)
            {
                RawSpawn();
            }
            else
            {
                RawUnSpawn();
            }
        }
    }

    public bool IsSpawned()
    {
        return m_ItemPrefabLO != null;
    }

    public bool ShouldSpawn()
    {
        bool shouldSpawn = true;

        // Any one condition blocks a spawn: the item is already shown, the timer is above zero, or
        // the limit is on and reached.
        if (IsSpawned() || m_CurrentRespawnTimer > 0f || (m_UseSpawnLimitCount && m_CurrentSpawnCount >= m_SpawnLimitCount))
        {
            shouldSpawn = false;
        }

        return shouldSpawn;
    }

    public bool RawSpawn()
    {
        bool bRes = false;

        // Returns false with no effect when the item is already shown.
        if (m_ItemPrefabLO == null)
        {
            if (m_ItemFile != m_LoadedItem)
            {
                m_Item = FileIOManager.LoadAssetResource<Item>(m_ItemFile);
                if (m_Item != null)
                {
                    m_LoadedItem = m_ItemFile;
                }
            }

            if (m_Item != null)
            {
                string prefab = m_Item.GetVariantPrefab(m_ItemVariant);

                m_ItemPrefabLO = LevelObject.Factory_CreateLO("tmp", this.gameObject, false);

                Prefab pfblo = m_ItemPrefabLO.gameObject.AddComponent<Prefab>();
                pfblo.SetFileName(prefab);

                pfblo.Load();
                // The display is rebuilt from m_IsSpawned after loading, so its children are kept
                // out of saves.
                pfblo.SetSaveEnabledInChildren(false);
                m_ItemPrefabLO.destroyMRCollidersInChildren();

                bRes = true;
            }

            // The trigger sphere of radius 2 is added once, even if the item failed to load;
            // OnTriggerStay still checks IsSpawned.
            if (m_Collider == null)
            {
                m_Collider = this.gameObject.AddComponent<SphereCollider>();
                m_Collider.radius = 2.0f;
                m_Collider.isTrigger = true;
            }
        }

        return bRes;
    }

    public void Spawn()
    {
        // Only successful spawns count; RawSpawn called from the debug flag or from loading leaves
        // the count alone.
        if (RawSpawn())
        {
            ++m_CurrentSpawnCount;
        }
    }

    public void RawUnSpawn()
    {
        if (m_ItemPrefabLO != null)
        {
            UnityEngine.Object.Destroy(m_ItemPrefabLO.gameObject);
            m_ItemPrefabLO = null;
        }
    }

    public void UnSpawn()
    {
        RawUnSpawn();
        // Example: with m_RespawnTimer at 30, ShouldSpawn stays false for about 30 seconds of
        // fixed steps.
        m_CurrentRespawnTimer = m_RespawnTimer;
    }

    private void Start()
    {
    }

    private void FixedUpdate()
    {
        // One-shot debug spawn that bypasses ShouldSpawn and the spawn count.
        if (m_DbgSpawn)
        {
            m_DbgSpawn = false;
            RawSpawn();
        }

        if (ShouldSpawn())
        {
            Spawn();
        }

        if (m_CurrentRespawnTimer > 0f)
        {
            // The timer may end slightly below zero; only values above zero block spawning.
            m_CurrentRespawnTimer -= Time.fixedDeltaTime;
        }

        if (m_ItemPrefabLO)
        {
            Vector3 euler = m_ItemPrefabLO.transform.rotation.eulerAngles;
            // 45 degrees per second around the y axis; with a 0.02 s fixed step, that is 0.9
            // degrees a step.
            float rotSpeedDeg = Time.fixedDeltaTime * 45.0f;
            euler.y += rotSpeedDeg;

            m_ItemPrefabLO.transform.rotation = Quaternion.Euler(euler);
        }
    }

    public void OnTriggerStay(Collider other)
    {
        // Other triggers are ignored, and only the main player's PlayerRef counts; if PickUp
        // returns false, the item stays shown and is offered again on the next contact.
        if (IsSpawned() && !other.isTrigger)
        {
            PlayerRef playerref = other.gameObject.GetComponent<PlayerRef>();
            if (playerref && playerref.IsMainPlayerRef())
            {
                InteractionPlayer ip = playerref.GetPlayer();
                if (ip && ip.PickUp(m_ItemFile, m_ItemVariant, 1))
                {
                    UnSpawn();
                }
            }
        }
    }
}
