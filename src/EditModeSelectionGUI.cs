/*
 * Draws the map editor's window of options for the selection and turns button, toggle and text
 * edits into calls on the EditModeSelection controller, its selected Map and MapRenderer, and the
 * editor player. OnManifestGUI runs each GUI pass and picks one of three window callbacks from the
 * edition mode, then draws a grid scale and shift multiplier readout along the bottom of the
 * screen. The face selection window is split into tabs, and the tab drawers share the layout
 * cursor fields x, y, w and h, which each drawer moves down as it places rows. Numeric fields use
 * a two-step flow: MakeEditableValue turns a clicked value into a text field, and the editor
 * player's Enter handling or a later field selection calls ValidateTextField to apply it. Lists
 * are paged by calling PaginationConfiguration, then PaginationHeader, then PaginationFooter.
 */
using System;

using System.IO;

using System.Collections;

using UnityEngine;

/// <summary>
/// The window rectangle and the OnManifestGUI hook come from ManifestGUI; this class only fills
/// them in.
/// </summary>
public class EditModeSelectionGUI : ManifestGUI
{
	//This is the public selection controller
	public EditModeSelection selection;

	//Menu
	int m_TabMenu;

	//GUI stuff
	const int c_InnerBorder = 10;
	const int c_LineHeight = 20;
	const int c_LineOffset = 15;
	const int c_TabWidth = 10;
	const int c_XMin = 10;
	/// <summary>
	/// First row below the window title, 10 + 15 = 25 pixels from the top.
	/// </summary>
	const int c_YMin = ( c_TabWidth + 15 );
	const int c_InnerWidth = 300;
	/// <summary>
	/// Content width used by ResetPos and OnManifestGUI to place the window against the right
	/// screen edge.
	/// </summary>
	int windowWidth = c_InnerWidth;

	/// <summary>
	/// Shared layout cursor. DrawFaceSelectedGUIOptions resets it each pass, and the tab drawers
	/// advance y and sometimes change w, which then stays changed until the next reset.
	/// </summary>
	int x = c_XMin;
	int y = c_YMin;
	int w = c_InnerWidth;
	int h = c_LineHeight;

	//faceselect
	bool mb_FrontVisible = false;
	bool mb_BackVisible = false;
	bool mb_HFlip = false;
	bool mb_VFlip = false;
	/// <summary>
	/// Flip state of the first selected face, compared with the flip built from the two toggles to
	/// tell when to apply a new flip.
	/// </summary>
	TextureFlip m_TextureFlip;
	TextureRotate mi_Rotate;

	//extrusion
	bool mb_Extrusion_KeepOldFace = false;
	bool mb_Extrusion_InvertFaces = false;
	float mf_Extrusion_Distance = 4.0f;
	float mf_Extrusion_Step = 2.0f;
	bool mb_Extrusion_CreateWalls = true;

	//magic wand
	bool mb_MagicWand_IsContiguous = false;

	//editor SelectionStuff
	public int mi_Occurence_EditRank = -1;
	//string previous edit string, if cancel is pressed, we reset
	public string ms_Occurence_EditKey = string.Empty;
	public string ms_Occurence_EditTA = string.Empty;
	/// <summary>
	/// True while the occurence form is open; with m_Occurence_Edit null it means the form adds a
	/// new entry, otherwise it edits m_Occurence_Edit.
	/// </summary>
	public bool mb_Occurence_EditMode = false;
	public bool mb_EditRelatedMR = true;
	public string ms_GizmoXPos = "0";
	public string ms_GizmoZPos = "0";
	public string ms_GizmoYPos = "0";
	public string ms_GridScale = "0";
	public string ms_GridStepHeight = "0";
	/// <summary>
	/// Text typed into the currently edited numeric field; parsed by ValidateTextField.
	/// </summary>
	public string ms_TextField = string.Empty;

	/// <summary>
	/// Renderer and map of the selection, cached by DrawFaceSelectedGUIOptions at the start of each
	/// pass for the tab drawers.
	/// </summary>
	MapRenderer m_CurrentMapRenderer;
	Map m_CurrentMap;
	public MapOccurence m_Occurence_Edit;
	/// <summary>
	/// Map that the occurence form was opened on; if the selected map differs, the Occurences tab
	/// cancels the form.
	/// </summary>
	public Map m_Occurence_MapEdit;
	//------------------------------
	bool m_MROccurenceEdit = false;
	string m_MROccurenceNewKey;
	MapRenderer m_MROccurenceEdit_MR;
	//------------------------------

	int mi_Pagination_CurrentPage = 0;
	int mi_Pagination_ItemCount = 0;
	int mi_Pagination_ItemPerPage = 2;

	/// <summary>
	/// Results of PaginationComputeState, read by the header and by the list loops.
	/// </summary>
	int mi_Pagination_Computed_PageCount = 0;
	int mi_Pagination_Computed_StartItemRank = 0;

	// Faces to text edit tmp variables
	public FaceCreation_TextEdit mi_TextEdit = FaceCreation_TextEdit.None;

	//Gets the position of the upper corner of the window
	public void ResetPos()
	{
		// Rebuilds the rectangle, then sets it from the screen; with a 1920 pixel screen x = 1920
		// - 300 - 30 = 1590 and width = 10 + 300 + 10 = 320.
		windowRect = new Rect( c_XMin, 10, 100, 100 );

		// Keeps a 30 pixel gap between the window's right side and the screen edge.
		windowRect.x = Screen.width - windowWidth - ( c_InnerBorder + 20 );
		windowRect.width = c_InnerBorder + windowWidth + c_InnerBorder;
		windowRect.height = 500;
	}

	//MAIN DRAW FUNCTION ****************************************************************

	public override void OnManifestGUI()
	{
		//Handle the case where the windows is resized as the textures are changed
		windowRect.x = Screen.width - windowWidth - ( c_InnerBorder + 20 );

		//Get selector script
		if( selection == null )
		{
			selection = GetComponent<EditModeSelection>();
		}
		
		// Only one of the three windows is drawn per pass, and they share window id 2, chosen by
		// the selection's current mode and only when a MapRenderer is selected.
		if( selection )
		{
			//our current mode
			EditionMode eMode = selection.getMode();
			
			//Begin to draw the ui, Beginwindow is a Group mate
			if( selection.getSelectedMapRenderer() )
			{
				if( eMode == EditionMode.SelectFace )
				{
					GUI.Window( 2, windowRect, DrawFaceSelectedGUIOptions, "Face Selected" );
				}
				else if( eMode == EditionMode.EditMesh )
				{
					GUI.Window( 2, windowRect, DrawFaceCreationGUIOptions, "Face Creation" );
				}
				else if( eMode == EditionMode.EditMapRenderer )
				{
					GUI.Window( 2, windowRect, DrawMapRendererGUIOptions, "Map Renderer Edition" );
				}
			}
		}
		
		EditModePlayer editModePlayer = getEditModePlayer();
		// While the player waits for a text field to be validated, Return or the keypad Enter key
		// triggers its validation, which reaches the callback registered in SelectTextEditField.
		if( editModePlayer.expectsValidation() )
		{
			if( ( Event.current.keyCode == KeyCode.Return ) || ( Event.current.keyCode == KeyCode.KeypadEnter ) )
			{
				editModePlayer.onTextFieldValidation();
			}
		}
		
		
		//Draw gizmo info a bit lower on the screen
		int nbLine = 3;
		float guiWidth = 200.0f;
		float guiHeight = 20;
		float xOffset = 0.0f;
		
		// Three 20 pixel rows placed at the bottom left, starting 60 pixels above the screen's
		// lower edge.
		float gizmoY = Screen.height - nbLine * guiHeight;
		// X and Z both take the grid scale and Y the step height, then all three are multiplied by
		// the current shift multiplier to show the step actually applied to moves.
		Vector3 GridScaleV3 = Vector3.zero;
		GridScaleV3.x = selection.faceCreationOption_getGridScale();
		GridScaleV3.z = GridScaleV3.x;
		GridScaleV3.y = selection.faceCreationOption_GetStepHeight();
		
		GridScaleV3 = selection.faceCreationOption_multiplyMoveByShiftMultiplier( GridScaleV3 );
		GUI.Label( new Rect( xOffset, gizmoY, guiWidth, guiHeight ), "Current Scale : " + GridScaleV3 );
		
		gizmoY += guiHeight;
		GUI.Label( new Rect( xOffset, gizmoY, guiWidth, guiHeight ), "Shift Multiplier (Scroll+Shift to change)" );
		
		gizmoY += guiHeight;
		float sliderX = xOffset;
		int nbSliderSlot = selection.faceCreationOption_getGridShiftMultiplierSlotCount();
		int sliderSelected = selection.faceCreationOption_getGridShiftMultiplierSlot();
		int sliderGuiWidth = 30;
		
		// Draws each multiplier slot in a 30 pixel cell; the active slot is wrapped in brackets.
		for( int i = 0; i < nbSliderSlot; i++ )
		{
			float shiftMultiplier = selection.faceCreationOption_getGridShiftMultiplierSlotValue(i);
			if( sliderSelected == i )
			{
				GUI.Label( new Rect( sliderX, gizmoY, sliderGuiWidth, guiHeight ), "[" + shiftMultiplier + "]" );
			}
			else
			{
				GUI.Label( new Rect( sliderX, gizmoY, sliderGuiWidth, guiHeight ), shiftMultiplier.ToString() );
			}
			
			sliderX += sliderGuiWidth;
		}
		
		gizmoY += guiHeight;
	}

	/// <summary>
	/// Stores the total item count and page size; must be called before PaginationComputeState
	/// because that method overwrites mi_Pagination_ItemCount with the count for the current page.
	/// </summary>
	public void PaginationConfiguration( int i_TotalItemCount, int i_ItemPerPage )
	{
		mi_Pagination_ItemCount = i_TotalItemCount;
		mi_Pagination_ItemPerPage = i_ItemPerPage;
	}

	/// <summary>
	/// Works out page count, clamps the current page and finds the first item and item count of
	/// that page. Example with 7 items and 3 per page: rest 1, full pages 2, page count 3; on page
	/// 2 the count becomes 1 and the start rank 6, and on page 0 the count is 3 and the start 0.
	/// </summary>
	public void PaginationComputeState()
	{
		int restItemCount = 0;
		int fullPageCount = 0;
		// With no items both stay 0, giving zero pages and page 0.
		if( mi_Pagination_ItemCount > 0 )
		{
			restItemCount = mi_Pagination_ItemCount % mi_Pagination_ItemPerPage;
			fullPageCount = mi_Pagination_ItemCount / mi_Pagination_ItemPerPage;
		}

		mi_Pagination_Computed_PageCount = fullPageCount;
		// A partial last page adds one page to the count.
		if( restItemCount > 0 )
		{
			mi_Pagination_Computed_PageCount++;
		}

		// Clamping here corrects a page number pushed out of range by the footer buttons or by a
		// shorter list.
		if( ( mi_Pagination_Computed_PageCount == 0 ) || ( mi_Pagination_CurrentPage < 0 ) )
		{
			mi_Pagination_CurrentPage = 0;
		}
		else if( mi_Pagination_CurrentPage >= mi_Pagination_Computed_PageCount )
		{
			mi_Pagination_CurrentPage = mi_Pagination_Computed_PageCount - 1;
		}

		// From here mi_Pagination_ItemCount holds the number of items on the current page rather
		// than the total.
		if( mi_Pagination_ItemCount > 0 )
		{
			if( mi_Pagination_CurrentPage < fullPageCount )
			{
				mi_Pagination_ItemCount = mi_Pagination_ItemPerPage;
			}
			else if( mi_Pagination_CurrentPage == fullPageCount )
			{
				mi_Pagination_ItemCount = restItemCount;
			}
			else
			{
				Debug.LogError( "how did you end up here" );
			}
		}

		// Start rank is the number of items on all earlier pages.
		if( mi_Pagination_CurrentPage > 0 )
		{
			mi_Pagination_Computed_StartItemRank = mi_Pagination_CurrentPage * mi_Pagination_ItemPerPage;
		}
		else
		{
			mi_Pagination_Computed_StartItemRank = 0;
		}
	}

	/// <summary>
	/// Computes paging state then draws the page and item range; callers read the computed start
	/// rank and count after this call.
	/// </summary>
	public void PaginationHeader()
	{
		PaginationComputeState();
		// Pages are shown counting from 1.
		int indexForDisplay = mi_Pagination_CurrentPage + 1;
		GUI.Label( new Rect( x, y, windowWidth, h ), "Current Page " + indexForDisplay + "/" + mi_Pagination_Computed_PageCount );
		y += c_LineHeight;


		// The range end is start plus the count on this page, for example "Item 6 to 7" for the
		// last page of 7 items at 3 per page.
		GUI.Label( new Rect( x, y, windowWidth, h ), "Item " + mi_Pagination_Computed_StartItemRank + " to " + ( mi_Pagination_Computed_StartItemRank + mi_Pagination_ItemCount ) );
		y += c_LineHeight;
	}

	/// <summary>
	/// Draws previous and next buttons side by side, each 140 pixels wide with a 10 pixel gap,
	/// hiding the one that would leave the page range.
	/// </summary>
	public void PaginationFooter()//by convention pagination is ordered on an horizontal line
	{
		float offsetWidth = 10;
		float buttonWidth = 150 - offsetWidth;

		if( mi_Pagination_CurrentPage != 0 )
		{
			if( GUI.Button( new Rect( x, y, buttonWidth, h ), "<" ) )
			{
				// The changed page takes effect on the next pass, when PaginationComputeState
				// clamps it.
				mi_Pagination_CurrentPage--;
			}
		}

		if( mi_Pagination_CurrentPage < ( mi_Pagination_Computed_PageCount - 1 ) )
		{
			if( GUI.Button( new Rect( ( x + buttonWidth + offsetWidth ), y, buttonWidth, h ), ">" ) )
			{
				mi_Pagination_CurrentPage++;
			}
		}
		y += c_LineHeight;
	}

	/// <summary>
	/// Loads the visibility and flip toggle values from the first selected face only; other
	/// selected faces do not affect what the toggles show.
	/// </summary>
	public void updateToggles()
	{
		int nbFacesSelected = selection.getFaceSelectionLength();
		if( nbFacesSelected > 0 )
		{
			FaceSelection fSelect = selection.getFaceSelection( 0 );

			RenderInfo rInfo = fSelect.face.getRenderInfo();
			// Side 0 is the front and side 1 the back in visibleFrom.
			mb_FrontVisible = rInfo.visibleFrom( 0 );
			mb_BackVisible = rInfo.visibleFrom( 1 );

			// Flip is read for side 0 and split into the horizontal and vertical toggles, with
			// HVFlip setting both.
			m_TextureFlip = rInfo.getTextureFlip( 0 );

			mb_HFlip = m_TextureFlip == TextureFlip.HFlip || m_TextureFlip == TextureFlip.HVFlip;
			mb_VFlip = m_TextureFlip == TextureFlip.VFlip || m_TextureFlip == TextureFlip.HVFlip;
		}
	}

	/// <summary>
	/// Returns the texture id of the first selected face on its selected side, preferring the front
	/// when it is selected, or 0 when nothing is selected.
	/// </summary>
	public int getCurrentTextureId()
	{
		int nbFacesSelected = selection.getFaceSelectionLength();
		if( nbFacesSelected > 0 )
		{
			FaceSelection fSelect = selection.getFaceSelection( 0 );
			int sel = 1;//default is backface

			if( fSelect.GetSideSelected( 0 ) )
			{
				sel = 0;//frontface
			}

			RenderInfo rInfo = fSelect.face.getRenderInfo();

			return rInfo.getTextureId( sel );
		}

		return 0;
	}

	/// <summary>
	/// Draws the map's animation slot keys with controls to rename, assign, select, add and remove
	/// slots, and returns the y below the last row so the caller can keep laying out.
	/// </summary>
	public int DrawMapFaceAnimSlotEditionGUI( int x, int y, int w, int h )
	{
		int buttonWidth = 50;
		int border = 5;
		// Leaves room for two 50 pixel buttons with 5 pixel gaps; with w = 300 the text field is
		// 300 - 110 = 190 pixels wide.
		int textFieldWidth = w - ( 2 * ( buttonWidth + border ) );

		if( m_CurrentMap != null )
		{
			int nbValue = m_CurrentMap.getFaceAnimSlotKeyCount();

			if( GUI.Button( new Rect( x, y, w, h ), "Clean Slot Info For Selected Faces" ) )
			{
				// Slot -1 clears the animation slot of the selected faces.
				selection.faceSelectionSetAnimSlot( - 1 );
			}
			y += c_LineHeight;
			for( int i = 0; i < nbValue; i++ )
			{
				string currentValue = m_CurrentMap.getFaceAnimSlotKey( i );
				string result = GUI.TextField( new Rect( x, y, textFieldWidth, h ), currentValue );

				// Writes a key back only when the typed text differs, so unchanged rows do not
				// call setFaceAnimSlotKey every frame.
				if( ( result != null ) && ( !( result.Equals( currentValue ) ) ) )
				{
					m_CurrentMap.setFaceAnimSlotKey( i, result );
				}

				if( GUI.Button( new Rect( x + textFieldWidth + border, y, buttonWidth, h ), "To Sel" ) )
				{
					//Assign selection to this slot
					selection.faceSelectionSetAnimSlot( i );
				}

				if( GUI.Button( new Rect( x + textFieldWidth + border + buttonWidth + border, y, buttonWidth, h ), "Sel All" ) )
				{
					//Select All Face in the map
					selection.selectAllFacesWithAnimSlot( i );
				}

				y += c_LineHeight;
			}

			// Removing is offered only when at least one slot exists; pop removes the last key.
			if( ( nbValue > 0 ) && ( GUI.Button( new Rect( x, y, 100, h ), "- 1" ) ) )
			{
				m_CurrentMap.popFaceAnimSlotKey();
			}

			if( GUI.Button( new Rect( x + 125, y, 100, h ), "+ 1" ) )
			{
				// New slots start with an empty key and are named through their text field.
				m_CurrentMap.pushFaceAnimSlotKey( string.Empty );
			}
			y += c_LineHeight;
		}

		return y;
	}
	
	/// <summary>
	/// Replaces the selection with every face lying on the planes of the currently selected sides.
	/// Planes are collected first because cleanSelection empties the selection being read.
	/// </summary>
	public void SelectPlaneForAllSelected()
	{
		int nbFacesSelected = selection.getFaceSelectionLength();

		ArrayList planes = new ArrayList();
		for( int i = 0; i < nbFacesSelected; i++ )
		{
			FaceSelection fSelect = selection.getFaceSelection( i );

			for( int j = 0; j < 2; j++ )
			{
				// Only selected sides contribute their plane, so a face selected from the back
				// adds its back plane.
				if( fSelect.GetSideSelected( j ) )
				{
					Vector4 plane = fSelect.face.getPlane( j );

					int nbExistingPlane = planes.Count;
					bool similarPlaneFound = false;
					// Linear search that stops at the first match; Utils.PlaneEquals decides which
					// planes count as the same, so each distinct plane is selected once.
					for( int k = 0; ( k < nbExistingPlane ) && ( !( similarPlaneFound ) ); k++ )
					{
						if( Utils.PlaneEquals( plane, ( Vector4 ) planes[ k ] ) )
						{
							similarPlaneFound = true;
						}
					}

					if( !( similarPlaneFound ) )
					{
						planes.Add( plane );
					}
				}
			}
		}

		selection.cleanSelection();
		int nbPlane = planes.Count;
		for( int index = 0; index < nbPlane; index++ )
		{
			selection.selectPlane( ( Vector4 ) planes[ index ] );
		}
	}
	
	/// <summary>
	/// Lists the map's import logs three per page with buttons to select or reimport each import,
	/// and returns the new y.
	/// </summary>
	public int DrawImportLogGUI()
	{
		float importWidth = windowWidth - c_LineHeight;

		int nbImportLog = m_CurrentMap.getImportLogCount();
		if( nbImportLog == 0 )
		{
			GUI.Label( new Rect( x, y, w, h ), "This Map Has No Import Log" );
		}
		else
		{
			GUI.Label( new Rect( x, y, w, h ), "This Map Has " + nbImportLog + " Import Logs" );
		}
		y += c_LineHeight;

		PaginationConfiguration( nbImportLog, 3 );
		PaginationHeader();
		// Loop bounds come from PaginationHeader, which must run first.
		int rankMax = mi_Pagination_Computed_StartItemRank + mi_Pagination_ItemCount;
		for( int i = mi_Pagination_Computed_StartItemRank; i < rankMax; i++ )
		{
			MapImportLog mil = m_CurrentMap.getImportLog( i );
			if( mil != null )
			{
				string name = mil.GetMapFileName();
				Vector3 symetryModifier = mil.GetSymetryModifier();
				bool flipNormals = mil.GetFlipNormals();
				string date = mil.GetDate();
				int tag = mil.GetTag();

				GUI.Label( new Rect( x, y, importWidth, h ), "Import Log " + i );
				y += c_LineHeight;
				GUI.Label( new Rect( x, y, importWidth, h ), "Map: " + name );
				y += c_LineHeight;
				GUI.Label( new Rect( x, y, importWidth, h ), "Symetry: " + symetryModifier );
				y += c_LineHeight;
				GUI.Label( new Rect( x, y, importWidth, h ), "Flip Normals: " + flipNormals );
				y += c_LineHeight;
				GUI.Label( new Rect( x, y, importWidth, h ), "Date: " + date );
				y += c_LineHeight;
				if( GUI.Button( new Rect( x, y, w / 2, h ), "Select Imported Faces" ) )
				{
					selection.cleanSelection();
					// Faces from one import share its tag, so selecting by tag picks exactly that
					// import's faces.
					selection.selectImportTag( tag );
				}
				if( GUI.Button( new Rect( x + w / 2 + 5, y, w / 2 - 5, h ), "Reimport" ) )
				{
					// Loads the source map again by the name stored in the log.
					Map subMap = FileIOManager.LoadAssetResource< Map >( name );

					if( subMap != null )
					{
						subMap.AfterLoadingSetup( name );

						// Faces carrying the old tag are selected and deleted before ImportInto
						// adds the reloaded faces under the same tag, so a later reimport can find
						// them again.
						selection.cleanSelection();
						selection.selectImportTag( tag );
						selection.faceSelectionDelete();
						subMap.ImportInto( m_CurrentMap, Vector3.zero, symetryModifier, flipNormals, true, tag );
						// Stamps the log with the local time of this reimport.
						mil.SetDate( DateTime.Now.ToString() );
					}
					else
					{
						Debug.Log( "Map Import Reimport Failed, Map Not Found : " + name );
					}
				}
			}
		}
		PaginationFooter();

		return y;
	}
	
	/// <summary>
	/// Edit tab: selection helpers, visibility, texture id, rotation, deletion and flip for the
	/// whole selection, shown from the state of the first selected face.
	/// </summary>
	public void DrawFaceSelectedGUIOptions_Edit( int windowID )
	{
		bool changed = false;

		int nbFacesSelected = selection.getFaceSelectionLength();
		// Picks the plural label for more than one face; zero uses the singular form.
		if( nbFacesSelected > 1 )
		{
			GUI.Label( new Rect( x, y, w, h ), nbFacesSelected + " faces selected" );
		}
		else
		{
			GUI.Label( new Rect( x, y, w, h ), nbFacesSelected + " face selected" );
		}
		y += c_LineHeight;

		if( nbFacesSelected > 0 )
		{
			if( GUI.Button( new Rect( x, y, w, h ), "Select Planes" ) )
			{
				SelectPlaneForAllSelected();
			}
		}
		y += c_LineHeight;

		if( GUI.Button( new Rect( x, y, w, h ), "Select All" ) )
		{
			selection.cleanSelection();
			selection.selectAll();
		}
		y += c_LineHeight;

		if( GUI.Button( new Rect( x, y, w, h ), "Texture Magic Wand" ) )
		{
			// Cooks the map before the magic wand selection runs.
			debugCookMap();
			selection.magicWandSelection( mb_MagicWand_IsContiguous );
		}
		y += c_LineHeight;
		mb_MagicWand_IsContiguous = GUI.Toggle( new Rect( x + 10, y, w, h ), mb_MagicWand_IsContiguous, "Contiguous Magic Wand" );
		y += c_LineHeight;

		if( nbFacesSelected > 0 )
		{
			// Refreshes the toggle fields from face 0 each pass so the comparisons below detect
			// only user clicks.
			updateToggles();

			GUI.Label( new Rect( x, y, w, h ), "Visible From:" );
			y += c_LineOffset;

			changed = GUI.Toggle( new Rect( x + 10, y, w, h ), mb_FrontVisible, "Front" );

			// A changed toggle is applied to every selected face, not only to face 0.
			if( changed != mb_FrontVisible )
			{
				mb_FrontVisible = changed;

				selection.faceSelectionSetVisibleFrom( 0, mb_FrontVisible );
			}
			y += c_LineOffset;

			changed = GUI.Toggle( new Rect( x + 10, y, w, h ), mb_BackVisible, "Back" );

			if( changed != mb_BackVisible )
			{
				mb_BackVisible = changed;

				selection.faceSelectionSetVisibleFrom( 1, mb_BackVisible );
			}
			y += c_LineHeight;

			if( GUI.Button( new Rect( x + 10, y, 150, h ), "Flip All Map Backfaces" ) )
			{
				selection.flipBackFaces();
			}

			//Texture Id
			w = 45;
			y += c_LineHeight;

			int currentTID = getCurrentTextureId();

			GUI.Label( new Rect( x, y, 100, h ), "Texture Id:" + currentTID );
			y += c_LineOffset;

			// Both buttons step from face 0's id and set that id on the whole selection; for
			// example, with id 5 on face 0, "+1" sets 6 on every selected face.
			changed = GUI.Button( new Rect( x + 10, y, w, h ), "-1" );
			if( changed )
			{
				selection.faceSelectionTextureSet( currentTID - 1 );
			}

			changed = GUI.Button( new Rect( x + 10 + w + 10, y, w, h ), "+1" );
			if( changed )
			{
				selection.faceSelectionTextureSet( currentTID + 1 );
			}

			//Texture Rotation
			w = 45;
			y += c_LineHeight;

			GUI.Label( new Rect( x, y, 100, h ), "Texture Rotate:" );
			y += c_LineOffset;

			changed = GUI.Button( new Rect( x + 10, y, w, h ), "-90" );
			if( changed )
			{
				// Rotation is passed as -1 or +1, matching the -90 and +90 labels.
				selection.faceSelectionRotate( -1 );
			}

			changed = GUI.Button( new Rect( x + 10 + w + 10, y, w, h ), "+90" );
			if( changed )
			{
				selection.faceSelectionRotate( 1 );
			}

			//Delete Face
			w = 100;
			y += 30;
			if( GUI.Button( new Rect( x + 10, y, w, h ), "Delete Face(s)" ) )
			{
				selection.faceSelectionDelete();
			}
			y += c_LineHeight;

			//create the 4 buttons for flipping textures
			GUI.Label( new Rect( x, y, w, h ), "Texture Flip:" );
			y += c_LineOffset;

			mb_HFlip = GUI.Toggle( new Rect( x + 10, y, w, h ), mb_HFlip, "HFlip" );
			y += c_LineOffset;
			mb_VFlip = GUI.Toggle( new Rect( x + 10, y, w, h ), mb_VFlip, "VFlip" );

			// Builds one flip value from the two toggles: both set gives HVFlip, one gives HFlip
			// or VFlip, none gives NoFlip.
			TextureFlip newFlip = TextureFlip.NoFlip;
			if( mb_HFlip && mb_VFlip )
			{
				newFlip = TextureFlip.HVFlip;
			}
			else if( mb_HFlip )
			{
				newFlip = TextureFlip.HFlip;
			}
			else if( mb_VFlip )
			{
				newFlip = TextureFlip.VFlip;
			}

			// Applied only when the result differs from the flip read from face 0 this pass.
			if( m_TextureFlip != newFlip )
			{
				m_TextureFlip = newFlip;

				selection.faceSelectionFlip( newFlip );
			}
			y += c_LineHeight;

		}//if face selected
	}

	/// <summary>
	/// Extrude tab: edits extrusion settings and the custom extrude normal, then extrudes the
	/// selected faces or their edges.
	/// </summary>
	public void DrawFaceSelectedGUIOptions_Extrude( int windowID )
	{
		bool changed = false;

		int nbFacesSelected = selection.getFaceSelectionLength();
		if( nbFacesSelected > 0 )
		{
			GUI.Label( new Rect( x, y, 150, h ), "Selection Extrusion:" );
			y += c_LineHeight;

			GUI.Label( new Rect( x, y, w, h ), "  Distance" );
			// Distance and step edit through the text edit flow; ValidateTextField writes the
			// parsed value back into the extrusion fields.
			MakeEditableValue( x + 75, y, FaceCreation_TextEdit.ExtrudeDistance, mf_Extrusion_Distance.ToString() );
			y += c_LineHeight;

			GUI.Label( new Rect( x, y, w, h ), "  Step" );
			MakeEditableValue( x + 75, y, FaceCreation_TextEdit.ExtrudeStep, mf_Extrusion_Step.ToString() );
			y += c_LineHeight;

			mb_Extrusion_KeepOldFace = GUI.Toggle( new Rect( x + 10, y, 150, h ), mb_Extrusion_KeepOldFace, "Keep Old Face" );
			y += c_LineHeight;

			mb_Extrusion_CreateWalls = GUI.Toggle( new Rect( x + 10, y, 150, h ), mb_Extrusion_CreateWalls, "Create Walls" );
			y += c_LineHeight;

			mb_Extrusion_InvertFaces = GUI.Toggle( new Rect( x + 10, y, 150, h ), mb_Extrusion_InvertFaces, "Invert Faces" );
			y += c_LineHeight;

			// Custom normal use is stored on the selection, not in this class, and written only
			// when the toggle changes.
			bool oldUseCustom = selection.getUseCustomExtrudeNormal();
			changed = GUI.Toggle( new Rect( x + 10, y, 200, h ), oldUseCustom, "Use Custom Extrude Normal" );
			if( changed != oldUseCustom )
			{
				selection.setUseCustomExtrudeNormal( changed );
			}
			y += c_LineHeight;

			GUI.Label( new Rect( x, y, 200, h ), "  Custom Extrude Normal:" );
			y += c_LineHeight;

			Vector3 normal = selection.getCustomExtrudeNormal();
			// Each normal component edits through its own text edit id and is written back to the
			// selection by ValidateTextField.
			MakeEditableVector( normal, FaceCreation_TextEdit.ExtrudeNormalX, FaceCreation_TextEdit.ExtrudeNormalY, FaceCreation_TextEdit.ExtrudeNormalZ, x + 10, y, h );
			y += c_YMin;

			if( GUI.Button( new Rect( x, y, 125, h ), "Extrude" ) )
			{
				selection.faceSelectionExtrude( mf_Extrusion_Distance, mf_Extrusion_Step, mb_Extrusion_KeepOldFace, mb_Extrusion_CreateWalls, mb_Extrusion_InvertFaces );
			}

			if( GUI.Button( new Rect( x + 125 + 5, y, 125, h ), "Extrude Edges" ) )
			{
				// Cooks the map before edge extrusion; edge extrusion takes no create-walls flag.
				debugCookMap();
				selection.faceSelectionExtrudeEdges( mf_Extrusion_Distance, mf_Extrusion_Step, mb_Extrusion_KeepOldFace, mb_Extrusion_InvertFaces );
			}
			y += c_YMin;
		}//have face selected

	}

	//OCCURENCE EDITION ROUTINES

	//start edition/add new process
	public void OccurenceStartAddNew()
	{
		m_Occurence_MapEdit = m_CurrentMap;

		mb_Occurence_EditMode = true;
		m_Occurence_Edit = null;
		mi_Occurence_EditRank = -1;
		ms_Occurence_EditKey = string.Empty;
		ms_Occurence_EditTA = "TA.GEO";
	}

	/// <summary>
	/// Opens the form on an existing occurence, copying its key and atlas key into the edit
	/// strings; ignored when occurence is null or rank is -1.
	/// </summary>
	public void OccurenceStartEdit( int rank, MapOccurence occurence )
	{
		if( ( occurence != null ) && ( rank != -1 ) )
		{
			m_Occurence_MapEdit = m_CurrentMap;

			mb_Occurence_EditMode = true;
			m_Occurence_Edit = occurence;
			mi_Occurence_EditRank = rank;
			ms_Occurence_EditKey = occurence.GetKey();
			ms_Occurence_EditTA = occurence.GetTextureAtlasKey();
		}
	}

	//it is called when validating new entry
	public void OccurenceAddNewValidate()
	{
		// Adds only in add-new mode, when no existing occurence is being edited; then closes the
		// form.
		if( m_Occurence_Edit == null )
		{
			m_CurrentMap.addOccurence( ms_Occurence_EditKey, ms_Occurence_EditTA );

			mb_Occurence_EditMode = false;
			m_Occurence_Edit = null;
			m_Occurence_MapEdit = null;
		}
	}

	//when you validate your edit
	public void OccurenceValidate( bool editRelatedMRs )
	{
		mb_Occurence_EditMode = false;

		//edit dictionary : and edit mr associated
		if( m_Occurence_Edit != null )
		{
			m_CurrentMap.editOccurence( m_Occurence_Edit, ms_Occurence_EditKey, ms_Occurence_EditTA, editRelatedMRs );
		}

		m_Occurence_Edit = null;
	}

	//cancel current modif/ cancel add new
	public void OccurenceEditionCancel()
	{
		mb_Occurence_EditMode = false;
		m_Occurence_Edit = null;
		m_Occurence_MapEdit = null;
	}

	/// <summary>
	/// Draws the key and atlas key text fields bound to the shared edit strings, used by both the
	/// edit and add-new forms.
	/// </summary>
	public void OccurenceEditionTextForm()
	{
		GUI.Label( new Rect( x, y, w, h ), "Occurence Key : " );
		y += c_LineHeight;

		ms_Occurence_EditKey = GUI.TextField( new Rect( x, y, w, h ), ms_Occurence_EditKey );
		y += c_LineHeight;

		GUI.Label( new Rect( x, y, w, h ), "TextureAtlas Key : " );
		y += c_LineHeight;
		
		ms_Occurence_EditTA = GUI.TextField( new Rect( x, y, w, h ), ms_Occurence_EditTA );
		y += c_LineHeight;
	}

	/// <summary>
	/// Occurences tab: edits the occurence key of the selected MapRenderer and pages through the
	/// map's occurence list with edit and add forms.
	/// </summary>
	public void DrawFaceSelectedGUIOptions_Occurences( int windowID )
	{
		// Changing the selected map closes a form opened on another map.
		if( m_CurrentMap != m_Occurence_MapEdit )
		{
			OccurenceEditionCancel();
		}

		if( m_CurrentMap != null )
		{
			GUI.Label( new Rect( x, y, w, h ), "SELECTED OCCURENCE" );
			y += c_LineHeight;

			//work on current MapRenderer Data
			if( m_MROccurenceEdit == true )
			{
				GUI.Label( new Rect( x, y, w, h ), "New Occurence Key : " );
				y += c_LineHeight;

				m_MROccurenceNewKey = GUI.TextField( new Rect( x, y, w, h ), m_MROccurenceNewKey );
				y += c_LineHeight;

				//validata changes on current selected
				if( GUI.Button( new Rect( x, y, w, h ), "Validate Changes" ) )
				{
					m_MROccurenceEdit_MR.changeOccurence( m_MROccurenceNewKey );

					m_MROccurenceEdit_MR = null;
					m_MROccurenceEdit = false;
				}
				y += c_LineHeight;

				if( GUI.Button( new Rect( x, y, w, h ), "Cancel" ) )
				{
					m_MROccurenceEdit = false;
					m_MROccurenceEdit_MR = null;
				}
				y += c_LineHeight;
			}
			else
			{
				string mrOccurenceKey = m_CurrentMapRenderer.getMapOccurenceKey();
				string occurenceStatus = "Key : [" + mrOccurenceKey + "]";
				// An empty key is labelled as the default occurence.
				if( mrOccurenceKey == string.Empty )
				{
					occurenceStatus += " (default)";
				}

				GUI.Label( new Rect( x, y, w, h ), occurenceStatus );

				// Right-hand third of the row, starting at two thirds of w.
				if( GUI.Button( new Rect( x + ( w * 2 / 3 ), y, ( w / 3 ), h ), "Edit" ) )
				{
					m_MROccurenceEdit = true;
					m_MROccurenceEdit_MR = m_CurrentMapRenderer;
					m_MROccurenceNewKey = m_CurrentMapRenderer.getMapOccurenceKey();
				}
				y += c_LineHeight;
			}

			//occurence list
			GUI.Label( new Rect( x, y, w, h ), "MAP OCCURENCES DICTIONARY" );
			y += c_LineHeight;

			int nbOfOccurence = m_CurrentMap.getOccurenceCount();
			PaginationConfiguration( nbOfOccurence, 3 );
			PaginationHeader();
			// Bounds set by PaginationHeader, three entries per page.
			int rankMax = mi_Pagination_Computed_StartItemRank + mi_Pagination_ItemCount;
			for( int i = mi_Pagination_Computed_StartItemRank; i < rankMax; i++ )
			{ 
				MapOccurence occurence = m_CurrentMap.getOccurence( i );

				// The row being edited shows the form inline instead of its label and Edit button.
				if( mb_Occurence_EditMode && ( i == mi_Occurence_EditRank ) )
				{
					GUI.Label( new Rect( x, y, w, h ), i + " : EDITING " );
					y += c_LineHeight;

					OccurenceEditionTextForm();

					if( GUI.Button( new Rect( x, y, w, h ), "Validate Changes" ) )
					{
						// The tab always passes true for updating related map renderers.
						OccurenceValidate( true );
					}
					y += c_LineHeight;

					if( GUI.Button( new Rect( x, y, w, h ), "Cancel" ) )
					{
						OccurenceEditionCancel();
					}
					y += c_LineHeight;
				}
				else
				{
					GUI.Label( new Rect( x, y, w, h ), i + " : [" + occurence.GetKey() + "],[" + occurence.GetTextureAtlasKey() + "]" );
					y += c_LineHeight;
					
					if( GUI.Button( new Rect( x + ( w * 2 / 3 ), y, ( w / 3 ), h ), "Edit" ) )
					{
						OccurenceStartEdit( i, occurence );
					}
					y += c_LineHeight;
				}
			}

			if( GUI.Button( new Rect( x, y, w, h ), "ADD NEW OCCURENCE" ) )
			{
				OccurenceStartAddNew();
			}
			y += c_LineHeight;

			// Add-new form is shown below the list when the form is open with no existing entry.
			if( mb_Occurence_EditMode && ( m_Occurence_Edit == null ) )
			{
				GUI.Label( new Rect( x, y, w, h ), "CREATE NEW " );
				y += c_LineHeight;

				OccurenceEditionTextForm();

				if( GUI.Button( new Rect( x + ( w * 2 / 3 ), y, ( w / 3 ), h ), "Add" ) )
				{
					OccurenceAddNewValidate();
				}
				y += c_LineHeight;

				if( GUI.Button( new Rect( x + ( w * 2 / 3 ), y, ( w / 3 ), h ), "Cancel" ) )
				{
					OccurenceEditionCancel();
				}
				y += c_LineHeight;
			}
			PaginationFooter();
		}//end if current map not null
	}

	public void DrawFaceSelectedGUIOptions_Animation( int windowID )
	{
		// Uses the window width minus 20 pixels as the row width, and continues layout from the
		// returned y.
		y = DrawMapFaceAnimSlotEditionGUI( x, y, ( ( int ) windowRect.width ) - c_LineHeight, h );
	}
	
	public void DrawFaceSelectedGUIOptions_Import( int windowID )
	{
		y = DrawImportLogGUI();
	}
	
	/// <summary>
	/// Debug tab: map cooking, path computing, selection expansion, texture id correctness and the
	/// neighbour count of the first selected face.
	/// </summary>
	public void DrawFaceSelectedGUIOptions_Debug( int windowID )
	{
		//cook map
		if( GUI.Button( new Rect( x, y, w, h ), "DBG: Cook Map" ) )
		{
			debugCookMap();
		}
		y += c_LineHeight;

		//cook path
		if( GUI.Button( new Rect( x, y, w, h ), "DBG: Compute Path" ) )
		{
			m_CurrentMap.cookPath();
		}
		y += c_LineHeight;

		//expand selection on neighbours
		if( GUI.Button( new Rect( x, y, w, h ), "DBG: Expand Selection" ) )
		{
			debugExpandFaceSelection();
		}
		
		//TextureAtlas stuff
		TextureAtlas textureAtlas = m_CurrentMapRenderer.getTextureAtlas();
		if( textureAtlas != null )
		{
			int defaultWidth = c_InnerWidth;

			int atlasWidth = textureAtlas.getAtlasWidth();
			int atlasHeight = textureAtlas.getAtlasHeight();
			// Number of texture cells in the atlas, for example 16 for a 4 by 4 atlas, used as the
			// bound when checking texture ids.
			int textureTotal = atlasWidth * atlasHeight;

			//show current incorrectness
			string statusText = "Unknown";
			// Status -1 keeps "Unknown", 0 means incorrect and 1 means correct.
			int correctStatus = m_CurrentMap.getTextureIdCorrectnessStatus();

			y += c_LineHeight;

			//check current statust
			switch( correctStatus )
			{
			case - 1:
			{
				//unknown : do nothing
				break;
			}

			case 0:
			{
				statusText = "INCORRECT ! PLEASE CLICK TO FIX !!!";
				break;
			}

			case 1:
			{
				statusText = "Correct !";
				break;
			}
			}

			GUI.Label( new Rect( x, y, defaultWidth, h ), "Texture Correctness : " + statusText );
			y += c_LineHeight;

			//check result button
			if( GUI.Button( new Rect( x, y, defaultWidth, h ), "DBG: Check Texture Correctness" ) )
			{
				m_CurrentMap.checkTextureIdCorrectnessStatus( textureTotal );
			}

			if( correctStatus == 0 )
			{
				y += c_LineHeight;

				if( GUI.Button( new Rect( x, y, defaultWidth, h ), "DBG: FIX TEXTURE CORRECTNESS" ) )
				{
					// The fix takes the cell count and atlas width, and the status is rechecked
					// right after so the label updates.
					m_CurrentMap.fixTextureIdCorrectness( textureTotal, atlasWidth );

					//ugly : check it now to visually update the texture state
					m_CurrentMap.checkTextureIdCorrectnessStatus( textureTotal );
				}
			}
		}
		y += c_LineHeight;
		FaceSelection fSelect = selection.getFaceSelection( 0 );
		if( fSelect != null )
		{
			Face face = fSelect.face;
			if( face != null )
			{
				GUI.Label( new Rect( x, y, w, h ), "Face 0 has " + face.getNeighbourFaceCount() + " neighbours" );
			}
		}
	}
	
	/// <summary>
	/// Window callback for SelectFace mode: resets the layout cursor, caches the selected renderer
	/// and map, draws the tab grid and then the chosen tab.
	/// </summary>
	public void DrawFaceSelectedGUIOptions( int windowID )
	{
		int nbFacesSelected = selection.getFaceSelectionLength();

		if( nbFacesSelected > 0 )
		{
			//
			x = c_XMin;
			y = c_YMin;
			w = c_InnerWidth;
			h = c_LineHeight;
			
			m_CurrentMapRenderer = selection.getSelectedMapRenderer();
			m_CurrentMap = selection.getSelectedMap();
			// Six tabs in three columns form two rows, hence the height of two lines.
			m_TabMenu = GUI.SelectionGrid( new Rect( x, y, 300, h * 2 ), m_TabMenu, new string[]{ "Edit", "Extrude", "Occurences", "Animation", "Import", "Debug" }, 3 );
			y += ( h * 2 ) + 5;
			//
			
			switch( m_TabMenu )
			{
			case 0:
			{
				DrawFaceSelectedGUIOptions_Edit( windowID );
				break;
			}
				
			case 1:
			{
				DrawFaceSelectedGUIOptions_Extrude( windowID );
				break;
			}
				
			case 2:
			{
				DrawFaceSelectedGUIOptions_Occurences( windowID );
				break;
			}
				
			case 3:
			{
				DrawFaceSelectedGUIOptions_Animation( windowID );
				break;
			}
				
			case 4:
			{
				DrawFaceSelectedGUIOptions_Import( windowID );
				break;
			}
				
			case 5:
			{
				DrawFaceSelectedGUIOptions_Debug( windowID );
				break;
			}
				
			default:
			{
				break;
			}
			}
		}//selected backface
		else
		{
			//nothing selected
			GUI.Label( new Rect( 10, c_YMin + 10, 250, 100 ), "Click on a face to select it,\nHold ctrl to select multiple faces" );
		}

		// Makes the whole window draggable.
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}

	//Relative Debug Routine
	public void Update()
	{
		debugShowPathData();
	}

	/// <summary>
	/// With exactly one face selected on exactly one side, draws in red the normal of the path face
	/// stored for each of the face's points on that side.
	/// </summary>
	public void debugShowPathData()
	{
		if( selection )
		{
			//yellow when having path for this face
			int nbSelection = selection.getFaceSelectionLength();

			FaceSelection fSelect = selection.getFaceSelection( 0 );
			MapRenderer mr = selection.getSelectedMapRenderer();

			if( ( fSelect != null )
			    && ( nbSelection == 1 )
			    && mr )
			{
				int nbSelectedSide = fSelect.GetSideSelectedCount();
				if( nbSelectedSide == 1 )
				{
					Face face = fSelect.face;

					// Side 0 unless the back side is the one selected.
					int side = 0;

					//find what side is this active selection
					if( fSelect.GetSideSelected( 1 ) )
					{
						side = 1;
					}

					PathInfo pInfo = face.getPathInfo();

					int pCount = face.getPointCount();
					//only works on mesh face
					for( int i = 0; i < pCount; i++ )
					{
						Face pFace = pInfo.getPath( side, i );
						// Each path entry also stores the side of the path face to draw.
						int pFaceActiveSide = pInfo.getPathFaceSide( side, i );

						if( pFace != null )
						{
							pFace.debugDrawNormal( mr, pFaceActiveSide, Color.red );
						}
					}
				}
			}
		}
	}
	//Debug Methods

	public void debugCookMap()
	{
		Map map = selection.getSelectedMap();
		map.cook();
	}

	//debug method
	public void debugExpandFaceSelection()
	{
		// Count read once, so neighbours added during the loop are not expanded in this pass.
		int nbSelection = selection.getFaceSelectionLength();

		for( int i = 0; i < nbSelection; i++ )
		{
			FaceSelection fSelect = selection.getFaceSelection( i );
			Face face = fSelect.face;

			int neighbourCount = face.getNeighbourFaceCount();

			for( int j = 0; j < neighbourCount; j++ )
			{
				Face neighbour = face.getNeighbourFace( j );

				string debugOutput = "Neighbour " + j + ": ";

				if( neighbour != null )
				{
					debugOutput += "not null, ";
				}
				else
				{
					debugOutput += "is null, ";
				}

				// findInSelectedFaces returns -1 when the face is not in the selection.
				if( selection.findInSelectedFaces( neighbour ) == - 1 )
				{
					debugOutput += "not selected. Selecting it! ";

					if( fSelect.GetSideSelected( 0 ) )
					{
						selection.select( neighbour, 0 );
					}

					if( fSelect.GetSideSelected( 1 ) )
					{
						selection.select( neighbour, 1 );
					}
				}
				else
				{
					if( face == neighbour )
					{
						debugOutput += "is this! ";
					}
				}
			}
		}
	}

	//Relative to OldGUI
	
	//GUI Callbacks for new gui

	public EditModePlayer getEditModePlayer()
	{
		Game game = Game.getInstance();
		EditModePlayer editModePlayer = null;
		if( game )
		{
			GameMode gm = game.getMode( typeof( GameMode_Editor ) );
			if( gm )
			{
				editModePlayer = gm.GetPlayer() as EditModePlayer;
			}
		}

		return editModePlayer;
	}

	/// <summary>
	/// Starts text editing of one value: any value already being edited is validated first, then
	/// the text is set and ValidateTextField is registered with the editor player so Enter applies
	/// it.
	/// </summary>
	public void SelectTextEditField( FaceCreation_TextEdit _Param, string _defaultText )
	{
		if( mi_TextEdit != FaceCreation_TextEdit.None )
		{
			ValidateTextField();
		}

		mi_TextEdit = _Param;
		ms_TextField = _defaultText;

		EditModePlayer editModePlayer = getEditModePlayer();

		if( editModePlayer )
		{
			editModePlayer.AskToValidate( ValidateTextField );
		}
	}

	/// <summary>
	/// Parses ms_TextField and writes the value to the target chosen by mi_TextEdit, then leaves
	/// edit mode and releases the player's validation request.
	/// </summary>
	public void ValidateTextField()
	{
		float fTextValue = 0.0f;
		//text that is no number leaves the value as it was
		if( !( ms_TextField == string.Empty ) && !float.TryParse( ms_TextField, out fTextValue ) )
		{
			mi_TextEdit = FaceCreation_TextEdit.None;
		}

		// Read before the switch because the gizmo cases change one component and write the whole
		// position back.
		Vector3 tmpGizmoPos = selection.getPointGizmoPos();
		Vector3 tmpV3;
		MapRenderer editedMR = selection.getSelectedMapRenderer();

		//VALIDATE LOGIC : HANDLE THIS GUI TEXT EDIT IN APP
		switch( mi_TextEdit )
		{
		case FaceCreation_TextEdit.None:
		{
			break;
		}

		case FaceCreation_TextEdit.GizmoX:
		{
			tmpGizmoPos.x = fTextValue;
			selection.setPointGizmoPos( tmpGizmoPos );
			break;
		}

		case FaceCreation_TextEdit.GizmoY:
		{
			tmpGizmoPos.y = fTextValue;
			selection.setPointGizmoPos( tmpGizmoPos );
			break;
		}

		case FaceCreation_TextEdit.GizmoZ:
		{
			tmpGizmoPos.z = fTextValue;
			selection.setPointGizmoPos( tmpGizmoPos );
			break;
		}

		// Normal components are read, changed and written back one at a time through the
		// selection.
		case FaceCreation_TextEdit.ExtrudeNormalX:
		{
			tmpV3 = selection.getCustomExtrudeNormal();
			tmpV3.x = fTextValue;
			selection.setCustomExtrudeNormal( tmpV3 );
			break;
		}

		case FaceCreation_TextEdit.ExtrudeNormalY:
		{
			tmpV3 = selection.getCustomExtrudeNormal();
			tmpV3.y = fTextValue;
			selection.setCustomExtrudeNormal( tmpV3 );
			break;
		}

		case FaceCreation_TextEdit.ExtrudeNormalZ:
		{
			tmpV3 = selection.getCustomExtrudeNormal();
			tmpV3.z = fTextValue;
			selection.setCustomExtrudeNormal( tmpV3 );
			break;
		}

		case FaceCreation_TextEdit.GridScaleXZ:
		{
			selection.faceCreationOption_setGridScale( fTextValue );
			break;
		}

		case FaceCreation_TextEdit.GridScaleY:
		{
			selection.faceCreationOption_setStepHeight( fTextValue );
			break;
		}

		case FaceCreation_TextEdit.ASScale:
		{
			selection.faceCreationOption_setAutoSubdivideScale( fTextValue );
			break;
		}

		case FaceCreation_TextEdit.ASGridScale:
		{
			selection.faceCreationOption_setAutoSubdivideGridScale( fTextValue );
			break;
		}

		// Renderer cases change one component of the transform's position or Euler angles and
		// assign the vector back, since a component of transform.position cannot be set in place.
		case FaceCreation_TextEdit.MapRendererX:
		{
			tmpV3 = editedMR.transform.position;
			tmpV3.x = fTextValue;
			editedMR.transform.position = tmpV3;
			break;
		}

		case FaceCreation_TextEdit.MapRendererY:
		{
			tmpV3 = editedMR.transform.position;
			tmpV3.y = fTextValue;
			editedMR.transform.position = tmpV3;
			break;
		}

		case FaceCreation_TextEdit.MapRendererZ:
		{
			tmpV3 = editedMR.transform.position;
			tmpV3.z = fTextValue;
			editedMR.transform.position = tmpV3;
			break;
		}

		case FaceCreation_TextEdit.MapRendererEulerX:
		{
			tmpV3 = editedMR.transform.eulerAngles;
			tmpV3.x = fTextValue;
			editedMR.transform.eulerAngles = tmpV3;
			break;
		}

		case FaceCreation_TextEdit.MapRendererEulerY:
		{
			tmpV3 = editedMR.transform.eulerAngles;
			tmpV3.y = fTextValue;
			editedMR.transform.eulerAngles = tmpV3;
			break;
		}

		case FaceCreation_TextEdit.MapRendererEulerZ:
		{
			tmpV3 = editedMR.transform.eulerAngles;
			tmpV3.z = fTextValue;
			editedMR.transform.eulerAngles = tmpV3;
			break;
		}

		case FaceCreation_TextEdit.ExtrudeStep:
		{
			mf_Extrusion_Step = fTextValue;
			break;
		}

		case FaceCreation_TextEdit.ExtrudeDistance:
		{
			mf_Extrusion_Distance = fTextValue;
			break;
		}
		}//end switch
		
		// Reset after the switch so every path, including failed parses, leaves edit mode.
		mi_TextEdit = FaceCreation_TextEdit.None;

		//reset ht validate
		Game game = Game.getInstance();
		if( game )
		{
			GameMode gm = game.getMode( typeof( GameMode_Editor ) );
			if( gm )
			{
				EditModePlayer editModePlayer = gm.GetPlayer() as EditModePlayer;
				if( editModePlayer )
				{
					editModePlayer.ReleaseValidate();
				}
			}
		}
	}

	/// <summary>
	/// Draws a 75 by 20 pixel value: as a text field bound to ms_TextField while this value is
	/// being edited, otherwise as a button showing _defaultText that starts editing it.
	/// </summary>
	public void MakeEditableValue( int _x, int _y, FaceCreation_TextEdit _valueName, string _defaultText )
	{
		int guiWidth = 75;
		int guiHeight = c_LineHeight;

		if( mi_TextEdit == _valueName )
		{
			ms_TextField = GUI.TextField( new Rect( _x, _y, guiWidth, guiHeight ), ms_TextField );
		}
		else
		{
			if( GUI.Button( new Rect( _x, _y, guiWidth, guiHeight ), _defaultText ) )
			{
				// The shown text becomes the starting text of the field.
				SelectTextEditField( _valueName, _defaultText );
			}
		}
	}

	/// <summary>
	/// Lays out three labelled editable values in one row; each step is a 20 pixel label then 75
	/// pixels for the value, so the Z value starts 190 pixels right of x.
	/// </summary>
	public void MakeEditableVector( Vector3 v_Vec, FaceCreation_TextEdit XValueID, FaceCreation_TextEdit YValueID, FaceCreation_TextEdit ZValueID, int x, int y, int h )
	{
		int valueWidth = 75;
		int labelWidth = c_LineHeight;
		int GuiHeight = h;
		int runningX = x;

		GUI.Label( new Rect( runningX, y, labelWidth, GuiHeight ), "X" );
		runningX += labelWidth;
		MakeEditableValue( runningX, y, XValueID, v_Vec.x.ToString() );
		runningX += valueWidth;
		GUI.Label( new Rect( runningX, y, labelWidth, GuiHeight ), "Y" );
		runningX += labelWidth;
		MakeEditableValue( runningX, y, YValueID, v_Vec.y.ToString() );
		runningX += valueWidth;
		GUI.Label( new Rect( runningX, y, labelWidth, GuiHeight ), "Z" );
		runningX += labelWidth;
		MakeEditableValue( runningX, y, ZValueID, v_Vec.z.ToString() );
	}

	/// <summary>
	/// Window callback for EditMesh mode, drawn with its own local layout: gizmo position and
	/// granularity, grid scale, visibility of new faces and auto subdivision settings.
	/// </summary>
	public void DrawFaceCreationGUIOptions( int windowID )
	{
		int x = 5;
		int y = c_LineHeight;
		
		int guiWidth = 150;
		int guiHeight = c_LineHeight;
		bool changed;
		
		bool visibleFromFront = selection.faceCreationOption_getVisibleFromFront();
		bool visibleFromBack = selection.faceCreationOption_getVisibleFromBack();
		bool oldAutoSub = selection.faceCreationOption_getAutoSubdivide();
		float gridScale = selection.faceCreationOption_getAutoSubdivideGridScale();
		float oldScale = selection.faceCreationOption_getAutoSubdivideScale();
		AutoSubdivideMode oldSubdivideMode = selection.faceCreationOption_getAutoSubdivideMode();
		
		//Set point world position
		GUI.Label( new Rect( x, y, guiWidth, guiHeight ), "Gizmo Pos:" );
		y += guiHeight;

		int valueWidth = 75;
		int labelWidth = c_LineHeight;
		int runningX = x;

		Vector3 tmpV3 = selection.getPointGizmoPos();

		MakeEditableVector( tmpV3, FaceCreation_TextEdit.GizmoX, FaceCreation_TextEdit.GizmoY, FaceCreation_TextEdit.GizmoZ, x, y, guiHeight );
		
		y += guiHeight+ 5;

		GUI.Label( new Rect( x, y, guiWidth, guiHeight ), "Granularity" );
		y += guiHeight+ 5;
		
		runningX = x;
		int granularityCellWidth = 50;
		int granularityCellCount = 4;
		int indexedCell = selection.getGizmoPosGranularity();
		// Four cells labelled "0.1", "0.01", "0.001" and "max"; cell i sets granularity i + 1 and
		// the last cell sets 10. For i = 1 the loop adds one "0", giving "0.01" and granularity 2.
		for( int i = 0; i < granularityCellCount; i++ )
		{
			string stringSub = string.Empty;
			if( i < ( granularityCellCount - 1 ) )
			{
				stringSub = "0.";
				
				int subFracPartSize = i;
				
				for( int j = 0; j < subFracPartSize; j++ )
				{
					stringSub += "0";
				}
				
				stringSub += "1";
			}else
			{
				stringSub = "max";
			}
			
			// The active cell is drawn as a label so it cannot be pressed again.
			if( ( i + 1 ) == indexedCell || ( i == ( granularityCellCount - 1 ) && indexedCell == 10 ) )
			{
				GUI.Label( new Rect( runningX, y, granularityCellWidth, guiHeight ), stringSub );
			}else if( GUI.Button( new Rect( runningX, y, granularityCellWidth, guiHeight ), stringSub ) )
			{
				if ( i < (granularityCellCount-1) )
					selection.setGizmoPosGranularity( ( i + 1 ) );	
				else
					selection.setGizmoPosGranularity( 10 );
			}
			
			runningX += granularityCellWidth;
		}
		
		y += guiHeight + 5;
		if( GUI.Button( new Rect( ( x + labelWidth ), y, 100, guiHeight ), "Reset To Origin" ) )
		{
			selection.setPointGizmoPos( Vector3.zero );
		}
		y += guiHeight;
		
		//Grid Unit Scale
		float scaleXZ = selection.faceCreationOption_getGridScale();
		float scaleY = selection.faceCreationOption_GetStepHeight();
		
		GUI.Label( new Rect( x, y, guiWidth, guiHeight ), "Grid Scale:" );
		y += guiHeight;

		// After this row runningX is 5 + 20 + 75 + 20 = 120, which the auto subdivision value
		// below reuses as its x.
		runningX = x;

		GUI.Label( new Rect( runningX, y, labelWidth, guiHeight ), "XZ" );
		runningX += labelWidth;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.GridScaleXZ, scaleXZ.ToString() );
		runningX += valueWidth;

		GUI.Label( new Rect( runningX, y, labelWidth, guiHeight ), "Y" );
		runningX += labelWidth;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.GridScaleY, scaleY.ToString() );

		y += guiHeight;

		//face flip
		changed = GUI.Toggle( new Rect( x, y, guiWidth, guiHeight ), visibleFromFront, "Visible from Front" );
		if( changed != visibleFromFront )
		{
			selection.faceCreationOption_setVisibleFromFront( changed );
		}
		y += guiHeight;

		changed = GUI.Toggle( new Rect( x, y, guiWidth, guiHeight ), visibleFromBack, "Visible from Back" );
		if( changed != visibleFromBack )
		{
			selection.faceCreationOption_setVisibleFromBack( changed );
		}
		
		y += guiHeight;

		//autosubdiv option
		changed = GUI.Toggle( new Rect( x, y, guiWidth, guiHeight ), oldAutoSub, "Auto Subdiv" );
		if( changed != oldAutoSub )
		{
			selection.faceCreationOption_setAutoSubdivide( changed );

		}

		// Uses the toggle's new value, so the options appear in the same pass the toggle is
		// switched on.
		if( changed )
		{
			y += guiHeight;

			if( oldSubdivideMode == AutoSubdivideMode.Meters )
			{
				GUI.Label( new Rect( 10, y, 200, 20 ), "Mode : Meters" );
			}
			else if( oldSubdivideMode == AutoSubdivideMode.SubDivOnAB )
			{
				GUI.Label( new Rect( 10, y, 200, 20 ), "Mode : Div On AB" );
			}
			else if( oldSubdivideMode == AutoSubdivideMode.OnGrid )
			{
				GUI.Label( new Rect( 10, y, 200, 20 ), "Mode : Grid (when possible)" );
			}

			y += guiHeight;

			switch( oldSubdivideMode )
			{
			case AutoSubdivideMode.OnGrid:
			{
				GUI.Label( new Rect( 10, y, 90, 20 ), "Grid Scale:" );

				//submdiv parameter
				MakeEditableValue( runningX, y, FaceCreation_TextEdit.ASGridScale, gridScale.ToString() );
				break;
			}

			case AutoSubdivideMode.Meters:
			{
				GUI.Label( new Rect( 10, y, 90, 20 ), "AS Scale:" );

				//submdiv parameter
				MakeEditableValue( runningX, y, FaceCreation_TextEdit.ASScale, oldScale.ToString() );
				break;
			}

			case AutoSubdivideMode.SubDivOnAB:
			{
				GUI.Label( new Rect( 10, y, 90, 20 ), "AB subdivs:" );

				//submdiv parameter
				MakeEditableValue( runningX, y, FaceCreation_TextEdit.ASScale, oldScale.ToString() );

				break;
			}

			}

			y += guiHeight;
		    
			if( GUI.Button( new Rect( x, y, guiWidth, guiHeight ), "Toggle Mode" ) )
			{
				// Cycles the modes Meters, SubDivOnAB, OnGrid and back to Meters.
				if( oldSubdivideMode == AutoSubdivideMode.Meters )
				{	
					oldSubdivideMode = AutoSubdivideMode.SubDivOnAB;	
				}
				else if( oldSubdivideMode == AutoSubdivideMode.SubDivOnAB )
				{	
					oldSubdivideMode = AutoSubdivideMode.OnGrid;	
				}
				else if( oldSubdivideMode == AutoSubdivideMode.OnGrid )
				{
					oldSubdivideMode = AutoSubdivideMode.Meters;
				}

				selection.faceCreationOption_setAutoSubdivideMode( oldSubdivideMode );
			}

			y += guiHeight;
		}

		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}

	/// <summary>
	/// Window callback for EditMapRenderer mode: position and Euler angle editing for the selected
	/// renderer, and duplication.
	/// </summary>
	public void DrawMapRendererGUIOptions( int windowId )
	{
		int x = 5;
		int y = c_LineHeight;
		
		int guiWidth = c_InnerWidth;
		int guiHeight = c_LineHeight;
		
		//Check for existing selected MapRenderer
		MapRenderer currentMr = selection.getSelectedMapRenderer();
		
		//Get position
		int valueWidth = 50;
		int labelLength = guiHeight;
	
		int runningX = x;
		Vector3 position = currentMr.gameObject.transform.position;
		Vector3 euler = currentMr.gameObject.transform.eulerAngles;
		
		GUI.Label( new Rect( x, y, guiWidth, guiHeight ), "Position :" );
		y += guiHeight;
		GUI.Label( new Rect( runningX, y, labelLength, guiHeight ), "X" );
		runningX += labelLength;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.MapRendererX, position.x.ToString() );
		runningX += valueWidth;
		GUI.Label( new Rect( runningX, y, labelLength, guiHeight ), "Y" );
		runningX += labelLength;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.MapRendererY, position.y.ToString() );
		runningX += valueWidth;
		GUI.Label( new Rect( runningX, y, labelLength, guiHeight ), "Z" );
		runningX += labelLength;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.MapRendererZ, position.z.ToString() );
		y += guiHeight;
		//Get rotation
		GUI.Label( new Rect( x, y, guiWidth, guiHeight ), "Euler :" );
		y += guiHeight;
		
		runningX = x;
		GUI.Label( new Rect( runningX, y, labelLength, guiHeight ), "X" );
		runningX += labelLength;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.MapRendererEulerX, euler.x.ToString() );
		runningX += valueWidth;
		GUI.Label( new Rect( runningX, y, labelLength, guiHeight ), "Y" );
		runningX += labelLength;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.MapRendererEulerY, euler.y.ToString() );
		runningX += valueWidth;
		GUI.Label( new Rect( runningX, y, labelLength, guiHeight ), "Z" );
		runningX += labelLength;
		MakeEditableValue( runningX, y, FaceCreation_TextEdit.MapRendererEulerZ, euler.z.ToString() );

		y += guiHeight;
		if( GUI.Button( new Rect( x, y, 150, 20 ), "Duplicate And Select" ) )
		{
			// Duplicates the renderer and selects the copy.
			selection.duplicateAndSelectNewMapRenderer();
		}
		
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}
}
