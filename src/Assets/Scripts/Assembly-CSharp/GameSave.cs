/*
 * Saves and restores a game session: GameSave gathers the journal and inventory branches of the
 * data tree, per-level LevelSave snapshots and the player content records, then pushes them back
 * into the running game on load. Every saved record is a ManifestData, a set of typed name/value
 * lists. DataAccessor entries let a serializer walk those lists by field name and by index within
 * each list. TaggedBehaviour holds the integer tags that the level content passes to the
 * serializer when saving. Save must run before Load can restore anything, because Load reads only
 * the fields that Save filled. The file ends with two small MonoBehaviours: one tests relative
 * pose save and load, the other pans a mesh's UVs.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Top-level save record. Each level visited keeps its own LevelSave, and m_CurrentLevelSave points
/// at the one written by the latest Save.
/// </summary>
public class GameSave : ManifestResourceData
{
    /// <summary>
    /// Copied by Copy but not changed anywhere in this class.
    /// </summary>
    public int                      m_SaveVersion = 1;
	public TreeSave                 m_JournalBranch               = new TreeSave();
    public List<LevelSave>          ma_LevelPlayerSave            = new List<LevelSave>();
    public ManifestData[]           ma_PlayerContent;

	/// <summary>
	/// Index into ma_LevelPlayerSave; -1 means no level has been saved yet, and the level lookups
	/// below then do nothing.
	/// </summary>
	public int                      m_CurrentLevelSave            = -1;

    public GameSave()
    {
    }

    /// <summary>
    /// Builds a deep copy of saveToCopy through Copy; the field initializers run first, so the
    /// level list starts empty.
    /// </summary>
    public GameSave( GameSave saveToCopy )
    {
        Copy(saveToCopy);
    }

    public override string[] DataSaveMembers()
    {
        // Each string must match a field name exactly, and the list covers every persisted field;
        // rename a field and its entry here together.
        return new string[]{ "m_SaveVersion", "m_JournalBranch", "ma_LevelPlayerSave", "ma_PlayerContent", "m_CurrentLevelSave" };
    }

    public void SafeConvert()
    {
        // Rewrites each stored level filename through LevelSave.SafeConvert; the journal and
        // player content are left as they are.
        foreach( LevelSave lSave in ma_LevelPlayerSave )
        {
            lSave.SafeConvert();
        }
    }

	/// <summary>
	/// Deep copy that fills this instance from saveToCopy. Level saves are appended to the existing
	/// list rather than replacing it, so call it on a fresh instance, as Clone and the copy
	/// constructor do.
	/// </summary>
	public void Copy( GameSave saveToCopy )
	{
	    // When the source has no journal branch, this instance keeps the one it already has.
	    if( saveToCopy.m_JournalBranch != null )
	    {
	        m_JournalBranch = new TreeSave(saveToCopy.m_JournalBranch);
	    }

        foreach( LevelSave lSave in saveToCopy.ma_LevelPlayerSave )
        {
            // Each LevelSave is copied into a new instance, so editing the copy never changes the
            // source's levels.
            LevelSave copyLSave = new LevelSave();
            copyLSave.Copy(lSave);
            ma_LevelPlayerSave.Add(copyLSave);
        }

        // A null source array leaves this instance's player content untouched rather than clearing
        // it.
        if( saveToCopy.ma_PlayerContent != null )
        {
            int NumContent = saveToCopy.ma_PlayerContent.Length;
            ma_PlayerContent = new ManifestData[NumContent];

            for( int i = 0; i < NumContent; i++ )
            {
                // Clone copies every typed list of the record, nested ManifestData included.
                ma_PlayerContent[i] = saveToCopy.ma_PlayerContent[i].Clone();
            }
        }

        m_CurrentLevelSave = saveToCopy.m_CurrentLevelSave;
        m_SaveVersion = saveToCopy.m_SaveVersion;
	}

	/// <summary>
	/// Returns an independent deep copy; see Copy for which fields are duplicated.
	/// </summary>
	public GameSave Clone()
	{
        GameSave copyGS = new GameSave();
        copyGS.Copy(this);
        return copyGS;
	}

    //return -1 if no level save exist for the provided file name
    public int FindLevelSaveRank( string levelFilename )
    {
        // Stays -1 unless a filename matches; the loop condition stops at the first match, so a
        // duplicate filename further down is never returned.
        int rank = -1;

        if( ma_LevelPlayerSave != null )
        {
            for( int count = ma_LevelPlayerSave.Count, i = 0 ; (i < count) && (rank == -1) ; i++ )
            {
                string existingFilename = ma_LevelPlayerSave[i].m_LevelFilename;
                // Logs every comparison, so a long level list produces one log line per entry
                // checked.
                Debug.Log("FindLevelSaveRank is Comparing ["+levelFilename+"] to existing ["+existingFilename+"]");

                // Plain ordinal string equality, so case or path differences count as different
                // levels.
                if( levelFilename == existingFilename )
                {
                    rank = i;
                    Debug.Log ("Found !");
                }
            }
        }
        return rank;
    }

	/// <summary>
	/// Returns the first player content record whose stored type name resolves to
	/// playerContentType, or null when none match or the array is null or empty.
	/// </summary>
	public ManifestData GetPlayerContent( Type playerContentType )
	{
		if( ( ma_PlayerContent != null ) && ( ma_PlayerContent.Length > 0 ) )
        {
            for( int i = 0; i < ma_PlayerContent.Length; i++ )
            {
                // GetSerializedType resolves m_Type through Type.GetType, which yields null for a
                // name it cannot resolve, so such a record never matches a real type.
                if( ma_PlayerContent[i].GetSerializedType() == playerContentType )
                {
                    return ma_PlayerContent[i];
                }
            }
        }

        return null;
	}
	
	/// <summary>
	/// Reads the float field m_PlayTime from the player content record of the requested type; it
	/// returns 0 when that record is absent or lacks the field.
	/// </summary>
	public float GetPlayTime()
	{
		float playTime = 0f;
		
		ManifestData playerContent = GetPlayerContent( typeof( PigKillaPlayerContent ) );
		
		if( playerContent != null )
		{
			// GetFloat resets both outputs before searching, so a miss leaves playTime at 0.
			bool success = false;
			playerContent.GetFloat( "m_PlayTime",
									ref success,
									ref playTime );
			
			if( !success )
			{
				Debug.LogWarning( "GameSave does not contain playtime." );
			}
		}

		return playTime;
	}
	
	/// <summary>
	/// Returns the filename of the level saved last, or "Undefined" when no level has been saved
	/// (index -1).
	/// </summary>
	public string GetLevelFileName()
	{
		string levelFileName = "Undefined";
			
		if( m_CurrentLevelSave != -1 )
		{
			LevelSave levelSave = ma_LevelPlayerSave[m_CurrentLevelSave];
			
			if( levelSave != null )
			{
				levelFileName = levelSave.m_LevelFilename;
			}
		}
		
		return levelFileName;
	}

	/// <summary>
	/// Builds the slot label from three parts: the slot name, the level name, and a playtime line.
	/// For example, slot "Slot 1", level name "Forest" and 3725.8 seconds give "Slot 1", then
	/// "Forest", then the playtime label, " : " and "01:02:05".
	/// </summary>
	public string BuildSaveDisplayText( string slotName )
	{
		StringBuilder saveDisplayText = new StringBuilder();
		
		saveDisplayText.AppendLine( slotName );

		// With no game package no lookup key is built, so the localized name stays empty and the
		// bracketed filename is shown instead.
		GamePackage gamePackage = Game.getInstance().GetGamePackage();
		DataTree dataTree = Game.getDataTree();
		
		string levelFileName = GetLevelFileName();
		string levelNameKey = string.Empty;
		string localizedLevelName = string.Empty;
		
		if( gamePackage != null )
		{
			levelNameKey = gamePackage.GetLevelNameKey(levelFileName);
			localizedLevelName = dataTree.getText(levelNameKey);
		}
		
		// An empty or null localized name falls back to the raw filename in brackets, e.g.
		// "[Undefined]" when nothing has been saved yet.
		if( ( localizedLevelName != string.Empty ) && ( localizedLevelName != null ) )
		{
			saveDisplayText.Append(localizedLevelName);
		}
		else
		{
			saveDisplayText.Append("[");
			saveDisplayText.Append(levelFileName);
			saveDisplayText.Append("]");
		}

		// AppendLine above used the platform newline, while this separator is always a bare "\n".
		saveDisplayText.Append("\n");
		
		saveDisplayText.Append(dataTree.getText("TEXT.GAMEMENU.Playtime"));
		saveDisplayText.Append(" : ");
		
		float playTimeSeconds = GetPlayTime();
		
		// The cast to int drops the fraction, so the TimeSpan shows whole seconds only. 3725.8
		// becomes 3725, which prints as 01:02:05; a value of a day or more prints the day count
		// first, as in 1.00:00:00.
		TimeSpan playTimeSpan = TimeSpan.FromSeconds((double)((int)playTimeSeconds));
		
		saveDisplayText.Append(playTimeSpan.ToString());
		
		return saveDisplayText.ToString();
	}

    /// <summary>
    /// Builds one debug string listing each player content record and each level save through their
    /// ToString overrides, then writes it to the log.
    /// </summary>
    public void Debug_LogContent()
    {
        string strDebug = "GameSave Update : \n";

        if( ma_PlayerContent != null )
        {
            for( int i = 0 ; i < ma_PlayerContent.Length ; i++ )
            {
                strDebug += "Player Content "+i+" : "+ma_PlayerContent[i]+"\n";
            }
        }

        if( ma_LevelPlayerSave != null )
        {
            for( int i = 0 ; i < ma_LevelPlayerSave.Count; i++ )
            {
                strDebug += "Level PlayerSave "+i+" : "+ma_LevelPlayerSave[i]+"\n";
            }
        }

        Debug.Log(strDebug);
    }

	/// <summary>
	/// Captures the current session into this object. It snapshots the journal and inventory,
	/// builds the current level's LevelSave and the player contents, then stores the level save
	/// under its filename and records its index as current.
	/// </summary>
	public void Save()
	{
        // Save the journal
        DataTree journalDataTree                = new DataTree();
        // A separate tree is used so that only the journal and inventory branches are copied from
        // the game's data tree, not the whole tree.
        journalDataTree.createRootNode();
        journalDataTree.copyBranch(Game.getDataTree(),"ROOT.JOURNAL",true);
        journalDataTree.copyBranch(Game.getDataTree(),"ROOT.INVENTORY",true);

        // Cleared first so nodes from an earlier save don't stay alongside the new snapshot.
        m_JournalBranch.Clear();
        journalDataTree.ToTreeSave(m_JournalBranch);

        journalDataTree                     = null;
        
        Debug.Log("Saved journal :\n"+m_JournalBranch.ToString());

        // Save the current level state
        Level      currentLevel = Game.getInstance().getCurrentLevel();
        // Built before the player contents, because the contents are generated from this level's
        // tag dictionary.
        LevelSave  levSave      = currentLevel.GenerateLevelSave( SaveType.Player );
		
        // Save the player contents
        ma_PlayerContent        = Game.getInstance().GeneratePlayerContents( currentLevel.GetTagByBehaviourDictionary() );

        // The lookup matches by the level's filename, so saving the same level again overwrites
        // its slot instead of adding a second one.
        int levelRank = FindLevelSaveRank( currentLevel.GetFileName() );

        if( levelRank != -1 )
        {
            ma_LevelPlayerSave[levelRank] = levSave;
        }
        else
        {
            ma_LevelPlayerSave.Add( levSave );
            // A new entry is appended, so its index is the last one in the list.
            levelRank = ma_LevelPlayerSave.Count - 1;
        }

        //Save the index of the level when the save occur
        m_CurrentLevelSave = levelRank;

        // DEBUG Content List
        Debug_LogContent();
	}

	/// <summary>
	/// Restores this save without the hard-checkpoint flag; LoadAsHardCheckpoint below passes true
	/// instead.
	/// </summary>
	public void Load()
	{
        LoadInternal( false );
	}
	
	public void LoadAsHardCheckpoint()
	{
        LoadInternal( true );
	}
	
	/// <summary>
	/// Restore order matters. It skips any running cinematic and stops sounds, then restores the
	/// journal and inventory and the player contents, and finally applies the current level's
	/// state.
	/// </summary>
	private void LoadInternal( bool asHardCheckpoint )
	{
        Game.SkipCine();

        SoundManager.StopAllSounds();

        // Load the journal
		DataTree dataTree = Game.getDataTree();
		
        // Both branches are discarded first, so the saved branches replace the live ones rather
        // than being written over what the session holds.
        dataTree.discardBranch("ROOT.JOURNAL");
		dataTree.discardBranch("ROOT.INVENTORY");
        m_JournalBranch.ToDataTree(dataTree); 
        Debug.Log("Loaded journal :\n"+m_JournalBranch.ToString());

        // Load the player content
        Game.getInstance().LoadPlayerContents(ma_PlayerContent);

        // Load the current level state
        LoadCurrentLevelContent(asHardCheckpoint);
	}
	
	/// <summary>
	/// Applies the saved state of the level indexed by m_CurrentLevelSave to the level that is
	/// loaded now; with index -1 it does nothing. Only the level object is passed, so it assumes
	/// the loaded level is the one that was saved.
	/// </summary>
	public void LoadCurrentLevelContent( bool asHardCheckpoint )
	{
        Level      currentLevel = Game.getInstance().getCurrentLevel();
        LevelContent levContent = currentLevel.GetContent();

        LevelSave levelSave = null;

        if( m_CurrentLevelSave != -1 )
        {
            levelSave = ma_LevelPlayerSave[m_CurrentLevelSave];

            ManifestData levContData    = levelSave.m_LevelContent;
            if( levContData != null )
            {
                // Rebuilds a LevelContent from the saved record, resolving tagged references
                // through the current level's tag dictionary.
                LevelContent levSaveContent = CommonSerializer.MSCreateAndLoadData( SaveType.Player, levContData, currentLevel.GetTaggedBehaviourDictionary() ) as LevelContent;
                if( levSaveContent != null )
                {
                    // A differing next tag means the level's tag numbering changed since saving.
                    // The load still goes on after the warning, so restored tags may point at
                    // different objects.
                    if( levContent.GetNextTag() != levSaveContent.GetNextTag() )
                    {
                        Debug.LogWarning( "GameSave Loading WARNING : There is a Next Tag mismatch between save and level, the level has been modified since this game was saved. Results of loading this save will be unpredictable" );
                    }

                    // Copies only part of the saved content into the live one; asHardCheckpoint is
                    // forwarded to decide how the copy is done.
                    levContent.PartialLevelContentCopy( levSaveContent,asHardCheckpoint );
                }
            }

            if( levelSave != null )
            {
                // Restore level objects (Apply partial player behaviour
                CommonSerializer.LoadLevelPlayerSave(     currentLevel, 
                                                          levelSave );
            }
        }
	}
}

/// <summary>
/// Saved state of one level: its filename, the serialized level content and the serialized tagged
/// behaviours.
/// </summary>
public class LevelSave : ManifestResourceData
{
    public string                       m_LevelFilename = String.Empty;
    public ManifestData                 m_LevelContent;
    public List<ManifestData>           ma_TaggedBehaviour;

    public LevelSave()
    {
    }

    public override string[] DataSaveMembers()
    {
        return new string[]{ "m_LevelFilename", "m_LevelContent", "ma_TaggedBehaviour" };
    }

    /// <summary>
    /// Starts an empty behaviour list, replacing any list already held.
    /// </summary>
    public void Instantiate_ma_TaggedBehaviour()
    {
        ma_TaggedBehaviour = new List<ManifestData>();
    }

    /// <summary>
    /// Deep copy. A null source content or behaviour list leaves this instance's field as it was,
    /// and each behaviour record is cloned so the two saves never share entries.
    /// </summary>
    public void Copy(LevelSave source)
    {
        if( source.m_LevelContent != null )
        {
            m_LevelContent = source.m_LevelContent.Clone();
        }

        m_LevelFilename = source.m_LevelFilename;

        if( source.ma_TaggedBehaviour != null )
        {
            ma_TaggedBehaviour = new List<ManifestData>();

            foreach( ManifestData mDataTag in source.ma_TaggedBehaviour )
            {
                ma_TaggedBehaviour.Add(mDataTag.Clone());
            }
        }
    }

    public override String ToString()
    {
        return "LevelSave for [" + m_LevelFilename + "]";
    }

    public void SafeConvert()
    {
        // Converts a legacy-format level path through AssetPath, so old saves still match the
        // current filenames in FindLevelSaveRank.
        m_LevelFilename = AssetPath.SafeLegacyPathConvert( "UPDG", AssetType.Level, m_LevelFilename );
    }
}                               

#region Manifest serialized class

// Data container class :
[System.Serializable]
public class DataContainer<T>
{
    /// <summary>
    /// A single named value. The name is the key that the ManifestData getters and DataAccessor use
    /// to find it.
    /// </summary>
    public string name = "undefined";
    public T data = default(T);
    
    public DataContainer() {}
    
    public DataContainer(string _name, T _data)
    {
        name = _name;
        data = _data;
    }

    /// <summary>
    /// Copies the name and the value as assigned. For a reference type T, such as ManifestData,
    /// both containers then point at the same object, which is why ManifestData.Copy clones nested
    /// data itself.
    /// </summary>
    public DataContainer(DataContainer<T> source)
    {
        name = source.name;
        data = source.data;
    }

    public override string ToString()
    {
        return "DataContainer<"+typeof(T).ToString()+" >(name: "+ name +",data: "+data+")\n";
    }

    public DataContainer<T> Clone()
    {
        return new DataContainer<T>(name,data);
    }
}

// This class facilitate the data access for the serialize/deserialize process by separating the data exploration and the serialisation logic.
// The exploration associates a field name (reflexion way), with the data access path (manifest data way)
public class DataAccessor
{
    public string m_FieldName;
    public DataAccessorType m_AccessorType;
    public int m_AccessorRank;
    public System.Type m_ContainerDataType;
    public bool m_Treated = false;
    
    // For a collection item :
    public int m_CollectionItemRank = -1;

	public DataAccessor(){}
    
    /// <summary>
    /// Parses names of the form "field", "field#Length" or "field#N". For example "ma_Items#3"
    /// gives field "ma_Items", a CollectionItem with item rank 3. "ma_Items#Length" gives
    /// CollectionLength, and a plain name gives Field.
    /// </summary>
    public DataAccessor( string rawFieldName, System.Type type, int rank )
    {
        string[] splitNamePair = rawFieldName.Split('#');
        
        m_FieldName = splitNamePair[0];
        m_ContainerDataType = type;
        // Index of the entry within the typed list of ManifestData that matches type; Get reads
        // with this index.
        m_AccessorRank = rank;
        
        if( splitNamePair.Length > 1 )
        {
            if( splitNamePair[1] == "Length" )
            {
                m_AccessorType = DataAccessorType.CollectionLength;
            }
            else
            {
                m_AccessorType = DataAccessorType.CollectionItem;
                // int.Parse throws when the suffix is neither "Length" nor a number, and any text
                // after a second '#' is ignored.
                m_CollectionItemRank = int.Parse(splitNamePair[1]);
            }
        }
        else
        {
            m_AccessorType = DataAccessorType.Field;
        }
    }
}

// Manifest data :
[System.Serializable]
public class ManifestData
{    
    public string m_Type            =   string.Empty;
    /// <summary>
    /// -1 until SetTag assigns a tag.
    /// </summary>
    public int m_Tag                =   -1;
    
    public List<DataContainer<bool>>            ma_Bool;
    public List<DataContainer<Color>>           ma_Color;
    public List<DataContainer<int>>             ma_Int;
    public List<DataContainer<float>>           ma_Float;
    public List<DataContainer<string>>          ma_String;
    public List<DataContainer<Quaternion>>      ma_Quaternion;
    public List<DataContainer<Vector2>>         ma_Vector2;
    public List<DataContainer<Vector3>>         ma_Vector3;
    public List<DataContainer<ManifestData>>    ma_ManifestData;
    
    public ManifestData()
    {
    }
    
    public ManifestData(string type)
    {
        m_Type = type;
    }
    
    public void SetType( string type )
    {
        m_Type = type;
    }
    
    /// <summary>
    /// Deep copy that overwrites the type and tag. Value lists are rebuilt entry by entry, nested
    /// ManifestData is cloned recursively, and lists that are null in the source keep their current
    /// value here.
    /// </summary>
    public void Copy( ManifestData source  )
    {
        if(source != null)
        {
            m_Type = source.m_Type;
            m_Tag = source.m_Tag;
            
            if( source.ma_Int != null )
            {
                ma_Int = new List<DataContainer<int>>();
                
                foreach( DataContainer<int> intDataCont in source.ma_Int)
                {
                    ma_Int.Add(new DataContainer<int>(intDataCont));
                }
            }
            
            if( source.ma_Bool != null )
            {
                ma_Bool = new List<DataContainer<bool>>();
                
                foreach( DataContainer<bool> boolDataCont in source.ma_Bool )
                {
                    ma_Bool.Add(new DataContainer<bool>(boolDataCont));
                }
            }
            
            if( source.ma_Float != null )
            {
                ma_Float = new List<DataContainer<float>>();
                
                foreach( DataContainer<float> floatDataCont in source.ma_Float )
                {
                    ma_Float.Add(new DataContainer<float>(floatDataCont));
                }
            }
            
            if( source.ma_String != null )
            {
                ma_String = new List<DataContainer<string>>();
                
                foreach( DataContainer<string> stringDataCont in source.ma_String )
                {
                    ma_String.Add(new DataContainer<string>(stringDataCont));
                }
            }

            if( source.ma_Quaternion != null )
            {
                ma_Quaternion = new List<DataContainer<Quaternion>>();
                
                foreach( DataContainer<Quaternion> quaternionDataCont in source.ma_Quaternion )
                {
                    ma_Quaternion.Add(new DataContainer<Quaternion>(quaternionDataCont));
                }
            }
            
            if( source.ma_Vector3 != null )
            {
                ma_Vector3 = new List<DataContainer<Vector3>>();
                
                foreach( DataContainer<Vector3> vector3DataCont in source.ma_Vector3 )
                {
                    ma_Vector3.Add(new DataContainer<Vector3>(vector3DataCont));
                }
            }
            
            if( source.ma_Vector2 != null )
            {
                ma_Vector2 = new List<DataContainer<Vector2>>();
                
                foreach( DataContainer<Vector2> vector2DataCont in source.ma_Vector2 )
                {
                    ma_Vector2.Add(new DataContainer<Vector2>(vector2DataCont));
                }
            }
            
            if( source.ma_ManifestData != null )
            {

                ma_ManifestData = new List<DataContainer<ManifestData>>();
                
                foreach( DataContainer<ManifestData> manifestDataCont in source.ma_ManifestData )
                {
                    // Cloned rather than shared, unlike the other types, because ManifestData is
                    // mutable.
                    ma_ManifestData.Add(new DataContainer<ManifestData>(manifestDataCont.name, manifestDataCont.data.Clone()));
                }
            }

            if( source.ma_Color != null )
            {
                
                ma_Color = new List<DataContainer<Color>>();
                
                foreach( DataContainer<Color> colorDataCont in source.ma_Color )
                {
                    ma_Color.Add(new DataContainer<Color>(colorDataCont));
                }
            }
        }
    }

    public ManifestData Clone()
    {
        ManifestData tmp = new ManifestData();        
        tmp.Copy(this);
        
        return tmp;
    }

    /// <summary>
    /// Resolves the stored type name through Type.GetType; GetPlayerContent compares types using
    /// this.
    /// </summary>
    public Type GetSerializedType()
    {
        return Type.GetType(m_Type);
    }
    
    public void SetTag(int tag)
    {
        m_Tag = tag;
    }
    
    /// <summary>
    /// Builds one accessor per stored value. Lists are visited in a fixed type order: int, float,
    /// string, Quaternion, Vector3, Vector2, ManifestData, bool, Color. Each accessor's rank is its
    /// index within its own list, so Get can read the value back.
    /// </summary>
    public List<DataAccessor> GenerateAccessorList()
    {
        int i, count;
        
        List<DataAccessor>accessorList = new List<DataAccessor>();
        
        if(ma_Int != null)
        {
            count = ma_Int.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_Int[i].name, typeof(int), i));
            }
        }
        
        if(ma_Float != null)
        {
            count = ma_Float.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_Float[i].name, typeof(float), i));
            }
        }
        
        if(ma_String != null)
        {
            count = ma_String.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_String[i].name, typeof(string), i));
            }
        }

        if(ma_Quaternion != null)
        {
            count = ma_Quaternion.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_Quaternion[i].name, typeof(Quaternion), i));
            }
        }
        
        if(ma_Vector3 != null)
        {
            count = ma_Vector3.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_Vector3[i].name, typeof(Vector3), i));
            }
        }
        
        if(ma_Vector2 != null)
        {
            count = ma_Vector2.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_Vector2[i].name, typeof(Vector2), i));
            }
        }
        
        if(ma_ManifestData != null)
        {
            count = ma_ManifestData.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_ManifestData[i].name, typeof(ManifestData), i));
            }
        }
        
        if(ma_Bool != null)
        {
            count = ma_Bool.Count;
            i = 0;

            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_Bool[i].name, typeof(bool), i));
            }
        }

        if(ma_Color != null)
        {
            count = ma_Color.Count;
            i = 0;
            
            for(;i<count;i++)
            {
                accessorList.Add(new DataAccessor(ma_Color[i].name, typeof(Color), i));
            }
        }

        return accessorList;
    }
    
    /// <summary>
    /// Reads the value an accessor points at, picking the list by its container type and the entry
    /// by its rank. Value types come back boxed, and an unsupported type logs an error and returns
    /// null.
    /// </summary>
    public object Get(DataAccessor dataAccessor)
    {
        Type dataType   = dataAccessor.m_ContainerDataType;
        int rank        = dataAccessor.m_AccessorRank;
        
        object retVal = null;
        
        if(dataType == typeof(int))
        {
            retVal = ma_Int[rank].data;
        }
        else if (dataType == typeof(bool))
        {
            retVal = ma_Bool[rank].data;
        }
        else if (dataType == typeof(float))
        {
            retVal = ma_Float[rank].data;
        }
        else if (dataType == typeof(string))
        {
            retVal = ma_String[rank].data;
        }
        else if (dataType == typeof(Quaternion))
        {
            retVal = ma_Quaternion[rank].data;
        }
        else if (dataType == typeof(Vector2))
        {
            retVal = ma_Vector2[rank].data;
        }
        else if (dataType == typeof(Vector3))
        {
            retVal = ma_Vector3[rank].data;
        }
        else if (dataType == typeof(Color))
        {
            retVal = ma_Color[rank].data;
        }
        else if (dataType == typeof(ManifestData))
        {
            // Returns the stored nested record itself, not a copy, so changing it changes this
            // record.
            retVal = ma_ManifestData[rank].data;
        }
        else
        {
            Debug.LogError("AccessorData Get value error: Unsupported type "+dataType);
        }
        
        return retVal;
    }
    
    /// <summary>
    /// Searches ma_Int for the first entry named name. It sets success and the value on a hit, and
    /// leaves success false and the value 0 on a miss or a null list.
    /// </summary>
    public void GetInt(string name, ref bool success, ref int intValue)
    {
        intValue = 0;
        success = false;

        if( ma_Int != null )
        {
            for(int count = ma_Int.Count,i=0;(i < count)&&(!success);i++)
            {
                if(ma_Int[i].name == name)
                {
                    success = true;
                    intValue = ma_Int[i].data;
                }
            }
        }
    }

    /// <summary>
    /// Same search as GetInt over ma_String; a miss yields an empty string, not null.
    /// </summary>
    public void GetString(string name, ref bool success, ref string stringValue)
    {
        stringValue = string.Empty;
        success = false;

        if( ma_String != null )
        {
            for(int count = ma_String.Count,i=0;(i < count)&&(!success);i++)
            {
                if(ma_String[i].name == name)
                {
                    success = true;
                    stringValue = ma_String[i].data;
                }
            }
        }
    }
	
    /// <summary>
    /// Same search as GetInt over ma_Float; GetPlayTime relies on the 0.0 result when the field is
    /// missing.
    /// </summary>
    public void GetFloat(string name, ref bool success, ref float floatValue)
    {
        floatValue = 0.0f;
        success = false;
		
        if( ma_Float != null )
        {
            for(int count = ma_Float.Count,i=0;(i < count)&&(!success);i++)
            {
                if(ma_Float[i].name == name)
                {
                    success = true;
                    floatValue = ma_Float[i].data;
                }
            }
        }
    }
	
    /// <summary>
    /// Appends a named value to the list for type, creating the list when needed. Duplicate names
    /// are not checked, so the getters above return only the first.
    /// </summary>
    public void AddData(Type type, string name, object data)
    {
        if(type == typeof(int))
        {
            if(ma_Int == null)
            {
                ma_Int = new List<DataContainer<int>>();
            }
            
            // Unboxing needs the exact boxed type, so a boxed long passed as int throws
            // InvalidCastException.
            ma_Int.Add(new DataContainer<int>(name, (int)data));
        }
        else if(type == typeof(bool))
        {
            if(ma_Bool == null)
            {
                ma_Bool = new List<DataContainer<bool>>();
            }
            
            ma_Bool.Add(new DataContainer<bool>(name, (bool)data));
        }
        else if(type == typeof(float))
        {
            if(ma_Float == null)
            {
                ma_Float = new List<DataContainer<float>>();
            }
            
            ma_Float.Add(new DataContainer<float>(name, (float)data));
        }
        else if(type == typeof(string))
        {
            if(ma_String == null)
            {
                ma_String = new List<DataContainer<string>>();
            }
            
            ma_String.Add(new DataContainer<string>(name, (string)data));
        }
        else if (type == typeof(Quaternion))
        {
            if(ma_Quaternion == null)
            {
                ma_Quaternion = new List<DataContainer<Quaternion>>();
            }
            
            ma_Quaternion.Add(new DataContainer<Quaternion>(name, (Quaternion)data));
        }
        else if (type == typeof(Vector2))
        {
            if(ma_Vector2 == null)
            {
                ma_Vector2 = new List<DataContainer<Vector2>>();
            }
            
            ma_Vector2.Add(new DataContainer<Vector2>(name, (Vector2)data));
        }
        else if (type == typeof(Vector3))
        {
            if(ma_Vector3 == null)
            {
                ma_Vector3 = new List<DataContainer<Vector3>>();
            }
            
            ma_Vector3.Add(new DataContainer<Vector3>(name, (Vector3)data));
        }
        else if (type == typeof(Color))
        {
            if(ma_Color == null)
            {
                ma_Color = new List<DataContainer<Color>>();
            }
            
            ma_Color.Add(new DataContainer<Color>(name, (Color)data));
            }
        else if (type == typeof(ManifestData))
        {
            if(ma_ManifestData == null)
            {
                ma_ManifestData = new List<DataContainer<ManifestData>>();
            }
            
            // Uses 'as', so data that is not a ManifestData is stored as null instead of throwing.
            ma_ManifestData.Add(new DataContainer<ManifestData>(name, (data as ManifestData)));
        }
        else
        {
            Debug.LogError("AddData error: Unsupported type "+type);
        }
    }
    
    /// <summary>
    /// Lists the type, the tag and every stored value. The type order differs from
    /// GenerateAccessorList, so don't read accessor ranks from this output.
    /// </summary>
    public override string ToString()
    {
        string retVal = "ManifestData (type:"+m_Type+", tag:"+m_Tag+"):\n";
        
        if(ma_Int != null)
        {
            foreach(DataContainer<int> intD in ma_Int)
            {
                retVal += intD.ToString();
            }
        }
        
        if(ma_Bool != null)
        {
            foreach(DataContainer<bool> boolD in ma_Bool)
            {
                retVal += boolD.ToString();
            }
        }
        
        if(ma_Float != null)
        {
            foreach(DataContainer<float> floatD in ma_Float)
            {
                retVal += floatD.ToString();
            }
        }
        
        if(ma_String != null)
        {
            foreach(DataContainer<string> stringD in ma_String)
            {
                retVal += stringD.ToString();
            }
        }
        
        if(ma_Quaternion != null)
        {
            foreach(DataContainer<Quaternion> quatD in ma_Quaternion)
            {
                retVal += quatD.ToString();
            }
        }

        if(ma_Vector2 != null)
        {
            foreach(DataContainer<Vector2> vector2D in ma_Vector2)
            {
                retVal += vector2D.ToString();
            }
        }
        
        if(ma_Vector3 != null)
        {
            foreach(DataContainer<Vector3> vector3D in ma_Vector3)
            {
                retVal += vector3D.ToString();
            }
        }

        if(ma_Color != null)
        {
            foreach(DataContainer<Color> colorD in ma_Color)
            {
                retVal += colorD.ToString();
            }
        }
        
        if(ma_ManifestData != null)
        {
            foreach(DataContainer<ManifestData> dataContainerD in ma_ManifestData)
            {
                retVal += dataContainerD.ToString();
            }
        }
        
        return retVal;
    }
}

// The base inherited class of the player save class

public class ManifestResourceData
{
    public ManifestResourceData()
    {
    }

    public virtual void BeforeSave()
    {
    }
    
    public virtual void AfterLoading()
    {
    }

    public virtual string[] DataSaveMembers()
    {
        return null;
    }
}

[System.Serializable]
public class ManifestSerializable
{
    public ManifestSerializable()
    {
    }
    
    public virtual void BeforeSave(SaveType saveType)
    {
    }
    
    public virtual void AfterLoading(SaveType saveType)
    {
    }

    public virtual string[] DataSaveMembers()
    {
        return null;
    }

    public virtual string[] PlayerSaveMembers_OnNewObject()
    {
        return null;
    }
}

public class LevelStateSave
{
    public string m_LevelName = "dummy level";
    public List<ManifestData> ma_PartialTaggedBehaviour;

    public LevelStateSave()
    {
    }
}

/// <summary>
/// Component that can be identified by an integer tag during saving and loading, optionally within
/// a parent prefab; mb_SaveEnabled marks whether it takes part.
/// </summary>
public class TaggedBehaviour : MonoBehaviour 
{
    protected Prefab m_ParentPrefab;
	/// <summary>
	/// -1 means untagged; SetTag accepts a new tag only in that state.
	/// </summary>
	protected int m_Tag = -1;
	protected int m_ParentTag = -1;
    protected bool mb_SaveEnabled = true;

	// Prefab related update
    protected int m_TagInPrefab = -1;

    public void SetSaveEnabled( bool b_Enable )
    {
        mb_SaveEnabled = b_Enable;
    }

    public bool IsSaveEnabled()
    {
        return mb_SaveEnabled;
    }

    /// <summary>
    /// GetComponentsInChildren also returns components on this object itself, so this instance's
    /// flag changes too.
    /// </summary>
    public void SetSaveEnabledInChildren( bool b_Enable )
    {
        TaggedBehaviour [] tbChildren = GetComponentsInChildren<TaggedBehaviour>();

        foreach( TaggedBehaviour tbChild in tbChildren )
        {
            tbChild.SetSaveEnabled( b_Enable );
        }

    }

    public int GetTag()
    {
        return m_Tag;
    }

    public Prefab GetParentPrefab()
    {
        return m_ParentPrefab;
    }

    public int GetTagInPrefab()
    {
        return m_TagInPrefab;
    }

    public void SetParentPrefab( Prefab prefab, int tagInPrefab )
    {
        m_ParentPrefab = prefab;
        m_TagInPrefab = tagInPrefab;
    }

    /// <summary>
    /// Assigns the tag only once. A second call logs an error, keeps the old tag and returns false,
    /// until ForceClearTag resets it to -1.
    /// </summary>
    public bool SetTag(int tag)
    {
        bool retVal = false;

        if( m_Tag == -1 )
        {
            m_Tag = tag;
            retVal = true;
        }
        else
        {
            Debug.LogError("ManifestTaggedSerializable: a SetTag call fails because a tag is already set : "+m_Tag);
        }

        return retVal;
    }
	
	public void ForceClearTag()
	{
		m_Tag = -1;
	}

    public void SetParentTag(int parentTag)
    {
        m_ParentTag = parentTag;
    }

    public virtual void BeforeSave(SaveType saveType)
    {
    }
    
    public virtual void AfterLoading(SaveType saveType)
    {
    }
    
    public virtual string[] DataSaveMembers()
    {
        return null;
    }

    public virtual string[] PlayerSaveMembers()
    {
        return null;
    }

    /// <summary>
    /// Delegates to CommonSerializer.SaveField, passing this component and the tag dictionary so
    /// references to other tagged components can be written as tags.
    /// </summary>
    public ManifestData ConvertToData( SaveType saveType, Dictionary<TaggedBehaviour,int> d_tag )
	{
		return CommonSerializer.SaveField(saveType, this, d_tag);
	}

    public virtual List<string> GetDependencies()
    {
        return null;
    }
}

#endregion

// This class TestPose is used by the QuaternionTest class
public class TestPose
{
    public Vector3 position;
    public Quaternion rotation;
    
    public bool load;
    public bool save;
    public TestPose reference;
    
    public TestPose()
    {
    }
    
    public void setRef(TestPose _reference)
    {
        reference = _reference;
    }
    
    public TestPose getRef()
    {
        return reference;
    }
    
    /// <summary>
    /// Stores the position as a world-space offset from the reference, not rotated into its frame,
    /// and the rotation relative to the reference's. For example, reference at (1,0,0) and
    /// transform at (3,2,0) store (2,2,0).
    /// </summary>
    public void saveRelativePose(Transform transform)
    {
        position = -reference.position + transform.position;
        rotation = Quaternion.Inverse(reference.rotation)*transform.rotation;
    }
    
    /// <summary>
    /// Inverse of saveRelativePose: reference.rotation * (inverse(reference.rotation) * r) gives
    /// back r. The position offset is added unrotated, so it keeps its world direction when the
    /// reference turns.
    /// </summary>
    public void loadRelativePose(Transform transform)
    {
        transform.position = reference.position + position;
        transform.rotation = reference.rotation*rotation;
    }

    public void saveAbsolutePose(Transform transform)
    {
        position = transform.position;
        rotation = transform.rotation;
    }

    public void loadAbsolutePose(Transform transform)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    /// <summary>
    /// Does nothing without a reference. When both flags are set in one frame, the save runs before
    /// the load, so the load restores the pose just saved.
    /// </summary>
    public void UpdateAsRelative(Transform transform)
    {
        if(reference != null)
        {
            if(save)
            {
                saveRelativePose(transform);
                save = false;
            }
            
            if(load)
            {
                loadRelativePose(transform);
                load = false;
            }
        }
    }

    public void UpdateAsAbsolute(Transform transform)
    {
        if(save)
        {
            saveAbsolutePose(transform);
            save = false;
        }
        
        if(load)
        {
            loadAbsolutePose(transform);
            load = false;
        }
    }
}

// This class is helping to test the quaternion relative save and load
// Add this class to an empty game object and leave it in the scene

public class QuaternionTest : MonoBehaviour 
{    
    public TestPose[] poses;
    public TestPose reference = new TestPose();

    /// <summary>
    /// a, b and aModB show C#'s remainder sign rule: -3 % 8 is -3, not 5, because the result takes
    /// the sign of the dividend.
    /// </summary>
    public int a = -3;
    public int b = 8;
    public int aModB = -1;
    
    public void Update()
    {
        reference.UpdateAsAbsolute(this.transform);
        
        if(poses != null)
        {
            
            for(int i = 0; i < poses.Length;i++)
            {
                if(poses[i] != null)
                {
                    if(poses[i].getRef() == null)
                    {
                        // Poses without a reference are bound to the shared reference pose the
                        // first time they are seen.
                        poses[i].setRef(reference);
                    }
                    
                    poses[i].UpdateAsRelative(this.transform);
                }
            }
        }
        
        aModB = a % b;
    }
}


/// <summary>
/// Scrolls a mesh's UVs diagonally at mf_PanSpeed units per second while no menu is open, so the
/// scroll pauses whenever a menu is active.
/// </summary>
public class TexturePan : MonoBehaviour
{
    public float    mf_PanSpeed = 1.0f;
    public float    mf_CurrentPan;

    private int     mi_UVCount;

    /// <summary>
    /// UVs captured the first time the mesh is fetched. Each frame the offset is added to these
    /// originals, so the pan never builds up rounding error.
    /// </summary>
    private Vector2 [] mav_InitUV;
    private Vector2 [] mav_UV;
    
    private Mesh    m_Mesh;
    
    public void Update()
    {
        if (!Game.getInstance().MenuIsActive())
        {
            int iLoop = 0;
            
            // The mesh is fetched lazily on the first update that runs with no menu open.
            // MeshFilter.mesh gives this renderer its own mesh instance, so other objects sharing
            // the asset are not panned.
            if (!m_Mesh)
            {
                MeshFilter meshFilter = GetComponent<MeshFilter>();
                
                if (meshFilter)
                {
                    m_Mesh = meshFilter.mesh;
                    mav_InitUV = m_Mesh.uv;
                    
                    if (mav_InitUV != null)
                    {
                        mi_UVCount = mav_InitUV.Length;
                        if (mi_UVCount > 0)
                        {
                            mav_UV = new Vector2[mi_UVCount];
                        }
                    }
                }
            }
            
            if (m_Mesh)
            {
                
                mf_CurrentPan += Time.deltaTime * mf_PanSpeed;
                // Wraps the pan back by one unit: with speed 1, a pan of 0.98 plus a 0.05 frame
                // becomes 1.03, then 0.03. A shift of one whole unit gives the same sampling on a
                // repeating texture.
                if (mf_CurrentPan > 1.0f)
                { mf_CurrentPan -= 1; }
                
                if (mi_UVCount > 0)
                {
                    for (iLoop = 0; iLoop < mi_UVCount; ++iLoop)
                    {
                        // The same offset goes on u and v, so the texture moves diagonally.
                        mav_UV[iLoop] = mav_InitUV[iLoop] + new Vector2(mf_CurrentPan,mf_CurrentPan);
                    }
                }
                
                m_Mesh.uv = mav_UV;
            }
        }
    }
}
