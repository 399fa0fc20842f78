/*
 * Draws the level editor's control window, but only while an edit-mode selection is set. Each
 * frame it stacks widgets down a running y offset. Level name and file fields write straight back
 * to the game's current level. Save buttons do not save at once: they store a pending action and a
 * delegate, and later draws show a YES/NO prompt in their place. The "New ..." and "Select ..."
 * buttons show and hide the two helper GUI objects made in OnStart. When a map is selected, the
 * window adds an edition-mode grid that is pushed into the selection, plus a map save prompt.
 */
using UnityEngine;

/// <summary>
/// This class is the GUI to control the mode during edition and the action to do on the current selection.
/// </summary>
public class EditModeGUI : ManifestGUI {

	public EditModeSelection m_EditModeSelection = null;
	
	public GameObject m_CreateNewGUIGao;
	public GameObject m_SelectMapRendererGUIGao;
	public EditionMode m_EditionMode;

	public int i_MaxGUIWidth = 120;

    public Level m_Level;

    public EditModeGUICriticalAction m_CriticalAction;

    public delegate void FileActionDelegate();
    public FileActionDelegate m_Action;


	/// <summary>
	/// Both helpers start hidden. DoMyWindow reads m_CreateNewGUIGao.activeSelf on every draw, so
	/// OnStart must run before the window is first drawn.
	/// </summary>
	public override void OnStart()
	{
		windowRect = new Rect(10, 10, 140, 500);
		
        m_CreateNewGUIGao = new GameObject("CreateNewGUI");
        m_CreateNewGUIGao.AddComponent<CreateNewGUI>();

        m_SelectMapRendererGUIGao = new GameObject("SelectMapGUI");
        m_SelectMapRendererGUIGao.AddComponent<MapSelectorGUI>();
        
        m_CreateNewGUIGao.SetActive(false);
        m_SelectMapRendererGUIGao.SetActive(false);
	}

	public void setSelection( EditModeSelection selection ){
		m_EditModeSelection = selection;
		
		// If this runs before OnStart has created the helper, the selection is only stored here,
		// and the CreateNewGUI component is not given it.
		if ( m_CreateNewGUIGao ){
	        CreateNewGUI createNew = m_CreateNewGUIGao.GetComponent<CreateNewGUI>();
	        createNew.setEditModeSelection( selection );
		}
	}
	
    /*
     * GUI callbacks
     */
	public override void OnManifestGUI()
	{
		// possible button actions
		if( m_EditModeSelection != null ){
			
			// The horizontal position is pinned to 10 on every draw, so whatever x was stored
			// earlier is overwritten.
			windowRect.x = 10;

			GUI.Window( 1, windowRect, DoMyWindow, "Edit Mode");
		}
	}
	
	
    /// <summary>
    /// Nothing runs here. Only the pending slot is filled, and DoMyWindow sees it on later draws
    /// and shows the prompt. Level saves and map saves share this one slot, so starting a new save
    /// replaces any earlier pending one.
    /// </summary>
    public void setCriticalAction( EditModeGUICriticalAction _criticalAction, FileActionDelegate _action ){
        m_CriticalAction = _criticalAction;
        m_Action = _action;
    }

    /// <summary>
    /// YES runs the stored delegate and then clears the slot. NO clears the slot without running
    /// anything. Either way the normal buttons come back on the next draw.
    /// </summary>
    public void displayCriticalActionDialog( int y ){
        if (GUI.Button(new Rect(10, y, 50, 20), "YES"))
        {
            m_Action();
            m_CriticalAction = EditModeGUICriticalAction.None;
        }
        else if (GUI.Button(new Rect(70, y, 50, 20), "NO"))
        {
            m_CriticalAction = EditModeGUICriticalAction.None;
        }
    }

	
	// Make the contents of the window
	public void DoMyWindow (int windowID) {
		
		// The renderer can be null. The map is read only when a renderer exists, so both stay null
		// when nothing is selected.
		MapRenderer selectedMapRenderer = m_EditModeSelection.getSelectedMapRenderer();
        
        Map selectedMap = null;

		if( selectedMapRenderer ){
            selectedMap = selectedMapRenderer.getMap();
		}

		// Widgets start at y = 30, and each one advances this cursor by its height plus a gap. For
		// example, after a label, a field, a label and a field, it reaches 30+20+20+20+25 = 115.
		int i_DoingHeight = 30;
		

        // Game save and level data
		Level currentLoadedLevel = Game.getInstance().getCurrentLevel();
		if ( currentLoadedLevel != null){
            m_Level = currentLoadedLevel;

			GUI.Label(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "Level Name:");
			i_DoingHeight += 20;
			string currentLevelName = m_Level.GetName();
			// TextField returns the current text on every draw. The setter is called only when
			// that text differs from the stored value, so frames with no edits write nothing.
			string result = GUI.TextField(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), currentLevelName);
			if (result != currentLevelName)
			{
				m_Level.SetName(result);
			}
			i_DoingHeight += 20;

			GUI.Label(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "Level File:");
			i_DoingHeight += 20;
			string currentLevelFile = m_Level.GetFileName();
            result = GUI.TextField(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), currentLevelFile);
			if (result != currentLevelFile)
			{
				m_Level.SetFileName(result);
			}
			i_DoingHeight += 25;

            if (m_CriticalAction == EditModeGUICriticalAction.SaveLevelFile)
            {
                GUI.Label(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "SAVE LEVEL?");
                i_DoingHeight += 25;
                displayCriticalActionDialog(i_DoingHeight);
            }
            else if (m_CriticalAction == EditModeGUICriticalAction.SaveBinLevel)
            {
                GUI.Label(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "SAVE BIN LVL?");
                i_DoingHeight += 25;
                displayCriticalActionDialog(i_DoingHeight);
            }
            else
            {
                if (GUI.Button(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "Save Level"))
                {
                    // The method group binds to this level instance now. If the current level
                    // changes before YES is pressed, the earlier level's method is the one that
                    // runs.
                    setCriticalAction(EditModeGUICriticalAction.SaveLevelFile, m_Level.CommonSerialize);
                }

                i_DoingHeight += 25;

                if (GUI.Button(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "Save Bin Level"))
                {
                    setCriticalAction(EditModeGUICriticalAction.SaveBinLevel, m_Level.SaveBin);
                }
            }
		}

		// This gap separates the level section from the object tools, and it is added even when no
		// level is loaded.
		i_DoingHeight += 40;
		
		// Create new Renderers
		if( m_CreateNewGUIGao.activeSelf ){
			// Stop Creation
			if(GUI.Button(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "End Obj. Create")){
				m_CreateNewGUIGao.SetActive( false );
			}
        } else {
			// Create New
			if(GUI.Button(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "New ...")){
				m_CreateNewGUIGao.SetActive( true );
            }
		}
		i_DoingHeight += 25;
		
		
		// Select New Map Renderer
		if(GUI.Button(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "Select ...")){
			// The same button toggles the selector helper. One click shows it, and the next click
			// hides it.
			if ( m_SelectMapRendererGUIGao.activeSelf ){
				m_SelectMapRendererGUIGao.SetActive( false );
			} else {
				m_SelectMapRendererGUIGao.SetActive( true );
			}
		}
		i_DoingHeight += 25;
		
		
		if(selectedMapRenderer != null && selectedMap != null )
		{
			// Display name
            if (selectedMap != null)
            {
                GUI.Label(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 50), "Selected Map:\n" + selectedMapRenderer.fileName);
            }
			i_DoingHeight += 50;
			
			
	        // Choose Edition Mode
	        string[] modeNames = new string[3] { "Select Face", "Edit Map", "Edit Map Renderer" };
	        // Maps the current mode to a grid row. For example, EditMesh gives row 1. A mode not
	        // listed leaves the index at 0.
	        int index = 0;
	        switch (m_EditionMode)
	        {
	            case EditionMode.SelectFace:
	                index = 0;
	                break;
                case EditionMode.EditMesh:
                    index = 1;
                    break;
	            case EditionMode.EditMapRenderer:
	                index = 2;
	                break;
	        }
	
	        int newMode = GUI.SelectionGrid(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 75), index, modeNames, 1);
	        // The chosen row index is cast straight to EditionMode. setMode is called only when
	        // that value differs, so the selection is not reset on every draw.
	        if (m_EditionMode != (EditionMode)newMode)
	        {
	            m_EditionMode = (EditionMode)newMode;
                m_EditModeSelection.setMode( m_EditionMode );
	        }
	        // The grid is 75 px tall, so this adds a 15 px gap after it.
	        i_DoingHeight += 90;
			
			// Selected Map file
			GUI.Label(new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20), "Map File:");
			i_DoingHeight += 25;
			
			Rect loadRect = new Rect(10, i_DoingHeight, i_MaxGUIWidth, 20);
            if (m_CriticalAction == EditModeGUICriticalAction.SaveFile)
            {
                GUI.Label(loadRect, "SAVE ?");
                i_DoingHeight += 25;
                displayCriticalActionDialog(i_DoingHeight);
            }
            else if (m_CriticalAction == EditModeGUICriticalAction.LoadFile)
            {
                GUI.Label(loadRect, "LOAD ?");
                i_DoingHeight += 25;
                displayCriticalActionDialog(i_DoingHeight);
            }
            else
            {
                if (GUI.Button(loadRect, "Save To Disk"))
                {
                    // This binds to the renderer selected now, so a later change of selection does
                    // not change which renderer is saved on YES.
                    setCriticalAction(EditModeGUICriticalAction.SaveFile, selectedMapRenderer.SaveMapDataToDisk);
                }
            }
		}
		else
		{
			// Reached when there is no renderer, or when the renderer returns no map.
			GUI.Label(new Rect(10, i_DoingHeight, 100, 50), "No map selected");
		}
		
		// Make the window draggable
		GUI.DragWindow(new Rect(0, 0, 10000, 10000));
	}
}
