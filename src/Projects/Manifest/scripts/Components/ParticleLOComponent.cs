/*
 * Keeps a legacy Unity particle system (emitter, animator and renderer) on a level object in step
 * with two saved snapshots of its settings. ParticleLOComSettings holds plain copies of the
 * emitter and animator values plus a texture atlas key, and lists which fields are serialized.
 * ParticleLOComponent copies the live values into the runtime snapshot before a player save. After
 * loading, it copies a snapshot back: the design-time one for data loads and the runtime one for
 * player loads. The atlas named in the snapshot supplies the renderer's material, and if that
 * material is not ready yet, Update polls until it is; Update also disables the emitter while the
 * game menu is active.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleLOComSettings : ManifestSerializable
{
    public bool emitter_emit;
    public float emitter_minSize;
    public float emitter_maxSize;
    public float emitter_minEnergy;
    public float emitter_maxEnergy;
    public float emitter_minEmission;
    public float emitter_maxEmission;
    public Vector3 emitter_worldVelocity = Vector3.zero;
    public Vector3 emitter_localVelocity = Vector3.zero;
    public Vector3 emitter_rndVelocity = Vector3.zero;
    public bool emitter_useWorldSpace;
    public float emitter_angularVelocity;
    public float emitter_rndAngularVelocity;

    public Vector3 animator_force = Vector3.zero;
    public Vector3 animator_rndForce = Vector3.zero;
    public float animator_sizeGrow;
    /// <summary>
    /// Damping defaults to 1, unlike the other numeric settings, which start at zero.
    /// </summary>
    public float animator_damping = 1f;

    /// <summary>
    /// An empty key makes LoadSettingsTA leave the renderer's material as it is.
    /// </summary>
    public string m_TextureAtlasKey = string.Empty;

    /// <summary>
    /// Names all eighteen settings fields, so a data save stores the whole snapshot, atlas key
    /// included.
    /// </summary>
    public override string[] DataSaveMembers()
    {
        return new string[] {
            "emitter_emit",
            "emitter_minSize",
            "emitter_maxSize",
            "emitter_minEnergy",
            "emitter_maxEnergy",
            "emitter_minEmission",
            "emitter_maxEmission",
            "emitter_worldVelocity",
            "emitter_localVelocity",
            "emitter_rndVelocity",
            "emitter_useWorldSpace",
            "emitter_angularVelocity",
            "emitter_rndAngularVelocity",
            "animator_force",
            "animator_rndForce",
            "animator_sizeGrow",
            "animator_damping",
            "m_TextureAtlasKey",
        };
    }

    /// <summary>
    /// Same eighteen names as DataSaveMembers, so a new object in a player save also carries the
    /// full snapshot.
    /// </summary>
    public override string[] PlayerSaveMembers_OnNewObject()
    {
        return new string[] {
            "emitter_emit",
            "emitter_minSize",
            "emitter_maxSize",
            "emitter_minEnergy",
            "emitter_maxEnergy",
            "emitter_minEmission",
            "emitter_maxEmission",
            "emitter_worldVelocity",
            "emitter_localVelocity",
            "emitter_rndVelocity",
            "emitter_useWorldSpace",
            "emitter_angularVelocity",
            "emitter_rndAngularVelocity",
            "animator_force",
            "animator_rndForce",
            "animator_sizeGrow",
            "animator_damping",
            "m_TextureAtlasKey",
        };
    }

    public override void AfterLoading(SaveType saveType)
    {
        // The stored key is replaced by the result of SafeLegacyPathConvert, called with the same
        // prefix argument that PickUp uses for its item path.
        m_TextureAtlasKey = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.TextureAtlas, m_TextureAtlasKey);
    }
}

[AddComponentMenu("Manifest/LO Component/Particle Emitter")]
[RequireComponent(typeof(LevelObject))]
public class ParticleLOComponent : LevelObjectComponent
{
    /// <summary>
    /// Design-time snapshot: stored in data saves, applied on data loads, and refreshed only
    /// through WriteCurrentSettingsToInit.
    /// </summary>
    public ParticleLOComSettings m_InitSettings = new ParticleLOComSettings();
    /// <summary>
    /// Runtime snapshot: refreshed by BeforeSave on player saves and applied on player loads.
    /// </summary>
    public ParticleLOComSettings m_CurrentSettings = new ParticleLOComSettings();

    private ParticleRenderer m_ParticleRenderer;
    private ParticleAnimator m_ParticleAnimator;
    private ParticleEmitter m_ParticleEmitter;

    /// <summary>
    /// Non-null only while an atlas was found but its material was still null; Update keeps
    /// retrying it each frame.
    /// </summary>
    private TextureAtlas m_LoadingTA;

    /// <summary>
    /// Last menu state that was seen, so the emitter's enabled flag changes only when that state
    /// flips.
    /// </summary>
    private bool mb_IsPaused = false;

    public void Awake()
    {
        // Each of the three particle components is reused if present and added otherwise; the
        // emitter is added through the string overload and cast with as, so a failed cast leaves
        // it null and the guarded methods below then do nothing.
        m_ParticleEmitter = GetComponent<ParticleEmitter>();
        if (m_ParticleEmitter == null)
        {
            m_ParticleEmitter = gameObject.AddComponent("EllipsoidParticleEmitter") as ParticleEmitter;
        }
        m_ParticleRenderer = GetComponent<ParticleRenderer>();
        if (m_ParticleRenderer == null)
        {
            m_ParticleRenderer = gameObject.AddComponent<ParticleRenderer>();
        }
        m_ParticleAnimator = GetComponent<ParticleAnimator>();
        if (m_ParticleAnimator == null)
        {
            m_ParticleAnimator = gameObject.AddComponent<ParticleAnimator>();
        }
    }

    public override void BeforeSave(SaveType saveType)
    {
        base.BeforeSave(saveType);

        // Only player saves capture live values; a data save writes m_InitSettings unchanged.
        if (saveType == SaveType.Player)
        {
            WriteCurrentSettings();
        }
    }

    public override void AfterLoading(SaveType saveType)
    {
        // GetParticleEmitter fetches the emitter again if the field is still null; with no
        // emitter, neither snapshot is applied. Save types other than Data and Player are ignored.
        ParticleEmitter pem = GetParticleEmitter();
        if (pem)
        {
            if (saveType == SaveType.Data)
            {
                LoadInitSettings();
            }
            else if (saveType == SaveType.Player)
            {
                LoadCurrentSettings();
            }
        }
    }

    public override string[] ComponentDataSaveMembers()
    {
        return new string[] {
            "m_InitSettings",
        };
    }

    public override string[] PlayerSaveMembers()
    {
        return new string[] {
            "m_CurrentSettings",
        };
    }

    public void WriteCurrentSettingsToInit()
    {
        // Reads from the live components, not from m_CurrentSettings.
        SaveEmitterSettings(m_InitSettings);
    }

    public void LoadInitSettings()
    {
        LoadEmitterSettings(m_InitSettings);
    }

    public void WriteCurrentSettings()
    {
        SaveEmitterSettings(m_CurrentSettings);
    }

    public void LoadCurrentSettings()
    {
        LoadEmitterSettings(m_CurrentSettings);
    }

    //
    // Action
    //

    public void Action_Enable(bool enabled)
    {
        // Toggles emission only; particles already alive keep animating.
        if (m_ParticleEmitter)
        {
            m_ParticleEmitter.emit = enabled;
        }
    }

    public void Action_SetEmissionRate(float rate)
    {
        if (m_ParticleEmitter)
        {
            // Both bounds get the same value, so the rate no longer varies between them: a rate of
            // 5 gives 5 particles per second.
            m_ParticleEmitter.minEmission = rate;
            m_ParticleEmitter.maxEmission = rate;
        }
    }

    //
    // Setting functions
    //

    public void SaveEmitterSettings(ParticleLOComSettings settings)
    {
        // Both the emitter and the animator are required; if either is missing, the snapshot is
        // left untouched. The atlas key is never written here, so the snapshot keeps the key it
        // already had.
        if (m_ParticleEmitter && m_ParticleAnimator)
        {
            settings.emitter_emit = m_ParticleEmitter.emit;
            settings.emitter_minSize = m_ParticleEmitter.minSize;
            settings.emitter_maxSize = m_ParticleEmitter.maxSize;
            settings.emitter_minEnergy = m_ParticleEmitter.minEnergy;
            settings.emitter_maxEnergy = m_ParticleEmitter.maxEnergy;
            settings.emitter_minEmission = m_ParticleEmitter.minEmission;
            settings.emitter_maxEmission = m_ParticleEmitter.maxEmission;
            settings.emitter_worldVelocity = m_ParticleEmitter.worldVelocity;
            settings.emitter_localVelocity = m_ParticleEmitter.localVelocity;
            settings.emitter_rndVelocity = m_ParticleEmitter.rndVelocity;
            settings.emitter_useWorldSpace = m_ParticleEmitter.useWorldSpace;
            settings.emitter_angularVelocity = m_ParticleEmitter.angularVelocity;
            settings.emitter_rndAngularVelocity = m_ParticleEmitter.rndAngularVelocity;

            settings.animator_force = m_ParticleAnimator.force;
            settings.animator_damping = m_ParticleAnimator.damping;
            settings.animator_rndForce = m_ParticleAnimator.rndForce;
            settings.animator_sizeGrow = m_ParticleAnimator.sizeGrow;
        }
    }

    public void LoadEmitterSettings(ParticleLOComSettings settings)
    {
        // The same guard as in SaveEmitterSettings applies, and the atlas is applied last, after
        // every numeric value.
        if (m_ParticleEmitter && m_ParticleAnimator)
        {
            m_ParticleEmitter.emit = settings.emitter_emit;
            m_ParticleEmitter.minSize = settings.emitter_minSize;
            m_ParticleEmitter.maxSize = settings.emitter_maxSize;
            m_ParticleEmitter.minEnergy = settings.emitter_minEnergy;
            m_ParticleEmitter.maxEnergy = settings.emitter_maxEnergy;
            m_ParticleEmitter.minEmission = settings.emitter_minEmission;
            m_ParticleEmitter.maxEmission = settings.emitter_maxEmission;
            m_ParticleEmitter.worldVelocity = settings.emitter_worldVelocity;
            m_ParticleEmitter.localVelocity = settings.emitter_localVelocity;
            m_ParticleEmitter.rndVelocity = settings.emitter_rndVelocity;
            m_ParticleEmitter.useWorldSpace = settings.emitter_useWorldSpace;
            m_ParticleEmitter.angularVelocity = settings.emitter_angularVelocity;
            m_ParticleEmitter.rndAngularVelocity = settings.emitter_rndAngularVelocity;

            m_ParticleAnimator.force = settings.animator_force;
            m_ParticleAnimator.damping = settings.animator_damping;
            m_ParticleAnimator.rndForce = settings.animator_rndForce;
            m_ParticleAnimator.sizeGrow = settings.animator_sizeGrow;

            LoadSettingsTA(settings);
        }
    }

    //
    // Utilities
    //

    public void UpdateMaterialLoading()
    {
        // Runs only from Update while an atlas is pending. If the material is still null, nothing
        // changes and the next frame tries again; once it exists, clearing m_LoadingTA stops the
        // polling.
        Material loadingMaterial = m_LoadingTA.GetMaterial();

        if (loadingMaterial != null)
        {
            renderer.material = loadingMaterial;
            m_LoadingTA = null;
        }
    }

    public void LoadSettingsTA(ParticleLOComSettings settings)
    {
        String fullName = settings.m_TextureAtlasKey;
        // With an empty key the atlas step is skipped entirely.
        if (fullName != string.Empty)
        {
            TextureAtlas ta = Game.getInstance().GetTextureAtlas(fullName);
            // The warning branch also covers an atlas that was found when there is no particle
            // renderer.
            if (ta != null && m_ParticleRenderer)
            {
                Material loadedMaterial = ta.GetMaterial();
                if (loadedMaterial == null)
                {
                    // Storing the atlas hands the material assignment to Update; a later call here
                    // replaces any atlas that is still pending.
                    m_LoadingTA = ta;
                    return;
                }
                renderer.material = loadedMaterial;
            }
            else
            {
                Debug.LogWarning("FX: TextureAtlas " + settings.m_TextureAtlasKey + " was not found !");

            }
        }
    }

    /// <summary>
    /// Only looks up an existing emitter and never adds one, unlike Awake.
    /// </summary>
    public ParticleEmitter GetParticleEmitter()
    {
        if (m_ParticleEmitter == null)
        {
            m_ParticleEmitter = GetComponent<ParticleEmitter>();
        }

        return m_ParticleEmitter;
    }

    public void Update()
    {
        // Pending atlas material is checked before the menu state on every frame.
        if (m_LoadingTA != null)
        {
            UpdateMaterialLoading();
        }

        Game g_inst = Game.getInstance();
        bool isgmp = g_inst.MenuIsActive();

        // Example: when the menu opens, isgmp becomes true while mb_IsPaused is false, so the flag
        // is stored and the emitter is disabled; on the following frames both match and nothing is
        // done until the menu closes.
        if (isgmp != mb_IsPaused)
        {
            mb_IsPaused = isgmp;
            if (m_ParticleEmitter)
            {
                m_ParticleEmitter.enabled = !mb_IsPaused;
            }
        }

    }

    public void FixedUpdate()
    {
    }
}
