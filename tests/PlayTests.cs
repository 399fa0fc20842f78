/*
 * Play tests in the courtyard. Most start from Courtyard() and move the heron with held keys: Z
 * forward, Q left, S back, LeftShift to walk, C to crouch, Space to jump, button 0 for Action. The
 * mouse axes turn the heron and its head camera: Mouse X at 3 for 6 frames yaws 90 degrees, and
 * Mouse Y at 2 for 3 frames pitches 30, both 5 degrees per unit per frame. Action presses and
 * waits 40 frames so cutscene pages are fully shown. Journal and Game.getDataTree read what the
 * level's scripts recorded, and some tests change the dialog setup or data files before checking
 * the effect.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Play mode in the level UPDG:Level:Courtyard: the heron spawns at the origin facing +z; the guard stands at
// (0, 0, 3) facing the heron (his cutscene moves him to (0.5, 0, 3.5)); a plain wall at x = -3, a climbable wall
// at x = 1.6, a knee-high bar at z = -3, a sign on the plain wall's side with an OnAction trigger.
public class PlayTests
{
	// The heron's height when standing on the floor: its controllers rest a skin width above it.
	const float Floor = PigKillaModePlayer.c_SkinWidth;

	// A new game in the courtyard, its title dismissed with Action and the heron landed on the floor.
	static GameSession Courtyard()
	{
		GameSession game = new GameSession();
		game.PickEnglish();
		game.Run("call Game.LevelList_Load UPDG:Level:Courtyard NewGame", "frames 10", "button 0", "frames 40");
		return game;
	}

	static Vector3 Position(GameSession game)
	{
		return game.Player.transform.position;
	}

	/// <summary>
	/// Prefixes JOURNAL., so callers pass keys such as COURTYARD.MetGuard.
	/// </summary>
	static int Journal(string key)
	{
		return Game.getDataTree().getIntData("JOURNAL." + key);
	}

	// Presses Action, lets the page's text type out, and returns the screen.
	static string[] Action(GameSession game)
	{
		game.Run("button 0", "frames 40");
		return game.Screen().ToArray();
	}

	[Fact]
	public void TheHeronRunsWalksJumpsCrouchesLooksAroundAndWallsStopIt()
	{
		using (GameSession game = Courtyard())
		{
			// Holding Q walks left into the plain wall at x = -3; the heron stops at -2.45, 0.55
			// short of the wall's plane.
			game.Run("hold Q", "frames 60", "release Q", "frames 10");
			Assert.Equal(-2.45f, Position(game).x, 1);
			game.Run("hold Z", "frames 25", "release Z", "frames 20");
			// The same 25 frames with LeftShift held cover less ground, so plain holding runs and
			// shift walks; a walk must be at least 0.5 shorter than a run.
			float run = Position(game).z;
			game.Run("hold LeftShift", "hold Z", "frames 25", "release Z", "release LeftShift", "frames 20");
			float walk = Position(game).z - run;
			Assert.InRange(run, 2.5f, 3.5f);
			Assert.InRange(walk, 1f, run - 0.5f);
			// A jump rises above 0.8 within 10 frames and lands back at Floor 40 frames later.
			game.Run("key Space", "frames 10");
			Assert.True(Position(game).y > 0.8f);
			game.Run("frames 40");
			Assert.Equal(Floor, Position(game).y, 2);
			Assert.True(game.Player.m_TouchesFloor);
			// Crouching puts the head camera 0.8 above Floor, and standing back up puts it 1.6
			// above.
			game.Run("hold C", "frames 30");
			Assert.Equal(Floor + 0.8f, game.Player.m_HeadCamera.transform.position.y, 1);
			game.Run("release C", "frames 30");
			Assert.Equal(Floor + 1.6f, game.Player.m_HeadCamera.transform.position.y, 1);
			game.Run("axis Mouse X 3", "frames 6", "axis Mouse X 0", "axis Mouse Y 2", "frames 3", "axis Mouse Y 0");
			Assert.Equal(90f, game.Player.transform.eulerAngles.y, 0);
			// 330 degrees about x is 30 degrees up, from Mouse Y 2 for 3 frames at 5 degrees per
			// unit per frame.
			Assert.Equal(330f, game.Player.m_HeadCamera.transform.eulerAngles.x, 0);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void TheKneeHighBarStopsTheHeronUnlessActionIsHeldThenItSlidesOver()
	{
		using (GameSession game = Courtyard())
		{
			// Twelve frames of Mouse X 3 turn the heron 180 degrees to face the bar at z = -3,
			// where walking stops it at -2.45. Holding Mouse0 for 20 frames slides it over to
			// beyond -3.5, still at floor height.
			game.Run("axis Mouse X 3", "frames 12", "axis Mouse X 0", "hold Z", "frames 60");
			Assert.Equal(-2.45f, Position(game).z, 1);
			game.Run("hold Mouse0", "frames 20", "release Mouse0", "release Z", "frames 40");
			Assert.True(Position(game).z < -3.5f);
			Assert.Equal(Floor, Position(game).y, 2);
		}
	}

	[Fact]
	public void ActionClimbsTheClimbableWallInSightAndActionAgainLetsGo()
	{
		using (GameSession game = Courtyard())
		{
			// Turned 90 degrees, the heron faces the climbable wall at x 1.6, within reach, so the
			// climb prompt shows. Climbing holds it at x 0.9, and 50 frames of Z raise it by 1.
			game.Run("axis Mouse X 3", "frames 6", "axis Mouse X 0", "frames 2");
			Assert.Contains("label: Action: climb", game.Screen());
			game.Run("button 0", "frames 30");
			Assert.True(game.Player.ClimbIsActive());
			Assert.Equal(0.9f, Position(game).x, 1);
			float height = Position(game).y;
			game.Run("hold Z", "frames 50", "release Z");
			Assert.Equal(height + 1f, Position(game).y, 1);
			// Action again lets go, and the heron falls back to Floor.
			game.Run("button 0", "frames 60");
			Assert.False(game.Player.ClimbIsActive());
			Assert.Equal(Floor, Position(game).y, 2);
		}
	}

	[Fact]
	public void NothingIsClimbedBeyondTwoMetresNorOnAPlainWall()
	{
		using (GameSession game = Courtyard())
		{
			// After 15 frames backing off, the climbable wall is more than 2 away, so there is no
			// prompt and Action does nothing. Twelve more frames of Mouse X turn the heron to face
			// -x, toward the plain wall within 2 metres, which offers no climb either.
			game.Run("axis Mouse X 3", "frames 6", "axis Mouse X 0", "hold S", "frames 15", "release S", "frames 20");
			Assert.True(1.6f - Position(game).x > 2f);
			Assert.DoesNotContain("label: Action: climb", game.Screen());
			game.Run("button 0", "frames 30");
			Assert.False(game.Player.ClimbIsActive());
			game.Run("axis Mouse X 3", "frames 12", "axis Mouse X 0", "frames 2");
			Assert.True(Position(game).x + 3f < 2f);
			Assert.DoesNotContain("label: Action: climb", game.Screen());
			game.Run("button 0", "frames 30");
			Assert.False(game.Player.ClimbIsActive());
		}
	}

	[Fact]
	public void ActionNearTheGuardPlaysHisCutscenePageByPageAndLocksTheHeronUntilItEnds()
	{
		using (GameSession game = Courtyard())
		{
			// The heron starts facing the guard 3 ahead, so the talk prompt shows at once. The
			// first page is compared with the level title's lines filtered out.
			Assert.Contains("label: Action: talk", game.Screen());
			Assert.Equal(new[] { "label: Guard", "label: Halt! Who goes there?" }, Action(game).Where(l => !l.Contains("COURTYARD") && l != "label: THE"));
			// During the cutscene, holding Z does not move the heron.
			game.Run("hold Z", "frames 30", "release Z");
			Assert.Equal(0f, Position(game).z, 1);
			Assert.Contains("label: This is the courtyard.", Action(game));
			Assert.Equal(new[] { "label: Heron", "label: Just a heron." }, Action(game));
			Assert.Equal(new[] { "label: Guard", "label: First time here? Welcome." }, Action(game));
			// After the last page the cutscene is still playing; one more Action ends it, brings
			// the prompt back, and leaves outcome Welcomed on the dialog node first.
			Assert.True(game.Player.CutsceneIsPlaying());
			Assert.Equal(new[] { "label: Action: talk" }, Action(game));
			Assert.False(game.Player.CutsceneIsPlaying());
			Assert.Equal("Welcomed", Game.getDataTree().getDialog("DIALOG.COURTYARD.Meet").getNode("first").m_Outcome);
			game.Run("hold Z", "frames 10", "release Z");
			Assert.True(Position(game).z > 0.5f);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void TheCutscenesBranchAndTheGuardsDialogItemsFollowTheirRules()
	{
		using (GameSession game = Courtyard())
		{
			// The first five Actions play the whole first meeting, which sets MetGuard to 1.
			for (int i = 0; i < 5; i++)
			{
				Action(game);
			}
			Assert.Equal(1, Journal("COURTYARD.MetGuard"));
			// The next round shows "You again!" on its fourth page and raises MetGuard to 2. The
			// round after it opens the chat, whose first page turns the camera yaw by 6 to 10
			// degrees.
			Action(game);
			Action(game);
			Action(game);
			Assert.Equal(new[] { "label: Guard", "label: You again! Pass, friend." }, Action(game));
			Action(game);
			Assert.Equal(2, Journal("COURTYARD.MetGuard"));
			float yaw = game.Player.m_HeadCamera.transform.eulerAngles.y;
			Assert.Contains("label: Good day, friend.", Action(game));
			Assert.InRange(game.Player.m_HeadCamera.transform.eulerAngles.y - yaw, 6f, 10f);
		}
	}

	[Fact]
	public void AnOperandRuleNotGivenItsOperandsLeavesItsItemUnavailable()
	{
		using (GameSession game = Courtyard())
		{
			// Item 1's rule becomes Operand with no operands given. Action then plays nothing,
			// leaves only the prompt, and logs no error.
			game.Run("set Game/LevelRoot/Guard/Character.m_DialogSet.ma_DialogItem[1].m_Rule.m_RuleType Operand");
			Assert.Equal(new[] { "label: Action: talk" }, Action(game));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void AnItemToPlayOnlyOnceIsNotPlayedAgain()
	{
		using (GameSession game = Courtyard())
		{
			// With play-once set on item 1, the first meeting runs as usual, but the next Action
			// finds nothing to play.
			game.Run("set Game/LevelRoot/Guard/Character.m_DialogSet.ma_DialogItem[1].m_PlayOnlyOnce true");
			for (int i = 0; i < 5; i++)
			{
				Action(game);
			}
			Assert.Equal(1, Journal("COURTYARD.MetGuard"));
			Assert.Equal(new[] { "label: Action: talk" }, Action(game));
		}
	}

	[Fact]
	public void TheGuardsChatOffersTwoChoicesThatActionDoesNotPassAndTheClickedOneLeadsOn()
	{
		using (GameSession game = Courtyard())
		{
			// Ten Actions play the first meeting and the second round. The chat's page with two
			// choices then stays put on Action, because only a click picks a choice.
			for (int i = 0; i < 10; i++)
			{
				Action(game);
			}
			string[] choices = { "label: Guard", "label: Good day, friend.", "button: Thank you!", "button: Where am I?" };
			Assert.Equal(choices, Action(game));
			Assert.Equal(choices, Action(game));
			game.Run("click Where am I?", "frames 40");
			Assert.Equal(new[] { "label: Guard", "label: In the courtyard, of course." }, game.Screen());
			Assert.Equal(new[] { "label: Action: talk" }, Action(game));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void TheHeronsReplyTurnsTheViewTowardTheGuardPost()
	{
		using (GameSession game = Courtyard())
		{
			Transform camera = game.Player.m_HeadCamera.transform;
			Action(game);
			Action(game);
			// On the second page the camera yaw is 300. On the heron's reply page the view points
			// straight at GuardPost, with a 0-degree angle to the nearest degree.
			Assert.Equal(300f, camera.eulerAngles.y, 0);
			Assert.Equal(new[] { "label: Heron", "label: Just a heron." }, Action(game));
			Vector3 toPost = HostCommands.FindObject("Game/LevelRoot/GuardPost").transform.position - camera.position;
			Assert.Equal(0f, Vector3.Angle(camera.forward, toPost), 0);
		}
	}

	[Fact]
	public void AFrenchGameShowsTheScriptsNativeTextsAndTheLevelBanksNames()
	{
		using (GameSession game = new GameSession())
		{
			// Answering the first-run page with Français and Oui makes both the UI and the level
			// texts French: the title starts with LA, and the prompt and speaker names are French.
			game.Run("frames 30", "click Français", "frames 1", "click Oui", "frames 2");
			game.Run("call Game.LevelList_Load UPDG:Level:Courtyard NewGame", "frames 10");
			Assert.Contains("label: LA", game.Screen());
			game.Run("button 0", "frames 40");
			Assert.Contains("label: Action : parler", game.Screen());
			Assert.Equal(new[] { "label: Garde", "label: Halte ! Qui va là ?" }, Action(game));
		}
	}

	[Fact]
	public void TheCutsceneSetsTheCameraAnimatesAndMovesTheGuardPlaysTheSignAndValidatesTriggers()
	{
		using (GameSession game = Courtyard())
		{
			Character guard = Game.getDataTree().getCharacter("CHAR.Guard");
			Action(game);
			// The first page places the head camera at a fixed point and plays the Jump animation
			// on the guard.
			Assert.Equal(new Vector3(1.5f, 1.7f, 1f), game.Player.m_HeadCamera.transform.position);
			Assert.Equal("ANIM.Heron.Jump.1", guard.AnimCurrentGet().getKey());
			Action(game);
			// Twenty frames after the third press the guard is still at his post. Sixty frames
			// later he stands at (0.5, 0, 3.5), and the sign's slot 0 animation is playing.
			game.Run("button 0", "frames 20");
			Assert.Equal(new Vector3(0f, 0f, 3f), guard.transform.position);
			game.Run("frames 60");
			Assert.Equal(new Vector3(0.5f, 0f, 3.5f), guard.transform.position);
			Assert.True(Game.getDataTree().getMapOccurence("UPDG:Map:Courtyard_Sign").animSlotIsPlaying(0));
			// MetGuard becomes 1 only at the next page; after that the guard is back in Stand, and
			// four more Actions turn the sign's renderer off.
			Assert.Equal(0, Journal("COURTYARD.MetGuard"));
			Action(game);
			Assert.Equal(1, Journal("COURTYARD.MetGuard"));
			Action(game);
			Assert.Equal("ANIM.Heron.Stand.0", guard.AnimCurrentGet().getKey());
			MeshRenderer sign = HostCommands.FindObject("Game/LevelRoot/Sign").GetComponent<MeshRenderer>();
			Assert.True(sign.enabled);
			for (int i = 0; i < 4; i++)
			{
				Action(game);
			}
			Assert.False(sign.enabled);
			Assert.Empty(game.Errors());
		}
	}

	/// <summary>
	/// Tests append two boolean arguments; with "false true" the blink stops by itself within 90
	/// frames.
	/// </summary>
	const string PlaySignBlink = "call Game.playMapOccurenceAnim UPDG:Map:Courtyard_Sign UPDG:Map:Courtyard_Sign:SLOT:Blink UPDG:MapFaceAnimBank:Courtyard:ANIM:Blink ";

	[Fact]
	public void TheSignsBlinkPlayedToStopAtItsEndStops()
	{
		using (GameSession game = Courtyard())
		{
			game.Run(PlaySignBlink + "false true", "frames 1");
			MapOccurence sign = Game.getDataTree().getMapOccurence("UPDG:Map:Courtyard_Sign");
			Assert.True(sign.animSlotIsPlaying(0));
			game.Run("frames 90");
			Assert.False(sign.animSlotIsPlaying(0));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void AFaceAnimFrameTheBankLeavesEmptyIsSkipped()
	{
		using (GameSession game = new GameSession())
		{
			// Overwrites the courtyard face-anim bank in this session's data copy before the level
			// loads. Its Blink anim's first frame is xsi:nil, so playing the anim must land on
			// texture 1 without errors.
			File.WriteAllText(game.DataFile("GameData/UPDG/MapFaceAnimBank/Courtyard.MapFaceAnimBank.xml"),
				"<MapFaceAnimBankData xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><ma_MapFaceAnimData><MapFaceAnimData><ma_MapFaceAnimFrameData>"
				+ "<MapFaceAnimFrameData xsi:nil=\"true\" /><MapFaceAnimFrameData><m_TextureId>1</m_TextureId><m_Duration>0.5</m_Duration></MapFaceAnimFrameData>"
				+ "</ma_MapFaceAnimFrameData><m_Key>Blink</m_Key></MapFaceAnimData></ma_MapFaceAnimData></MapFaceAnimBankData>");
			game.PickEnglish();
			game.Run("call Game.LevelList_Load UPDG:Level:Courtyard NewGame", "frames 10", "button 0", "frames 40", PlaySignBlink + "true false", "frames 10");
			Assert.Equal(1, Game.getDataTree().getMapOccurence("UPDG:Map:Courtyard_Sign").animPlayerGet(0).GetFixedTexture());
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void TheLevelStartEventShowsTheTitleAndLocksTheHeronUntilAction()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.Run("call Game.LevelList_Load UPDG:Level:Courtyard NewGame", "frames 10");
			// Right after loading, only the two title labels show. After 100 frames, holding Z
			// still does not move the heron; Action releases it.
			Assert.Equal(new[] { "label: THE", "label: COURTYARD" }, game.Screen());
			game.Run("frames 100", "hold Z", "frames 20", "release Z");
			Assert.True(game.Player.CutsceneIsPlaying());
			Assert.Equal(0f, Position(game).z, 1);
			game.Run("button 0", "frames 40", "hold Z", "frames 20", "release Z");
			Assert.False(game.Player.CutsceneIsPlaying());
			Assert.True(Position(game).z > 0.5f);
		}
	}

	[Fact]
	public void TheHudPromptsToInteractAndShowsTheCrosshairOnlyWhenEnabled()
	{
		using (GameSession game = Courtyard())
		{
			// The crosshair label + is off by default. Walking left then forward brings the heron
			// to the sign, whose use prompt shows.
			Assert.DoesNotContain("label: +", game.Screen());
			game.Run("hold Q", "frames 20", "release Q", "hold Z", "frames 25", "release Z", "frames 20");
			Assert.Contains("label: Action: use", game.Screen());
			game.Run("key Escape", "frames 2", "click Options", "frames 2", "click Controls", "frames 2", "click Mouse and pads", "frames 2");
			// The three clicks in Mouse and pads end with the crosshair enabled, and + shows once
			// Escape closes the menu.
			game.Run("click No", "frames 2", "click No", "frames 2", "click Yes", "frames 2", "key Escape", "frames 2");
			Assert.Contains("label: +", game.Screen());
		}
	}

	[Fact]
	public void FallingOffTheCourtyardThickensTheFogFadesToBlackAndRespawnFadesBack()
	{
		using (GameSession game = Courtyard())
		{
			// The fader is a child of the head camera and stays off while the heron is alive.
			MeshRenderer fader = HostCommands.FindObject("GameMode_PigKilla/PigKillaPlayer/HeadCamera/Fader").GetComponent<MeshRenderer>();
			game.Run("frames 20");
			Assert.False(fader.enabled);
			// Holding Z and Q for 90 frames walks the heron off the edge. While it is still above
			// -4 the fog is 0.004, and 30 frames later it is above 0.5.
			game.Run("hold Z", "hold Q", "frames 90");
			Assert.True(Position(game).y < 0f && Position(game).y > -4f);
			Assert.Equal(0.004f, RenderSettings.fogDensity, 3);
			game.Run("frames 30");
			Assert.True(RenderSettings.fogDensity > 0.5f);
			game.Run("release Z", "release Q", "frames 60");
			// Sixty frames later the heron is dead and the fader is on. Fifty more respawn it with
			// the fog back at 0.004, and 40 after that the fader is off.
			Assert.False(game.Player.IsAlive());
			Assert.True(fader.enabled);
			game.Run("frames 50");
			Assert.True(game.Player.IsAlive());
			Assert.Equal(0.004f, RenderSettings.fogDensity, 3);
			game.Run("frames 40");
			Assert.False(fader.enabled);
		}
	}
}
