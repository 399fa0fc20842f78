/*
 * Checks the Heron character's skeleton, meaning its bone count, bone maps, parent chain and
 * animation layers, inside a running new game. It also checks that play continues when a skeleton,
 * anim bank or anim file is deleted, how an anim flagged to stop at its end behaves, and that a
 * save keeps a character's current anim.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SkeletonTests
{
	/// <summary>
	/// Creates a level object under the level root and gives it a Character set up with the Heron
	/// skeleton, anim bank, patch and a starting stand anim, so the tests can drive an NPC apart
	/// from the player.
	/// </summary>
	static Character SpawnHeronCopy()
	{
		LevelObject lo = LevelObject.Factory_CreateLO("NPC Heron", Game.getInstance().GetLevelRoot(), true);
		Character character = lo.gameObject.AddComponent<Character>();
		character.Setup("UPDG:Skeleton:Heron", "UPDG:SkeletonAnimBank:Heron", "UPDG:SkeletonPatch:Heron", "CHAR.NPC", "ANIM.Heron.Stand.0");
		return character;
	}

	[Fact]
	public void TheSkeletonAssetLoadsIntoBonesWithTheirMapsAndParents()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.NewGame();
			Character heron = game.Player.m_Heron;
			Skeleton skeleton = heron.getSkeleton();
			Assert.Equal(6, skeleton.getBoneCount());
			GameObject head = heron.getGameObjectByBoneId(new BoneId(BoneRole.Head, 0));
			GameObject body = heron.getGameObjectByBoneId(new BoneId(BoneRole.Body, 0));
			Assert.Equal("UPDG:Map:Char_Heron_Head", head.GetComponent<MapRenderer>().getMap().getName());
			// The head hangs under the body and the body under the character itself, so bone
			// objects follow the skeleton's parent chain.
			Assert.Same(body.transform, head.transform.parent);
			Assert.Same(heron.transform, body.transform.parent);
			Assert.Null(body.GetComponent<MeshCollider>());
			Assert.True(skeleton.getBone(new BoneId(BoneRole.Hand, 1)).IsInLayer(AnimLayer.Arms));
			Assert.False(skeleton.getBone(new BoneId(BoneRole.Head, 0)).IsInLayer(AnimLayer.Arms));
		}
	}

	[Fact]
	public void WithoutTheHeronsSkeletonAnimBankOrOneAnimFileTheGameStillPlays()
	{
		foreach (string missing in new[] { "Skeleton/Heron.Skeleton.xml", "SkeletonAnimBank/Heron.SkeletonAnimBank.xml", "SkeletonAnim/Heron.Jump.SkeletonAnim.xml" })
		{
			using (GameSession game = new GameSession())
			{
				// Each pass deletes one file in a fresh session, so only that single file is
				// absent when the game starts.
				File.Delete(game.DataFile("GameData/UPDG/" + missing));
				game.PickEnglish();
				game.NewGame();
				game.Run("hold Z", "frames 20", "release Z");
				// The missing file's path is the failure message, naming which deletion broke
				// movement.
				Assert.True(game.Player.transform.position.z > 1f, missing);
				Assert.DoesNotContain(game.Errors(), l => l.StartsWith("[Exception]"));
			}
		}
	}

	[Fact]
	public void AnAnimPlayedWithStopAtEndStopsAndHoldsItsLastPose()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.NewGame();
			Character npc = SpawnHeronCopy();
			Anim jump = Game.getDataTree().getAnim("ANIM.Heron.Jump.1");
			npc.AnimPlay(jump, AnimFlag.StopAtEnd | AnimFlag.ForceRestart);
			game.Run("frames 10");
			Assert.Same(jump, npc.AnimCurrentGet());
			game.Run("frames 60");
			// After 70 frames the anim has ended and no anim is current, yet the arm keeps the
			// last pose, checked to whole degrees.
			Assert.Null(npc.AnimCurrentGet());
			GameObject arm = npc.getGameObjectByBoneId(new BoneId(BoneRole.Arm, 0));
			Assert.Equal(290f, arm.transform.localEulerAngles.x, 0);
		}
	}

	[Fact]
	public void ACharactersPlayerSaveKeepsItsAnim()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.NewGame();
			Character npc = SpawnHeronCopy();
			npc.AnimPlay(Game.getDataTree().getAnim("ANIM.Heron.Run.2"), AnimFlag.Loop);
			game.Run("frames 5");
			game.Game.SaveGame(0);
			npc.AnimPlay(Game.getDataTree().getAnim("ANIM.Heron.Jump.1"), AnimFlag.None);
			// Loading restores the Run anim that was playing at save time, replacing the Jump
			// started after the save.
			game.Game.LoadGame(0);
			game.Run("frames 10");
			Assert.Equal("ANIM.Heron.Run.2", npc.AnimCurrentGet().getKey());
		}
	}
}
