/*
 * Switches the game into editing: activation sets editor lighting and skips the cinematic, while
 * deactivation restores game lighting and clears the selection. OnInit finds and initialises the
 * child "EditModeSelection" component, and on the first activation it is looked up again and
 * handed to the EditModeGUI on the same object.
 */
using UnityEngine;


public class GameMode_Editor : GameMode
{
	bool firstActivateDone = false;

	EditModeSelection editModeSelection;

	EditModeGUI editModeGUI;
	
	public GameMode_Editor():base()
	{
	}
	

	
	public override void OnInit()
	{

		editModeSelection = transform.Find("EditModeSelection").GetComponent<EditModeSelection>();
		if(editModeSelection!=null)
		{
			editModeSelection.Init();
		}
		else
		{
			Debug.Log("Before awake ?");
		}
	}

	public override void OnBeforeLevelUnload()
	{
		editModeSelection.unselectMap();
	}

	public override void OnActivate( bool b_Activate)
	{

		if(b_Activate)
		{
            Game.getInstance().SetLightsSetting(LightsSetting.Editor);
		}
		else
		{
            Game.getInstance().SetLightsSetting(LightsSetting.Game);
		}
		
		if(b_Activate)
		{
			Game.SkipCine();
		}
		
		// Runs once per instance, so later activations reuse the same selection and GUI
		// references.
		if(!firstActivateDone)
		{
			Transform t = transform.Find("EditModeSelection");
			
			editModeSelection = t.GetComponent<EditModeSelection>();
			
			editModeGUI = GetComponent<EditModeGUI>();
			
			
			editModeGUI.setSelection(editModeSelection);
			
			firstActivateDone = true;
		}
		
		if(!b_Activate)
		{
			//deactivate the selection
			editModeSelection.cleanSelection();
		}

	}

}
