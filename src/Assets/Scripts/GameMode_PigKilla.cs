/*
 * Kills the player each frame once they fall below a set height, and respawns them when a new game
 * loads or once a second has passed since their death.
 */
using UnityEngine;

public class GameMode_PigKilla : GameMode {

	/// <summary>
	/// World-space height; with the default, a player at y = -41 dies.
	/// </summary>
	public float killY = -40.0F;


	public override void OnActivate( bool b_Activate )
	{
    }

	public override void OnBeforeLevelUnload()
	{
	}

	public override void OnAfterLevelLoading( AfterLevelLoadingCallback callbackType )
	{
		if (callbackType == AfterLevelLoadingCallback.NewGame)
		{
			RespawnPlayer();
            Debug.Log("Player respawned by AfterLevelLoading callback " + callbackType);
		}
	}

	public override bool UsesCloudFloorKill()
	{
		return true;
	}

    public override InteractionPlayer GetInteractionPlayer()
    {
        return player as InteractionPlayer;
    }

	public void Update()
	{
		if (player)
		{
			if (player.IsAlive())
			{
				if (player.transform.position.y < killY)
					player.Die();
			}

			// Checked even on the frame Die runs, so respawning waits for the one-second delay
			// from the death time.
			if (!player.IsAlive() && Utils.TimeElapsed(player.GetDeathTime(),1.0f) )
            {
				RespawnPlayer();
            }
		}
	}
}
