using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// This class is a GUI that allows you to change modes during gameplay.
/// It currently lists the modes and allows you to click on one, or hit the numbers 1-10 to switch to the different modes
/// The numbers are the selection index + 1, so pressing 1 will switch to GameModes[0]
/// </summary>

public class GameGUI : ManifestGUI {
	private Game game;
	
	// Use this for initialization
	public override void OnStart () {
		game = Game.getInstance();
		
		SetGUIActive(false);
		windowRect = new Rect(200, 200, 300,65);
	}
	
	
	// Draw the Buttons to change the GameMode
	public override void OnManifestGUI()
	{		
		if( IsGUIActive() ){
			int iCount = game.ma_GameMode.Length;
			windowRect.height = iCount * 25 + 20; //update every GUI call to resize the box
			windowRect = GUI.Window(0, windowRect, DoMyWindow, "Game Mode");
		}
	}
	
	public bool shortCutKeyDown( int i ){
		KeyCode keyK = KeyCode.Alpha1;
		switch( i ){
		case 1:
			keyK = KeyCode.Alpha1; break;
		case 2:
			keyK = KeyCode.Alpha2; break;
		case 3:
			keyK = KeyCode.Alpha3; break;
		case 4:
			keyK = KeyCode.Alpha4; break;
		case 5:
			keyK = KeyCode.Alpha5; break;
		case 6:
			keyK = KeyCode.Alpha6; break;
		case 7:
			keyK = KeyCode.Alpha7; break;
		case 8:
			keyK = KeyCode.Alpha8; break;
		case 9:
			keyK = KeyCode.Alpha9; break;
		case 10:
			keyK = KeyCode.Alpha0; break;
		}
		
		return Input.GetKeyDown( keyK );
	}
	
	// Make the contents of the window
	public void DoMyWindow (int windowID) {
		
		int iCount = game.ma_GameMode.Length;
		for( int i=0; i<iCount; i++ ){
			GameMode oMode = game.ma_GameMode[i];
			
			// SKIP modes that are null
			if( oMode == null ){ continue; }
			
			GameObject oGO = oMode.gameObject;
			
			// draw a label with the current mode or a button
			Rect modeRect = new Rect(10, 20 + i*25, 280,20);
			if( oGO == game.getMode() ){
				GUI.Label(modeRect, oGO.name );
			} else {
				string name = (i+1) + ":" + oGO.name;
				if ( GUI.Button(modeRect, name)){
					game.SetMode( oMode );
					SetGUIActive( false );
				}
			}
		}
		
		// Make the window draggable
		GUI.DragWindow(new Rect(0, 0, 10000, 10000));
	}
	
	// Update the player's mode when they press a number
	public void Update () {
		// SKIP updates if the GUI isn't active
		if( !IsGUIActive() ){ return; }
		
		int iCount = game.ma_GameMode.Length;
		for( int i=0; i<iCount; i++ ){
			GameMode oMode = game.ma_GameMode[i];
			
			// SKIP modes that are null
			if( oMode == null ){ continue; }
			
			GameObject oGO = oMode.gameObject;
			// the key down call so the input only goes through once
			if( oGO && oMode != game.getMode() && shortCutKeyDown(i+1) ){		
				game.SetMode(oMode);
				SetGUIActive( false );
			}
		}
	}
	
	
	
	/*
	 * EDIT MODE Functions
	 */
	
	private ArrayList m_EditionModeGUI;
	
	public bool GUIHasFocus(){
		int length = 0;
		if ( m_EditionModeGUI != null ){
			length = m_EditionModeGUI.Count;
		}
		
		for( int i=0; i<length; i++ ){
			ManifestGUI gui = m_EditionModeGUI[i] as ManifestGUI;
			if ( gui && gui.Contains( Input.mousePosition ) ){
				return true;
			}
		}
		
		return false;
	}
	
	public void addEditionModeGUI( ManifestGUI _gui ){
		if ( m_EditionModeGUI == null ){
			m_EditionModeGUI = new ArrayList();
		}
		
		m_EditionModeGUI.Add( _gui );
	}
	
	
}
