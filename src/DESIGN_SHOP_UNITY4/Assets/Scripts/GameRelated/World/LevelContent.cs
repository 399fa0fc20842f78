/*
 * Holds a level's serializable content and the audio clips it needs. LevelContent keeps two saved
 * sets of fields, named by DataSaveMembers and PlayerSaveMembers_OnNewObject: authored data such
 * as dependencies, render settings and spawn points, and player state such as checkpoint, current
 * render settings and the map face animation snapshot. After a data load it converts asset paths
 * and then calls the owning Level, so SetLevel must run before AfterLoading with SaveType.Data.
 * GetDependencies gathers every referenced file, including each audio request's sound file.
 * PushAudioLoadingRequests queues only clips whose keys the data tree does not yet hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class AudioLoadingRequest : ManifestSerializable
{
	public string m_SoundFile = string.Empty;
	public string m_SoundKey = string.Empty;
	public bool mb_Is3D;
	public bool mb_IsStream;

	public AudioLoadingRequest()
	{
	}
	
	/// <summary>
	/// Names the fields stored in a data save; the strings mirror the field names, so a renamed
	/// field must be renamed here too.
	/// </summary>
	public override string[] DataSaveMembers()
	{
		return new String[]
		{
			"m_SoundFile",
			"m_SoundKey",
			"mb_Is3D",
			"mb_IsStream"
		};
	}

	public override void AfterLoading(SaveType saveType)
	{
		// Converts the loaded sound path for the audio asset type, so m_SoundFile is converted
		// before any loading request uses it.
		m_SoundFile = AssetPath.SafeLegacyPathConvert( "UPDG", AssetType.Audio, m_SoundFile);
	}

	public void PushLoadingRequestIfKeyNotLoaded()
	{
		// An empty file or key skips the request entirely; a null value is not equal to
		// string.Empty and so passes this check.
		if (m_SoundFile != string.Empty && m_SoundKey != string.Empty)
		{
			AudioClip testedValue = Game.getDataTree().getAudioClip( m_SoundKey );
			
			// A clip already present under its key in the data tree is not requested again.
			if ( testedValue == null )
			{
				SoundManager.PushLoadingRequest( m_SoundFile, m_SoundKey, mb_Is3D, mb_IsStream );
			}
		}
	}

}



[System.Serializable]
public class LevelContent : ManifestSerializable
{
    private Level m_Level;

    public string m_LevelName = System.String.Empty;
    public string[] ma_DialogSourceFiles;

    /// <summary>
    /// These are not saved; ResizeDialogNativeTextPatchesArray builds them with one entry per
    /// dialog source file, and the language codes array runs parallel to the patch array.
    /// </summary>
    private DataTree[] ma_DialogNativeTextPatch;

    private string[] ma_DialogNativeLanguageCode;

    public string[] ma_DataForestResource;

    public string[] ma_MapFaceAnimBankName;

    public string[] ma_ExtraDependencies;

    /// <summary>
    /// Unload resets this to the same value.
    /// </summary>
    public Color ambientLight = new Color(0.25f, 0.25f, 0.25f, 1f);

    public Color editorAmbientLight = Color.grey;

    public WorldRenderSettings worldRenderSettings = new WorldRenderSettings();

    /// <summary>
    /// Runtime copy of the render settings. Player saves store this copy, while data saves store
    /// worldRenderSettings.
    /// </summary>
    private WorldRenderSettings currentWorldRenderSettings = new WorldRenderSettings();

    public LevelObject[] ma_SpawnPoint;

    public Trigger m_LevelStartTrigger;

    public bool m_LevelStarted = false;

    public LevelObject m_Checkpoint;

    public CheckpointType m_CheckpointType;

    private ManifestData m_HardCheckpoint;

    /// <summary>
    /// Starts at 1, and Unload resets it to 1.
    /// </summary>
    public int m_NextTag = 1;

    private MeshBankMapAnimPlayers m_MapFaceAnimSnapshot;

    public List<AudioLoadingRequest> ma_AudioLoadingRequest = new List<AudioLoadingRequest>();

    public LevelObject m_CloudFloorPosition;

    public LevelObject m_SkyTopPosition;


    public LevelContent()
    {
    }

    /// <summary>
    /// Restores fields to their initial values. worldRenderSettings, currentWorldRenderSettings,
    /// the dialog patch arrays and m_Level are left as they are.
    /// </summary>
    public void Unload()
    {
        m_LevelName = System.String.Empty;
        ma_DialogSourceFiles = null;
        ma_DataForestResource = null;
        ma_MapFaceAnimBankName = null;
        ma_ExtraDependencies = null;
        ambientLight = new Color(0.25f, 0.25f, 0.25f, 1f);
        editorAmbientLight = Color.grey;
        ma_SpawnPoint = null;
        m_LevelStartTrigger = null;
        m_LevelStarted = false;
        m_Checkpoint = null;
        m_CheckpointType = CheckpointType.Soft;
        m_HardCheckpoint = null;
        m_NextTag = 1;
        m_MapFaceAnimSnapshot = null;

        ma_AudioLoadingRequest.Clear();

        m_CloudFloorPosition = null;
        m_SkyTopPosition = null;

    }
    
    // Getters - Setters Checkpoint Save ----------------
    public ManifestData GetHardCheckpoint() { return m_HardCheckpoint; }
    public void SetSerializedHardCheckpoint( ManifestData serializedCheckpoint ) { m_HardCheckpoint = serializedCheckpoint; }
    // ----------- -----------------


    public void SetLevel( Level level )
    {
        m_Level = level;
    }


    public override string[] DataSaveMembers()
    {
        return new String[]{
            "m_LevelName",
            "ma_DialogSourceFiles",
            "ma_DataForestResource",
            "ma_MapFaceAnimBankName",
            "ma_ExtraDependencies",
            "ambientLight",
            "editorAmbientLight",
            "ma_SpawnPoint",
            "m_LevelStartTrigger",
            "m_NextTag",
            "worldRenderSettings",
            "ma_AudioLoadingRequest",
            "m_CloudFloorPosition",
            "m_SkyTopPosition",
        };
    }

    /// <summary>
    /// m_LevelName and m_NextTag are in both save lists; private fields such as m_HardCheckpoint
    /// and currentWorldRenderSettings are stored only here.
    /// </summary>
    public override string[] PlayerSaveMembers_OnNewObject()
    {
        return new String[] {
            "m_LevelName",
            "m_NextTag",
            "m_Checkpoint",
            "m_CheckpointType",
            "m_HardCheckpoint",
            "currentWorldRenderSettings",
            "m_MapFaceAnimSnapshot",
            "m_LevelStarted"
        };
    }

    /// <summary>
    /// Entries come in this order: dialog files, data forest resources, map face anim banks, extra
    /// dependencies, then one sound file per audio request. Null arrays are skipped and duplicates
    /// are kept. For example, two dialog files and one audio request give three entries. A request
    /// with an empty file still adds an empty string.
    /// </summary>
    public List<String> GetDependencies()
    {
        List<String> retList = new List<string>();

        if ( ma_DialogSourceFiles != null )
        {
            retList.AddRange( ma_DialogSourceFiles );
        }

        if ( ma_DataForestResource != null )
        {
            retList.AddRange( ma_DataForestResource );
        }

        if ( ma_MapFaceAnimBankName != null )
        {
            retList.AddRange( ma_MapFaceAnimBankName );
        }

        if ( ma_ExtraDependencies != null )
        {
            retList.AddRange( ma_ExtraDependencies );
        }
        
        if (ma_AudioLoadingRequest != null)
        {
        	foreach ( AudioLoadingRequest alr in ma_AudioLoadingRequest )
        	{
        		retList.Add( alr.m_SoundFile );
        	}
        }

        return retList;
    }


    public override void BeforeSave(SaveType saveType)
    {
        Debug.Log("LevelContent BeforeSave Is Called");

        // The snapshot is taken only for player saves, matching its place in the player save list.
        if ( saveType == SaveType.Player )
        {
            // Extract animation things...
            m_MapFaceAnimSnapshot = Game.getInstance().getMeshBank().GenerateMapFaceAnimSnapshot();
        }
    }

    /// <summary>
    /// Moves player state from a freshly loaded copy into this live instance. When asHardCheckpoint
    /// is true, the current m_HardCheckpoint is kept rather than replaced.
    /// </summary>
    public void PartialLevelContentCopy(LevelContent playerSaveCopy, bool asHardCheckpoint)
    {
        m_Checkpoint = playerSaveCopy.m_Checkpoint;
        m_CheckpointType = playerSaveCopy.m_CheckpointType;

        if (asHardCheckpoint == false)
        {
            m_HardCheckpoint = playerSaveCopy.GetHardCheckpoint();
        }

        // If the copy has no current render settings, this falls back to the authored
        // worldRenderSettings; either way the result is applied right after.
        if(playerSaveCopy.currentWorldRenderSettings == null)
        {
            currentWorldRenderSettings.CopySettings(worldRenderSettings);
        }
        else
        {
            currentWorldRenderSettings.CopySettings(playerSaveCopy.currentWorldRenderSettings);
        }

        currentWorldRenderSettings.ApplySettings();

        // The mesh bank is updated only when the copy holds a snapshot.
        if ( playerSaveCopy.m_MapFaceAnimSnapshot != null )
        {
            Debug.Log("Loading a map face anim snapshot");
            MeshBank mb = Game.getInstance().getMeshBank();
            mb.LoadMeshBankMapAnimPlayers( playerSaveCopy.m_MapFaceAnimSnapshot );
        }

        m_LevelStarted = playerSaveCopy.m_LevelStarted;
    }

    public void ApplyFog()
    {
        if(currentWorldRenderSettings != null)
        {
            // With fog on, the mode is exponential squared and m_FogIntensity is used as the
            // density. With fog off, density and color go back to fixed values.
            if(currentWorldRenderSettings.m_UseFog == true)
            {
                UnityEngine.RenderSettings.fog = true;
                UnityEngine.RenderSettings.fogColor = currentWorldRenderSettings.m_FogColor;
                UnityEngine.RenderSettings.fogMode = FogMode.ExponentialSquared;
                UnityEngine.RenderSettings.fogDensity = currentWorldRenderSettings.m_FogIntensity;
            }
            else
            {
                UnityEngine.RenderSettings.fog = false;
                UnityEngine.RenderSettings.fogDensity = 0.004f; //default value
                UnityEngine.RenderSettings.fogColor = Color.grey; //default value
            }
        }
    }

    /// <summary>
    /// Allocates only when there are dialog source files; otherwise the arrays keep their previous
    /// contents. The getters below index these arrays directly, so call this first and pass a slot
    /// below ma_DialogSourceFiles.Length. Language codes start as null until set.
    /// </summary>
    public void ResizeDialogNativeTextPatchesArray()
    {
        if ( ma_DialogSourceFiles != null && ma_DialogSourceFiles.Length > 0 )
        {
            int arraySizeIdeal = ma_DialogSourceFiles.Length;
            ma_DialogNativeTextPatch = new DataTree[arraySizeIdeal];
            ma_DialogNativeLanguageCode = new string[arraySizeIdeal];

            for ( int ii=0; ii< arraySizeIdeal; ii++)
            {
                ma_DialogNativeTextPatch[ii] = new DataTree();
                ma_DialogNativeTextPatch[ii].createRootNode();
            }
        }
    }

    public DataTree GetDialogNativeTextPatch( int dialogSourceRank )
    {
        return ma_DialogNativeTextPatch[dialogSourceRank];
    }

    public void SetDialogNativeLanguageCode(int slot, string code)
    {
        ma_DialogNativeLanguageCode[slot] = code;
    }

    public string GetDialogNativeLanguageCode(int slot)
    {
        return ma_DialogNativeLanguageCode[slot];
    }



    public void PushAudioLoadingRequests()
    {
    	foreach ( AudioLoadingRequest alr in ma_AudioLoadingRequest )
    	{
    		alr.PushLoadingRequestIfKeyNotLoaded();
    	}
    }


    /// <summary>
    /// Runs only after data loads. ma_ExtraDependencies is not converted here. The owning Level is
    /// called after the three arrays are converted, so it sees converted paths.
    /// </summary>
    public override void AfterLoading( SaveType saveType )
    {
        if ( saveType == SaveType.Data )
        {
            AssetPath.ArrayConvert("UPDG", AssetType.TextBank, ref ma_DataForestResource);
            AssetPath.ArrayConvert("UPDG", AssetType.MapFaceAnimBank, ref ma_MapFaceAnimBankName);
            AssetPath.ArrayConvert("UPDG", AssetType.Script, ref ma_DialogSourceFiles);

            m_Level.AfterContentLoading( saveType );
        }
    }
    

    /// <summary>
    /// Applies the authored settings; currentWorldRenderSettings is left unchanged.
    /// </summary>
    public void LoadInitRenderSettings()
    {
        worldRenderSettings.SetAsCurrent();        
    }


    /// <summary>
    /// Copies into the instance this class keeps and then applies it. That kept copy is what player
    /// saves record.
    /// </summary>
    public void SetCurrentWorldRenderSettings(WorldRenderSettings _worldRenderSettings)
    {
        currentWorldRenderSettings.CopySettings(_worldRenderSettings);
        currentWorldRenderSettings.ApplySettings();
    }

    public string GetName()
    {
        return m_LevelName;
    }

    public int GetNextTag()
    {
        return m_NextTag;
    }

}
