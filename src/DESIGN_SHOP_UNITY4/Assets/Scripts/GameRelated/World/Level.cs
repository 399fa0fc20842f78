/*
 * Keeps a level's runtime state: a LevelContent holding its settings, and a dictionary from
 * integer tags to the TaggedBehaviour instances found in the scene. ListSnapshot rebuilds that
 * dictionary by scanning save-enabled LevelObjects and their LevelObjectComponents, giving
 * untagged ones new tags from LevelContent.m_NextTag, and then builds the reverse map. Saving goes
 * through GenerateLevelSave, which snapshots first and then serializes the content and each tagged
 * behaviour against the reverse map. Loading goes through CommonSerializer.LoadLevel and then
 * OnLevelLoaded, which broadcasts to LevelObjects and applies ambient light and render settings.
 * Hard checkpoints keep a serialized GameSave in memory until DeserializeCheckpointGameSave reads
 * it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class Level
{
    /// <summary>
    /// Holds the LevelSave last built by CommonSerialize or SaveBin, or last read by
    /// CommonDeserialize or LoadBin; Unload sets it to null.
    /// </summary>
    private LevelSave m_LevelSave;
    
    /// <summary>
    /// Base path for every save, load and dependency export; SetFileName stores it after
    /// AssetPath.SafeLegacyPathConvert, and Unload resets it to empty.
    /// </summary>
    public string m_Filename = System.String.Empty;

    /// <summary>
    /// Save-enabled LevelObjects found by the last ListSnapshot; their components are then scanned
    /// for tagging.
    /// </summary>
    private List<LevelObject> ma_LevelObjectList = new List<LevelObject>();
    /// <summary>
    /// Tag to behaviour map, filled by ListSnapshot, CreateLevelObject and
    /// AddTaggedBehaviourToDictionary; a duplicate tag is logged and the first entry kept.
    /// </summary>
    private Dictionary<int, TaggedBehaviour> md_Tag = new Dictionary<int, TaggedBehaviour>();
    /// <summary>
    /// Behaviour to tag map, changed only by RebuildReverseTagDictionary, so entries added later by
    /// CreateLevelObject are missing until the next rebuild; the serializer receives it to write
    /// references as tags.
    /// </summary>
    private Dictionary<TaggedBehaviour, int> md_TagByBehaviour = new Dictionary<TaggedBehaviour, int>();

    /// <summary>
    /// Serialized part of the level: name, started flag, spawn points, checkpoint, tag counter,
    /// dialog files, anim banks and render settings.
    /// </summary>
    public LevelContent m_LevelContent = new LevelContent();
    
    // Constructor
    public Level()
    {
        md_Tag.Clear();
        // Gives the content a back-reference to this level.
        m_LevelContent.SetLevel( this );
    }

    // Call this function before Level.Unload() is called
    public void BeforeUnload()
    {
        //liste de tous les gameobject du niveau
        LevelObjectBroadcast("BeforeUnload", true);
    }

    // This totally erases the level from memory before any new level is chosen
    public void Unload()
    {
        m_Filename = System.String.Empty;
        ma_LevelObjectList.Clear();
        md_Tag.Clear();
        m_LevelSave = null;
        
        // Content state is released after this object's own fields are reset.
        m_LevelContent.Unload();
    }
    
    // This is called after every gameobject is loaded and/or instantiated.
    public void AfterContentLoading( SaveType saveType )
    {
        // Post-load steps run only for Data saves; the level is made current in Game first, then
        // dialog texts, data helpers, face anim banks and audio requests are loaded in that order.
        if ( saveType == SaveType.Data )
        {
            Debug.Log("Level AfterContentLoading " + saveType);

            Game.getInstance().setCurrentLevel(this);
            parseDialogSourceFilesNow();
            mergeDataForestNow();
            loadMapFaceAnimBanksInDataTreeNow();
            pushAudioLoadingRequestsNow();
        }
    }
    
    public void SetCurrentWorldRenderSettings(WorldRenderSettings worldRenderSettings)
    {
      m_LevelContent.SetCurrentWorldRenderSettings(worldRenderSettings);
    }

    public void ApplyFog()
    {
      m_LevelContent.ApplyFog();
    }


    public void SetName( string _name )
    {
      m_LevelContent.m_LevelName = _name;
    }

    public string GetName()
    {
        return m_LevelContent.m_LevelName;
    }


    public bool isLevelStarted()
    {
        return m_LevelContent.m_LevelStarted;
    }

    /// <summary>
    /// The started flag is set before the start trigger runs, so any action it fires already sees
    /// isLevelStarted return true.
    /// </summary>
    public void startLevel()
    {
        Debug.Log("Level Start");

        m_LevelContent.m_LevelStarted = true;

        OnLevelStart();
    }

    public void OnLevelStart()
    {
        // With no start trigger set nothing runs; otherwise its actions are validated with a fresh
        // empty Stimulus, since no real event caused the start.
        if (m_LevelContent.m_LevelStartTrigger)
        {
            // Launch actions from trigger
            Stimulus dummyStimulus = new Stimulus();
            m_LevelContent.m_LevelStartTrigger.ValidateActions(dummyStimulus);
        }
    }



    /// <summary>
    /// Returns 0 when the spawn point array is null.
    /// </summary>
    public int getSpawnPointCount()
    {
        int count = 0;
        if ( m_LevelContent.ma_SpawnPoint != null )
        {
            count = m_LevelContent.ma_SpawnPoint.Length;
        }
        return count;
    }


    /// <summary>
    /// A null array or an out-of-range rank gives null instead of an exception; with 3 spawn
    /// points, ranks 0 to 2 are valid and rank 3 or -1 returns null.
    /// </summary>
    public LevelObject getSpawnPoint( int rank )
    {
        LevelObject lo = null;
        if ( m_LevelContent.ma_SpawnPoint != null
            && rank < m_LevelContent.ma_SpawnPoint.Length
            && rank >= 0 )
        {
            lo = m_LevelContent.ma_SpawnPoint[rank];
        }
        return lo;
    }

   
    /// <summary>
    /// Both checkpoint fields are always replaced; a hard checkpoint also captures a full GameSave
    /// and keeps it in serialized form in memory.
    /// </summary>
    public void SetCheckpoint( LevelObject lo, CheckpointType type )
    {
        m_LevelContent.m_Checkpoint = lo;
        m_LevelContent.m_CheckpointType = type;



        if ( type == CheckpointType.Hard )
        {
            // Snap chaque participant
            GameSave gameSaveSnapshot = new GameSave();

            gameSaveSnapshot.Save();

            // serialize
            ManifestData serializedGameSave = CommonSerializer.SaveField(gameSaveSnapshot);

            // memorize serialized form in ram.
            m_LevelContent.SetSerializedHardCheckpoint(serializedGameSave);
        }
        else
        {
            // Non-hard checkpoints clear the stored snapshot, so an older hard checkpoint can no
            // longer be restored.
            m_LevelContent.SetSerializedHardCheckpoint(null);
        }
    }



    public CheckpointType GetCheckpointType()
    {
        return m_LevelContent.m_CheckpointType;
    }



    public LevelObject GetCheckpoint()
    {
        return m_LevelContent.m_Checkpoint;
    }



    /// <summary>
    /// Returns null when no hard checkpoint is stored or when the loaded resource is not a
    /// GameSave.
    /// </summary>
    public GameSave DeserializeCheckpointGameSave()
    {
        GameSave checkpointGameSave = null;
        ManifestData serializedGameSave = m_LevelContent.GetHardCheckpoint();

        if ( serializedGameSave != null )
        {
            checkpointGameSave = CommonSerializer.LoadResource(serializedGameSave) as GameSave;
        }

        return checkpointGameSave;
    }


    // Clears the tag of every tagged behaviour in the scene and restarts tag numbering.
    public void ForceResetTags()
    {
        // Scans every TaggedBehaviour in the scene, not only those in md_Tag; once tags are
        // cleared and the counter is back at 1, the next ListSnapshot renumbers every save-enabled
        // object from 1.
        TaggedBehaviour[] ba_AllTagged = (TaggedBehaviour[]) UnityEngine.Object.FindObjectsOfType(typeof(TaggedBehaviour));
        foreach ( TaggedBehaviour tbhv_Iter in ba_AllTagged )
        {
            tbhv_Iter.ForceClearTag();
        }

        m_LevelContent.m_NextTag = 1;
    }


    // creates an extra dictionary, <TaggedBehaviour, int> linking each existing behaviour to its tag.
    public void RebuildReverseTagDictionary()
    {
        // The reverse map is rebuilt from scratch so removed behaviours do not linger in it.
        md_TagByBehaviour.Clear();

        foreach ( KeyValuePair<int, TaggedBehaviour> kvp in md_Tag)
        {
            md_TagByBehaviour.Add( kvp.Value, kvp.Key );
        }
    }


    // Rebuilds the tag dictionary from every save-enabled LevelObject in the scene and its components,
    // giving a new tag to any that has none.
    public void ListSnapshot()
    {
        // Both collections are emptied, so after this call they list only what exists in the scene
        // right now.
        md_Tag.Clear();
        ma_LevelObjectList.Clear();

        int ii = 0;
        LevelObject[] ba_AllLO = (LevelObject[]) UnityEngine.Object.FindObjectsOfType(typeof(LevelObject));

        int tempTag = 0;

        for (ii = 0; ii < ba_AllLO.Length; ii++)
        {
            LevelObject loIter = ba_AllLO[ii];

            // Objects with saving disabled are neither tagged nor listed, so they are left out of
            // saves, dependencies and broadcasts.
            if ( loIter.IsSaveEnabled() )
            {
                tempTag = loIter.GetTag();

                // If there is no tag for this LevelObject
                if ( tempTag == -1)
                {
                    // Then give it one
                    tempTag = m_LevelContent.m_NextTag;
                    loIter.SetTag(tempTag);
                    m_LevelContent.m_NextTag++;
                }

                ma_LevelObjectList.Add( loIter );
                AddTaggedBehaviourToDictionary( loIter, tempTag );
            }
        }


        // Components are scanned only after every LevelObject in the pass has a tag, so in one
        // pass the new object tags come before the new component tags.
        foreach ( LevelObject loIter in ma_LevelObjectList )
        {
             this.takeComponentSnapshot<LevelObjectComponent>(loIter);
        }

        // Rebuilt last so the reverse map covers both the objects and their components.
        RebuildReverseTagDictionary();
    }


    public List<String> ComputeDependencies( bool tagDictionaryIsDirty )
    {
        // When the caller knows md_Tag may be stale, a fresh snapshot is taken first.
        if ( tagDictionaryIsDirty )
        {
            ListSnapshot();
        }

        List<String> dependList = new List<string>();

        // scripts, texts, anim banks, extra dependencies, audio preload entries
        dependList.AddRange( m_LevelContent.GetDependencies() ); 

        foreach ( TaggedBehaviour tbhv in md_Tag.Values )
        {
            List<string> itemDependList = tbhv.GetDependencies();
            if ( itemDependList != null )
            {
                foreach (string itemDependEntry in itemDependList)
                {
                    // Each behaviour dependency is appended only if it is not already in the list,
                    // whether it came from the content or from an earlier behaviour.
                    if ( dependList.IndexOf(itemDependEntry) == -1 )
                    {
                        dependList.Add(itemDependEntry);
                    }
                }
            }
        }

        return dependList;
    }


    public void ExportDependencies( bool tagDictionaryIsDirty )
    {
        // The dependency file shares the level's path but uses the LevelDependencies asset type.
        AssetPath dependAsset = new AssetPath(m_Filename);
        dependAsset.m_AssetType = AssetType.LevelDependencies;

        List<String> dependList = ComputeDependencies( tagDictionaryIsDirty );

        FileIOManager.SaveDependencies( dependAsset, dependList );
    }


    public LevelSave GenerateLevelSave( SaveType saveType )
    {
        ListSnapshot();

        LevelSave ls = new LevelSave();
        // Content is serialized with the reverse map, which ListSnapshot has just rebuilt, so
        // references to tagged behaviours can be written as tags.
        ls.m_LevelContent = CommonSerializer.SaveField( saveType, m_LevelContent, md_TagByBehaviour );

        ls.m_LevelFilename = m_Filename;
        ls.ma_TaggedBehaviour = new List<ManifestData>();

        Dictionary<int, TaggedBehaviour>.ValueCollection behaviourList = md_Tag.Values;

        foreach ( TaggedBehaviour tbhvIter in behaviourList )
        {
            // Behaviours whose ConvertToData returns null are left out of the save.
            ManifestData mdata = tbhvIter.ConvertToData( saveType, md_TagByBehaviour );
            if ( mdata != null )
            {
                ls.ma_TaggedBehaviour.Add( mdata );
            }
        }

        return ls;
    }


    public void CommonSerialize()
    {
        m_LevelSave = GenerateLevelSave( SaveType.Data );

        FileIOManager.SaveAssetResource(m_LevelSave, m_Filename);

        // Passes false because GenerateLevelSave has just taken a snapshot.
        ExportDependencies(false);
    }


    public void SaveBin()
    {
        // The LevelSave is rebuilt and stored even when the path is not valid and nothing is
        // written.
        m_LevelSave = GenerateLevelSave( SaveType.Data );

        AssetPath binSavePath = new AssetPath(m_Filename);
        if ( binSavePath.IsValid() )
        {
            ManifestData ls_Data = CommonSerializer.SaveField(m_LevelSave);
            // The serialized save is written next to the level path with a ".RESDBG" suffix.
            FileIOManager.SaveAsset_Legacy(ls_Data, binSavePath.ToString() + ".RESDBG");
        }
    }


    public void LoadBin()
    {
        Debug.Log("LEVEL LOAD BIN !");

        AssetPath binLoadPath = new AssetPath(m_Filename);


        // With an invalid path nothing loads and OnLevelLoaded is not called.
        if ( binLoadPath.IsValid() )
        {
            ManifestData loadedLS = FileIOManager.LoadAssetBin( binLoadPath );

            // A resource that is not a LevelSave becomes null before it is passed to LoadLevel.
            m_LevelSave  = CommonSerializer.LoadResource( loadedLS ) as LevelSave;
            CommonSerializer.LoadLevel(this, m_LevelSave);

            OnLevelLoaded(false);
        }
    }


    public void CommonDeserialize()
    {
        m_LevelSave = FileIOManager.LoadAssetResource<LevelSave>( m_Filename );

        if ( m_LevelSave != null )
        {
            // The save is converted before LoadLevel reads it.
            m_LevelSave.SafeConvert();
            CommonSerializer.LoadLevel(this, m_LevelSave);

            Debug.Log( CommonSerializer.GetContentReport( m_LevelSave ) );
        }

        // Runs even when no save was found, so loaded objects and render settings are set up
        // either way.
        OnLevelLoaded(false);
    }


    public void takeComponentSnapshot<T>(LevelObject lo) where T : TaggedBehaviour
    {
        // Looks on the GameObject that holds the LevelObject; tagging follows the same -1 rule and
        // counter as ListSnapshot.
        T[] ba_ChildBehaviour = ((Component) lo ).GetComponents<T>();        

        if ( ba_ChildBehaviour != null )
        {
          foreach ( T tbhvIter in ba_ChildBehaviour )
          {
              if ( tbhvIter.IsSaveEnabled() )
              {
                 int tempTag = tbhvIter.GetTag();

                  // If there is no tag for this behaviour
                  if ( tempTag == -1)
                  {
                      // Then give it one
                      tempTag = m_LevelContent.m_NextTag;
                      tbhvIter.SetTag(tempTag);
                      m_LevelContent.m_NextTag++;
                  }

                  AddTaggedBehaviourToDictionary( tbhvIter, tempTag );
               }
          }
       }
    }


    public LevelContent GetContent()
    {
        return m_LevelContent;
    }


    public void takeListSnapshot()
    {
        // Same as calling ListSnapshot directly.
        ListSnapshot();
    }


    // Adds helpers to the datatree of the game
    public void mergeDataForestNow()
    {
        Game g = Game.getInstance();
        if ( g != null )
        {
          g.LoadLevelLocaHelpers(this);
        }
    }


    public void loadMapFaceAnimBanksInDataTreeNow()
    {
        int bankCount = 0;
        if( m_LevelContent.ma_MapFaceAnimBankName != null )
        {
            bankCount = m_LevelContent.ma_MapFaceAnimBankName.Length;

            for ( int i=0; i< bankCount; i++)
            {
                string bankID = m_LevelContent.ma_MapFaceAnimBankName[i];

                // Null or empty bank names are skipped.
                if ( bankID != null && bankID != string.Empty )
                {
                    Game.getInstance().loadAnimBankInDataTree( bankID );
                }
            }
        }
    }


    public void pushAudioLoadingRequestsNow()
    {
        m_LevelContent.PushAudioLoadingRequests();
    }


    public void LevelObjectBroadcast( string message, bool LOSnapshotIsDirty )
    {
        if ( LOSnapshotIsDirty )
        {
            ListSnapshot();
        }

        // Only entries that are LevelObjects receive the message; component entries are skipped,
        // and BroadcastMessage also reaches the children of each object.
        foreach ( TaggedBehaviour tbhvIter in md_Tag.Values )
        {
            LevelObject loIter = tbhvIter as LevelObject;
            if ( loIter != null )
            {
                // DontRequireReceiver lets objects without a handler for the message be skipped
                // without an error.
                loIter.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
            }
        }
    }



    public void OnLevelLoaded( bool LOSnapshotIsDirty )
    {
        // Loaders pass false and rely on md_Tag already reflecting the loaded objects.
        LevelObjectBroadcast("OnLevelLoaded", LOSnapshotIsDirty );

        // Register editor and game ambient light here.
        Game game = Game.getInstance();
        game.SetAmbientLight_Editor( m_LevelContent.editorAmbientLight );
        game.SetAmbientLight_Game( m_LevelContent.ambientLight );

        m_LevelContent.LoadInitRenderSettings();
    }


    public void SetFileName( string _fileName )
    {
        // Stores the path after AssetPath.SafeLegacyPathConvert with the "UPDG" package and the
        // Level asset type.
        m_Filename = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Level, _fileName);
    }


    public string GetFileName()
    {
        return m_Filename;
    }


    public int getDataForestEntryCount()
    {
        // Returns 0 when the resource array is null.
        int ret=0;
        if ( m_LevelContent.ma_DataForestResource != null )
        {
            ret = m_LevelContent.ma_DataForestResource.Length;
        }
        return ret;
    }
    public int getMapAnimBankEntryCount()
    {
        // Returns 0 when the bank name array is null.
        int ret=0;
        if ( m_LevelContent.ma_MapFaceAnimBankName != null )
        {
            ret = m_LevelContent.ma_MapFaceAnimBankName.Length;
        }
        return ret;
    }


    public string getDataForestEntry(int rank)
    {
        // Returns an empty string when the array is null or the rank is past its end.
        string ret = String.Empty;
        if ( m_LevelContent.ma_DataForestResource!=null
            && rank < m_LevelContent.ma_DataForestResource.Length)
        {
            ret = m_LevelContent.ma_DataForestResource[rank];    
        }
        return ret;
    }


    public int getDialogSourceFileCount()
    {
        int ret=0;
        if ( m_LevelContent.ma_DialogSourceFiles != null )
        {
            ret = m_LevelContent.ma_DialogSourceFiles.Length;
        }
        return ret;
    }

    public string GetDialogNativeLanguageCode(int slot)
    {
        return m_LevelContent.GetDialogNativeLanguageCode(slot);
    }

    public string getDialogSourceFilename(int rank)
    {
        // Indexes the array directly, so a null array or bad rank throws, unlike the guarded
        // getters above.
        return m_LevelContent.ma_DialogSourceFiles[rank];
    }


    public void ReloadDialogNativeLanguagePatch( int slot )
    {
        // Merges the stored patch for one slot into the game's data tree again.
        DataTree singleNativePatch = m_LevelContent.GetDialogNativeTextPatch(slot);
        DataTree gameDataTree = Game.getDataTree();
        gameDataTree.mergeData( singleNativePatch );

        Debug.Log("Merged native patch " + slot);
    }

    public void parseDialogSourceFilesNow()
    {
        bool displayedTextsMustChange = false; 

        String nativeLanguage = Game.getInstance().GetCurrentGamePackLanguage();

        if ( m_LevelContent.ma_DialogSourceFiles != null )
        {
            // Patch slots are sized to the source files before each file is loaded into its own
            // slot.
            m_LevelContent.ResizeDialogNativeTextPatchesArray();
            int sourceFileCount= m_LevelContent.ma_DialogSourceFiles.Length;

            for ( int ii=0; ii< sourceFileCount; ii++)
            {
                String dialogSourceIter = m_LevelContent.ma_DialogSourceFiles[ii];
                DataTree singleNativeTextPatch = m_LevelContent.GetDialogNativeTextPatch(ii);

                String tempLanguageCode = string.Empty;

                Game.getInstance().loadDialogSourceFile(dialogSourceIter, singleNativeTextPatch, ref tempLanguageCode);

                m_LevelContent.SetDialogNativeLanguageCode(ii, tempLanguageCode);

                // Once one file differs the flag stays set; with pack language "fr" and files in
                // "fr" then "en", it becomes true on the second file.
                if (displayedTextsMustChange == false)
                {
                    displayedTextsMustChange = tempLanguageCode != nativeLanguage;
                }
            }
        }

        // Texts are patched at most once, after all files are parsed.
        if (displayedTextsMustChange == true)
        {
            Game.getInstance().PatchDialogTextsWithCurrentLanguage();
        }
    }


    public TaggedBehaviour TaggedBehaviourGet( int tag )
    {
        TaggedBehaviour retObject = null;

        if ( md_Tag.ContainsKey(tag) )
        {
            retObject = md_Tag[tag];

        }
        else
        {
            // A missing tag is logged and null is returned.
            Debug.LogError("Trying to access tagged bhv "+ tag + " but it is not stored in the " + md_Tag.Count + " pairs of the dictionary.");
        }

        return retObject;
    }


    public LevelObject CreateLevelObject(int tag)
    {
        // The object is named after its tag and placed under the level root.
        GameObject lgo_LO = new GameObject("LO: " + tag);
        GameObject lgo_Root = Game.getInstance().GetLevelRoot();


        lgo_LO.transform.parent = lgo_Root.transform;

        LevelObject lo_LevelObject = lgo_LO.AddComponent<LevelObject>();
        lo_LevelObject.SetSaveEnabled(true);
        lo_LevelObject.setIsSystemObject(false);
        lo_LevelObject.SetTag(tag);
        // Registered only in md_Tag; the reverse map gets it at the next
        // RebuildReverseTagDictionary.
        AddTaggedBehaviourToDictionary(lo_LevelObject,tag);
        return lo_LevelObject;
    }


    public void AddTaggedBehaviourToDictionary( TaggedBehaviour tbhv, int tag )
    {
        try
        {
            // Dictionary.Add throws ArgumentException on an existing key, which is caught here so
            // the first behaviour for that tag stays.
            md_Tag.Add( tag, tbhv );

        }
        catch( ArgumentException e )
        {
           Debug.LogError("md_Tag : Argument Exception with tag " + tag + " for behaviour " + tbhv + ". Exception : " + e );
        }
    }

    public Dictionary<int, TaggedBehaviour> GetTaggedBehaviourDictionary()
    {
        // Returns the live dictionary, so changes made by callers affect this level.
        return md_Tag;
    }

    public Dictionary<TaggedBehaviour, int> GetTagByBehaviourDictionary()
    {
        return md_TagByBehaviour;
    }

    public void UpdateLOHierarchy(int childTag, int parentTag)
    {
        // A tag of -1 on either side means the call does nothing, with no error logged.
        if (childTag != -1 && parentTag != -1)
        {
            // Both tags must be present and map to LevelObjects, or the error below is logged.
            LevelObject loChild = md_Tag.ContainsKey(childTag) ? md_Tag[childTag] as LevelObject : null;
            LevelObject loParent = md_Tag.ContainsKey(parentTag) ? md_Tag[parentTag] as LevelObject : null;

            if (loChild != null && loParent != null)
            {
                loChild.gameObject.transform.parent = loParent.gameObject.transform;
            }
            else
            {
                Debug.LogError("UpdateLOHierarchy fails to find object(s) with supplied tags " + childTag + " and/or " + parentTag);
            }
        }
    }

    //  ----- MAP CONVERSION DEBUG CORNER -----
    public void DebugLoadEveryMaps(string assetPackage)
    {
        string[] ma_MapList = FileIOManager.GetDirectoryAssets("UPDG", AssetType.Map);

        int count = 0;
        foreach (string mapFile in ma_MapList)
        {
            Debug.Log("Convert : " + mapFile);

            LevelObject lo = LevelObject.Factory_CreateLO("temp name", null, true);
            MapRenderer mr = MapRenderer.Factory_FromMap( lo, mapFile, false, true );
            mr.SetDefaultGaoName();
            // Keyed by map file, so loading the same file again replaces its renderer;
            // DebugSaveEveryMapsNewFormat reads this map.
            m_Debug_AllMapsDictionary[mapFile] = mr;

            // Maps are laid out in columns of 20 spaced 20 units apart; count 0 lands at x -200, z
            // -200, and count 21 at x -180, z -180.
            int tX = count / 20;
            int tY = count % 20;

            Vector3 newTranslate = new Vector3();
            newTranslate.x = ( tX - 10 ) * 20;
            newTranslate.z = ( tY - 10 ) * 20;
            newTranslate.y = 0.0f;

            lo.transform.position = newTranslate;

            count++;
        }
    }

    public void DebugSaveEveryMapsNewFormat()
    {
        foreach ( KeyValuePair<string, MapRenderer> kvp in m_Debug_AllMapsDictionary )
        {
            Map m = kvp.Value.getMap();
            // Each map is written back under the file name it was loaded from.
            FileIOManager.SaveAssetResource( m, kvp.Key );
        }
    }

    /// <summary>
    /// Filled only by DebugLoadEveryMaps and never cleared by Unload.
    /// </summary>
    Dictionary<string, MapRenderer> m_Debug_AllMapsDictionary = new Dictionary<string, MapRenderer>();

    // ----- END OF MAP DEBUG CORNER -----

}
