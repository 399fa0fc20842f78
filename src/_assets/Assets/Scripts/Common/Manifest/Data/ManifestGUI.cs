using UnityEngine;

public class ManifestGUI : MonoBehaviour
{
	public Rect windowRect;
	private bool mb_Active = true;

	// Verify if a screen space coordinate is inside said ManifestGUI
	public bool Contains(Vector3 v_Pos)
	{
		if (mb_Active)
		{
			v_Pos.y = Screen.height - v_Pos.y;
			if (gameObject.activeSelf && windowRect.Contains(v_Pos)) return true;
		}

		return false;
	}

	public bool IsGUIActive()
	{
		return mb_Active;
	}

	public void SetGUIActive(bool b_Active)
	{
		mb_Active = b_Active;
	}

	public void Start()
	{
		OnStart ();
		
		Game game = Game.getInstance ();
		GameGUI gameGUI = game.getGameGUI ();
		gameGUI.addEditionModeGUI (this);
	}

	public virtual void OnStart()
	{
	}

	public void OnGUI()
	{
		//only when the menu is not active
		if (Game.getInstance().MenuIsActive())
		{
			return;
		}

		OnManifestGUI();
	}
	
	public virtual void OnManifestGUI()
	{
		Debug.Log("OnManifestGUI: To override");
	}
}
