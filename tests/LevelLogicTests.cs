/*
 * Each test loads the Workshop into its own GameSession, drives the heron with held keys and
 * Action presses through HostCommands, then checks the Board's counters, level components, journal
 * data, screen text and host log. Walk is the shared movement helper: it checks the player's feet
 * every frame against a predicate, and PullLever builds on it. Find and Board look objects up by
 * scene path on every call, so they read whatever level the running session has loaded. This works
 * because the assembly's collection setting runs tests one at a time.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The play mode's level logic on UPDG:Level:Workshop: triggers and their actions, a pick-up, the massage of a
// BouncyNPC, movers, spinners, lights, spawners and the mesh combiner. The Board (a State) holds the counters:
// ints 0-2 gate enter/stay/exit, 3 lever pulled, 4 door pose, 5 pig HP, 6 hits, 7 pig defeated, 8 bounces,
// 9 steps on the pad; bool 0 pig asleep.
public class LevelLogicTests
{
	/// <summary>
	/// The language page is answered first. The level is then loaded by calling Game.LevelList_Load
	/// directly rather than through the menus, and 20 frames pass before the caller acts.
	/// </summary>
	static GameSession Workshop()
	{
		GameSession game = new GameSession();
		game.PickEnglish();
		game.Run("call Game.LevelList_Load UPDG:Level:Workshop NewGame", "frames 20");
		return game;
	}

	/// <summary>
	/// Prefixes Game/LevelRoot, so callers name level objects as they sit under the level root,
	/// e.g. "Shelf/ShelfBoardLow".
	/// </summary>
	static T Find<T>(string path) where T : Component
	{
		return HostCommands.FindObject("Game/LevelRoot/" + path).GetComponent<T>();
	}

	/// <summary>
	/// Looked up again on each access, so it follows the level that is loaded at that moment,
	/// including after a reload.
	/// </summary>
	static State Board
	{
		get { return Find<State>("Board"); }
	}

	// Holds a move key until the player's feet reach the place, then lets go and waits for the stop.
	static void Walk(GameSession game, string key, Func<Vector3, bool> reached)
	{
		game.Run("hold " + key);
		// The position is checked before each frame, for at most 300 single frames. If the
		// predicate never holds, the key is still released and the caller's assertions decide.
		for (int i = 0; i < 300 && !reached(game.Player.getPosition()); i++)
		{
			game.Run("frames 1");
		}
		game.Run("release " + key, "frames 20");
	}

	static void PullLever(GameSession game)
	{
		// Past z 7.2 the lever zone's "Action: use" prompt shows (see
		// ActionInTheLeverZoneRunsItsBatchOnce); button 0 is Action.
		Walk(game, "Z", p => p.z > 7.2f);
		game.Run("button 0", "frames 3");
	}

	[Fact]
	public void WalkingThroughTheGateRunsItsEnterStayAndExitTriggers()
	{
		using (GameSession game = Workshop())
		{
			// Walking past z 5.5 crosses the whole gate. Enter (int 0) and exit (int 2) fire once
			// each, while stay (int 1) fires repeatedly inside, hence more than 5.
			Walk(game, "Z", p => p.z > 5.5f);
			Assert.Equal(1, Board.getInt(0));
			Assert.True(Board.getInt(1) > 5);
			Assert.Equal(1, Board.getInt(2));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void ActionInTheLeverZoneRunsItsBatchOnce()
	{
		using (GameSession game = Workshop())
		{
			Walk(game, "Z", p => p.z > 7.2f);
			Assert.Contains("label: Action: use", game.Screen());
			// Standing in the zone alone does nothing; only Action runs the batch.
			Assert.Equal(0, Board.getInt(3));
			game.Run("button 0", "frames 30");
			Assert.Equal(1, Board.getInt(3));
			Assert.Equal(1, Game.getDataTree().getIntData("JOURNAL.WORKSHOP.LEVER"));
			AudioSource speaker = Find<AudioSource>("Speaker");
			Assert.True(speaker.isPlaying);
			Assert.Equal("Motor.wav", speaker.clip.name);
			Assert.True(Find<ParticleEmitter>("Sparks").emit);
			// The batch sets the world clock to 22. Board float 1 is between 0.4 and 0.8 after 30
			// frames, so it changes over time rather than jumping.
			Assert.Equal(22f, game.Game.GetWorldClock());
			Assert.InRange(Board.getFloat(1), 0.4f, 0.8f);
			// Once run, the prompt is gone. A second press 60 frames later must not restart the
			// batch: float 1 has simply reached its end near 1.
			Assert.DoesNotContain("label: Action: use", game.Screen());
			game.Run("frames 60", "button 0", "frames 10");
			Assert.InRange(Board.getFloat(1), 1f, 1.1f);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void StandingOnThePadRunsItsWalkOnTriggerOnEachStepOn()
	{
		using (GameSession game = Workshop())
		{
			// Past x 2.5 the heron is on the pad; 30 frames standing there add no step. Stepping
			// off to x < 0.5 and back on counts a second step-on, so int 9 reads 2.
			Walk(game, "D", p => p.x > 2.5f);
			game.Run("frames 30");
			Assert.Equal(1, Board.getInt(9));
			Walk(game, "Q", p => p.x < 0.5f);
			Walk(game, "D", p => p.x > 2.5f);
			Assert.Equal(2, Board.getInt(9));
		}
	}

	[Fact]
	public void WalkingIntoThePickUpPutsItsItemInTheInventory()
	{
		using (GameSession game = Workshop())
		{
			Transform pickUp = Find<Transform>("SpongePickUp");
			// Before the pick-up, its child renders the sponge map; afterwards the renderer is
			// gone and the pick-up key for item index 0 reads 1.
			Assert.Equal("UPDG:Map:Sponge", pickUp.GetComponentsInChildren<MapRenderer>().Single().GetFileName());
			Walk(game, "D", p => p.x > 4.6f);
			Assert.Equal(1, Game.getDataTree().getIntData(Item.GetPickupKey("UPDG:Item:Sponge", 0)));
			Assert.Contains("label: Picked up: sponge", game.Screen());
			Assert.Contains("[Sound] Pickup.ogg", Host.Log);
			Assert.Empty(pickUp.GetComponentsInChildren<MapRenderer>());
			// After 150 frames the "Picked up" label has gone and nothing else is on screen.
			game.Run("frames 150");
			Assert.Empty(game.Screen());
		}
	}

	[Fact]
	public void TheMassageHitsThePigUntilItIsDefeated()
	{
		using (GameSession game = Workshop())
		{
			// Below z -2.8 the heron is near the pig, counts as having massage accessories
			// equipped, and the X prompt shows.
			Walk(game, "S", p => p.z < -2.8f);
			Assert.True(game.Player.HasEquippedMassageAccessories());
			Assert.Contains("label: X", game.Screen());
			// Seven presses, each followed by 120 frames, take the pig's HP to 0: hits (int 6)
			// reads 7, pig HP (int 5) 0 and defeated (int 7) 1.
			for (int i = 0; i < 7; i++)
			{
				game.Run("button 0", "frames 120");
			}
			Assert.Equal(0f, Find<BouncyNPC>("Pig").GetHP());
			Assert.Equal(7, Board.getInt(6));
			Assert.Equal(0, Board.getInt(5));
			Assert.Equal(1, Board.getInt(7));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void TheDefeatedPigPushesTheHeronBackAtOnceAndThePushFades()
	{
		using (GameSession game = Workshop())
		{
			Walk(game, "S", p => p.z < -2.8f);
			for (int i = 0; i < 7; i++)
			{
				game.Run("button 0", "frames 120");
			}
			// Holding S walks toward the pig. The loop keeps the last z and stops on the first
			// frame where z does not decrease, i.e. when the push starts.
			game.Run("hold S");
			float nearest;
			do
			{
				nearest = game.Player.getPosition().z;
				game.Run("frames 1");
			}
			while (game.Player.getPosition().z < nearest);
			game.Run("release S", "frames 4");
			// Four frames after release the heron is more than 0.5 behind its nearest point, so
			// the push starts at once.
			Assert.True(game.Player.getPosition().z - nearest > 0.5f);
			game.Run("frames 20");
			// Twenty frames later one frame moves it by less than 0.05, so the push has faded.
			float late = game.Player.getPosition().z;
			game.Run("frames 1");
			Assert.InRange(game.Player.getPosition().z - late, 0f, 0.05f);
		}
	}

	[Fact]
	public void ThePigSleepsUntilTheWhistleWakesItThenBounces()
	{
		using (GameSession game = Workshop())
		{
			// The sleeping pig's rigidbody is kinematic. Walking left past x -3.2 clears Board
			// bool 0, makes the pig dynamic and records a bounce in int 8, with the pig above y 4
			// and the jump sound logged.
			Rigidbody pig = Find<Rigidbody>("Pig");
			Assert.True(pig.isKinematic);
			Walk(game, "Q", p => p.x < -3.2f);
			Assert.False(Board.getBoolean(0));
			Assert.False(pig.isKinematic);
			Assert.Equal(1, Board.getInt(8));
			Assert.True(pig.transform.position.y > 4f);
			Assert.Contains("[Sound] JumpStart.wav", Host.Log);
		}
	}

	[Fact]
	public void AnObsoleteObjectActivationOnlyReportsIt()
	{
		using (GameSession game = Workshop())
		{
			// The set command turns on the old ManualTrigger's debug flag so that it validates
			// now; the only error logged must be the obsolescence report.
			game.Run("set Game/LevelRoot/OldSwitch/ManualTrigger.m_dbg_ValidateNow True", "frames 1");
			Assert.Contains("This component is obsolete", game.Errors().Single());
		}
	}

	[Fact]
	public void TheDoorMovesToItsSecondPoseWhenTheBoardSaysSo()
	{
		using (GameSession game = Workshop())
		{
			Transform door = Find<Transform>("Door");
			PullLever(game);
			// 50 frames after the lever the door is between y 0.5 and 2.5, still moving; 60 more
			// frames leave it at y 3 to three decimals.
			game.Run("frames 50");
			Assert.InRange(door.position.y, 0.5f, 2.5f);
			game.Run("frames 60");
			Assert.Equal(3f, door.position.y, 3);
		}
	}

	[Fact]
	public void TheLampLightsAtNightWhilePowered()
	{
		using (GameSession game = Workshop())
		{
			Light lamp = Find<Light>("Lamp");
			Assert.False(lamp.enabled);
			// Pulling the lever is what lights the lamp: its batch sets the world clock to 22, and
			// 150 frames later the lamp receives over 80 power with intensity above 0.9.
			PullLever(game);
			game.Run("frames 150");
			Assert.True(lamp.enabled);
			Assert.True(Find<PowerDevice>("Lamp").getReceivedPower() > 80f);
			Assert.True(lamp.intensity > 0.9f);
		}
	}

	[Fact]
	public void TheFanSpinsAndItsBladeKeepsItsOffsetInTheFansFrame()
	{
		using (GameSession game = Workshop())
		{
			Transform fan = Find<Transform>("Fan");
			float before = fan.eulerAngles.y;
			game.Run("frames 50");
			// Over 50 frames the fan turns 90 degrees about y. Adding 360 before % 360 keeps the
			// difference positive across the wrap, e.g. 350 to 80 gives (80 - 350 + 360) % 360 =
			// 90.
			Assert.Equal(90f, (fan.eulerAngles.y - before + 360f) % 360f, 0);
			Vector3 blade = Find<Transform>("Fan/FanBlade").position;
			// The blade sits one unit along the fan's own right axis, so it must turn with the fan
			// rather than keep a world offset.
			Assert.Equal(0f, (fan.position + fan.right - blade).magnitude, 3);
		}
	}

	[Fact]
	public void TheSpawnerSpawnsACharacterAndTheShelfCombinesItsBoards()
	{
		using (GameSession game = Workshop())
		{
			Assert.NotNull(Find<Character>("Spawner"));
			// Combining creates a "Combiner (tmp)" object whose mesh has 16 vertices at heights 1
			// and 2 only, and the low board's own mesh is cleared.
			game.Run("set Game/LevelRoot/Shelf/MeshCombiner.mb_dbg_CombineNow True", "frames 1");
			Mesh combined = HostCommands.FindObject("Combiner (tmp)").GetComponent<MeshFilter>().mesh;
			Assert.Equal(16, combined.vertices.Length);
			Assert.Equal(new[] { 1f, 2f }, combined.vertices.Select(v => v.y).Distinct().OrderBy(y => y));
			Assert.Null(Find<MeshFilter>("Shelf/ShelfBoardLow").sharedMesh);
			// Combined again: the boards are combined already, so no second combiner.
			game.Run("set Game/LevelRoot/Shelf/MeshCombiner.mb_dbg_CombineNow True", "frames 1");
			Assert.Single(Host.SceneObjects(), o => o.name == "Combiner (tmp)");
			Assert.Equal(16, combined.vertices.Length);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void TheWorkshopSavedByTheGameLoadsBackWithItsMeshCombiner()
	{
		using (GameSession game = Workshop())
		{
			// CommonSerialize saves the loaded level. Loading the Hangar and then the Workshop
			// again reads it back, so the Shelf's MeshCombiner must survive the round trip.
			game.Game.getCurrentLevel().CommonSerialize();
			game.Run("call Game.LevelList_Load UPDG:Level:Hangar NewGame", "frames 20", "call Game.LevelList_Load UPDG:Level:Workshop NewGame", "frames 20");
			Assert.NotNull(Find<MeshCombiner>("Shelf"));
			Assert.Empty(game.Errors());
		}
	}
}
