/*
 * Drives a scripted GameSession through the level editor and checks what the clicks, keys and
 * typed fields leave behind: editor state on the EditModeSelection component, the outline map,
 * scene transforms, and files under the game's data folder. Every test opens its own session in a
 * using block and enters the editor through EnterEditor. Most then aim the camera with
 * LookAtBodyBox, or pick the floor with SelectFloor. Every test ends by asserting that the session
 * logged no errors. The fixed mouse positions only hit their faces after the camera path in
 * LookDownAtTheOrigin, so these helper calls must come before any click.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests
{
	// The first level loaded, then Escape and the main menu's "Editor".
	static GameSession EnterEditor()
	{
		// The session is returned undisposed; the calling test owns it and disposes of it in its
		// using block.
		GameSession game = new GameSession();
		game.PickEnglish();
		game.NewGame();
		// The frames steps advance the game between inputs, so the screen left by one command has
		// been drawn before the next click looks for its label.
		game.Run("key Escape", "frames 2", "click Editor", "frames 3");
		return game;
	}

	// The editor camera turned 60 degrees down with the mouse, then backed off with CamEdit held: it looks from (0, 5.2, -3)
	// at the origin, where the mouse at the screen's centre points.
	static void LookDownAtTheOrigin(GameSession game)
	{
		// Setting the axis back to 0 ends the turn after four frames. The final mouse position,
		// 512 x 384, is half of 1024 x 768, which is the screen centre the aim relies on.
		game.Run("axis Mouse Y -1", "frames 4", "axis Mouse Y 0", "hold Mouse1", "hold DownArrow", "frames 50", "release DownArrow", "release Mouse1",
			"frames 1", "mouse 512 384");
	}

	// A renderer of the Heron's body box (0.5 x 0.8 x 0.3 m at the origin): the mouse at the screen's centre points at
	// its front face, 56 pixels higher at its top.
	static void LookAtBodyBox(GameSession game)
	{
		// Once "End Obj. Create" closes object creation, the new renderer stays selected, and the
		// camera move that follows aims at it.
		game.Run("click New ...", "frames 1", "click New Map Rend.", "frames 1", "field PackageName:Map:MapName=UPDG:Map:Char_Heron_Body",
			"click Create!", "frames 3", "click End Obj. Create");
		LookDownAtTheOrigin(game);
	}

	/// <summary>
	/// Looks the object up by name on every read, so it always reflects the current scene. If the
	/// object is missing, GetComponent is called on null and throws a NullReferenceException.
	/// </summary>
	static EditModeSelection Selection
	{
		get { return GameObject.Find("EditModeSelection").GetComponent<EditModeSelection>(); }
	}

	// An Inspector call on the editor's EditModeSelection component.
	static string CallSelection(GameSession game, string call)
	{
		// SingleOrDefault returns the call's one output line, or null when it prints nothing. It
		// throws if the call prints more than one line.
		return game.Run("call GameMode_Editor/EditModeSelection/EditModeSelection." + call).SingleOrDefault();
	}

	// The outline faces drawn over the selected faces.
	static Map Outliner
	{
		// Single throws unless exactly one scene object carries this name.
		get { return Host.SceneObjects().Single(o => o.name == "SYS MR: Outliner").GetComponent<MapRenderer>().getMap(); }
	}

	static Transform Floor
	{
		get { return HostCommands.FindObject("Game/LevelRoot/Floor").transform; }
	}

	// "Select ..." and the floor's map in the Map Selector.
	static void SelectFloor(GameSession game)
	{
		game.Run("click Select ...", "frames 1", "click UPDG:Map:Hangar_Floor", "frames 2");
	}

	// Each key pressed for a frame, then let go for a frame.
	static void Keys(GameSession game, params string[] keys)
	{
		foreach (string key in keys)
		{
			game.Run("key " + key, "frames 2");
		}
	}

	[Fact]
	public void EditModeWindowRenamesTheLevelAndSavesItWithItsDependencies()
	{
		using (GameSession game = EnterEditor())
		{
			// The first two fields rename the level and its key from Hangar to Hangar2. Each save
			// asks for confirmation, hence the YES after it.
			game.Run("field Hangar=Hangar2", "field UPDG:Level:Hangar=UPDG:Level:Hangar2", "frames 1",
				"click Save Level", "frames 1", "click YES", "frames 1", "click Save Bin Level", "frames 1", "click YES", "frames 1");
			string level = File.ReadAllText(game.DataFile("GameData/UPDG/Level/Hangar2.Level.xml"));
			Assert.Contains("<data>UPDG:Level:Hangar2</data>", level);
			Assert.Contains("<data>Hangar2</data>", level);
			Assert.Contains("<data>SpawnPoint</data>", level);
			// The dependency file is read line by line, so the floor's map must stand on a line of
			// its own.
			Assert.Contains("UPDG:Map:Hangar_Floor", File.ReadAllLines(game.DataFile("GameData/UPDG/LevelDependencies/Hangar2.LevelDependencies.txt")));
			Assert.Contains("<data>Hangar2</data>", File.ReadAllText(game.DataFile("GameData/UPDG/Level/Hangar2.RESDBG.Level.xml")));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void CreateNewMakesAMapAndARendererFromAMapFileAndTheMapSelectorPicksARenderer()
	{
		using (GameSession game = EnterEditor())
		{
			game.Run("click New ...", "frames 1", "click New Map", "frames 1", "field NewMap_00=UPDG:Map:Crate", "field TA.GEO=TA.GEO",
				"click Create!", "frames 2");
			Map crate = Selection.getSelectedMap();
			Assert.Equal("UPDG:Map:Crate", crate.getName());
			Assert.Equal("UPDG:TextureAtlas:TA.GEO", crate.getOccurence(0).GetTextureAtlasKey());
			Assert.NotNull(Selection.getSelectedMapRenderer().getTextureAtlas());
			game.Run("click New Map Rend.", "frames 1", "field PackageName:Map:MapName=UPDG:Map:Char_Heron_Body", "click Create!", "frames 3");
			Assert.Equal("UPDG:Map:Char_Heron_Body", Selection.getSelectedMap().getName());
			// A fresh renderer of the body box brings its map's six faces.
			Assert.Equal(6, Selection.getSelectedMap().getFaceCount());
			game.Run("click End Obj. Create", "click Select ...", "frames 2");
			// The three lines after the window title list the floor's map first, then the two
			// created maps in the order they were made.
			Assert.Equal(new[] { "button: UPDG:Map:Hangar_Floor", "button: UPDG:Map:Crate", "button: UPDG:Map:Char_Heron_Body" },
				game.Screen().SkipWhile(l => l != "window: Map Selector").Skip(1).Take(3));
			// Picking a map makes the floor's own renderer the selection and closes the selector
			// window.
			game.Run("click UPDG:Map:Hangar_Floor", "frames 2");
			Assert.Same(Floor.GetComponent<MapRenderer>(), Selection.getSelectedMapRenderer());
			Assert.DoesNotContain("window: Map Selector", game.Screen());
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void AMouseClickPicksTheFaceUnderItAndCtrlAddsToTheSelection()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			// The click at the centre hits the body box's front face, whose first normal faces the
			// camera at (0, 0, -1).
			game.Run("button 0", "frames 1");
			Face front = Selection.getFaceSelection(0).face;
			Assert.Equal(new Vector3(0, 0, -1), front.getNormal(0));
			// With Ctrl held, the top face, 440 - 384 = 56 pixels higher, is added instead of
			// replacing the front face.
			game.Run("hold LeftControl", "mouse 512 440", "button 0", "frames 1", "release LeftControl", "frames 1");
			Assert.Contains("label: 2 faces selected", game.Screen());
			Assert.Equal(new Vector3(0, 1, 0), Selection.getFaceSelection(1).face.getNormal(1));
			// Without Ctrl, a click at the same spot replaces the whole selection with the top
			// face alone. The outline then drops to one face.
			game.Run("button 0", "frames 1");
			Assert.Equal(1, Selection.getFaceSelectionLength());
			Assert.NotSame(front, Selection.getFaceSelection(0).face);
			Assert.Equal(1, Outliner.getFaceCount());
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void EditTabSelectsByPlaneAllAndTexture()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			// The front face is picked and stepped by +1, then replaced by the top face. Select
			// Planes keeps just that one face, since no other face shares its plane.
			game.Run("button 0", "frames 1", "click +1", "frames 1", "mouse 512 440", "button 0", "frames 1", "click Select Planes", "frames 1");
			Assert.Equal(1, Selection.getFaceSelectionLength());
			Assert.Equal(new Vector3(0, 1, 0), Selection.getFaceSelection(0).face.getNormal(1));
			game.Run("click Select All", "frames 1");
			Assert.Equal(6, Selection.getFaceSelectionLength());
			// Selecting all or the selection's planes again keeps one entry a face, with both its sides.
			CallSelection(game, "selectAll");
			Assert.Equal("6", CallSelection(game, "getFaceSelectionLength"));
			game.Run("click Select Planes", "frames 1");
			Assert.Equal(6, Selection.getFaceSelectionLength());
			Assert.True(Enumerable.Range(0, 6).All(i => Selection.getFaceSelection(i).GetSideSelectedCount() == 2));
			Assert.Equal(6, Outliner.getFaceCount());
			// From the top face, the wand takes every side sharing its texture. The front's first
			// side was stepped by +1 above, so it is left out while its second side is taken.
			game.Run("button 0", "frames 1", "click Texture Magic Wand", "frames 1");
			Assert.Equal(6, Selection.getFaceSelectionLength());
			FaceSelection front = Enumerable.Range(0, 6).Select(i => Selection.getFaceSelection(i)).Single(f => f.face.getNormal(0) == new Vector3(0, 0, -1));
			Assert.False(front.GetSideSelected(0));
			Assert.True(front.GetSideSelected(1));
			// The wand from many faces of a texture (all but the top's front side): each adds its faces, none takes them off again.
			game.Run("click Select All", "frames 1", "hold LeftControl", "button 0", "frames 1", "release LeftControl", "frames 1",
				"click Texture Magic Wand", "frames 1");
			Assert.Equal(6, Selection.getFaceSelectionLength());
			Assert.True(Enumerable.Range(0, 6).All(i => Selection.getFaceSelection(i).GetSideSelectedCount() == 2));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void EditTabChangesTheSelectedFacesAndDeletesThem()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			game.Run("button 0", "frames 1");
			Face front = Selection.getFaceSelection(0).face;
			RenderInfo info = front.getRenderInfo();
			// On side 0, +1 +1 -1 leaves texture 1. +90 +90 -90 leaves one quarter turn, and both
			// flips leave HVFlip. Side 1 is untouched and keeps texture 0.
			game.Run("click +1", "frames 1", "click +1", "frames 1", "click -1", "frames 1", "click +90", "frames 1", "click +90", "frames 1",
				"click -90", "frames 1", "click HFlip", "frames 1", "click VFlip", "frames 1");
			Assert.Equal(1, info.getTextureId(0));
			Assert.Equal(0, info.getTextureId(1));
			Assert.Equal(TextureRotate.Rotate90, info.getTextureRotate(0));
			Assert.Equal(TextureFlip.HVFlip, info.getTextureFlip(0));
			game.Run("click Front", "frames 1");
			Assert.False(info.visibleFrom(0));
			// Flipping the backfaces reverses the front's normal to (0, 0, 1) and swaps its sides.
			// The hidden side becomes side 1, and texture 1 moves there.
			game.Run("click Flip All Map Backfaces", "frames 1");
			Assert.Equal(new Vector3(0, 0, 1), front.getNormal(0));
			Assert.True(info.visibleFrom(0));
			Assert.False(info.visibleFrom(1));
			Assert.Equal(1, info.getTextureId(1));
			game.Run("click Delete Face(s)", "frames 1");
			Assert.Equal(5, Selection.getSelectedMap().getFaceCount());
			Assert.DoesNotContain(front, Selection.getSelectedMap().ma_Face);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void ExtrudeTabExtrudesTheSelectionAndItsEdgesWithTheirOptions()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			// The top face, at the upper mouse position, is extruded with the value typed into the
			// field labelled 4 set to 1 and the one labelled 2 set to 0.5.
			game.Run("mouse 512 440", "button 0", "frames 1", "click Extrude", "frames 1",
				"click 4", "frames 1", "field 4=1", "frames 1", "key Return", "frames 1",
				"click 2", "frames 1", "field 2=0.5", "frames 1", "key Return", "frames 1", "click Extrude #2", "frames 1");
			Map box = Selection.getSelectedMap();
			// The count is 6 - 1 + 1 + 4 * 2 = 14: the box's six faces less the picked top, plus
			// one moved face and eight more faces.
			Assert.Equal(6 - 1 + 1 + 4 * 2, box.getFaceCount());
			Assert.Contains(box.ma_Face, f => f.ma_Point.All(p => Mathf.Abs(p.getPos().y - 1.8f) < 0.001f));
			// The options are toggled and the front face is extruded again, with the field
			// labelled 1 set to 0 and the one labelled 0 set to 1. This adds exactly one face.
			game.Run("mouse 512 384", "button 0", "frames 1", "click Keep Old Face", "click Create Walls", "click Use Custom Extrude Normal",
				"click Invert Faces", "frames 1", "click 1 #2", "frames 1", "field 1=0", "frames 1", "key Return", "frames 1",
				"click 0", "frames 1", "field 0=1", "frames 1", "key Return", "frames 1", "click Extrude #2", "frames 1");
			Assert.Equal(15, box.getFaceCount());
			Face moved = box.ma_Face[14];
			Assert.Equal(new Vector3(0, 0, 1), moved.getNormal(0));
			// The added face, last in the list at index 14, now faces +z. It stays in the front
			// plane z = -0.15, half the box's 0.3 m depth, and lies wholly beyond x = 0.7.
			Assert.True(moved.ma_Point.All(p => p.getPos().x > 0.7f && Mathf.Abs(p.getPos().z + 0.15f) < 0.001f));
			game.Run("click Extrude Edges", "frames 1");
			// Extruding the edges adds 3 * 2 = 6 faces, all in the same front plane.
			Assert.Equal(15 + 3 * 2, box.getFaceCount());
			Assert.True(box.ma_Face.Skip(15).All(f => f.ma_Point.All(p => Mathf.Abs(p.getPos().z + 0.15f) < 0.001f)));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void OccurencesTabAddsEditsAndChangesTheRenderersOccurence()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			// The empty key field is filled with Alt, which adds a second occurence on atlas
			// TA.GEO.
			game.Run("button 0", "frames 1", "click Occurences", "frames 1", "click ADD NEW OCCURENCE", "frames 1",
				"field =Alt", "field TA.GEO=TA.GEO", "click Add", "frames 1");
			Map box = Selection.getSelectedMap();
			Assert.Equal(2, box.getOccurenceCount());
			Assert.Equal("UPDG:TextureAtlas:TA.GEO", box.getOccurence(1).GetTextureAtlasKey());
			// The edit changes the new occurence's key and moves it to the atlas TA.HERON.
			game.Run("click Edit #4", "frames 1", "field Alt=Alt2", "field UPDG:TextureAtlas:TA.GEO=UPDG:TextureAtlas:TA.HERON", "frames 1",
				"click Validate Changes", "frames 1");
			Assert.Equal("Alt2", box.getOccurence(1).GetKey());
			Assert.Equal("UPDG:TextureAtlas:TA.HERON", box.getOccurence(1).GetTextureAtlasKey());
			// Typing Alt2 into this empty field switches the selected renderer to that occurence,
			// and the screen label shows it.
			game.Run("click Edit #2", "frames 1", "field =Alt2", "click Validate Changes", "frames 2");
			Assert.Equal("Alt2", Selection.getSelectedMapRenderer().getMapOccurenceKey());
			Assert.Contains("label: Key : [Alt2]", game.Screen());
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void AnimationTabKeepsSlotKeysAndAssignsAndSelectsFacesBySlot()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			// Three slots are added, the first two are named Door and Lamp, and "- 1" removes one.
			// "To Sel #2" then puts the selected front face in slot 1.
			game.Run("button 0", "frames 1", "click Animation", "frames 1", "click + 1", "frames 1", "click + 1", "frames 1", "click + 1", "frames 1",
				"field =Door", "frames 1", "field =Lamp", "frames 1", "click - 1", "frames 1", "click To Sel #2", "frames 1");
			Map box = Selection.getSelectedMap();
			Face front = Selection.getFaceSelection(0).face;
			Assert.Equal(new[] { "Door", "Lamp" }, box.ma_FaceAnimSlotKey);
			Assert.Equal(1, front.getRenderInfo().getFaceAnimSlot(0));
			// The top face is selected, then "Sel All #2" replaces the selection with the faces of
			// slot 1, which is only the front face.
			game.Run("mouse 512 440", "button 0", "frames 1", "click Sel All #2", "frames 1");
			Assert.Equal(1, Selection.getFaceSelectionLength());
			Assert.Same(front, Selection.getFaceSelection(0).face);
			game.Run("click Clean Slot Info For Selected Faces", "frames 1");
			// Cleaning leaves the face with slot -1.
			Assert.Equal(-1, front.getRenderInfo().getFaceAnimSlot(0));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void ImportTabShowsTheLogSelectsTheImportedFacesAndReimports()
	{
		using (GameSession game = EnterEditor())
		{
			// Both fields are set on the floor's renderer, which imports the body box's map into
			// the floor's map.
			game.Run("set Game/LevelRoot/Floor/MapRenderer.m_ImportMapName UPDG:Map:Char_Heron_Body", "set Game/LevelRoot/Floor/MapRenderer.m_ImportMapNow True",
				"frames 1");
			LookDownAtTheOrigin(game);
			// The click 84 pixels below the centre picks the floor's renderer. The second frame
			// lets the Import tab draw its log.
			game.Run("mouse 512 300", "button 0", "frames 1", "click Import", "frames 1", "frames 1");
			Assert.Contains("label: This Map Has 1 Import Logs", game.Screen());
			Assert.Contains("label: Map: UPDG:Map:Char_Heron_Body", game.Screen());
			Map floor = Selection.getSelectedMap();
			// Seven faces: the floor's one plus the box's six.
			Assert.Equal(7, floor.getFaceCount());
			game.Run("click Select Imported Faces", "frames 1");
			Assert.Equal(6, Selection.getFaceSelectionLength());
			// Selecting by the import log's tag gives the same six faces as the button.
			CallSelection(game, "selectImportTag " + floor.getImportLog(0).GetTag());
			Assert.Equal(6, Selection.getFaceSelectionLength());
			Face imported = Selection.getFaceSelection(0).face;
			game.Run("click Reimport", "frames 1");
			// Reimport keeps the count at seven but replaces the imported face objects.
			Assert.Equal(7, floor.getFaceCount());
			Assert.DoesNotContain(imported, floor.ma_Face);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void DebugTabCooksTheMapExpandsTheSelectionAndFixesTextureIds()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			game.Run("button 0", "frames 1");
			// Seventeen steps of +1 leave the front face's side 0 on texture 17, which the
			// correctness check rejects.
			for (int i = 0; i < 17; i++)
			{
				game.Run("click +1", "frames 1");
			}
			game.Run("click Debug", "frames 1", "frames 1");
			Assert.Contains("label: Face 0 has 0 neighbours", game.Screen());
			game.Run("click DBG: Cook Map", "frames 1", "click DBG: Compute Path", "frames 1", "click DBG: Check Texture Correctness", "frames 1", "frames 1");
			// Cooking finds the front face's four neighbours, the box's faces around it.
			Assert.Contains("label: Face 0 has 4 neighbours", game.Screen());
			Assert.Contains("label: Texture Correctness : INCORRECT ! PLEASE CLICK TO FIX !!!", game.Screen());
			Face front = Selection.getFaceSelection(0).face;
			Assert.Equal(17, front.getRenderInfo().getTextureId(0));
			game.Run("click DBG: FIX TEXTURE CORRECTNESS", "frames 1", "frames 1");
			// The fix brings texture 17 back to 1.
			Assert.Equal(1, front.getRenderInfo().getTextureId(0));
			Assert.Contains("label: Texture Correctness : Correct !", game.Screen());
			game.Run("click DBG: Expand Selection", "frames 1");
			// Expanding grows the one selected face by its four neighbours, to five.
			Assert.Equal(5, Selection.getFaceSelectionLength());
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void EditMapBuildsFacesPointByPointOnTheGridWithSubdivision()
	{
		using (GameSession game = EnterEditor())
		{
			SelectFloor(game);
			// Alpha4 opens the face creation window on the floor's map.
			game.Run("click Edit Map", "frames 1", "key Alpha4", "frames 1");
			Assert.Contains("window: Face Creation", game.Screen());
			// Steps of 2 m: (0,0,0), (4,0,0), (4,0,2) undone with Delete, (4,0,4), (0,0,4): four 2 m faces on the grid.
			Keys(game, "Return", "RightArrow", "RightArrow", "Return", "UpArrow", "Return", "Delete", "UpArrow", "Return", "LeftArrow", "LeftArrow", "Return");
			Map floor = Selection.getSelectedMap();
			Assert.Equal(1 + 4, floor.getFaceCount());
			// Each new face has its corners on y = 0 between x = 0 and 4. The diagonal of a 2 m
			// square is 2 * sqrt 2, about 2.83, under 2.9, while a 4 m face's diagonal would be
			// about 5.66.
			Assert.True(floor.ma_Face.Skip(1).All(f => f.ma_Point.All(p => p.getPos().y == 0f && p.getPos().x >= 0f && p.getPos().x <= 4f)
				&& Vector3.Distance(f.getPoint(0).getPos(), f.getPoint(2).getPos()) < 2.9f));
			// A wall 2 m high along x = 0: two faces.
			Keys(game, "KeypadPlus", "Return", "DownArrow", "DownArrow", "Return", "KeypadMinus", "Return", "UpArrow", "UpArrow", "Return");
			Assert.Equal(1 + 4 + 2, floor.getFaceCount());
			// Every point of the two wall faces lies on x = 0, and each face reaches y = 2.
			Assert.True(floor.ma_Face.Skip(5).All(f => f.ma_Point.All(p => p.getPos().x == 0f) && f.ma_Point.Any(p => p.getPos().y == 2f)));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void EditMapBuildsATriangleWhoseCentreIsWhereItsHeightsMeet()
	{
		using (GameSession game = EnterEditor())
		{
			SelectFloor(game);
			game.Run("click Edit Map", "frames 1", "key Alpha4", "frames 1");
			// (0,0,0), (4,0,0), (6,0,2), and Return again on the third point: a triangle, obtuse at (4,0,0).
			Keys(game, "Return", "RightArrow", "RightArrow", "Return", "RightArrow", "UpArrow", "Return", "Return");
			Map floor = Selection.getSelectedMap();
			Assert.Equal(2, floor.getFaceCount());
			Assert.Equal(3, floor.ma_Face[1].getPointCount());
			// For (0,0,0), (4,0,0) and (6,0,2), the height from (6,0,2) is the line x = 6, and the
			// height from the origin, square to the side from (4,0,0) to (6,0,2), is z = -x. They
			// meet at (6, 0, -6), outside the triangle because it is obtuse.
			Assert.True(Vector3.Distance(new Vector3(6, 0, -6), floor.ma_Face[1].getCenter()) < 0.001f);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void AQuadsSidesAreItsEdgesAndItsDiagonalsAreNot()
	{
		using (GameSession game = EnterEditor())
		{
			LookAtBodyBox(game);
			game.Run("button 0", "frames 1", "click Occurences", "frames 1", "click ADD NEW OCCURENCE", "frames 1");
			// An Inspector call on face 0 of the map edited by the new occurence, taking two point
			// indices.
			const string face = "call GameMode_Editor/EditModeSelection/EditModeSelectionGUI.m_Occurence_MapEdit.ma_Face[0].isEdge ";
			// The four pairs of neighbouring corners are edges in either order, as "2 1" shows.
			// The diagonals 0-2 and 3-1 are not.
			Assert.Equal(new[] { "True", "True", "True", "True", "True", "False", "False" },
				game.Run(face + "0 1", face + "1 2", face + "2 3", face + "3 0", face + "2 1", face + "0 2", face + "3 1"));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void EditMapRendererMovesItOnTheGridTakesTypedValuesAndDuplicatesIt()
	{
		using (GameSession game = EnterEditor())
		{
			SelectFloor(game);
			// Shift with the scroll wheel changes the value shown in the [10] label.
			game.Run("click Edit Map Renderer", "frames 1", "hold LeftShift", "axis Mouse ScrollWheel 0.1", "frames 2", "axis Mouse ScrollWheel 0",
				"release LeftShift", "frames 1");
			Assert.Contains("label: [10]", game.Screen());
			Keys(game, "RightArrow", "KeypadPlus");
			// RightArrow moves the renderer 1 along x, and KeypadPlus moves it 1 along y.
			Assert.Equal(new Vector3(1, 1, 0), Floor.position);
			// After 3 is typed into the first field showing 0, the next click on 0 finds another
			// field, which the asserts show is the y rotation.
			game.Run("click 0", "frames 1", "field 0=3", "frames 1", "key Return", "frames 1",
				"click 0", "frames 1", "field 0=90", "frames 1", "key Return", "frames 1");
			Assert.Equal(new Vector3(1, 1, 3), Floor.position);
			Assert.Equal(90f, Floor.eulerAngles.y, 3);
			// Text that is no number leaves the value and hands the keys back to the grid.
			game.Run("click 3", "frames 1", "field 3=abc", "frames 1", "key Return", "frames 1");
			Assert.Equal(new Vector3(1, 1, 3), Floor.position);
			Keys(game, "LeftArrow");
			Assert.Equal(new Vector3(0, 1, 3), Floor.position);
			// This restores x = 1, so the copy can be checked against the floor's final transform.
			Keys(game, "RightArrow");
			game.Run("click Duplicate And Select", "frames 3");
			MapRenderer copy = Selection.getSelectedMapRenderer();
			Assert.NotSame(Floor.GetComponent<MapRenderer>(), copy);
			Assert.Equal("UPDG:Map:Hangar_Floor", copy.getMap().getName());
			Assert.Equal(Floor.position, copy.transform.position);
			Assert.Equal(Floor.rotation, copy.transform.rotation);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void SaveToDiskWritesTheSelectedMapWhichLoadsBackWithTheSameFaces()
	{
		using (GameSession game = EnterEditor())
		{
			SelectFloor(game);
			game.Run("click Edit Map", "frames 1", "key Alpha4", "frames 1");
			Keys(game, "Return", "RightArrow", "Return", "UpArrow", "Return", "LeftArrow", "Return");
			game.Run("click Save To Disk", "frames 1", "click YES", "frames 1");
			Map floor = Selection.getSelectedMap();
			Map saved = FileIOManager.LoadAssetResource<Map>("UPDG:Map:Hangar_Floor");
			Assert.Equal(2, saved.getFaceCount());
			for (int i = 0; i < 2; i++)
			{
				// The saved map keeps a shared point list with per-face indices, while the edited
				// faces hold their points directly. Positions are compared in order through the
				// indices.
				Assert.Equal(floor.ma_Face[i].ma_Point.Select(p => p.getPos()), saved.ma_Face[i].ma_PointIndex.Select(p => saved.ma_Point[p].getPos()));
			}
			// Saving over an existing map also writes a backup of it.
			Assert.True(File.Exists(game.DataFile("GameData/UPDG/Map/Backups/Hangar_Floor.Map.backup.xml")));
			Assert.Empty(game.Errors());
		}
	}
}
