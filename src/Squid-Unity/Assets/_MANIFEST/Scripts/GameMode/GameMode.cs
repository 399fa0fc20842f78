/*
 * Base component for a game mode. Each public lifecycle call first runs a virtual hook for
 * subclasses, then forwards to the attached player if one is set. Activate switches the mode's
 * whole object hierarchy on or off. RespawnPlayer revives the player and places it using the
 * current level's checkpoint data.
 */
using UnityEngine;
public class GameMode : MonoBehaviour
{
    public Player player;

    // Use this for initialization
    public void Start() {
	}

    public void Register() {
	}

    public void Awake() {
	}
    
    /// <summary>
    /// The subclass hook runs before the player is initialised, so the player's Init can rely on
    /// whatever OnInit set up.
    /// </summary>
    public void Init() {
        OnInit();
        
        // Init the players
        if (player != null) {
            player.Init();
        }        
    }

    // Will the cloud kill you if you fall below the floor
    // By default it doesn't
    public virtual bool UsesCloudFloorKill() {
        return false;
    }


    public void ResetCurrentGameData()
    {
        OnResetCurrentGameData();

        // Reset the players
        if (player != null) {
            player.ResetCurrentGameData();
        }
    }

    // This function is to be used by custom game modes to reset game data
    public virtual void OnResetCurrentGameData() { }

    // This function is to be used by custom game modes for initialization proposes
    public virtual void OnInit() { }
	
    public void Activate( bool b_Activate ) {
		// This object and all of its children are switched before the OnActivate hook runs, so the
		// hook sees the new active state.
		gameObject.SetActiveRecursively( b_Activate );	
        
        //---------
        // CUSTOM BEHAVIOUR
        OnActivate( b_Activate );
        Debug.Log("Activate GameMode " + this);
    }

    public virtual void OnActivate( bool b_Activate ) { }

	public void BeforeLevelUnload(){
		OnBeforeLevelUnload(); // custom behaviours
		
		if ( player != null ){
			player.BeforeUnload();
		}
	}
	
	public void AfterLevelLoading( AfterLevelLoadingCallback callbackType ){
		OnAfterLevelLoading(callbackType); // custom behaviours
		
		if ( player != null ){
			player.AfterLevelLoading(callbackType);
		}
	}

    public virtual void OnBeforeLevelUnload() { }
    public virtual void OnAfterLevelLoading( AfterLevelLoadingCallback callbackType ) { }
	

    public Player GetPlayer()
    {
        return player;
    }

    public virtual InteractionPlayer GetInteractionPlayer()
    {
        return null;
    }


    public GameObject GetCamera()
    {
        GameObject camera = null;
        if (player) {
            camera = player.GetCamera();
        }

        return camera;
    }

    public void RespawnPlayer()
    {
        if (player) {
            player.Revive();
            // Reset
            Level currentLoadedLevel = Game.getInstance().getCurrentLevel();

            // With no level loaded, the checkpoint is null and the type defaults to Soft, so the
            // soft branch is taken.
            LevelObject Checkpoint = currentLoadedLevel != null ? currentLoadedLevel.GetCheckpoint() : null;
            CheckpointType type = currentLoadedLevel != null ? currentLoadedLevel.GetCheckpointType() : CheckpointType.Soft;
            if (type == CheckpointType.Hard)
            {
                // This point is reached only with a loaded level, because the Hard type can come
                // only from a non-null level.
                GameSave GS = currentLoadedLevel.DeserializeCheckpointGameSave();
                if (GS != null)
                {
                    GS.LoadAsHardCheckpoint();
                }
                else
                {
                    Debug.LogWarning("Player respawn error : The serialized hard checkpoint is missing from the level !");
                }
            }
            else
            {
                // The soft fallback order is the level's checkpoint, then spawn point 0, then the
                // world origin with identity rotation.
                if (!Checkpoint && currentLoadedLevel != null)
                {
                    Checkpoint = currentLoadedLevel.getSpawnPoint(0);
                }

                if (Checkpoint)
                {
                    player.teleport(Checkpoint.gameObject.transform.position, Checkpoint.gameObject.transform.rotation);
                }
                else
                {
                    player.teleport(Vector3.zero, Quaternion.identity);
                    Debug.Log("No Spawn Point Found, Spawning Player At Origin");
                }
            }
        }
    }
}
