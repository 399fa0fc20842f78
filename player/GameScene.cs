/*
 * Builds the game's scene in code: two game modes, each with its player and camera children, a GUI
 * object and the Game object with its dialog player, and it sets the fields those components read.
 * Each root is made inactive and its children hang under it, so no component wakes while the
 * wiring is unfinished. The roots are then switched on in turn, Game last, and Build returns that
 * Game.
 */
using UnityEngine;

// What the game's Unity scene held: the objects, their components and the Inspector fields the code reads.
// Every object is built inactive and woken once all exist, as a scene load does.
public static class GameScene
{
	public static Game Build()
	{
		// The project's input settings: the buttons and axes the editor reads by name, on their keys.
		Host.MapButton("Fire1", KeyCode.Mouse0);
		Host.MapButton("CamEdit", KeyCode.Mouse1);
		Host.MapButton("Validate", KeyCode.Return);
		Host.MapButton("Delete", KeyCode.Delete);
		Host.MapButton("+", KeyCode.KeypadPlus);
		Host.MapButton("-", KeyCode.KeypadMinus);
		Host.MapAxis("Horizontal_Editor", KeyCode.LeftArrow, KeyCode.RightArrow);
		Host.MapAxis("Vertical_Editor", KeyCode.DownArrow, KeyCode.UpArrow);

		GameObject pigKillaModeObject = NewInactive("GameMode_PigKilla", null);
		GameMode_PigKilla pigKillaMode = pigKillaModeObject.AddComponent<GameMode_PigKilla>();
		GameObject playerObject = NewInactive("PigKillaPlayer", pigKillaModeObject);
		PigKillaModePlayer player = playerObject.AddComponent<PigKillaModePlayer>();
		GameObject headCamera = NewInactive("HeadCamera", playerObject);
		headCamera.AddComponent<Camera>();
		// The head camera is both m_HeadCamera and m_Camera, while the edit player further down
		// uses its own object as m_Camera.
		player.m_HeadCamera = headCamera;
		player.m_Camera = headCamera;
		pigKillaMode.player = player;

		GameObject editorModeObject = NewInactive("GameMode_Editor", null);
		GameMode_Editor editorMode = editorModeObject.AddComponent<GameMode_Editor>();
		editorModeObject.AddComponent<EditModeGUI>();
		GameObject selectionObject = NewInactive("EditModeSelection", editorModeObject);
		EditModeSelection selection = selectionObject.AddComponent<EditModeSelection>();
		selectionObject.AddComponent<EditModeSelectionGUI>();
		GameObject editPlayerObject = NewInactive("EditModePlayer", editorModeObject);
		EditModePlayer editPlayer = editPlayerObject.AddComponent<EditModePlayer>();
		editPlayerObject.AddComponent<Camera>();
		editPlayer.editModeSelection = selection;
		editPlayer.m_Camera = editPlayerObject;
		editorMode.player = editPlayer;

		GameObject gameGUIObject = NewInactive("GameGUI", null);
		gameGUIObject.AddComponent<GameGUI>();

		GameObject gameObject = NewInactive("Game", null);
		Game game = gameObject.AddComponent<Game>();
		DialogPlayer dialogPlayer = gameObject.AddComponent<DialogPlayer>();
		dialogPlayer.speakerGuiStyle = new GUIStyle();
		dialogPlayer.textGuiStyle = new GUIStyle();
		dialogPlayer.playerChoiceGUIStyle = new GUIStyle();
		dialogPlayer.dialogBoxTexture = new Texture2D(4, 4);
		dialogPlayer.playerSpeakerColor = Color.yellow;
		dialogPlayer.otherSpeakerColor = Color.white;
		game.m_GUISkin = new GUISkin();
		// GameMode_PigKilla sits at index 0 and GameMode_Editor at index 1.
		game.ma_GameMode = new GameMode[] { pigKillaMode, editorMode };
		game.dialogPlayer = dialogPlayer;

		pigKillaModeObject.SetActive(true);
		editorModeObject.SetActive(true);
		gameGUIObject.SetActive(true);
		// Game is switched on last, so its Awake runs after every mode, player, selection and GUI
		// component has woken.
		gameObject.SetActive(true);
		return game;
	}

	static GameObject NewInactive(string name, GameObject parent)
	{
		GameObject gameObject = new GameObject(name);
		// Only roots are deactivated. A child stays active itself but is inactive in the hierarchy
		// until its root is switched on, so activating the root wakes the whole branch.
		if (parent != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		else
		{
			gameObject.SetActive(false);
		}
		return gameObject;
	}
}
