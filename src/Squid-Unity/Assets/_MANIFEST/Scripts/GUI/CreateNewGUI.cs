/*
 * Draws a draggable window that creates either a new map or a map renderer loaded from a file. The
 * mi_CurOption field decides what DoMyWindow draws: the two choice buttons while it is None,
 * otherwise the form for that option. Each form's Create button sets the option back to None, so
 * the next draw shows the choices again. Both flows create a LevelObject, attach a MapRenderer to
 * it and, if setEditModeSelection supplied a selection, select the new renderer.
 */
using UnityEngine;

public class CreateNewGUI : ManifestGUI
{
    public string str_MapName = "NewMap_00";
    public string str_AtlasKey = "TA.GEO";
    public string str_FileName = "PackageName:Map:MapName";

    /// <summary>
    /// Sets both the window title and which form DoMyWindow draws; None means the choice buttons
    /// are shown.
    /// </summary>
    CreateNewGUIOption mi_CurOption;

    EditModeSelection m_EditModeSelection;

    public override void OnStart()
    {
        windowRect = new Rect(220, 100, 350, 170);
    }

    /// <summary>
    /// Reset each time the component is enabled, so reopening the window starts at the choice
    /// buttons rather than a half-filled form.
    /// </summary>
    public void OnEnable ()
    {
        mi_CurOption = CreateNewGUIOption.None;
    }

    /// <summary>
    /// If this is never called, new renderers are still created but not selected.
    /// </summary>
    public void setEditModeSelection( EditModeSelection selection ){
        m_EditModeSelection = selection;
    }

    public override void OnManifestGUI()
    {
        string title = "Create New ";
        // For example, Map gives "Create New Map" and None falls to the default "Create New ...".
        switch (mi_CurOption)
        {
            case CreateNewGUIOption.Map:
                title += "Map";
                break;

            case CreateNewGUIOption.TextureAtlas:
                title += " TA";
                break;

            case CreateNewGUIOption.MapRenderer:
                title += "MR";
                break;

            default:
                title += "...";
                break;
        }

        // GUI.Window returns the rect after any drag, so assigning it back keeps the window where
        // the user left it.
        windowRect = GUI.Window(3, windowRect, DoMyWindow, title);
    }

    public void DoMyWindow(int windowID)
    {
        // Rows start at y=30, below the title bar, and step by 30, so the second button sits at
        // y=60.
        int yInitValue = 30;

        // Chose what to do
        if (mi_CurOption == CreateNewGUIOption.None)
        {
            if (GUI.Button(new Rect(10, yInitValue, 100, 20), "New Map"))
            {
                mi_CurOption = CreateNewGUIOption.Map;
            }

            yInitValue += 30;

            if (GUI.Button(new Rect(10, yInitValue, 100, 20), "New Map Rend."))
            {
                mi_CurOption = CreateNewGUIOption.MapRenderer;
            }
        }
        else
        {
            // Dispatch
            switch (mi_CurOption)
            {
                case CreateNewGUIOption.Map:
                    DoNewMapGUI();
                    break;

                case CreateNewGUIOption.TextureAtlas:
                    break;

                case CreateNewGUIOption.MapRenderer:
                    DoNewMapRendererGUI();
                    break;
            }
        }

        // Make the window draggable
        GUI.DragWindow(new Rect(0, 0, 10000, 10000));
    }

    public void DoNewMapGUI()
    {
        int yInitValue = 30;
        GUI.Label(new Rect(10, yInitValue, 100, 20), "Map Name:");
        yInitValue += 25;

        str_MapName = GUI.TextField(new Rect(10, yInitValue, 300, 20), str_MapName);
        yInitValue += 25;

        GUI.Label(new Rect(10, yInitValue, 100, 20), "Atlas Key:");
        yInitValue += 25;

        str_AtlasKey = GUI.TextField(new Rect(10, yInitValue, 300, 20), str_AtlasKey);
        yInitValue += 30;

        // Create New Map
        if (GUI.Button(new Rect(10, yInitValue, 100, 20), "Create!"))
        {
            // Set before creating anything, so the next frame shows the choice buttons again.
            mi_CurOption = CreateNewGUIOption.None;

            LevelObject oLevelObject = LevelObject.Factory_CreateLO("temp name");

            GameObject oGO = oLevelObject.gameObject;

            if (oGO != null)
            {
                // The same empty accessor registers the atlas occurrence and binds the map to the
                // renderer, so both calls refer to the same entry.
                string str_Accessor = string.Empty;

                // create the map
                Map oMap = new Map(str_MapName);
                oMap.addOccurence(str_Accessor, str_AtlasKey);

                // create the map renderer
				MapRenderer oMRend = MapRenderer.Factory_AddMapRenderer(oLevelObject, true, true);
                oMRend.setMap(oMap, str_Accessor);
                // The typed map name is also used as the renderer's file name.
                oMRend.SetFileName(str_MapName);
				oMRend.SetDefaultGaoName();
								
				// select the new map renderer
				if ( m_EditModeSelection ){
					m_EditModeSelection.select( oMRend );
				}
            }
            else
            {
                Debug.Log("Map Creation failed, maybe Texture Atlas does not exist ?");
            }
        }
    }

    public void DoNewMapRendererGUI()
    {
        int yInitValue = 30;
        GUI.Label(new Rect(10, yInitValue, 100, 20), "Map File To Load:");
        yInitValue += 20;

        str_FileName = GUI.TextField(new Rect(10, yInitValue, 300, 20), str_FileName);
        // The larger step leaves a gap between the text field and the button.
        yInitValue += 40;

        // Create New Map Renderer
        if (GUI.Button(new Rect(10, yInitValue, 100, 20), "Create!"))
        {
            mi_CurOption = CreateNewGUIOption.None;

            LevelObject oLevelObject = LevelObject.Factory_CreateLO("temp name");

            GameObject oGO = oLevelObject.gameObject;
            if (oGO != null)
            {
				// Unlike the new-map flow, no Map is built here: the renderer gets its map from
				// the file named in str_FileName.
				MapRenderer oMRend = MapRenderer.Factory_FromMap(oLevelObject, str_FileName); // the level object is created. Add the map renderer
				oMRend.SetDefaultGaoName();
				
				// select the new map renderer
				if ( m_EditModeSelection ){
					m_EditModeSelection.select( oMRend );
				}
            }
            else
            {
                Debug.Log("Map Creation failed, template object not found.");
            }
        }
    }
}
