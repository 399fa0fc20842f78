/*
 * Menu tests: each starts a fresh GameSession, picks English, and drives the menus with key,
 * button, axis and click commands, mostly two frames apart. The tests then check the screen text,
 * Game's menu and level state, Host.QuitRequested, and the PlayerPrefs lines the game wrote. One
 * test seeds a second session with the first one's prefs folder to check what a next run keeps.
 * Other tests leave the menus with NewGame or the level select to confirm that settings and
 * choices reach the play mode.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void TheMovementKeysMoveTheCursorActionValidatesAndBackReturns()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			// Five presses of S move the cursor five items down. Action opens that item, whose
			// page has a Languages button.
			for (int i = 0; i < 5; i++)
			{
				game.Run("key S", "frames 2");
			}
			game.Run("button 0", "frames 2");
			Assert.Contains("button: Languages", game.Screen());
			// Q followed by Action leads back to the main menu, where New game shows.
			game.Run("key Q", "frames 2", "button 0", "frames 2");
			Assert.Contains("button: New game", game.Screen());
		}
	}

	[Fact]
	public void TheCursorStopsAtTheLastItemAndAConfirmationWaitsForYes()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			// Ten presses are more than the menu has items, so the cursor rests on the last one,
			// which asks for confirmation.
			for (int i = 0; i < 10; i++)
			{
				game.Run("key S", "frames 2");
			}
			game.Run("button 0", "frames 2");
			Assert.Contains("button: Yes", game.Screen());
			// The dialog's preselected choice refuses, so Action closes it without quitting. D
			// moves the cursor to Yes, and only then is quit requested.
			game.Run("button 0", "frames 2");
			Assert.DoesNotContain("button: Yes", game.Screen());
			Assert.False(Host.QuitRequested);
			game.Run("button 0", "frames 2", "key D", "frames 2", "button 0", "frames 2");
			Assert.True(Host.QuitRequested);
		}
	}

	[Fact]
	public void EscapeTogglesTheMenuOnlyWithALevelAndPlayResumes()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			// With no level loaded, the main menu has no Play button and Escape keeps the menu up.
			Assert.DoesNotContain("button: Play", game.Screen());
			game.Run("key Escape", "frames 2");
			Assert.True(game.Game.MenuIsActive());
			game.NewGame();
			// With a level, Escape opens the pause menu and pad button 7 closes it. Play also
			// resumes, leaving GameMode_PigKilla as the mode.
			game.Run("key Escape", "frames 2");
			Assert.True(game.Game.MenuIsActive());
			game.Run("key JoystickButton7", "frames 2");
			Assert.False(game.Game.MenuIsActive());
			game.Run("key Escape", "frames 2", "click Play", "frames 2");
			Assert.False(game.Game.MenuIsActive());
			Assert.IsType<GameMode_PigKilla>(game.Game.getMode());
		}
	}

	[Fact]
	public void QuitToMainMenuUnloadsTheLevelAndNoKeepsIt()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.NewGame();
			// No on the confirmation keeps the level. Yes unloads it, and the main menu returns
			// without Play or Save game.
			game.Run("key Escape", "frames 2", "click Quit to main menu", "frames 1", "click No", "frames 2");
			Assert.True(game.Game.LevelIsLoaded());
			game.Run("click Quit to main menu", "frames 1", "click Yes", "frames 2");
			Assert.False(game.Game.LevelIsLoaded());
			Assert.DoesNotContain("button: Play", game.Screen());
			Assert.DoesNotContain("button: Save game", game.Screen());
		}
	}

	[Fact]
	public void ChangingTheLanguageChangesTheTextsAndIsKept()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.Run("click Options", "frames 2", "click Languages", "frames 2");
			Assert.Contains("label: \tEnglish", game.Screen());
			game.Run("click Français", "frames 2");
			Assert.Contains("button: Retour", game.Screen());
			// The choice is written at once to both language keys in PlayerPrefs.txt.
			Assert.Equal("FR", game.SavedPref("Settings_ManifestLanguage"));
			Assert.Equal("FR", game.SavedPref("Settings_GamePackLanguage"));
			// The second session copies this one's prefs folder, as a next run would. After 30
			// frames it shows the French main menu without asking for a language.
			using (GameSession next = new GameSession(game))
			{
				next.Run("frames 30");
				Assert.Contains("button: Nouvelle partie", next.Screen());
			}
		}
	}

	[Fact]
	public void AReboundKeyDrivesThePlayModeAndAClearedSlotIsSaved()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.Run("click Options", "frames 2", "click Controls", "frames 2", "click Keyboard", "frames 2");
			// Clicking Z and pressing W rebinds forward; clicking Space and pressing Escape clears
			// the jump slot.
			game.Run("click Z", "frames 2", "key W", "frames 2", "click Space", "frames 2", "key Escape", "frames 2");
			Assert.Contains("button: W", game.Screen());
			Assert.DoesNotContain("button: Space", game.Screen());
			game.Run("click Back", "frames 2");
			// Prefs store Unity KeyCode values: 119 is KeyCode.W, and 0 is KeyCode.None for the
			// cleared jump.
			Assert.Equal("119", game.SavedPref("Key_Forward"));
			Assert.Equal("0", game.SavedPref("Key_Jump"));
			game.Run("click Back", "frames 2", "click Back", "frames 2");
			game.NewGame();
			game.Run("frames 20");
			Vector3 start = game.Player.transform.position;
			// Holding the rebound W for 50 frames must move the heron more than a metre.
			game.Run("hold W", "frames 50", "release W");
			Assert.True(Vector3.Distance(start, game.Player.transform.position) > 1f);
		}
	}

	[Fact]
	public void MouseAndPadSettingsChangeAndAreSavedOnLeaving()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.Run("click Options", "frames 2", "click Controls", "frames 2", "click Mouse and pads", "frames 2");
			// Pushing axis 4 to 1 and back to 0 steps the focused slider, and sensitivity reaches
			// 6.
			game.Run("axis Joy Axis 4 1", "frames 2", "axis Joy Axis 4 0", "frames 2");
			game.Run("click No", "frames 2", "click No", "frames 2");
			// Clicking the binding and then moving axis 6 rebinds it; Joy Axis 6 is stored as 5 in
			// AxisBinding_0.
			game.Run("click Joy Axis 2", "frames 2", "axis Joy Axis 6 1", "frames 2", "axis Joy Axis 6 0", "frames 2");
			Assert.Contains("label: Mouse sensitivity (6)", game.Screen());
			Assert.Contains("button: Joy Axis 6", game.Screen());
			game.Run("click Back", "frames 2");
			// Nothing is checked in the prefs until Back, because the settings are saved on
			// leaving the page.
			Assert.Equal("6", game.SavedPref("Settings_MouseSensitivity"));
			Assert.Equal("1", game.SavedPref("Settings_CameraYInverted"));
			Assert.Equal("1", game.SavedPref("Settings_ShowCrosshair"));
			Assert.Equal("5", game.SavedPref("AxisBinding_0"));
		}
	}

	[Fact]
	public void TheFieldOfViewSliderSetsThePlayCameraAndIsSaved()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.Run("click Options", "frames 2", "click Accessibility", "frames 2");
			// One step of axis 4 on the field-of-view slider gives 61. Back applies it to the play
			// camera and saves it.
			game.Run("axis Joy Axis 4 1", "frames 2", "axis Joy Axis 4 0", "frames 2", "click Back", "frames 2");
			Assert.Equal(61f, game.Player.m_HeadCamera.GetComponent<Camera>().fov);
			Assert.Equal("61", game.SavedPref("Settings_FOV"));
		}
	}

	[Fact]
	public void LevelSelectLoadsTheChosenLevelIntoPlay()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			// Level select lists levels by their file names; choosing one with Yes loads it
			// straight into play, with the menu closed.
			game.Run("click Level select", "frames 2");
			Assert.Contains("button: UPDG:Level:Hangar", game.Screen());
			game.Run("click UPDG:Level:Hangar", "frames 1", "click Yes", "frames 10");
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.False(game.Game.MenuIsActive());
			Assert.IsType<GameMode_PigKilla>(game.Game.getMode());
		}
	}

	[Fact]
	public void SkipCutsceneIsOfferedOnlyWhileACutscenePlaysAndSkipsIt()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			// Action dismisses the courtyard title, so the pause menu offers no Skip cutscene.
			// Closing it and pressing Action near the guard starts his cutscene. Then the menu
			// offers Skip cutscene, which ends both the menu and the cutscene.
			game.Run("click Level select", "frames 2", "click UPDG:Level:Courtyard", "frames 1", "click Yes", "frames 10", "button 0", "frames 40");
			game.Run("key Escape", "frames 2");
			Assert.DoesNotContain("button: Skip cutscene", game.Screen());
			game.Run("key Escape", "frames 2", "button 0", "frames 40");
			Assert.True(game.Player.CutsceneIsPlaying());
			game.Run("key Escape", "frames 2", "click Skip cutscene", "frames 2");
			Assert.False(game.Game.MenuIsActive());
			Assert.False(game.Player.CutsceneIsPlaying());
		}
	}
}
