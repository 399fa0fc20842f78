using System.Collections.Generic;
using UnityEngine;
public class MapOccurenceAnimPlayers : ManifestSerializable
{
	// Serialized
	public	MapRenderer			m_AnyOccurenceRenderer	= null;
	/// <summary>
	/// These field names are listed as strings in PlayerSaveMembers_OnNewObject; renaming a field
	/// without updating that list drops it from the save.
	/// </summary>
	public	MapFaceAnimPlayer[]	ma_MapFaceAnimPlayer	= null;

	// Non serialized 
	MapOccurence	m_MapOccurence = null;
	//
	public override string[]	PlayerSaveMembers_OnNewObject() { return new	string[] { "m_AnyOccurenceRenderer", "ma_MapFaceAnimPlayer" }; }
	/// <summary>
	/// m_MapOccurence is not in the saved member list, so after loading it is null until
	/// PushPlayersInOccurence recovers it from the renderer.
	/// </summary>
	public override void		AfterLoading( SaveType saveType )
	{
	}

	public void		PushPlayersInOccurence()
	{
		// accidental loss (editor)
		if( m_AnyOccurenceRenderer != null && m_MapOccurence == null )
		{
			m_MapOccurence = m_AnyOccurenceRenderer.getMapOccurence();
			if( m_MapOccurence == null )
			{
				Debug.Log("Occurence renderer exists but fails to return its occurence to PushPlayersInOccurence");
			}
		}

		// valid basic entry
		if( m_MapOccurence != null && ma_MapFaceAnimPlayer != null )
		{
			//Any missing animslot will be created here. I chose not to check that they are equals as it would log a lot of pointless shit everytime 
			int	aOccurencePlayerCount	= m_MapOccurence.GetMapFaceAnimPlayerCount();
			int aPlayerSaveCount		= ma_MapFaceAnimPlayer.Length;
			if( aOccurencePlayerCount != aPlayerSaveCount )
			{
				Debug.LogWarning( "PlayerSave loading warning : there is a mismatch in the number of anim players of map " + m_AnyOccurenceRenderer.getMap().getName() + " between Data and PlayerSave");
			}

			// Only the first min(occurrence count, saved count) players are replaced. Extra saved
			// players are ignored and extra occurrence players keep their current state.
			for( int i = 0 ; i < aOccurencePlayerCount && i < aPlayerSaveCount ; i++ )
			{
				m_MapOccurence.ReplaceMapFaceAnimPlayer( i, ma_MapFaceAnimPlayer[i] );
			}
		}
		else
		{
			if( m_MapOccurence == null )
			{
				Debug.Log("MapOccurence is null in PushPlayersInOccurence, face anim loading fails");
			}
			else
			{
				if( ma_MapFaceAnimPlayer == null )
				{
					Debug.Log("Occurence has no mapFaceAnimPlayers but tries to swap them with saved ones, fails");
				}
			}
		}
	}

	public void	SetMapRendererAndBindMapFaceAnimPlayers( MapRenderer anyMapRenderer )
	{
		m_AnyOccurenceRenderer = anyMapRenderer;

		if( anyMapRenderer )
		{
			m_MapOccurence = anyMapRenderer.getMapOccurence();
			if( m_MapOccurence != null )
			{
				int	mapFaceAnimCount	= m_MapOccurence.GetMapFaceAnimPlayerCount();
				// The array holds the occurrence's own player objects at this moment, sized to its
				// current player count. If the renderer or its occurrence is null the previous
				// array is kept.
				ma_MapFaceAnimPlayer	= new MapFaceAnimPlayer[mapFaceAnimCount];
				for( int i = 0 ; i < mapFaceAnimCount ; i++ )
				{
					ma_MapFaceAnimPlayer[i] = m_MapOccurence.GetMapFaceAnimPlayer( i );
				}
			}
		}
	}
}

public class MeshBankMapAnimPlayers : ManifestSerializable
{
	public List<MapOccurenceAnimPlayers>	ma_MapOccurenceAnimPlayers	= new List<MapOccurenceAnimPlayers>();
	
	public override string[] PlayerSaveMembers_OnNewObject() { return new	string[] { "ma_MapOccurenceAnimPlayers" }; }
	
}

#region Runtime Map/Meshes/MapRenderers entity structure
/// <summary>
/// One mesh is shared by every renderer subscribed to the same occurrence; UpdateRenderersMeshes
/// pushes that single mesh to all of them.
/// </summary>
public class	OccurenceEntry
{
	public	Mesh				m_Mesh			= null;
	public	MapOccurence		m_Occurence		= null;
	public	List<MapRenderer>	ma_MapRenderer	= new List<MapRenderer>();

	public	OccurenceEntry( MapOccurence occurence )
	{
		m_Mesh = new Mesh();
		m_Occurence = occurence;
	}

	public bool IsOccurence( string occurenceKey )
	{
		bool	aRes = m_Occurence != null && m_Occurence.m_Key == occurenceKey;
		return	aRes;
	}

	public MapOccurence		GetMapOccurence()
	{
		return m_Occurence;
	}

	public	Mesh	GetMesh()
	{
		return m_Mesh;
	}

	public bool	Find( MapRenderer mr )
	{
		foreach( MapRenderer curRenderer in ma_MapRenderer )
		{
			if( curRenderer == mr )
			{
				return	true;
			}
		}
		return	false;
	}

	/// <summary>
	/// A renderer added to the list gets the shared mesh at once, without waiting for the next
	/// rebuild.
	/// </summary>
	public	void	Add( MapRenderer mr )
	{
		ma_MapRenderer.Add( mr );
		if( m_Mesh != null )
		{
			MeshBank.UpdateMapRenderer( m_Mesh, mr );
		}
	}

	/// <summary>
	/// Removing does not clear the renderer's mesh; MapEntry.Unsubscribe does that.
	/// </summary>
	public	void	Remove( MapRenderer mr )
	{
		ma_MapRenderer.Remove( mr );
	}

	public	int	GetMapRendererCount() { return ma_MapRenderer.Count; }

	public MapRenderer	GetMapRenderer( int rank )	{ return ma_MapRenderer[rank]; }

	/// <summary>
	/// Gets any saveEnabled map renderer from the OccurenceEntry. As all the map renderers within an occurence entry should be equally load orientated
	/// this is a valid way to retrieve paths to maps a level
	/// </summary>
	/// <returns>
	/// The any save enabled map renderer.
	/// </returns>
	public	MapRenderer	GetAnySaveEnabledMapRenderer()
	{
		// Returns the first match in subscription order, or null when no renderer is save-enabled.
		foreach( MapRenderer curMapRenderer in ma_MapRenderer )
		{
			if( curMapRenderer.IsSaveEnabled() == true )
			{
				return curMapRenderer;
			}
		}
		return null;
	}

	public	void	UpdateRenderersMeshes()
	{
		foreach( MapRenderer mapRenderer in ma_MapRenderer )
		{
			MeshBank.UpdateMapRenderer( m_Mesh, mapRenderer );
		}
	}

	public void	AppendStateReport( System.Text.StringBuilder report )
	{
		string	aKey	= string.Empty;
		string	aTA		= string.Empty;
		int		aCount	= ma_MapRenderer.Count;

		//
		if( m_Occurence != null )
		{
			aKey	= m_Occurence.GetKey();
			aTA		= m_Occurence.GetTextureAtlasKey();
			report.AppendLine("    OCCURENCE ENTRY : Key: [" + aKey + "] TA: [" + aTA + "] MRCount: [" + aCount + "]" );
		}
		else
		{
			report.AppendLine("    OCCURENCE ENTRY : /!\\ Null MapOccurence ! MRCount: [" + aCount + "]" );
		}

		//
		for( int i = 0 ; i < aCount ; i++ )
		{
			report.AppendLine("      MR GAO : [" + ma_MapRenderer[i].gameObject.name + "]");
		}
		if( aCount > 0 )
		{
			report.AppendLine("");
		}
	}
}

public class	MapEntry
{
	public	string				m_MapName		= string.Empty;	// The name of the map (can be an absolute path if lacking a predefined config file)
	public	Map					m_Map				= null;			// This reference is set when the map is loaded (by the async loader as a matter a fact)
	public	List<OccurenceEntry>	ma_OccurenceEntry	= new List<OccurenceEntry>();
	public	bool				mb_LoadingRequest	= false;
	public	bool				mb_IsLoaded			= false;
	public	bool				mb_HasCompatibilityModifications	= false;
	bool mb_Dormant = false;
	
	/// <summary>
	/// An entry built from a name starts as a pending load request and is not loaded.
	/// </summary>
	public	MapEntry( string mapName )
	{
		m_MapName = mapName;
		mb_LoadingRequest	= true;	// by definition
		mb_IsLoaded			= false;
	}
	/// <summary>
	/// An entry built from a runtime map is already loaded and never raises a load request.
	/// </summary>
	public	MapEntry( Map runtimeMap )
	{
		m_MapName = runtimeMap.getName();
		m_Map = runtimeMap;	// by definition
		mb_LoadingRequest	= false;
		mb_IsLoaded			= true;
	}

	public	bool	MapNameMatch( string mapName )
	{
		return	mapName == m_MapName;
	}

	public	Map	GetMap()
	{
		return	m_Map;
	}

	// Loaded states
	public	bool	IsLoaded()	{ return	mb_IsLoaded; }
	public	bool	IsDormant	() { return mb_Dormant; }
	public	void	SetLoaded()	{ mb_IsLoaded = true; }

	// Loading states
	public	void	SetLoadingRequest() { mb_LoadingRequest = true; }
	public	bool	HasLoadingRequest() { return	mb_LoadingRequest; }
	public	void	AcknowledgeLoadingRequest(){ mb_LoadingRequest = false; }

	
	public	int	GetOccurenceCount() { return ma_OccurenceEntry.Count; }
	public	OccurenceEntry	GetOccurence( int rank )
	{
		OccurenceEntry	aRes	= null;
		if( rank >= 0 && rank < ma_OccurenceEntry.Count )
		{
			aRes	= ma_OccurenceEntry[rank];
		}
		return aRes;
	}

	public	OccurenceEntry	GetOccurence( string occurenceKey )
	{
		OccurenceEntry	aRes	= null;
		int				aOccurenceCount	= ma_OccurenceEntry.Count;
		for( int i = 0 ; i < aOccurenceCount && aRes == null ; i++ )
		{
			OccurenceEntry	aOccurenceEntry	= ma_OccurenceEntry[i];
			if( aOccurenceEntry.m_Occurence != null && aOccurenceEntry.m_Occurence.GetKey() == occurenceKey )
			{
				aRes	= aOccurenceEntry;
			}
		}
		return aRes;
	}

	public	OccurenceEntry	GetOccurenceEntry( MapOccurence occurence )
	{
		OccurenceEntry	aRes	= null;
		int				aOccurenceCount	= ma_OccurenceEntry.Count;
		for( int i = 0 ; i < aOccurenceCount && aRes == null ; i++ )
		{
			OccurenceEntry	aOccurenceEntry	= ma_OccurenceEntry[i];
			if( aOccurenceEntry.m_Occurence == occurence )
			{
				aRes	= aOccurenceEntry;
			}
		}
		return aRes;
	}

	public int	GetSubscribedMapRendererCount()
	{
		int	aCount = 0;
		foreach( OccurenceEntry curOccurence in ma_OccurenceEntry )
		{
			aCount += curOccurence.GetMapRendererCount();
		}

		return aCount;
	}

	/// <summary>
	/// Subscribe the provided MapRenderer. If the Map is not yet loaded at the time of API call warning is logged.
	/// </summary>
	/// <param name="mr">The MapRenderer to subscribe</param>
	/// <param name="occurence">To what occurence this MapRenderer belongs</param>
	public	void	Subscribe( MapRenderer mr, MapOccurence occurence )
	{
		// Subscription requires the map to be loaded, because the occurrence is checked against
		// m_Map.
		if( IsLoaded() )
		{
			bool	aBelongsToMap	= m_Map.CheckOccurenceBelongsToMap( occurence );
			if( aBelongsToMap == false )
			{
				Debug.LogError("A MapRenderer subscription attempt failed because the specified occurence does not concern the entry's map" );
				return;
			}

			OccurenceEntry	aOccurenceEntry	= GetOccurenceEntry( occurence );
			if( aOccurenceEntry == null )
			{	// we create an entry for that occurence because no MapRenderer had subscribed a map using it
				aOccurenceEntry	= new OccurenceEntry( occurence );
				ma_OccurenceEntry.Add( aOccurenceEntry );
				// A new occurrence entry starts with an empty mesh, so the map is flagged as
				// changed to get it generated.
				m_Map.notifyGeometryChange();
			}

			aOccurenceEntry.Add( mr );

			// A new subscriber wakes a dormant entry so update() resumes rebuilding its meshes.
			if( this.mb_Dormant == true )
			{
				mb_Dormant = false;
			}
		}
		else
		{
			Debug.LogWarning("Trying to subscribe a MapRenderer but the map is not yet loaded. Request it and wait for loading to complete." );
		}
	}

	public	void	Unsubscribe( MapRenderer mr )
	{
		if( IsLoaded() )
		{
			// The entry is found through the renderer's current occurrence; if it changed since
			// subscribing, nothing is removed here.
			MapOccurence	aOccurence	= mr.getMapOccurence();
			OccurenceEntry	aOccurenceEntry	= GetOccurenceEntry( aOccurence );
			if( aOccurenceEntry != null )
			{
				aOccurenceEntry.Remove( mr );
				// for the side effect to hide it until the next frame
				MeshFilter aMeshFilter	= mr.GetComponent<MeshFilter>();
				if( aMeshFilter != null )
				{
					aMeshFilter.sharedMesh = null;
				}				
			}
		}
		else
		{
			Debug.LogWarning("Trying to unsubscribe a MapRenderer but the map is not yet loaded." );
		}

		// Check if map entry should be dormant (to avoid having all maps loaded from now on, an editor (debug only) bug that I cannot figure out now)
		if( GetSubscribedMapRendererCount() == 0 )
		{
			// This check runs even when the map is not loaded. The entry becomes dormant once no
			// occurrence has any renderer left.
			mb_Dormant = true;
		}
	}

	public	void	AppendStateReport( System.Text.StringBuilder report )
	{
		int	aOccurenceCount = ma_OccurenceEntry.Count;
		bool aCompatModdedMaps	= false;
		if( mb_IsLoaded )
		{
			aCompatModdedMaps	= m_Map.HasCompatibilityUpdate();
		}

		report.AppendLine( "MAPENTRY : [" + m_MapName + "] IsLoaded: " + mb_IsLoaded + " OccurenceCount: " + aOccurenceCount +""  );
		if( aCompatModdedMaps )
		{
			report.AppendLine( "/!\\ COMPATIBILITY UPDATE WARNING ! This Map should be saved" );
		}
		for( int i = 0 ; i < aOccurenceCount ; i++ )
		{
			ma_OccurenceEntry[i].AppendStateReport( report );
		}
		if( aOccurenceCount > 0 )
		{
			report.AppendLine("");
		}
	}
}
#endregion

public class	MeshBank
{
	List<MapEntry>	ma_MapEntry	= new List<MapEntry>();
	int	mi_LoadingInProgressCount	= 0;
	int	mi_LocalMaximumLoadingInProgress	= 0;	// Load in progress tend to vary from a frame to another. This save the number high criterium to offer a smooth loading bar to the player.
	public bool	mb_Dbg_CompatibilityOccurenceSave	= false;

	public	MeshBank()
	{
	}

	public	void	Init()
	{
		BuildSystemMeshes();
	}

	public	int	GetLoadInProgressCount()
	{
		return mi_LoadingInProgressCount;
	}

	public	int	GetLoadingProgress()
	{
		int	res	= 100;
		// With no load started since the last reset the maximum is 0, and progress reads 100
		// instead of dividing by zero.
		if( mi_LocalMaximumLoadingInProgress > 0 )
		{
			// Example: 4 maps requested in one burst, 1 still pending gives 1 - 1/4 = 0.75,
			// reported as 75. The count can fall each frame, but the maximum only grows, so the
			// bar does not jump backwards when new requests arrive mid-load.
			float	aProgress	= 1.0f - ((float)mi_LoadingInProgressCount / (float)mi_LocalMaximumLoadingInProgress);
			res	= (int)(aProgress * 100);
		}

		return res;
	}

	public	int	GetLoadingRequestCount() { return mi_LoadingInProgressCount; }
	public	int	GetLocalMaximumLoadingRequestCount(){ return mi_LocalMaximumLoadingInProgress; }

	public string	GetStateReport()
	{
		System.Text.StringBuilder	aReport	= new System.Text.StringBuilder();
		aReport.AppendLine("M E S H B A N K * S T A T E * R E P O R T");
		aReport.AppendLine( ma_MapEntry.Count + " Map Entries :");

		foreach( MapEntry curMapEntry in ma_MapEntry )
		{
			curMapEntry.AppendStateReport( aReport );
		}

		return aReport.ToString();
	}

	public	int	GetMapEntryCount()
	{
		int	res	= 0;
		if( ma_MapEntry != null )
		{
			res	= ma_MapEntry.Count;
		}

		return	res;
	}

	/// <summary>
	/// Get an identifier for a unique procedural map.
	/// </summary>
	/// <returns>
	/// The random procedural map name (e.g. PROCEDURAL#6785#2007202111112)
	/// </returns>
	static	public string	GetRandomProceduralMapName()
	{
		// Range with int bounds excludes the upper one, so the number is 100 to 9999. Two names
		// collide only with the same number and the same time string.
		return	"PROCEDURAL#" + UnityEngine.Random.Range( 100, 10000 ) + "#" + System.DateTime.Now.ToString();
	}
	
	public	string	GetSystemMapName( SystemMapId _systemMapId )
	{
		string	aResult	= string.Empty;
		switch( _systemMapId )
		{
		case	SystemMapId.LevelObject:
			aResult	= "LevelObject.System";
			break;
		case	SystemMapId.LevelObjectNoSave:
			aResult	= "LevelObjectNoSave.System";
			break;
		default:
			break;
		}

		return	aResult;
	}
	
	/// <summary>
	/// Registers an already built map as a loaded entry. An existing entry with the same name is
	/// returned instead, and the passed map is not stored.
	/// </summary>
	public MapEntry	GetMapEntry( Map map )
	{
		string	mapName	= map.getName();
		if( mapName == string.Empty )
		{
			Debug.LogError("Trying to get a map entry from a nameless map");
			return null;
		}

		MapEntry	aMapEntry	= GetMapEntry( mapName, false );
		if( aMapEntry != null )
		{	// not expected at all to occur
			Debug.LogWarning("Returning a found entry for a Map object, not a filename" );
		}
		else
		{	// recommended as this state is expected in the unity editor at least
			aMapEntry	= new MapEntry( map );
			ma_MapEntry.Add( aMapEntry );
		}

		return	aMapEntry;
	}
	
	/// <summary>
	/// Gets a map entry from a map name. If the entry does not exist one getting created with true parameter.
	/// </summary>
	/// <returns>
	/// The map entry.
	/// </returns>
	/// <param name='mapName'>
	/// Map name.
	/// </param>
	public	MapEntry	GetMapEntry( string mapName, bool mapIsFile )
	{
		if( mapName == string.Empty )
		{
			Debug.LogError("Trying to get a MapEntry with a null name, this means something went wront somewhere");
			return null;
		}

		int	aMapEntryCount	= GetMapEntryCount();
		MapEntry	aMapEntry	= null;
		for( int i = 0 ; i < aMapEntryCount && aMapEntry == null ; i++ )
		{
			MapEntry	aCurMapEntry	= ma_MapEntry[i];
			if( aCurMapEntry.MapNameMatch( mapName ) )
			{
				aMapEntry	= aCurMapEntry;
			}
		}

		// Only file-backed lookups create an entry and count as a load request. With mapIsFile
		// false an unknown name returns null and the loading counters stay untouched.
		if( aMapEntry == null && mapIsFile == true )
		{	// Create a new record as this is the first time we get requested for that map
			aMapEntry	= new MapEntry( mapName );
			aMapEntry.SetLoadingRequest();
			
			// if no loading was pending we consider this is the very start of a new loading
			if( mi_LoadingInProgressCount == 0 )
			{
				// A request that arrives when nothing is pending starts a new burst, so the
				// maximum restarts from this request rather than adding to a finished load.
				mi_LocalMaximumLoadingInProgress = 0;
			}
			mi_LoadingInProgressCount++;
			mi_LocalMaximumLoadingInProgress++;

			ma_MapEntry.Add( aMapEntry );
		}

		return	aMapEntry;
	}

	public	MapEntry	GetMapEntry( string mapName )
	{
		return GetMapEntry( mapName, true );
	}

	/// <summary>
	/// Looks up without creating an entry; an unknown map or occurrence gives an empty key.
	/// </summary>
	public string	GetTextureAtlasKey( string mapName, string occurence )
	{
		int	aMapEntryCount	= GetMapEntryCount();
		MapEntry	aMapEntry	= null;
		for( int i = 0 ; i < aMapEntryCount && aMapEntry == null ; i++ )
		{
			MapEntry	aCurMapEntry	= ma_MapEntry[i];
			if( aCurMapEntry.MapNameMatch( mapName ) )
			{
				aMapEntry	= aCurMapEntry;
			}
		}

		if( aMapEntry != null )
		{
			OccurenceEntry	aOccurenceEntry	= aMapEntry.GetOccurence( occurence );
			if( aOccurenceEntry != null )
			{
				return aOccurenceEntry.GetMapOccurence().GetTextureAtlasKey();
			}
		}

		return	string.Empty;
	}

	public	void	CallMapUpdate()
	{
		int	count	= GetMapEntryCount();
		for( int i = 0 ; i < count ; i++ )
		{
			MapEntry	aMapEntry = ma_MapEntry[i];
			// While a menu is active no map receives its Update.
			if( aMapEntry.IsLoaded() == true && Game.getInstance().MenuIsActive() == false )
			{
				aMapEntry.m_Map.Update();
			}
		}
	}

	public void OneMapAtATime_CompatibilitySaveFile()
	{
		bool aAlreadySaved = false;
		// The loop stops after the first loaded map with a compatibility update, spreading saves
		// of several such maps over successive calls.
		for (int entryCount = ma_MapEntry.Count, j = 0; j < entryCount && !aAlreadySaved; j++)
		{
			MapEntry mapEntry = ma_MapEntry[j];
			if (mapEntry.IsLoaded())
			{
				Map runtimeMap = mapEntry.GetMap();
				if (runtimeMap.HasCompatibilityUpdate())
				{
					aAlreadySaved = true;
					runtimeMap.save();
				}
			}
		}
	}

	public	void	update()
	{
		// The compatibility save runs before the map updates and the loading pass, and saves at
		// most one map per frame.
		if(mb_Dbg_CompatibilityOccurenceSave)
		{
			OneMapAtATime_CompatibilitySaveFile();
		}
		CallMapUpdate();

		int	aMapEntryCount	= GetMapEntryCount();
		// The in-progress count is rebuilt from scratch every frame from the entries still holding
		// a request, so it drops as the async loader acknowledges them.
		mi_LoadingInProgressCount	= 0;

		for( int i = 0 ; i < aMapEntryCount ; i++ )
		{
			MapEntry	aMapEntry	= ma_MapEntry[i];
			
			// check if we have to load something
			if( aMapEntry.HasLoadingRequest() )
			{
				// A pending request is counted even when no loading token is free this frame, so
				// progress keeps reflecting maps still waiting to start.
				mi_LoadingInProgressCount++;
				if( Game.getInstance().AsyncLoadingTokenAvailable() )
				{
					Game.getInstance().AsyncMapLoad( aMapEntry );
				}
			}

			// check if entry is waiting to receive a gen
			if( aMapEntry.IsLoaded() && aMapEntry.IsDormant() == false )
			{
				// Dormant entries (no subscribed renderers left) are skipped, so their meshes stop
				// being rebuilt until a renderer subscribes again.
				MeshMaker.UpdateEntry( aMapEntry );
			}
		}
	}

	public	bool	IsLoading()
	{
		return	mi_LoadingInProgressCount > 0;
	}

	static	public void UpdateMapRenderer( Mesh _mesh, MapRenderer _mapRenderer)
	{
		// The renderer must carry a MeshFilter; this result is used without a null check.
		MeshFilter	aMeshFilter	= _mapRenderer.GetComponent<MeshFilter>();
		
		// Just in case it was assigned a cube or some shit like that
		aMeshFilter.sharedMesh = null;
		// For the collider below, clearing first forces it to rebuild from the mesh even when the
		// same mesh reference is already assigned and only its contents changed.
		aMeshFilter.sharedMesh = _mesh;

		if( _mapRenderer.m_linkColmapToVisual == true )
		{
			MeshCollider aMeshCollider = _mapRenderer.GetComponent<MeshCollider>();
			if( aMeshCollider )
			{
				aMeshCollider.sharedMesh = null;
				aMeshCollider.sharedMesh = _mesh;
			}
		}
	}

	/// <summary>
	/// Every occurrence is stopped first so that occurrences absent from the snapshot end up
	/// stopped rather than keeping animations from before the load.
	/// </summary>
	public void	LoadMeshBankMapAnimPlayers( MeshBankMapAnimPlayers meshBankMapAnimPlayers )
	{
		// pass 0 : Stop all animations
		foreach( MapEntry aMapEntry in ma_MapEntry )
		{
			if( aMapEntry.ma_OccurenceEntry != null )
			{
				foreach( OccurenceEntry aOccurenceEntry in aMapEntry.ma_OccurenceEntry )
				{
					MapOccurence aMapOccurence	= aOccurenceEntry.GetMapOccurence();
					if( aMapOccurence != null )
					{
						aMapOccurence.animStopAll();
					}
				}
			}
		}

		// pass 1 : Put back the playing animations
		if( meshBankMapAnimPlayers.ma_MapOccurenceAnimPlayers != null )
		{
			Debug.Log("We have MapFaceAnim info for " + meshBankMapAnimPlayers.ma_MapOccurenceAnimPlayers.Count + " MapOccurences " );
			foreach( MapOccurenceAnimPlayers curentry in meshBankMapAnimPlayers.ma_MapOccurenceAnimPlayers )
			{
				curentry.PushPlayersInOccurence();
			}
		}
	}
	
	/// <summary>
	/// An occurrence is recorded only when it has at least one save-enabled renderer and at least
	/// one animation slot playing; an empty snapshot means nothing was playing.
	/// </summary>
	public MeshBankMapAnimPlayers	GenerateMapFaceAnimSnapshot()
	{
		MeshBankMapAnimPlayers aMeshBankMapAnimPlayers = new MeshBankMapAnimPlayers();
		foreach( MapEntry aMapEntry in ma_MapEntry )
		{
			int	aOccurenceCount	= aMapEntry.GetOccurenceCount();
			for( int i = 0 ; i < aOccurenceCount ; i++ )
			{
				OccurenceEntry aOccurenceEntry	= aMapEntry.GetOccurence( i );
				MapRenderer	aAnySaveEnabledMapRenderer	= aOccurenceEntry.GetAnySaveEnabledMapRenderer();
				if( aOccurenceEntry != null && aAnySaveEnabledMapRenderer != null )
				{
					MapOccurence	aMapOccurence	= aOccurenceEntry.GetMapOccurence();
					if( aMapOccurence.anyAnimSlotIsPlaying() == true )
					{
						// Yes we are going to record some shit here
						MapOccurenceAnimPlayers	aMapOccurenceAnimPlayers = new	MapOccurenceAnimPlayers();
						aMapOccurenceAnimPlayers.SetMapRendererAndBindMapFaceAnimPlayers( aAnySaveEnabledMapRenderer );
						aMeshBankMapAnimPlayers.ma_MapOccurenceAnimPlayers.Add( aMapOccurenceAnimPlayers );
					}
				}
			}
		}
		return aMeshBankMapAnimPlayers;
	}

	#region System meshes management
	public void	BuildSystemMeshes()
	{
		// The loop casts 0 and 1 to SystemMapId, so it relies on LevelObject and LevelObjectNoSave
		// having those values. Any other value yields an empty name, and GetMapEntry(Map) then
		// refuses it.
		for( int i = 0 ; i < 2 ; i++ )
		{
			string	aMapName	= GetSystemMapName( (SystemMapId)(i) );
			Map		aMap		= new Map( aMapName );
			aMap.setEditionForbidden( true );
			aMap.addOccurence( string.Empty, "Manifest:TextureAtlas:TA.SYS" );
			// The texture IDs are arbitrary as the map will never be exported anyway
			BuildCube( aMap, (8 + i) );
			GetMapEntry( aMap );
		}
	}

	/// <summary>
	/// Side 0 and side 1 get the same texture and are both visible.
	/// </summary>
	public void SetTwoSided(Face _face, int i_TextureId)
	{
		RenderInfo	aRenderInfo	= _face.getRenderInfo();
		
		aRenderInfo.setTextureId(0, i_TextureId);
		aRenderInfo.setTextureId(1, i_TextureId);
		aRenderInfo.setVisibleFrom(0, true);
		aRenderInfo.setVisibleFrom(1, true);
	}
	
	/// <summary>
	/// Builds a unit cube centred on the origin, six quads with half size 0.5. Every face is drawn
	/// from both sides, so vertex winding does not affect visibility.
	/// </summary>
	public void	BuildCube( Map _map, int i_TextureId )
	{
		Face	aFace	= _map.addFaceSafe( new Vector3( -0.5f, -0.5f, -0.5f ), new Vector3(  0.5f, -0.5f, -0.5f ), new Vector3(  0.5f, -0.5f, 0.5f ), new Vector3( -0.5f, -0.5f, 0.5f ) );
		SetTwoSided( aFace, i_TextureId );
		
		aFace = _map.addFaceSafe( new Vector3( -0.5f, 0.5f, -0.5f ), new Vector3(  0.5f, 0.5f, -0.5f ), new Vector3(  0.5f, 0.5f, 0.5f ), new Vector3( -0.5f, 0.5f, 0.5f ) );
		SetTwoSided( aFace, i_TextureId );
		
		aFace = _map.addFaceSafe( new Vector3( -0.5f, 0.5f, -0.5f ), new Vector3(  0.5f, 0.5f, -0.5f ), new Vector3(  0.5f, -0.5f, -0.5f ), new Vector3( -0.5f, -0.5f, -0.5f ) );
		SetTwoSided( aFace, i_TextureId );
		
		aFace = _map.addFaceSafe( new Vector3( 0.5f, 0.5f, -0.5f ), new Vector3(  0.5f, 0.5f, 0.5f ), new Vector3(  0.5f, -0.5f, 0.5f ), new Vector3( 0.5f, -0.5f, -0.5f ) );
		SetTwoSided( aFace, i_TextureId );
		
		aFace = _map.addFaceSafe( new Vector3( 0.5f, 0.5f, 0.5f ), new Vector3(  -0.5f, 0.5f, 0.5f ), new Vector3(  -0.5f, -0.5f, 0.5f ), new Vector3( 0.5f, -0.5f, 0.5f ) );
		SetTwoSided( aFace, i_TextureId );
		
		aFace = _map.addFaceSafe( new Vector3( -0.5f, 0.5f, 0.5f ), new Vector3(  -0.5f, 0.5f, -0.5f ), new Vector3(  -0.5f, -0.5f, -0.5f ), new Vector3( -0.5f, -0.5f, 0.5f ) );
		SetTwoSided( aFace, i_TextureId );
	}
	#endregion
	
}
