/*
 * Plays whole game sessions through text commands such as key holds, frame steps, clicks and
 * direct calls, then checks saving, loading, level links and checkpoints by reading screen lines,
 * the data tree, save files and the player's transform. Play picks English, starts a new game and
 * runs 100 frames so Hangar is loaded before any step. Walk adds 10 frames after each release so
 * the player settles before positions are read.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Saving, loading, level links, checkpoints and respawn, played in the shipped levels Hangar and Garden.
// Hangar: the player lands at (0,0,0); Lever (x 2..4) counts Action presses in its State and sets JOURNAL.HANGAR.Lever;
// Token (x -5..-1, z 1..5) is a pick-up; ToGarden (z ~8) links to Garden; SoftCheckpoint at x -4, HardCheckpoint at
// z -4; the floor ends at +-10 m. Garden: ToHangar (z ~8) links back to Hangar's spawn point 1 at (0,1.5,5).
public class SaveTests
{
	static GameSession Play()
	{
		GameSession game = new GameSession();
		game.PickEnglish();
		game.NewGame();
		game.Run("frames 100");
		return game;
	}

	/// <summary>
	/// Reads value 0 of the lever's State from the live object, so it shows the level's current
	/// count, not the journal copy.
	/// </summary>
	static int Lever()
	{
		return HostCommands.FindObject("Game/LevelRoot/Lever").GetComponent<State>().getInt(0);
	}

	static void Walk(GameSession game, string key, int frames)
	{
		game.Run("hold " + key, "frames " + frames, "release " + key, "frames 10");
	}

	static string SlotLabel(GameSession game)
	{
		// The returned label spans several lines joined by line breaks: the slot name, the level
		// name and the play time.
		return game.Screen().First(l => l.StartsWith("button: Slot 1")).Substring("button: ".Length);
	}

	[Fact]
	public void SaveGameWritesTheSlotAndShowsItsLevelAndPlayTime()
	{
		using (GameSession game = Play())
		{
			// Clicks the button with empty text, then confirms with Yes; afterwards both the
			// Save.0 file and the Slot 1 label hold the save.
			game.Run("key Escape", "frames 2", "click Save game", "frames 2", "click ", "frames 1", "click Yes", "frames 2");
			Assert.True(File.Exists(game.DataFile("GameData/GameSave/Save.0.GameSave.xml")));
			// The pattern accepts only a play time from 00:00:00 to 00:00:09.
			Assert.Matches(@"^Slot 1\nThe hangar\nPlay time : 00:00:0\d$", SlotLabel(game));
		}
	}

	[Fact]
	public void TheTipReplacesSaveGameWhileThePlayerCrouches()
	{
		using (GameSession game = Play())
		{
			// C stays held while the menu opens, so the menu is built while the player crouches.
			game.Run("hold C", "frames 5", "key Escape", "frames 2");
			Assert.DoesNotContain("button: Save game", game.Screen());
			Assert.Contains(game.Screen(), l => l.StartsWith("label: Saving is not possible"));
			// The menu is closed and C released, then 20 frames let the player stand before the
			// menu is reopened.
			game.Run("key Escape", "release C", "frames 20", "key Escape", "frames 2");
			Assert.Contains("button: Save game", game.Screen());
		}
	}

	[Fact]
	public void LoadGameLoadsTheSavedLevelAndRestoresPlayerStateInventoryAndJournal()
	{
		using (GameSession game = Play())
		{
			// Walks right onto the lever and presses it once, then goes left and forward into the
			// token zone; Q moves toward negative x here.
			Walk(game, "D", 20);
			game.Run("button 0", "frames 2");
			Walk(game, "Q", 40);
			Walk(game, "Z", 20);
			Assert.Contains("label: Picked up: token", game.Screen());
			game.Run("axis Mouse X 2", "frames 10", "axis Mouse X 0");
			Vector3 saved = game.Player.transform.position;
			game.Run("key Escape", "frames 2", "click Save game", "frames 2", "click ", "frames 1", "click Yes", "frames 2");
			string slot = SlotLabel(game);
			game.Run("click Back", "frames 2", "click New game", "frames 1", "click Yes", "frames 100");
			Walk(game, "Z", 60);
			Assert.Equal("UPDG:Level:Garden", game.Game.getCurrentLevel().GetFileName());
			// The new game has reset the journal's lever entry to 0, so the 1 read after loading
			// can only come from the save.
			Assert.Equal(0, Game.getDataTree().getIntData("ROOT.JOURNAL.HANGAR.Lever"));

			game.Run("key Escape", "frames 2", "click Load game", "frames 2");
			// Skips the first screen line, then expects the saved slot and three empty slots shown
			// as empty labels.
			Assert.Equal(new[] { "button: " + slot, "label: ", "label: ", "label: " }, game.Screen().Skip(1).Take(4));
			// The label's line breaks are passed to click as a backslash followed by n.
			game.Run("click " + slot.Replace("\n", "\\n"), "frames 1", "click Yes", "frames 10");
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.True(Vector3.Distance(saved, game.Player.transform.position) < 0.2f);
			Assert.Equal(100f, game.Player.m_Look_RotationX);
			Assert.Equal(1, Lever());
			Assert.Equal(1, Game.getDataTree().getIntData("ROOT.JOURNAL.HANGAR.Lever"));
			Assert.Equal(1, Game.getDataTree().getIntData("ROOT.INVENTORY.UPDG.Item.Token.0"));
		}
	}

	[Fact]
	public void QuickLoadReportsAnEmptySlotAndRestoresAQuickSaveWithTheOtherLevelsState()
	{
		using (GameSession game = Play())
		{
			// Loading an empty quick slot only logs a warning, and the same session goes on.
			game.Run("call Game.QuickLoad 2");
			Assert.Contains("[Warning] Quick save slot 2 is empty !", Host.Log);
			Walk(game, "D", 20);
			game.Run("button 0", "frames 2");
			Walk(game, "Q", 12);
			Walk(game, "Z", 60);
			Vector3 saved = game.Player.transform.position;
			game.Run("call Game.QuickSave 2", "key Escape", "frames 2");
			game.NewGame();
			game.Run("frames 100", "call Game.QuickLoad 2", "frames 10");
			Assert.Equal("UPDG:Level:Garden", game.Game.getCurrentLevel().GetFileName());
			Assert.True(Vector3.Distance(saved, game.Player.transform.position) < 0.2f);
			// Walking back into Hangar shows the lever still at 1, so the quick save made in
			// Garden also carried Hangar's state.
			Walk(game, "Z", 70);
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.Equal(1, Lever());
			// Only file-not-found errors are tolerated for the whole run.
			Assert.DoesNotContain(game.Errors(), l => !l.StartsWith("[Error] File not found"));
		}
	}

	[Fact]
	public void ALevelLinkGoesToGardenAndBackToHangarWithItsState()
	{
		using (GameSession game = Play())
		{
			Walk(game, "D", 20);
			game.Run("button 0", "frames 2");
			Walk(game, "Q", 12);
			Walk(game, "Z", 60);
			Assert.Equal("UPDG:Level:Garden", game.Game.getCurrentLevel().GetFileName());
			Walk(game, "Z", 70);
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.Equal(1, Lever());
			Assert.True(game.Player.transform.position.z < 5f && game.Player.transform.position.z > 0f);
		}
	}

	[Fact]
	public void AFallKillsThePlayerWhoRespawnsASecondLaterAtTheSoftCheckpoint()
	{
		using (GameSession game = Play())
		{
			game.Run("hold Q");
			// Steps one frame at a time, so the frame counts below are measured from the frame of
			// death.
			while (game.Player.IsAlive())
			{
				game.Run("frames 1");
			}
			Assert.True(game.Player.transform.position.y < -40f);
			// The player is still dead 49 frames after death and alive by 51, so the respawn falls
			// between them.
			game.Run("release Q", "frames 49");
			Assert.False(game.Player.IsAlive());
			game.Run("frames 2");
			Assert.True(game.Player.IsAlive());
			// The fall started after passing the soft checkpoint at x -4, so the respawn lands
			// within 1.1 m of it.
			Assert.True(Vector3.Distance(new Vector3(-4f, 1f, 0f), game.Player.transform.position) < 1.1f);
		}
	}

	[Fact]
	public void DeathAfterAHardCheckpointRestoresItsSnapshot()
	{
		using (GameSession game = Play())
		{
			// The route passes the hard checkpoint at z -4 before the lever press, so the
			// checkpoint's snapshot holds the lever at 0.
			Walk(game, "S", 45);
			Walk(game, "D", 25);
			Walk(game, "Z", 30);
			game.Run("button 0", "frames 2");
			Assert.Equal(1, Lever());
			// Walking right runs off the +10 m edge. The 150 frames cover the fall, death and
			// respawn, which restores the lever to 0 and puts the player near z -4.
			Walk(game, "D", 80);
			game.Run("frames 150");
			Assert.Equal(0, Lever());
			Assert.True(game.Player.transform.position.z < -2f);
		}
	}
}
