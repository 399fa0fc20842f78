using System;
using System.IO;
using System.Linq;
using SharpCompress.Compressors.LZMA;
using UnityEngine;
using Xunit;

public class AssetTests
{
	[Fact]
	public void AGameSaveWrittenToASlotLoadsBack()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.NewGame();
			game.Game.SaveGame(1);
			Assert.True(File.Exists(game.DataFile("GameData/GameSave/Save.1.GameSave.xml")));
			GameSave loaded = game.Game.PreLoadGameSave(1);
			Assert.Equal("UPDG:Level:Hangar", loaded.ma_LevelPlayerSave[loaded.m_CurrentLevelSave].m_LevelFilename);
		}
	}

	[Fact]
	public void ALegacyLevelNameIsConvertedAndLoads()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.Game.LevelList_Load("Hangar", AfterLevelLoadingCallback.NewGame);
			game.Run("frames 10");
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.True(game.Game.LevelIsLoaded());
		}
	}

	[Fact]
	public void ALevelExportedAsBinIsListedOnLevelSelectAndLoads()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			game.Run("call FileIOManager.ExportAsset UPDG:Level:Hangar " + game.DataPath);
			File.Delete(game.DataFile("GameData/UPDG/Level/Hangar.Level.xml"));
			Host.Start(game.DataPath, game.PrefsPath);
			GameScene.Build();
			game.Run("frames 30", "click Level select", "frames 2");
			Assert.Contains("button: UPDG:Level:Hangar", game.Screen());
			game.Run("click UPDG:Level:Hangar", "frames 1", "click Yes", "frames 10");
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.True(game.Game.LevelIsLoaded());
		}
	}

	[Fact]
	public void ACompressedBinUnpacksToTheBinItCompresses()
	{
		using (GameSession game = new GameSession())
		{
			game.Run("call FileIOManager.SaveBin Token GameData/Token.mbdz true", "call FileIOManager.SaveBin Token GameData/Token.mbd false");
			byte[] bin = File.ReadAllBytes(game.DataFile("GameData/Token.mbd"));
			byte[] packed = File.ReadAllBytes(game.DataFile("GameData/Token.mbdz"));
			Assert.Equal(bin.Length, BitConverter.ToInt64(packed, 5));
			byte[] unpacked = new byte[bin.Length];
			using (Stream lzma = LzmaStream.Create(packed.Take(5).ToArray(), new MemoryStream(packed, 13, packed.Length - 13), packed.Length - 13, bin.Length, false))
			{
				lzma.ReadExactly(unpacked);
			}
			Assert.Equal(bin, unpacked);
		}
	}

	[Fact]
	public void AFolderListingNamesEachAssetOnce()
	{
		using (GameSession game = new GameSession())
		{
			string[] sounds = FileIOManager.GetDirectoryAssets("UPDG", AssetType.Audio);
			Assert.Contains("UPDG:Audio:Pickup.ogg", sounds);
			Assert.Equal(sounds.Distinct(), sounds);
		}
	}

	[Fact]
	public void AMissingFileIsReportedNotThrown()
	{
		using (GameSession game = new GameSession())
		{
			game.PickEnglish();
			Assert.Null(FileIOManager.LoadAssetResource<Map>("UPDG:Map:Missing"));
			game.Game.QuickLoad(2);
			Assert.Contains("[Warning] Quick save slot 2 is empty !", UnityEngine.Host.Log);
		}
	}

	[Fact]
	public void AssetIdsKeepTheirRules()
	{
		AssetPath legacy = new AssetPath("Hangar");
		Assert.False(legacy.IsValid());
		Assert.Equal("Hangar", legacy.ToString());
		AssetPath save = new AssetPath(":GameSave:Save.0");
		Assert.True(save.IsValid());
		Assert.Equal("GameData/GameSave/Save.0.GameSave.xml", save.ToFilePath(AssetFormat.Xml));
		save.m_AssetType = AssetType.TextBank;
		Assert.Equal(":TextBank:Save.0", save.ToString());
		Assert.Equal("GameData/UPDG/Audio/Pickup.ogg", new AssetPath("UPDG:Audio:Pickup.ogg").ToFilePath(AssetFormat.Raw));
		string converted = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Level, "Hangar");
		Assert.Equal("UPDG:Level:Hangar", converted);
		Assert.Equal(converted, AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Level, converted));
		Assert.Equal(string.Empty, AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Level, string.Empty));
	}
}
