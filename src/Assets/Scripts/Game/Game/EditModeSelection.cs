/*
 * Holds the editor's current selection: one MapRenderer with its Map, a list of FaceSelection
 * entries that each pair a face with its two side flags, and a point gizmo position in the
 * renderer's local grid. Init builds three kinds of helper renderers: an outliner map that mirrors
 * selected faces, a cross-shaped stack of wall strips, and four cubes that mark face corners. Init
 * must run before any selection or mode change, because those calls use the helper renderers and
 * the shift multiplier array. Face creation collects up to four corners and then adds a triangle,
 * a quad or a grid of quads. The other methods edit or extrude the selected faces and then notify
 * the map of UV or geometry changes.
 */
using UnityEngine;
using System.Collections;

public class EditModeSelection : MonoBehaviour
{

	/// <summary>
	/// Set together by select(MapRenderer) and cleared together by unselectMap; currentMap is read
	/// from the renderer once, at selection time.
	/// </summary>
	MapRenderer currentMapRenderer;
	Map currentMap;

	/// <summary>
	/// The outliner map holds one outline face per FaceSelection; updateOutliner creates it, and
	/// select and cleanSelection remove it.
	/// </summary>
	MapRenderer mapRendererOutliner;
	Map outlinerMap;

	/// <summary>
	/// stackMR marks the gizmo column, and ma_pointMR holds one cube per face corner. mv_pointPos
	/// keeps the corners placed so far, and mi_FaceCreation_CurPointIndex is the slot the next
	/// corner goes to; it counts from 0 up to 4.
	/// </summary>
	MapRenderer stackMR;
	MapRenderer[] ma_pointMR;
	Vector3[] mv_pointPos;
	int mi_FaceCreation_CurPointIndex = 0;

	/// <summary>
	/// When true, the texture, rotate, flip and visibility edits act on both sides of every
	/// selected face, whatever sides it has selected.
	/// </summary>
	bool mb_SelectBothSides = false;

	//gameobject
	public void Awake()
	{}

	public void Start()
	{}

	/// <summary>
	/// Holds FaceSelection objects. select and rawAddToSelection_BothSides look up an existing
	/// entry for the face before adding a new one.
	/// </summary>
	private ArrayList ma_SelectedFace = new ArrayList();
	/// <summary>
	/// Number of digits after the decimal point that Update rounds the gizmo position to; values of
	/// 5 or more turn the rounding off.
	/// </summary>
	private int m_GizmoPosGranularity = 1;
	private EditionMode m_EditionMode;

	/// <summary>
	/// Local gizmo position: x and z pick the column, y is the height. getGlobalGizmoPos maps it
	/// through the renderer's unit vectors.
	/// </summary>
	private Vector3 m_PointGizmoPos;

	/// <summary>
	/// Renderer waiting for selection because its map was not loaded yet; Update retries it every
	/// frame.
	/// </summary>
	MapRenderer m_RequestMapRendererSelection;

	/// <summary>
	/// Filled by Init with 1, 5, 10 and 20. The slot index picks the factor that
	/// faceCreationOption_multiplyMoveByShiftMultiplier applies, and the slot starts at 0.
	/// </summary>
	float[] maf_FaceCreation_GridShiftMultiplier;
	private int mi_FaceCreation_GridShiftMultiplierSlot;

	/// <summary>
	/// Collects every face that buildWallStack creates.
	/// </summary>
	private ArrayList m_ColumnGizmoFaces = new ArrayList();

	public Vector3 getCustomExtrudeNormal()
	{
		return mv_CustomFaceExtrudeNormal;
	}

	public void setCustomExtrudeNormal(Vector3 v_Normal)
	{
		mv_CustomFaceExtrudeNormal = v_Normal;
	}

	public bool getUseCustomExtrudeNormal()
	{
		return mb_UseCustomFaceExtrudeNormal;
	}

	public void setUseCustomExtrudeNormal(bool b_Use)
	{
		mb_UseCustomFaceExtrudeNormal = b_Use;
	}

	public bool faceCreationOption_getVisibleFromFront()
	{
		return mb_FaceCreation_VisibleFromFront;
	}

	public bool faceCreationOption_getVisibleFromBack()
	{
		return mb_FaceCreation_VisibleFromBack;
	}

	public bool faceCreationOption_getAutoSubdivide()
	{
		return mb_FaceCreation_AutoSubdivide;
	}

	public float faceCreationOption_getAutoSubdivideScale()
	{
		return mf_FaceCreation_AutoSubdivideScale;
	}

	public AutoSubdivideMode faceCreationOption_getAutoSubdivideMode()
	{
		return mi_FaceCreation_AutoSubdivideMode;
	}

	public float faceCreationOption_getGridScale()
	{
		return mf_FaceCreation_GridScale;
	}

	public float faceCreationOption_GetStepHeight()
	{
		return mf_FaceCreation_StepHeight;
	}

	public void faceCreationOption_setVisibleFromFront(bool b_Visible)
	{
		mb_FaceCreation_VisibleFromFront = b_Visible;
	}
	public void faceCreationOption_setVisibleFromBack(bool b_Visible)
	{
		mb_FaceCreation_VisibleFromBack = b_Visible;
	}

	public void faceCreationOption_setAutoSubdivide(bool b_AutoSubdiv)
	{
		mb_FaceCreation_AutoSubdivide = b_AutoSubdiv;
	}

	public void faceCreationOption_setAutoSubdivideScale(float f_AutoSubdivScale)
	{
		mf_FaceCreation_AutoSubdivideScale = f_AutoSubdivScale;
	}

	public void faceCreationOption_setAutoSubdivideMode(AutoSubdivideMode i_AutoSubdivideMode)
	{
		mi_FaceCreation_AutoSubdivideMode = i_AutoSubdivideMode;
	}

	public float faceCreationOption_getAutoSubdivideGridScale()
	{
		return mf_FaceCreation_AutoSubdivideGridScale;
	}

	public void faceCreationOption_setAutoSubdivideGridScale(float gridScale)
	{
		mf_FaceCreation_AutoSubdivideGridScale = gridScale;
	}
	
	/// <summary>
	/// The corner cube size depends on grid scale times multiplier, so the cubes are rescaled here.
	/// </summary>
	public void faceCreationOption_setGridScale(float _gridScale)
	{
		mf_FaceCreation_GridScale = _gridScale;
		updatePointMapRenderersScale();
	}
	
	public void faceCreationOption_setStepHeight(float _stepHeight)
	{
		mf_FaceCreation_StepHeight = _stepHeight;
	}

	/// <summary>
	/// No range check is made here; slot must be between 0 and
	/// faceCreationOption_getGridShiftMultiplierSlotCount() - 1 before the next read of the
	/// multiplier.
	/// </summary>
	public void faceCreationOption_setGridShiftMultiplierSlot(int slot)
	{
		mi_FaceCreation_GridShiftMultiplierSlot = slot;
		updatePointMapRenderersScale();
	}

	public int faceCreationOption_getGridShiftMultiplierSlot()
	{
		return mi_FaceCreation_GridShiftMultiplierSlot;
	}

	public int faceCreationOption_getGridShiftMultiplierSlotCount()
	{
		return maf_FaceCreation_GridShiftMultiplier.Length;
	}

	/// <summary>
	/// slot must be between 0 and Length - 1, or the array access throws IndexOutOfRangeException.
	/// </summary>
	public float faceCreationOption_getGridShiftMultiplierSlotValue(int slot)
	{
		return maf_FaceCreation_GridShiftMultiplier[slot];
	}

	public float faceCreationOption_getGridShiftMultiplierValue()
	{
		return maf_FaceCreation_GridShiftMultiplier[mi_FaceCreation_GridShiftMultiplierSlot];
	}

	/// <summary>
	/// Scales the whole vector by the current factor: with slot 2 (factor 10), a move of (1, 0,
	/// 0.5) becomes (10, 0, 5).
	/// </summary>
	public Vector3 faceCreationOption_multiplyMoveByShiftMultiplier(Vector3 move)
	{
		float mult = faceCreationOption_getGridShiftMultiplierValue();
		return move * mult;
	}

	/// <summary>
	/// With 1 the gizmo snaps to steps of 0.1, with 2 to steps of 0.01, and with 0 to whole units.
	/// </summary>
	public void setGizmoPosGranularity(int afterComaNumberCount)
	{
		m_GizmoPosGranularity = afterComaNumberCount;
	}
	
	public int getGizmoPosGranularity()
	{
		return m_GizmoPosGranularity;
	}


	/// <summary>
	/// Stops at the last slot (3 after Init) instead of wrapping around.
	/// </summary>
	public void shiftMultiplierIncrement()
	{
		if (mi_FaceCreation_GridShiftMultiplierSlot < maf_FaceCreation_GridShiftMultiplier.Length - 1)
			faceCreationOption_setGridShiftMultiplierSlot(mi_FaceCreation_GridShiftMultiplierSlot + 1);
	}

	/// <summary>
	/// Stops at slot 0.
	/// </summary>
	public void shiftMultiplierDecrement()
	{
		if (mi_FaceCreation_GridShiftMultiplierSlot > 0)
			faceCreationOption_setGridShiftMultiplierSlot(mi_FaceCreation_GridShiftMultiplierSlot - 1);

	}
	
	/// <summary>
	/// The renderers are created before the multiplier array. None of the three create methods
	/// reads the array, but anything that calls updatePointMapRenderersScale must wait until Init
	/// has finished.
	/// </summary>
	public void Init()
	{
		createOutliner();
		createPointMapRenderer();
		createStackMapRenderer();

		maf_FaceCreation_GridShiftMultiplier =  new float[4];
		maf_FaceCreation_GridShiftMultiplier[0] = 1.0f;
		maf_FaceCreation_GridShiftMultiplier[1] = 5.0f;
		maf_FaceCreation_GridShiftMultiplier[2] = 10.0f;
		maf_FaceCreation_GridShiftMultiplier[3] = 20.0f;
	}
	
	/// <summary>
	/// Builds a standalone system renderer whose map uses the system texture atlas and is locked
	/// against edits. Its faces are added and removed only by the selection code.
	/// </summary>
	public void createOutliner()
	{
		GameObject aGo = Game.getInstance().createNewSystemMapRenderer();
		aGo.name = "SYS MR: Outliner";
		mapRendererOutliner = aGo.GetComponent<MapRenderer>();
		mapRendererOutliner.setLinkColmapToVisual(false);
		// The outline faces take texture 0 or 1 from updateOutliner, depending on which sides are
		// selected.
		Map aMap = new Map("/!\\SYSTEM MAP : Outliner Map");
		aMap.addOccurence(string.Empty, "Manifest:TextureAtlas:TA.SYS");
		aMap.setEditionForbidden(true);
		aMap.setWallThickness(0.01F);
		mapRendererOutliner.setMap(aMap, string.Empty);
		outlinerMap = aMap;
	}
	
	/// <summary>
	/// The four strips form a cross centred on the local origin: x from -1 to 0 and 0 to 1 at z =
	/// 0, and z from -1 to 0 and 0 to 1 at x = 0. The negative arms use texture 2 and the positive
	/// arms texture 3. Each strip has 12 one-unit-tall faces, from y = -6 to y = 6. The stack stays
	/// hidden until setMode switches to EditMesh.
	/// </summary>
	public void createStackMapRenderer()
	{
		GameObject aGo = Game.getInstance().createNewSystemMapRenderer();
		aGo.name = "SYS MR: EditMode Stack";
		stackMR = aGo.GetComponent<MapRenderer>();
		Map aMap = new Map("/!\\ SYSTEM MAP : EditMode Stack");
		aMap.addOccurence(string.Empty, "Manifest:TextureAtlas:TA.SYS");
		aMap.setEditionForbidden(true);
		buildWallStack(aMap, -1, 0, 0, 0, 2, -6, 6);
		buildWallStack(aMap, 0, 0, 1, 0, 3, -6, 6);
		buildWallStack(aMap, 0, -1, 0, 0, 2, -6, 6);
		buildWallStack(aMap, 0, 0, 0, 1, 3, -6, 6);
		stackMR.setMap(aMap, string.Empty);
		stackMR.gameObject.renderer.enabled = false;
	}
	
	/// <summary>
	/// Each corner cube is a unit cube centred on its own origin. Cube i uses texture 4 + i, so the
	/// four corners can be told apart, and all four start hidden.
	/// </summary>
	public void createPointMapRenderer()
	{
		ma_pointMR = new MapRenderer[4];
		mv_pointPos = new Vector3[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject aGo = Game.getInstance().createNewSystemMapRenderer();
			ma_pointMR[i] = aGo.GetComponent<MapRenderer>();
			aGo.name = "SYS MR: Point" + i;
			Map aMap = new Map("/!\\ SYSTEM MAP : EditMode Point " + i);
			aMap.addOccurence( string.Empty, "Manifest:TextureAtlas:TA.SYS");
			aMap.setEditionForbidden(true);
			buildCube(aMap, 4 + i);
			ma_pointMR[i].setMap(aMap, string.Empty);
			ma_pointMR[i].gameObject.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Does nothing without a selected renderer. The cube scale is the renderer scale times half
	/// the grid distance, or times half of 1 when the grid distance is 1 or more. For example, grid
	/// 0.1 with factor 5 gives 0.5 and a cube scale of 0.25; grid 0.1 with factor 20 gives 2, so
	/// the cube scale is 0.5.
	/// </summary>
	public void updatePointMapRenderersScale()
	{
		if (currentMapRenderer)
		{
			Vector3 mrScale = currentMapRenderer.gameObject.transform.localScale;
			
			//points gizmo
			float gridScaleMul = 1.0f;
			// Distance of one shifted grid step; only a value strictly between 0 and 1 shrinks the
			// cubes.
			float gridDistance = mf_FaceCreation_GridScale * faceCreationOption_getGridShiftMultiplierValue();
			if (gridDistance < 1.0f && gridDistance > 0.0f)
			{
				gridScaleMul = gridDistance;
			}
			gridScaleMul /= 2.0f;
			setPointMapRenderersScale(gridScaleMul, mrScale);
		}
	}

	/// <summary>
	/// Applies one uniform factor to every cube that exists, using the given renderer scale.
	/// </summary>
	public void setPointMapRenderersScale(float f_gridScale, Vector3 v_mrScale)
	{
		for (int i = 0; i < 4; i++)
		{
			if (ma_pointMR[i])
			{
				ma_pointMR[i].gameObject.transform.localScale = v_mrScale * f_gridScale ;
			}
		}
	}

	/// <summary>
	/// Snaps each component to m_GizmoPosGranularity decimal places. With granularity 1, x = 0.26
	/// becomes 2.6, rounds to 3, then becomes 0.3. A negative granularity snaps to tens, hundreds
	/// and so on, because Pow returns 0.1 or less.
	/// </summary>
	public Vector3 checkGranularity(Vector3 gizmoPos)
	{
		float gizmoGranularity = Mathf.Pow(10.0f, m_GizmoPosGranularity);
		if (gizmoGranularity > 0.0f)
		{
			gizmoPos = gizmoPos * gizmoGranularity;
			gizmoPos.x = Mathf.Round(gizmoPos.x);
			gizmoPos.y = Mathf.Round(gizmoPos.y);
			gizmoPos.z = Mathf.Round(gizmoPos.z);
			gizmoPos = gizmoPos / gizmoGranularity;
		}
		return gizmoPos;
	}

	public void Update()
	{
		//if granularity
		if (m_GizmoPosGranularity < 5)
		{
			// Rounding the field every frame keeps the gizmo on the chosen precision even when
			// callers add fractional moves; only the field changes here, not the cube positions.
			m_PointGizmoPos = checkGranularity(m_PointGizmoPos);
		}

		// Selection is retried until the renderer's map exists. The request is cleared after
		// select, because select itself only sets it, through unselectMap, when the map is still
		// null.
		if (m_RequestMapRendererSelection)
		{
			Map aMap = m_RequestMapRendererSelection.getMap();
			if (aMap != null)
			{
				select(m_RequestMapRendererSelection);
				m_RequestMapRendererSelection = null;
			}
		}
	}

	public MapRenderer getSelectedMapRenderer()
	{
		return currentMapRenderer;
	}
	
	/// <summary>
	/// Reads the map from the renderer each time instead of using the value cached in currentMap.
	/// </summary>
	public Map getSelectedMap()
	{
		if (currentMapRenderer)
		{
			return currentMapRenderer.getMap();
		}
		return null;
	}
	
	/////////
	// Making a copy of current Map renderer helps instanciate a new MapRenderer with
	// the same parameters
	public void duplicateAndSelectNewMapRenderer()
	{
		// The new renderer is built from the current renderer's file name. Only position and
		// rotation are copied, not scale, and the copy becomes the selection, so the old face
		// selection is dropped.
		if (currentMapRenderer != null)
		{
			if (currentMap != null)
			{
				LevelObject aLO = LevelObject.Factory_CreateLO("temp name", null, true);

				GameObject aGo = aLO.gameObject;
				if (aGo)
				{
					string filename = currentMapRenderer.GetFileName();
					MapRenderer newMapRenderer = MapRenderer.Factory_FromMap(aLO, filename, true, true);

					// set default name for new gameObject
					newMapRenderer.SetDefaultGaoName();

					aGo.transform.position = currentMapRenderer.transform.position;
					aGo.transform.rotation = currentMapRenderer.transform.rotation;

					select(newMapRenderer);
				}
			}
		}
	}
	
	public int getFaceSelectionLength()
	{
		return ma_SelectedFace.Count;
	}

	/// <summary>
	/// Returns null past the end of the list; a negative index still throws from the ArrayList.
	/// </summary>
	public FaceSelection getFaceSelection(int i_Index)
	{
		if (i_Index < ma_SelectedFace.Count)
		{
			return ma_SelectedFace[i_Index] as FaceSelection;
		}
		
		return null;
	}

	/// <summary>
	/// Removes the outline faces and the entries together, so no outline face is left for a cleared
	/// selection.
	/// </summary>
	public void cleanSelection()
	{
		outlinerMap.clear();
		
		ma_SelectedFace.Clear();
	}

	/// <summary>
	/// Every mode change drops the face selection. In EditMesh mode the stack and the first corner
	/// cube are shown, and updateColumnSelectionVisual uses currentMapRenderer, so a renderer must
	/// be selected first. In any other mode all helpers are hidden.
	/// </summary>
	public void setMode(EditionMode editionMode)
	{
		cleanSelection();
		m_EditionMode = editionMode;
		if (m_EditionMode == EditionMode.EditMesh)
		{
			updateColumnSelectionVisual();
			stackMR.gameObject.renderer.enabled = true;
			ma_pointMR[0].gameObject.renderer.enabled = true;
		}
		else
		{
			stackMR.gameObject.renderer.enabled = false;

			//points renderers share the same mechanism.
			for (int i = 0; i < ma_pointMR.Length; i++)
			{
				ma_pointMR[i].gameObject.renderer.enabled = false;
			}
		}
	}
	 
	public EditionMode getMode()
	{
		return m_EditionMode;
	}

	// You should use this when map is deleted to avoid staying with dead ref
	public void unselectMap()
	{
		// Clears the references before cleanSelection so that nothing later in this call uses the
		// old map.
		currentMap = null;
		currentMapRenderer = null;
		cleanSelection();

		//unlink outliner
		if (mapRendererOutliner)
			mapRendererOutliner.transform.parent = this.gameObject.transform;
	}

	public void select(MapRenderer _mapRenderer)
	{
		// Always drops the old selection first. A null renderer only unselects, and a renderer
		// with no map yet is queued for Update to retry.
		unselectMap();

		if (_mapRenderer == null)
		{
		}
		else if (_mapRenderer.getMap() == null)
		{
			m_RequestMapRendererSelection = _mapRenderer;
		}
		else
		{
			// currentMapRenderer must be set before updatePointMapRenderersScale, which returns
			// early without it.
			currentMapRenderer = _mapRenderer;
			
			mapRendererOutliner.transform.position = currentMapRenderer.transform.position;
			mapRendererOutliner.transform.rotation = currentMapRenderer.transform.rotation;
			// Parenting keeps the outline faces on the map when the renderer moves or turns later;
			// its scale is matched once here.
			mapRendererOutliner.transform.parent = currentMapRenderer.transform;

			Vector3 mrScale = currentMapRenderer.gameObject.transform.localScale;
			mapRendererOutliner.transform.localScale = mrScale;
			stackMR.gameObject.transform.localScale = mrScale;

			updatePointMapRenderersScale();

			currentMap = currentMapRenderer.getMap();
			
			// The sibling GUI component is optional; when present its position is reset for the
			// new selection.
			EditModeSelectionGUI editModeSelectionGUI = GetComponent<EditModeSelectionGUI>();
			if (editModeSelectionGUI)
			{
				editModeSelectionGUI.ResetPos();
			}
		}
	}
	
	public int findInSelectedFaces(Face _face)
	{
		// Linear search; returns the list index of the entry for _face, or -1 when the face has no
		// entry.
		for (int index = 0; index < ma_SelectedFace.Count; index++)
		{
			FaceSelection faceSelection = ma_SelectedFace[index] as FaceSelection;
			if (faceSelection.face == _face)
			{
				return index;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// side is 0 for the front and 1 for the back. A face without an entry counts as not selected
	/// on either side.
	/// </summary>
	public bool isSelected(Face _face, int side)
	{
		int selFaceIndex = findInSelectedFaces(_face);
		bool isSelected = false;
		if (selFaceIndex != -1)
		{
			FaceSelection faceSelection = ma_SelectedFace[selFaceIndex] as FaceSelection;
			if (faceSelection.GetSideSelected(side))
			{
				isSelected = true;
			}			
		}

		return isSelected;
	}

	/// <summary>
	/// Adds to the current selection instead of replacing it; faces that already have an entry get
	/// both sides marked.
	/// </summary>
	public void selectAll()
	{
		foreach (Face aFace in currentMap.ma_Face)
		{
			rawAddToSelection_BothSides(aFace);
		}
	}

	/// <summary>
	/// Only side 0's plane is compared. Equal planes select the front and inverted planes select
	/// the back. The isSelected checks are needed because select toggles, and would deselect a side
	/// that is already selected.
	/// </summary>
	public void selectPlane(Vector4 plane)
	{
		foreach (Face aFace in currentMap.ma_Face)
		{
			Vector4 currentPlane = aFace.getPlane(0);
			if ( Utils.PlaneEquals(currentPlane, plane) )
			{
				// select first side
				if (!isSelected(aFace, 0))
				{
					select(aFace, 0);
				}
			}
			else if ( Utils.PlaneIsInvert(currentPlane, plane) )
			{
				// if not equal, then check invert to select reverse plane
			if (!isSelected(aFace, 1))
				{
					select(aFace, 1);
				}
			}
		}
	}

	/// <summary>
	/// Adds both sides of every face whose import tag matches, keeping the existing selection.
	/// </summary>
	public void selectImportTag(int importTag)
	{
		foreach (Face aFace in currentMap.ma_Face)
		{
			if (aFace.getImportTag() == importTag)
				{
					rawAddToSelection_BothSides(aFace);
				}
		}
	}

	/////
	public void magicWand_floodSelect(Face face, int searchedTextureId)
	{
		// A face recurses into its neighbours only when this call newly selected one of its
		// visible sides with the searched texture. Each face can gain at most two sides, so the
		// flood ends. Faces that are already selected, or that don't match, stop the spread at
		// their border.
		bool addSuccessful = false;
		RenderInfo renderInfo = face.getRenderInfo();
		for (int side = 0; side < 2; side++)
		{
			if (renderInfo.visibleFrom(side))
			{
				int textureId = renderInfo.getTextureId(side);
				if (textureId == searchedTextureId)
				{
					if (!isSelected(face, side))
					{
						select(face, side);
						addSuccessful = true;
					}
				}
			}
		}
		
		// if new faces were selected, try to find linked faces
		if (addSuccessful)
		{
			int neighbourCount = face.getNeighbourFaceCount();
			for (int i = 0; i < neighbourCount; i++)
			{
				Face neighbourFace = face.getNeighbourFace(i);
				magicWand_floodSelect(neighbourFace, searchedTextureId);
			}
		}
	}

	/// <summary>
	/// Scans the whole map. Hidden sides are skipped, and sides that are already selected are left
	/// alone instead of being toggled off.
	/// </summary>
	public void selectByTextureId(int textureId)
	{
		foreach (Face aFace in currentMap.ma_Face)
		{
			RenderInfo renderInfo = aFace.getRenderInfo();
			for (int side = 0; side < 2; side++)
			{
				if (renderInfo.visibleFrom(side))
				{
					int curTextureId = renderInfo.getTextureId(side);
					if (curTextureId == textureId && !isSelected(aFace, side))
					{
						select(aFace, side);
					}
				}
			}
		}
	}

	public void magicWand_select(Face face, int textureId, bool isContiguous)
	{
		if (isContiguous == true)
		{
			magicWand_floodSelect(face, textureId);
		}
		else
		{
			selectByTextureId(textureId);
		}
	}

	/// <summary>
	/// Copies the entries first because cleanSelection empties ma_SelectedFace. Each selected side
	/// of each copied entry then seeds a new search with that side's texture id. Seeds that share a
	/// texture add nothing more, because the search skips sides that are already selected.
	/// </summary>
	public void magicWandSelection(bool isContiguous)
	{
		ArrayList cachedFaceSelection = new ArrayList();
		for (int faceIndex = 0; faceIndex < ma_SelectedFace.Count; faceIndex++)
		{
			cachedFaceSelection.Add(ma_SelectedFace[faceIndex]);
		}
		
		cleanSelection();
		
		for (int faceIndex = 0; faceIndex < cachedFaceSelection.Count; faceIndex++)
		{
			FaceSelection faceSelection = cachedFaceSelection[faceIndex] as FaceSelection;
			for (int side = 0; side < 2; side++)
			{
				Face face = faceSelection.face;
				if (face != null && faceSelection.GetSideSelected(side))
				{
					RenderInfo renderInfo = face.getRenderInfo();
					int textureId = renderInfo.getTextureId(side);
					magicWand_select(face, textureId, isContiguous);
				}
			}
		}
	}
	/////	

	public void flipBackFaces()
	{
		if (currentMap != null)
		{
			currentMap.flipBackFaces();
		}
	}

	/// <summary>
	/// Reuses the face's existing entry if there is one, so repeated calls never add duplicates; a
	/// new entry is added to the list only after its outline exists.
	/// </summary>
	public void rawAddToSelection_BothSides(Face face)
	{
		int selectionIndex = findInSelectedFaces(face);
		FaceSelection faceSelection = (selectionIndex == -1) ? new FaceSelection() : ma_SelectedFace[selectionIndex] as FaceSelection;
		faceSelection.face = face;
		faceSelection.SelectBothSides();
		updateOutliner(faceSelection);
		if (selectionIndex == -1)
			ma_SelectedFace.Add(faceSelection);
	}
	
	/// <summary>
	/// Always appends a new entry without looking for an existing one; select calls it only after
	/// findInSelectedFaces returned -1.
	/// </summary>
	public void rawAddToSelection(Face face, int side)
	{
		FaceSelection faceSelection = new FaceSelection();
		faceSelection.face = face;
		faceSelection.selectedSide[side] = true;
		updateOutliner(faceSelection);
		ma_SelectedFace.Add(faceSelection);
	}

	/// <summary>
	/// The outline face is created only once per entry, from the point positions at that moment;
	/// later calls only refresh its textures. Texture 0 marks a selected side and texture 1 an
	/// unselected one, and both sides stay visible so the outline shows from either direction.
	/// </summary>
	public void updateOutliner(FaceSelection faceSelection)
	{
		Face aFace = faceSelection.face;
		if (aFace != null)
		{
			Face oFace = faceSelection.outlineFace;
			if (oFace == null)
			{
				int pointCount = aFace.getPointCount();
				if (pointCount == 4)
				{
				oFace = outlinerMap.addFaceSafe(
						aFace.getPoint(0).getPos(),
						aFace.getPoint(1).getPos(),
						aFace.getPoint(2).getPos(),
						aFace.getPoint(3).getPos()
						);
				}
				else if (pointCount == 3)
				{
					oFace = outlinerMap.addFaceSafe(
						aFace.getPoint(0).getPos(),
						aFace.getPoint(1).getPos(),
						aFace.getPoint(2).getPos()
						);
				}

				faceSelection.outlineFace = oFace;
			}
			oFace.getRenderInfo().setVisibleFrom(0, true);
			oFace.getRenderInfo().setVisibleFrom(1, true);
			oFace.getRenderInfo().setTextureId(0, faceSelection.GetSideSelected(0)?0:1);
			oFace.getRenderInfo().setTextureId(1, faceSelection.GetSideSelected(1)?0:1);
			outlinerMap.notifyGeometryChange();
		}
	}

	/// <summary>
	/// Replaces the selection. Because the list starts empty and each side is visited once, every
	/// select call here adds a side rather than removing one.
	/// </summary>
	public void selectAllFacesWithAnimSlot(int slot)
	{
		cleanSelection();
		if (currentMap != null)
		{
			int faceCount = currentMap.getFaceCount();
			Face aFace = null;
			for (int i = 0; i < faceCount; i++)
			{
				aFace = currentMap.getFace(i);
				if (aFace != null)
				{
					RenderInfo renderInfo = aFace.getRenderInfo();
					if (renderInfo != null)
					{
						for (int side = 0; side < 2; side++)
						{
							if (renderInfo.getFaceAnimSlot(side) == slot)
							{
								select(aFace, side);
							}
						}
					}
				}
			}
		}
	}

	// return : true if selection is a new face
	public bool select(Face _face, int _side)
	{
		// Toggles one side of one face. A face with no entry gets a new one. A selected side is
		// cleared, and clearing the last side removes both the outline face and the entry. An
		// unselected side is added to the entry. Returns true only when a side was added.
		bool newSelection = false;
		int selectionIndex = findInSelectedFaces(_face);
		if (selectionIndex == -1)
		{
			// Add
			rawAddToSelection(_face, _side);
			newSelection = true;
		}
		else
		{
			FaceSelection faceSelection = ma_SelectedFace[selectionIndex] as FaceSelection;
			if (faceSelection.GetSideSelected(_side))
			{
				// Remove
				faceSelection.SetSideSelected(_side,  false);
				// Once no side is left the entry is useless, so its outline face and the list slot
				// both go.
				if (faceSelection.GetSideSelectedCount() == 0)
				{
					outlinerMap.removeFace(faceSelection.outlineFace);
					ma_SelectedFace.RemoveAt(selectionIndex);
				}
			}
			else
			{
				// Add to existing selection item
				faceSelection.SetSideSelected(_side, true);
				newSelection = true;
			}

			updateOutliner(faceSelection);
		}

		return newSelection;
	}
	
	/// <summary>
	/// Adds one quad per unit of height, for y from i_YStart up to i_YEnd - 1, spanning from
	/// (xStart, zStart) to (xEnd, zEnd). Both sides are visible with the same texture, and the back
	/// side is flipped horizontally.
	/// </summary>
	public void buildWallStack(Map _map, int i_XStart, int i_ZStart, int i_XEnd, int i_ZEnd, int i_TextureId, int i_YStart, int i_YEnd)
	{
		for (int y = i_YStart; y < i_YEnd; y++)
		{
			Vector3 pos1 = new Vector3(i_XStart, y + 1, i_ZStart);
			Vector3 pos2 = new Vector3(i_XEnd, y + 1, i_ZEnd);
			Vector3 pos3 = new Vector3(i_XEnd, y, i_ZEnd);
			Vector3 pos4 = new Vector3(i_XStart, y, i_ZStart);
			Face aFace = _map.addFaceSafe(pos1, pos2, pos3, pos4);
			RenderInfo renderInfo = aFace.getRenderInfo();
			renderInfo.setTextureId(0, i_TextureId);
			renderInfo.setTextureId(1, i_TextureId);
			renderInfo.setVisibleFrom(0, true);
			renderInfo.setVisibleFrom(1, true);
			renderInfo.setTextureFlip(1, TextureFlip.HFlip);
			m_ColumnGizmoFaces.Add(aFace);
		}
	}

	public Vector3 getGlobalGizmoPos()
	{
		// Maps the local gizmo through the renderer's unit vectors. For example, with the renderer
		// at (10, 0, 0), unit x (1, 0, 0), unit y (0, 1, 0) and gizmo (2, 1, 0), the result is
		// (12, 1, 0).
		return currentMapRenderer.transform.position + (m_PointGizmoPos.x * currentMapRenderer.getXUnit()) + (m_PointGizmoPos.z * currentMapRenderer.getZUnit()) 
			+ (m_PointGizmoPos.y * currentMapRenderer.getYUnit());
	}

	
	public void updateColumnSelectionVisual()
	{
		// The stack ignores gizmo y, so the column stays at the renderer's height and only follows
		// x and z.
		stackMR.transform.position = currentMapRenderer.transform.position + (m_PointGizmoPos.x * currentMapRenderer.getXUnit()) + (m_PointGizmoPos.z * currentMapRenderer.getZUnit());
		// The index reaches 4 after the fourth corner is placed, so the guard skips moving any
		// cube in that state.
		if (mi_FaceCreation_CurPointIndex < ma_pointMR.Length)
		{
			if (ma_pointMR[mi_FaceCreation_CurPointIndex] != null)
				ma_pointMR[mi_FaceCreation_CurPointIndex].transform.position = getGlobalGizmoPos();
		}
	}

	public Vector3 getPointGizmoPos()
	{
		return m_PointGizmoPos;
	}

	public void setPointGizmoPos(Vector3 _pointGizmoPos)
	{
		// Moves the stack and the current corner cube to follow the new position.
		m_PointGizmoPos = _pointGizmoPos;
		updateColumnSelectionVisual();
	}

	public void setTwoSided(Face _face, int i_TextureId)
	{
		// Both sides get the same texture and are visible, so the winding of the face does not
		// change how it looks.
		RenderInfo renderInfo = _face.getRenderInfo();
		renderInfo.setTextureId(0, i_TextureId);
		renderInfo.setTextureId(1, i_TextureId);
		renderInfo.setVisibleFrom(0, true);
		renderInfo.setVisibleFrom(1, true);
	}

	/// <summary>
	/// Six faces of a unit cube centred on the origin, each made two-sided so the cube shows from
	/// inside and outside.
	/// </summary>
	public void buildCube(Map _map, int i_TextureId)
	{

		Face aFace;

		aFace = _map.addFaceSafe(new Vector3(-0.5F, -0.5F, -0.5F), new Vector3(0.5F, -0.5F, -0.5F), new Vector3(0.5F, -0.5F, 0.5F), new Vector3(-0.5F, -0.5F, 0.5F));
		setTwoSided(aFace, i_TextureId);

		aFace = _map.addFaceSafe(new Vector3(-0.5F, 0.5F, -0.5F), new Vector3(0.5F, 0.5F, -0.5F), new Vector3(0.5F, 0.5F, 0.5F), new Vector3(-0.5F, 0.5F, 0.5F));
		setTwoSided(aFace, i_TextureId);

		aFace = _map.addFaceSafe(new Vector3(-0.5F, 0.5F, -0.5F), new Vector3(0.5F, 0.5F, -0.5F), new Vector3(0.5F, -0.5F, -0.5F), new Vector3(-0.5F, -0.5F, -0.5F));
		setTwoSided(aFace, i_TextureId);

		aFace = _map.addFaceSafe(new Vector3(0.5F, 0.5F, -0.5F), new Vector3(0.5F, 0.5F, 0.5F), new Vector3(0.5F, -0.5F, 0.5F), new Vector3(0.5F, -0.5F, -0.5F));
		setTwoSided(aFace, i_TextureId);

		aFace = _map.addFaceSafe(new Vector3(0.5F, 0.5F, 0.5F), new Vector3(-0.5F, 0.5F, 0.5F), new Vector3(-0.5F, -0.5F, 0.5F), new Vector3(0.5F, -0.5F, 0.5F));
		setTwoSided(aFace, i_TextureId);

		aFace = _map.addFaceSafe(new Vector3(-0.5F, 0.5F, 0.5F), new Vector3(-0.5F, 0.5F, -0.5F), new Vector3(-0.5F, -0.5F, -0.5F), new Vector3(-0.5F, -0.5F, 0.5F));
		setTwoSided(aFace, i_TextureId);
	}
	
	public void moveColumnSelection(int i_X, int i_Z)
	{
		// Moves in whole grid steps and keeps the height. For example, x = 0.3 with i_X = 2 and
		// grid 0.1 gives 0.5.
		setColumnSelection(m_PointGizmoPos.x + i_X * mf_FaceCreation_GridScale,
			m_PointGizmoPos.z + i_Z * mf_FaceCreation_GridScale);
	}

	public void moveColumnSelection(Vector3 v_LocalMove)
	{
		// The input and the negated yaw of the renderer go through
		// EditModePlayer.rotateInputAroundY. Then x and z are scaled by the grid scale and y by
		// the step height.
		v_LocalMove = EditModePlayer.rotateInputAroundY(v_LocalMove, - currentMapRenderer.transform.eulerAngles.y);
		setColumnSelection(m_PointGizmoPos.x + v_LocalMove.x * mf_FaceCreation_GridScale,
		                   m_PointGizmoPos.y + v_LocalMove.y * mf_FaceCreation_StepHeight,
		                   m_PointGizmoPos.z + v_LocalMove.z * mf_FaceCreation_GridScale);
	}

	public void moveColumnSelectionGlobal(Vector3 v_GlobalMove)
	{
		// Adds the move as it is, with no grid, step or rotation scaling.
		setColumnSelection(m_PointGizmoPos.x + v_GlobalMove.x,
		                   m_PointGizmoPos.y + v_GlobalMove.y,
		                   m_PointGizmoPos.z + v_GlobalMove.z);
	}

	public void moveSelectedMapRenderer(Vector3 v_LocalMove)
	{
		// Moves the renderer along the world axes, without applying its rotation; x and z are
		// scaled by the grid scale and y by the step height.
		if (currentMapRenderer)
		{
			Vector3 newPos = new Vector3();
			newPos.x = currentMapRenderer.transform.position.x + v_LocalMove.x * mf_FaceCreation_GridScale;
			newPos.y = currentMapRenderer.transform.position.y + v_LocalMove.y * mf_FaceCreation_StepHeight;
			newPos.z = currentMapRenderer.transform.position.z + v_LocalMove.z * mf_FaceCreation_GridScale;
			currentMapRenderer.transform.position = newPos; 
		}
	}
	
	public Vector2 getColumnSelection()
	{
		return new Vector2(m_PointGizmoPos.x, m_PointGizmoPos.z);
	}

	public void setColumnSelection(float f_X, float f_Z)
	{
		// Ignored without a map. Every move drops the face selection, so a column move and a face
		// edit never act together.
		if (currentMap == null)
		{
			return;
		}

		cleanSelection();
		m_PointGizmoPos.x = f_X;
		m_PointGizmoPos.z = f_Z;
		updateColumnSelectionVisual();
	}

	public void setColumnSelection(float f_X, float f_Y ,float f_Z)
	{
		if (currentMap == null)
		{
			return;
		}
		
		cleanSelection();
		m_PointGizmoPos.x = f_X;
		m_PointGizmoPos.y = f_Y;
		m_PointGizmoPos.z = f_Z;
		updateColumnSelectionVisual();
	}

	/// <summary>
	/// Unlike setColumnSelection, this needs no selected map and keeps the face selection.
	/// </summary>
	public void setColumnSelectionLocalHeight(float f_LocalHeight)
	{
		m_PointGizmoPos.y = f_LocalHeight;
		updateColumnSelectionVisual();
	}

	public float getColumnSelectionLocalHeight()
	{
		return m_PointGizmoPos.y;
	}

	public void columnSelectionLocalHeightAddStep(int i_Steps)
	{
		// Adds whole steps: with a step height of 0.1, adding 3 steps raises y by 0.3.
		m_PointGizmoPos.y += i_Steps * mf_FaceCreation_StepHeight;
		updateColumnSelectionVisual();
	}

	public void faceCreationSetVisibility(Face _face)
	{
		// The face that we are creating is meant to be super pretty
		// so we are going to give it the right forward depending
		// on a duck test
		Vector3 v_FrontNormal = _face.getNormal(0);
		GameMode gameMode = Game.getInstance().getMode(typeof(GameMode_Editor));
		bool noPlayer = true;
		if (gameMode)
		{
			Player thePlayer = gameMode.GetPlayer();
			if (thePlayer)
			{
				noPlayer = false;
				Vector3 playerLook = thePlayer.transform.forward;
				// Flip if neccessary, in that case, we don't want the colmap to be
				// underploted prior to the flip because colmap is never single sided,
				// even if visibleFrom is not both sided
				v_FrontNormal = currentMapRenderer.transform.TransformDirection(v_FrontNormal);
				float dot = Vector3.Dot(playerLook, v_FrontNormal);
				// A positive dot means the front normal points the way the player looks, that is,
				// away from the player, so the geometry is flipped to face them.
				if (dot > 0.0f)
				{
					_face.flipGeo();
				}
			}
		}
		
		if (noPlayer) // for temp map generation (ex: testedit1x1)
		{
			//keep original rotation of face normal
		}
		
		// The visibility options are applied after any flip, so front and back refer to the final
		// orientation.
		_face.getRenderInfo().setVisibleFrom(0, mb_FaceCreation_VisibleFromFront);
		_face.getRenderInfo().setVisibleFrom(1, mb_FaceCreation_VisibleFromBack);
	}
	public void faceCreationTerminateCurrentFaceCreation()
	{
		// Resets to the first corner and hides cubes 1 to 3. Cube 0 stays in place and is moved
		// back onto the gizmo.
		mi_FaceCreation_CurPointIndex = 0;
		ma_pointMR[1].gameObject.renderer.enabled = false;
		ma_pointMR[2].gameObject.renderer.enabled = false;
		ma_pointMR[3].gameObject.renderer.enabled = false;
		updateColumnSelectionVisual();
	}
	
	public void faceCreationIncrementCurrentPointId()
	{
		// The index can reach 4 after the fourth corner; then no cube is shown and
		// columnSelectionPlacePointHere builds the face.
		mi_FaceCreation_CurPointIndex += 1;
		if (mi_FaceCreation_CurPointIndex < 4)
		{
			ma_pointMR[mi_FaceCreation_CurPointIndex].gameObject.renderer.enabled = true;
			updateColumnSelectionVisual();
		}
	}
	
	public void faceCreationDecrementCurrentPointId()
	{
		// Works only for indexes 1 to 3: it hides the cube for the current slot and steps back one
		// slot.
		if (mi_FaceCreation_CurPointIndex > 0 && mi_FaceCreation_CurPointIndex < 4)
		{
			ma_pointMR[mi_FaceCreation_CurPointIndex].gameObject.renderer.enabled = false;
			mi_FaceCreation_CurPointIndex -= 1;
			updateColumnSelectionVisual();
		}
	}
	
	public void columnSelectionPlacePointHere()
	{
		Face aFace = null;
		Vector3 currentPoint = m_PointGizmoPos;
		// Placing the same position twice in a row, by Unity's approximate Vector3 equality,
		// finishes the face early. After three corners it builds a triangle from them; after one
		// or two corners the repeat is ignored.
		if (mi_FaceCreation_CurPointIndex > 0 && mv_pointPos[mi_FaceCreation_CurPointIndex -1] == currentPoint)
		{
			if (mi_FaceCreation_CurPointIndex == 3)
			{
				aFace = currentMap.addFaceSafe(mv_pointPos[0], mv_pointPos[1], mv_pointPos[2]);
				faceCreationSetVisibility(aFace);
				faceCreationTerminateCurrentFaceCreation();
			}
			else
			{
			}
		}
		else
		{
			// Otherwise the corner is stored and the index advances; for example A, B, C and a
			// repeat of C gives triangle ABC, while A, B, C, D goes on to build a quad.
			mv_pointPos[mi_FaceCreation_CurPointIndex] = m_PointGizmoPos;
			faceCreationIncrementCurrentPointId();
			if (mi_FaceCreation_CurPointIndex > 3)
			{
				// In OnGrid mode the corners must also pass faceCreation_ABCDCanBeSubdivided; the
				// other modes subdivide whenever auto subdivide is on.
				bool createSubdividedFaces = mb_FaceCreation_AutoSubdivide;
				if (createSubdividedFaces && mi_FaceCreation_AutoSubdivideMode == AutoSubdivideMode.OnGrid)
				{
					createSubdividedFaces = faceCreation_ABCDCanBeSubdivided();
				}
				if (createSubdividedFaces)
				{
					if (mi_FaceCreation_AutoSubdivideMode == AutoSubdivideMode.OnGrid)
					{
						faceCreation_CreateSubdividedFaceOnGrid();
					}
					else
					{
						faceCreation_CreateSubdividedFace();
					}
				}
				else
				{
					// Plain quad in A, B, C, D order, used when subdivision is off or the corners
					// fail the grid test.
					aFace = currentMap.addFaceSafe(mv_pointPos[0], mv_pointPos[1], mv_pointPos[2], mv_pointPos[3]);
					faceCreationSetVisibility(aFace);
				}
				faceCreationTerminateCurrentFaceCreation();				
			}
		}
	}
		
	public bool faceCreation_ABCDCanBeSubdivided()
	{
		bool subdividedFaces = false;
		// One pair of opposite edges must keep x or y constant; z is not tested.
		if ((mv_pointPos[0].x == mv_pointPos[1].x && mv_pointPos[2].x == mv_pointPos[3].x) ||
		    (mv_pointPos[0].x == mv_pointPos[3].x && mv_pointPos[2].x == mv_pointPos[1].x) ||
		    (mv_pointPos[0].y == mv_pointPos[1].y && mv_pointPos[2].y == mv_pointPos[3].y) ||
		    (mv_pointPos[0].y == mv_pointPos[3].y && mv_pointPos[2].y == mv_pointPos[1].y))
		{
			// Parallelogram test. For example, A(0,0,0), B(0,0,2) and D(2,0,0) give B + D - A =
			// (2,0,2), which must equal C.
			if (mv_pointPos[1] + mv_pointPos[3] - mv_pointPos[0] == mv_pointPos[2])
			{
				subdividedFaces = true;
			}
		}
		
		return subdividedFaces;
	}
	
	public void faceCreation_CreateSubdividedFaceOnGrid()
	{
		//use the vectors to get the number of faces to create
		float[] aDistances = new float[2];
		// Directions go from A along AB and along AD. Each distance is taken from a single axis: y
		// for a purely vertical edge, otherwise z or x. Each direction is divided by its distance,
		// so an axis-aligned edge becomes a unit vector.
		Vector3[] DirVecs = new Vector3[2];

		DirVecs[0] = mv_pointPos[1] - mv_pointPos[0];
		DirVecs[1] = mv_pointPos[3] - mv_pointPos[0];
		
		for (int i = 0; i < 2; i++)
		{
			if (DirVecs[i].x == 0.0f && DirVecs[i].z == 0.0f && DirVecs[i].y != 0.0f)
			{
				aDistances[i] = DirVecs[i].y;
			}
			else if (DirVecs[i].x == 0.0f && DirVecs[i].z != 0.0f)
			{
				aDistances[i] = DirVecs[i].z;
			}
			else if (DirVecs[i].x != 0.0f && DirVecs[i].z == 0.0f)
			{
				aDistances[i] = DirVecs[i].x;
			}
			else if (DirVecs[i].x != 0.0f && DirVecs[i].z != 0.0f)
			{
				//this should never happen
				aDistances[i] = DirVecs[i].x;
			}
			aDistances[i] = Mathf.Abs(aDistances[i]);
			if (aDistances[i] != 0.0f)
				DirVecs[i] = DirVecs[i] / aDistances[i];
		}
		
		Vector3 P1, P2, P3, P4;
		Vector3 iniPos = mv_pointPos[0];
		Vector3[] lDirVecs = new Vector3[2];
		float dist1 = 1.0f;
		float dist2 = 1.0f;
		float s = mf_FaceCreation_AutoSubdivideGridScale;

		if (s <= 0.0f)
		{
			return;
		}
		
		// Tiles quads of size s from A. The last row and column are cut to fit: an edge of length
		// 5 with s = 2 gives widths 2, 2 and 1. A zero distance creates no faces.
		for (float f1 = 0.0f; f1 < aDistances[0]; f1 += s)
		{
			for (float f2 = 0.0f; f2 < aDistances[1]; f2 += s)
			{
				for (int v = 0; v < 2; v++) //construct a quad from 2 vectors
					lDirVecs[v] = DirVecs[v];
				
				dist1 = s;
				dist2 = s;
				if (f1 + dist1 > aDistances[0])
					dist1 = aDistances[0] - f1;
				if (f2 + dist2 > aDistances[1])
					dist2 = aDistances[1] - f2;
				
				P1 = iniPos + f1 * DirVecs[0] + f2 * DirVecs[1];
				P2 = P1 + lDirVecs[0] * dist1;
				P3 = P1 + lDirVecs[0] * dist1 + lDirVecs[1] * dist2;
				P4 = P1 + lDirVecs[1] * dist2;
				
				Face aFace = currentMap.addFaceSafe(P1, P2, P3, P4);
				faceCreationSetVisibility(aFace);
			}
		}
	}

	///////
	public void faceCreation_CreateSubdividedFace()
	{
		//using the scale as a dividor
		if (mf_FaceCreation_AutoSubdivideScale <= 0.0f)
		{
			// A zero or negative scale creates nothing here, though the caller still ends the face
			// creation.
			return;
		}

		float step = mf_FaceCreation_AutoSubdivideScale;
		
		Vector3 dirAB = mv_pointPos[1] - mv_pointPos[0];
		Vector3 dirAD = mv_pointPos[3] - mv_pointPos[0];
		Vector3 dirBC = mv_pointPos[2] - mv_pointPos[1];

		float distAB = dirAB.magnitude;
		float distAD = dirAD.magnitude;
		
		if (mi_FaceCreation_AutoSubdivideMode == AutoSubdivideMode.SubDivOnAB)
		{
			// In SubDivOnAB mode the scale is a division count along AB; for example, AB of length
			// 6 with scale 3 gives a step of 2. The same step is then used along AD.
			step = distAB / mf_FaceCreation_AutoSubdivideScale;
		}
		
		//iterator
		float prevTravelledABDist = 0;
		float travelledABDist = 0;
		float travelledDCDist = 0;
		
		//for output and for calculation optimization
		Vector3 out0 = mv_pointPos[0];
		Vector3 out1 = mv_pointPos[1];
		Vector3 DirBottom = out1 - out0;
		Vector3 upLeft, upRight, DirUp;
		
		//terminate loops
		bool continueHighLoop = true;
		bool continueLowLoop = true;
		
		// The outer loop walks from A towards D in rows, and the inner loop walks from A towards B
		// in columns. The last row and column are clamped to the exact edge length, so a length of
		// 3 with step 2 gives rows 2 and 1.
		while (continueHighLoop)
		{
			//reset low cursor
			prevTravelledABDist = 0;
			travelledABDist = 0;
			
			//upper cursor
			travelledDCDist += step;
			if (travelledDCDist >= distAD)
			{
				travelledDCDist = distAD;
				continueHighLoop = false;
			}
			
			//new dest of ray
			upLeft = mv_pointPos[0] + travelledDCDist / distAD * dirAD;
			// The right edge is interpolated along BC by the same fraction used on AD, so
			// non-parallelogram quads are still covered.
			upRight = mv_pointPos[1] + travelledDCDist / distAD * dirBC;
			DirUp = upRight - upLeft;
			
			continueLowLoop = true;
			while (continueLowLoop)
			{
				//horizotal cursor
				travelledABDist += step;
				if (travelledABDist >= distAB)
				{
					travelledABDist = distAB;
					continueLowLoop = false;
				}
				
				// Each cell is taken between the row's bottom and top lines at the previous and
				// current fractions along AB.
				Vector3 o1 = out0 + prevTravelledABDist / distAB * DirBottom;
				Vector3 o2 = out0 + travelledABDist / distAB * DirBottom;
				Vector3 o3 = upLeft + travelledABDist / distAB * DirUp;
				Vector3 o4 = upLeft + prevTravelledABDist / distAB * DirUp;
				
				Face aFace = currentMap.addFaceSafe(o1, o2, o3, o4);
				faceCreationSetVisibility(aFace);
				
				prevTravelledABDist = travelledABDist;
			}
			
			// Each row's top line becomes the next row's bottom, so neighbouring rows share their
			// edge positions exactly.
			out0 = upLeft;
			out1 = upRight;
			DirBottom = DirUp;
		}
	}
///////

	public void faceSelectionRotate(int i_90DegreeSteps)
	{
		// Rotation is kept as 0 to 3 quarter turns and wraps once: 3 + 1 gives 0, and 0 - 1 gives
		// 3. Hidden sides are skipped.
		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			Face face = faceSelection.face;
			RenderInfo renderInfo = face.getRenderInfo();
			for (int side = 0; side < 2; side++)
			{
				if (mb_SelectBothSides || faceSelection.GetSideSelected(side))
				{
					if (renderInfo.visibleFrom(side))
					{
						int textureRotate = (int)renderInfo.getTextureRotate(side);
						textureRotate += i_90DegreeSteps;
						if (textureRotate < 0)
						{
							textureRotate += 4;
						}
						else if (textureRotate > 3)
						{
							textureRotate -= 4;
						}
						renderInfo.setTextureRotate(side, (TextureRotate)textureRotate);
					}
				}
			}

		}
		currentMap.notifyUVChange();
	}

	/// <summary>
	/// Follows the selected sides only, ignores visibility and mb_SelectBothSides, and sends no
	/// change notification.
	/// </summary>
	public void faceSelectionSetAnimSlot(int slot)
	{
		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			Face face = faceSelection.face;
			for (int side = 0; side < 2; side++)
			{
				if (faceSelection.GetSideSelected(side))
				{
					RenderInfo renderInfo = face.getRenderInfo();
					renderInfo.setFaceAnimSlot(side, slot);
				}
			}
		}
	}	
	
	/// <summary>
	/// A negative id leaves every face unchanged and sends no notification.
	/// </summary>
	public void faceSelectionTextureSet(int i_TextureId)
	{
		if (i_TextureId >= 0)
		{
			foreach(FaceSelection faceSelection in ma_SelectedFace)
			{
				Face face = faceSelection.face;
				RenderInfo renderInfo = face.getRenderInfo();
				for (int side = 0; side < 2; side++)
				{
					if (mb_SelectBothSides || faceSelection.GetSideSelected(side))
					{
						if (renderInfo.visibleFrom(side))
						{
							renderInfo.setTextureId(side, i_TextureId);
						}
					}
				}

			}
			currentMap.notifyUVChange();
		}
	}	

	/// <summary>
	/// Sets the same flip on every visible selected side; hidden sides keep their flip.
	/// </summary>
	public void faceSelectionFlip(TextureFlip flip)
	{
		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			Face face = faceSelection.face;
			RenderInfo renderInfo = face.getRenderInfo();
			for (int side = 0; side < 2; side++)
			{
				if (mb_SelectBothSides || faceSelection.GetSideSelected(side))
				{
					if (renderInfo.visibleFrom(side))
					{
						renderInfo.setTextureFlip(side, flip);
					}
				}
			}
			
		}
		currentMap.notifyUVChange();
	}

	/// <summary>
	/// direction picks the flag that changes; the side loop only checks that the entry has a
	/// selected side, or that mb_SelectBothSides is on. Visibility changes geometry, so geometry is
	/// notified rather than UVs.
	/// </summary>
	public void faceSelectionSetVisibleFrom(int direction, bool visible)
	{
		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			Face face = faceSelection.face;
			RenderInfo renderInfo = face.getRenderInfo();
			for (int side = 0; side < 2; side++)
			{
				if (mb_SelectBothSides || faceSelection.GetSideSelected(side))
				{
					renderInfo.setVisibleFrom(direction, visible);
				}
			}
			
		}
		currentMap.notifyGeometryChange();
	}

	/// <summary>
	/// Removes every selected face from the map, then clears the list and the outline faces
	/// together.
	/// </summary>
	public void faceSelectionDelete()
	{
		if (currentMap != null)
		{
			foreach(FaceSelection faceSelection in ma_SelectedFace)
			{
				Face face = faceSelection.face;
				currentMap.removeFace(face);
			}
			cleanSelection();
			currentMap.notifyGeometryChange();
		}
	}

	/// <summary>
	/// Counts selected faces, on _side, whose normalized normal equals _normal and that contain
	/// edge AB. Walls use a count of exactly 1 to find border edges, since an edge shared by two
	/// such faces lies inside the selection.
	/// </summary>
	public int edgeSelectionCount(Point _edgeA, Point _edgeB, Vector3 _normal, int _side)
	{
		int facesFound = 0;

		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			if (faceSelection.GetSideSelected(_side))
			{
				Face face = faceSelection.face;
				Vector3 normal = face.getNormal(_side);
				normal.Normalize();
				if (normal == _normal)
					if (face.hasEdge(_edgeA, _edgeB))
						facesFound++;
			}
		}

		return facesFound;
	}
	
	/// <summary>
	/// Same count, but ignoring sides and normals.
	/// </summary>
	public int edgeSelectionCount(Point _edgeA, Point _edgeB)
	{
		int facesFound = 0;
		
		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			Face face = faceSelection.face;
			if (face.hasEdge(_edgeA, _edgeB))
				facesFound++;
		}
		
		return facesFound;
	}

	/// <summary>
	/// Builds a strip of quads from the edge along the normal, in bands of _subdivstep. For
	/// example, a height of 2.5 with step 1 gives bands from 0 to 1, 1 to 2 and 2 to 2.5. A zero or
	/// negative step is treated as 1.
	/// </summary>
	public void faceSelectionTryExtrudeWall(Face face, int _side, CardinalDirection _edge, float _height, float _subdivstep, bool _invertFaces)
	{
		Point pointA = face.getEdgePoint(_edge, 0);
		Point pointB = face.getEdgePoint(_edge, 1);

		if (_subdivstep <= 0.0f)
		{
			_subdivstep = 1.0f;
		}

		bool negativeHeight = false;
		if (_height < 0.0f)
		{
			negativeHeight = true;
		}

		Vector3[] posList = new Vector3[4];

		bool canExtrudeThisEdge = false;
		Vector3 normal;
		// With a custom normal, the border test ignores sides and face normals, since the selected
		// faces may not share the custom direction.
		if (mb_UseCustomFaceExtrudeNormal)
		{
			normal = mv_CustomFaceExtrudeNormal;
			canExtrudeThisEdge = edgeSelectionCount(pointA, pointB) == 1;
		}
		else
		{
			normal = face.getNormal(_side);
			normal.Normalize();
			canExtrudeThisEdge = edgeSelectionCount(pointA, pointB, normal, _side) == 1;
		}
		if (canExtrudeThisEdge)
		{
			float low = 0.0f;
			float high = 0.0f;
			float curHeightHigh = 0.0f;
			float curHeightLow = 0.0f;
			float absHeight = Mathf.Abs(_height);

			for (low = 0.0f; low < absHeight; low += _subdivstep)
			{
				high = low + _subdivstep;
				if (high > absHeight)
				{
					high = absHeight;
				}

				if (_height < 0.0f)
				{
					curHeightHigh = -low;
					curHeightLow = -high;
				}
				else
				{
					curHeightHigh = high;
					curHeightLow = low;
				}

				posList[0] = pointB.getPos() + normal * curHeightHigh;
				posList[1] = pointA.getPos() + normal * curHeightHigh;
				posList[2] = pointA.getPos() + normal * curHeightLow;
				posList[3] = pointB.getPos() + normal * curHeightLow;

				// Negative height and inversion each reverse the winding, so they cancel: height
				// -1 with inversion off flips the quad, and height -1 with inversion on does not.
				if (negativeHeight ^ _invertFaces)
				{
					invertFace(ref posList);
				}
				
				Face newFace = currentMap.addFaceSafe(posList[0], posList[1], posList[2], posList[3]);
				// Each wall band copies the render info of the source face.
				newFace.getRenderInfo().copy(face.getRenderInfo());
			}
		}
	}

	/// <summary>
	/// Reverses the winding while keeping the points in place: a quad 0,1,2,3 becomes 1,0,3,2, and
	/// a triangle becomes 1,0,2. Arrays of other lengths are left as they are.
	/// </summary>
	public void invertFace(ref Vector3[] av_FacePoint)
	{
		if (av_FacePoint != null)
		{
			Vector3 v_Swap;
			int i_PointCount = av_FacePoint.Length;

			switch(i_PointCount)
			{
			case 3:
				v_Swap = av_FacePoint[0];
				av_FacePoint[0] = av_FacePoint[1];
				av_FacePoint[1] = v_Swap;
				break;
			case 4:
				v_Swap = av_FacePoint[0];
				av_FacePoint[0] = av_FacePoint[1];
				av_FacePoint[1] = v_Swap;
				v_Swap = av_FacePoint[2];
				av_FacePoint[2] = av_FacePoint[3];
				av_FacePoint[3] = v_Swap;
				break;
			}
		}
	}

	public void faceSelectionExtrude(float _height, float _subdivStep, bool _keepOldFace, bool _createWalls, bool _invertFaces)
	{
		if (mb_UseCustomFaceExtrudeNormal)
		{
			// A zero custom normal cannot give a direction, so the extrusion is stopped with
			// nothing changed. Otherwise the stored normal is normalized in place.
			if (mv_CustomFaceExtrudeNormal == Vector3.zero)
			{
				Debug.LogError("ERROR : Custom Normal is null, extrusion failed");
				return;
			}
			else
			{
				mv_CustomFaceExtrudeNormal.Normalize();
			}
		}

		// The source positions are copied once per face and optionally inverted. Each selected
		// side then adds its own offset copy, so a face with both sides selected is extruded both
		// ways.
		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			Face face = faceSelection.face;

			int i_PointCount = face.getPointCount();
			Vector3[] av_NewFacePoint = new Vector3[i_PointCount];

			av_NewFacePoint[0] = face.getPoint(0).getPos();
			av_NewFacePoint[1] = face.getPoint(1).getPos();
			av_NewFacePoint[2] = face.getPoint(2).getPos();
			if (i_PointCount == 4)
			{
				av_NewFacePoint[3] = face.getPoint(3).getPos();
			}

			if (_invertFaces)
			{
				invertFace(ref av_NewFacePoint);
			}

			for (int side = 0; side < 2; side++)
			{
				if (faceSelection.GetSideSelected(side))
				{
					Vector3 normal;
					if (mb_UseCustomFaceExtrudeNormal)
					{
						normal = mv_CustomFaceExtrudeNormal;
					}
					else
					{
						normal = face.getNormal(side);
						normal.Normalize();
					}
					// The normal is unit length here, so the offset equals _height; a negative
					// height extrudes against the normal.
					normal = normal * _height;
					Face newFace = null;
					if (i_PointCount == 4)
					{
						newFace = currentMap.addFaceSafe(av_NewFacePoint[0] + normal,
						                                 av_NewFacePoint[1] + normal,
						                                 av_NewFacePoint[2] + normal,
						                                 av_NewFacePoint[3] + normal);
					}
					else
					{
						newFace = currentMap.addFaceSafe(av_NewFacePoint[0] + normal,
						                                 av_NewFacePoint[1] + normal,
						                                 av_NewFacePoint[2] + normal);
					}
					newFace.getRenderInfo().copy(face.getRenderInfo());

					// Walls are built from the source face's edges: three for a triangle, four for
					// a quad.
					if (_createWalls)
					{
						faceSelectionTryExtrudeWall(face, side, CardinalDirection.North, _height, _subdivStep, _invertFaces);
						faceSelectionTryExtrudeWall(face, side, CardinalDirection.East, _height, _subdivStep, _invertFaces);
						faceSelectionTryExtrudeWall(face, side, CardinalDirection.South, _height, _subdivStep, _invertFaces);
						if (i_PointCount == 4)
						{
							faceSelectionTryExtrudeWall(face, side, CardinalDirection.West, _height, _subdivStep, _invertFaces);
						}

					}
				}
			}
		}

		// Old faces are deleted only after all walls are built, because the border test reads the
		// still-intact selection. The new faces are not selected.
		if (!_keepOldFace)
		{
			faceSelectionDelete();
		}
		currentMap.notifyGeometryChange();
	}
	//////////

	private Vector3 mv_CustomFaceExtrudeNormal = new Vector3(0.0f, 1.0f, 0.0f);

	/// <summary>
	/// Defaults: the front is visible and the back hidden, auto subdivide runs on the grid with
	/// size 2, and grid and step are both 0.1.
	/// </summary>
	private bool mb_FaceCreation_VisibleFromFront = true;
	private bool mb_FaceCreation_VisibleFromBack = false;
	private bool mb_FaceCreation_AutoSubdivide = true;
	private float mf_FaceCreation_AutoSubdivideGridScale = 2.0f;
	private float mf_FaceCreation_AutoSubdivideScale = 2.0f;
	private AutoSubdivideMode mi_FaceCreation_AutoSubdivideMode = AutoSubdivideMode.OnGrid;

	private float mf_FaceCreation_GridScale = 0.1f;
	private float mf_FaceCreation_StepHeight = 0.1f;

	private bool mb_UseCustomFaceExtrudeNormal = false;

	///edge extrusion
	public Vector3 faceSelectionEdgeGetPointNormal(Face face, Point _edgePointA, Point _edgePointB, Vector3 _faceNormal, Vector3 _defaultSideNormal)
	{
		// Walks the edges at A other than AB and stops at the first one used by exactly one face
		// with the given normal. It bisects AB and that edge AC with Slerp at 0.5 and negates the
		// result. It accepts the result only when it lies nearly in the face plane (|dot| < 0.1),
		// then normalizes it and turns it to agree with the default. When no edge qualifies, the
		// default normal is returned.
		bool normalFound = false;
		Vector3 returnValue = _defaultSideNormal;

		Point pointA = _edgePointA;
		Point pointB = _edgePointB;

		////
		int edgeCount = pointA.getEdgeCount();
		Debug.Log("Looking for normal in point " + pointA.getPos());
		for (int i = 0; i < edgeCount && !normalFound; i++)
		{
			Edge edge = pointA.getEdge(i);
			if ( !edge.matches(pointB) )
			{
				int matchCount = edge.getFaceReferenceCountWithNormal(_faceNormal);
				if (matchCount == 1)
				{
					Point otherPointC = edge.getOtherPoint(pointA);
					Vector3 ab = pointB.getPos() - pointA.getPos();
					Vector3 ac = otherPointC.getPos() - pointA.getPos();
					
					// 2 edges cross, we're looking for ONE edge that isn't the one we want
					// that is neighbour to _edgePointA
					Vector3 slerp = Vector3.Slerp(ab, ac, 0.5f);
					// The bisector of AB and AC points into the corner, so it is negated to point
					// outward from A.
					slerp = -slerp;
					float dot = Vector3.Dot(slerp, _faceNormal);
					
					if (Mathf.Abs(dot) < 0.1)
					{
						normalFound = true;
						returnValue = slerp;

						//check inversion of returned normal
						returnValue.Normalize();
						// The bisector may still face inward on concave corners, so its sign is
						// checked against the default edge normal.
						float dotfinal = Vector3.Dot(_defaultSideNormal, returnValue);
						if (dotfinal < 0.0f)
						{
							returnValue = -returnValue;
							Debug.Log("last minute normal inversion");
						}

						Debug.Log("Edge " + i + " Success! Found a slerped normal in point " + pointA.getPos()
						          + " where v1 is " + ab
						          + " from cur edge with " + pointB.getPos()
						          + "and v2 is " + ac
						          + " from next edge with " + otherPointC.getPos()
						          + ". \nSlerp result: " + returnValue);
					}
					else
					{
					}
				}
				else
				{
				}
			}
			else
			{
			}
		}
		///
		
		return returnValue;
	}

	/// <summary>
	/// North maps to -x, East to +z, South to +x and West to -z. Any other value gives the zero
	/// vector.
	/// </summary>
	public Vector3 getCardinalNormal(CardinalDirection _direction)
	{
		Vector3 normal = Vector3.zero;
		switch(_direction)
		{
		case CardinalDirection.North :
			normal = new Vector3(-1.0f, 0.0f, 0.0f);
			break;
		case CardinalDirection.East :
			normal = new Vector3(0.0f, 0.0f, 1.0f);
			break;
		case CardinalDirection.South :
			normal = new Vector3(1.0f, 0.0f, 0.0f);
			break;
		case CardinalDirection.West :
			normal = new Vector3(0.0f, 0.0f, -1.0f);
			break;
		}

		return normal;
	}

	/// <summary>
	/// Projects the face centre onto line AB and returns the unit vector from the centre to that
	/// projection, pointing outward across the edge. For example, a centre at the origin with
	/// A(1,0,-1) and B(1,0,1) gives (1,0,0). When the centre lies on the line the result stays
	/// zero.
	/// </summary>
	public Vector3 getDefaultEdgeNormal(Vector3 _faceCenter, Vector3 _edgePointA, Vector3 _edgePointB)
	{
		Vector3 midEdge = Utils.OrthoProjectPointOnLine(_faceCenter, _edgePointA, _edgePointB);
		Vector3 normal = (midEdge - _faceCenter);
		if (normal != Vector3.zero)
		{
			normal.Normalize();
		}

		Debug.Log("Default Edge Normal:\n" + "A" + _edgePointA + "\nB" + _edgePointB +
		          "\ncenter" + _faceCenter + "\ncenter proj on AB" + midEdge
		          + "\nnormal" + normal);
		return normal;
	}

	/// <summary>
	/// Extrudes one border edge outward within the face plane, with a separate normal at each end
	/// so that walls on neighbouring edges can meet at corners. A zero or negative step is treated
	/// as 1.
	/// </summary>
	public void faceSelectionTryExtrudeEdge(Face face, int _side, CardinalDirection _edge, float _height, float _subdivstep)
	{
		Point pointA = face.getEdgePoint(_edge, 0);
		Point pointB = face.getEdgePoint(_edge, 1);

		if (_subdivstep <= 0.0f)
		{
			_subdivstep = 1.0f;
		}

		Vector3[] posList = new Vector3[4];

		Edge curEdge = face.getEdge(pointA, pointB);
		if (curEdge != null)
		{
			Vector3 faceNormal = face.getNormal(_side);

			// The edge is extruded only when no other face with the same normal shares it, that
			// is, only on the border of a coplanar region.
			bool canExtrude = curEdge.getFaceReferenceCountWithSameNormal(face) == 0;
			if (canExtrude)
			{
				///

				Vector3 centerFace = face.getCenter();
				Vector3 cardinalDefault = getDefaultEdgeNormal(centerFace, pointA.getPos(), pointB.getPos());
				Vector3 BACardinalDefault = cardinalDefault;

				Vector3 normalA = faceSelectionEdgeGetPointNormal(face, pointA, pointB, faceNormal, cardinalDefault);
				Vector3 normalB = faceSelectionEdgeGetPointNormal(face, pointB, pointA, faceNormal, BACardinalDefault);

				///


				float low = 0.0f;
				float high = 0.0f;
				float curHeightHigh = 0.0f;
				float curHeightLow = 0.0f;
				float absHeight = Mathf.Abs(_height);

				for (low = 0.0f; low < absHeight; low += _subdivstep)
				{
					high = low + _subdivstep;
					if (high > absHeight)
					{
						high = absHeight;
					}

					if (_height < 0.0f)
					{
						curHeightHigh = -low;
						curHeightLow = -high;
					}
					else
					{
						curHeightHigh = high;
						curHeightLow = low;
					}

					// Bands run from A and B along their own end normals, with the low edge first.
					posList[0] = pointB.getPos() + normalB * curHeightLow;
					posList[1] = pointA.getPos() + normalA * curHeightLow;
					posList[2] = pointA.getPos() + normalA * curHeightHigh;
					posList[3] = pointB.getPos() + normalB * curHeightHigh;

					// Positions are only queued here; faceSelectionExtrudeEdges adds the faces
					// after every edge of every selected face has been examined.
					mav_EdgeExtrusionPosStack.Add(posList[0]);
					mav_EdgeExtrusionPosStack.Add(posList[1]);
					mav_EdgeExtrusionPosStack.Add(posList[2]);
					mav_EdgeExtrusionPosStack.Add(posList[3]);
					ma_EdgeExtrusionRenderInfoStack.Add(face.getRenderInfo());
					Debug.Log("Edge extrusion success A:" + normalA + "B:" + normalB + " " + curHeightLow + " -> " + curHeightHigh +
					          "\n" + posList[0] +
					          "\n" + posList[1] +
					          "\n" + posList[2] +
					          "\n" + posList[3] +
					          "\n");
				}
			}
		}
		else
		{
			Debug.Log("Edge extrusion failure : map ain't cooked");
		}
	}

	/// <summary>
	/// Four positions per entry of the render info stack: entry i owns positions 4i to 4i + 3.
	/// </summary>
	private System.Collections.Generic.List<Vector3> mav_EdgeExtrusionPosStack = new System.Collections.Generic.List<Vector3>();
	private System.Collections.Generic.List<RenderInfo> ma_EdgeExtrusionRenderInfoStack = new System.Collections.Generic.List<RenderInfo>();
	
	public void faceSelectionExtrudeEdges(float _height, float _subdivStep, bool _keepOldFace, bool _invertFaces)
	{
		// Both stacks are fields, so they are cleared first to drop bands left over from an
		// earlier call.
		mav_EdgeExtrusionPosStack.Clear();
		ma_EdgeExtrusionRenderInfoStack.Clear();
		foreach(FaceSelection faceSelection in ma_SelectedFace)
		{
			Face face = faceSelection.face;
			
			int i_PointCount = face.getPointCount();
			
			for (int side = 0; side < 2; side++)
			{
				if (faceSelection.GetSideSelected(side))
				{
					faceSelectionTryExtrudeEdge(face, side, CardinalDirection.North, _height, _subdivStep);
					faceSelectionTryExtrudeEdge(face, side, CardinalDirection.East, _height, _subdivStep);
					faceSelectionTryExtrudeEdge(face, side, CardinalDirection.South, _height, _subdivStep);
					if (i_PointCount == 4)
					{
						faceSelectionTryExtrudeEdge(face, side, CardinalDirection.West, _height, _subdivStep);
					}
					
				}
			}
		}
		
		// One face per queued band, with the render info of the face it came from.
		int count = ma_EdgeExtrusionRenderInfoStack.Count;
		for (int i = 0; i < count; i++)
		{
			int ci = i * 4;
			Face newFace = null;
			if (!_invertFaces)
			{
				newFace = currentMap.addFaceSafe(mav_EdgeExtrusionPosStack[ci],
				                                 mav_EdgeExtrusionPosStack[ci + 1],
				                                 mav_EdgeExtrusionPosStack[ci + 2],
				                                 mav_EdgeExtrusionPosStack[ci + 3]);
			}
			else
			{
				// Reverses the winding with the same swap as invertFace: order 1,0,3,2.
				newFace = currentMap.addFaceSafe(mav_EdgeExtrusionPosStack[ci + 1],
				                                 mav_EdgeExtrusionPosStack[ci],
				                                 mav_EdgeExtrusionPosStack[ci + 3],
				                                 mav_EdgeExtrusionPosStack[ci + 2]);
			}
			newFace.getRenderInfo().copy(ma_EdgeExtrusionRenderInfoStack[i]);
		}
		
		// Deletes the old faces only after all new faces are added, and drops the selection with
		// them.
		if (!_keepOldFace)
		{
			faceSelectionDelete();
		}
		currentMap.notifyGeometryChange();
	}
}
