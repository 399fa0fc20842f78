/*
 * Checks the first start of the game: the language choice, the main menu, remembering the choice
 * in a later session, and a new game that puts the player alive on Hangar's floor with no errors
 * logged.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunAsksTheLanguageThenShowsTheMainMenuAndRemembersIt()
	{
		using (GameSession first = new GameSession())
		{
			first.Run("frames 30");
			Assert.Equal(new[] { "button: Français", "button: English" }, first.Screen());
			first.PickEnglish();
			Assert.Contains("button: New game", first.Screen());
			Assert.Empty(first.Errors());
			// The second session is built from the first and shows the main menu without the
			// language buttons, so the English choice was kept.
			using (GameSession next = new GameSession(first))
			{
				next.Run("frames 30");
				Assert.Contains("label: PigKilla", next.Screen());
				Assert.Contains("button: Options", next.Screen());
			}
		}
	}

	[Fact]
	public void NewGameLoadsHangarAndThePlayerStandsOnItsFloor()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.NewGame();
			game.Run("frames 300");
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.False(game.Game.MenuIsActive());
			Assert.IsType<GameMode_PigKilla>(game.Game.getMode());
			Assert.True(game.Player.IsAlive());
			Assert.True(game.Player.m_TouchesFloor);
			Assert.Equal(0f, game.Player.getPosition().y, 2);
			Assert.Empty(game.Errors());
		}
	}
}
