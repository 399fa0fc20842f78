using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The developer tools: Inspector switches (set), components added to objects (add) and editor-script calls (call),
// run on a copy of the shipped data in the Hangar.
public class DevToolsTests
{
	static GameSession InHangar()
	{
		GameSession game = new GameSession();
		game.PickEnglish();
		game.NewGame();
		return game;
	}

	// What `get PATH` shows.
	static string Get(GameSession game, string path)
	{
		return game.Run("get " + path)[0].Substring(path.Length + 3);
	}

	[Fact]
	public void DataTreeDumpAndMeshBankReportAreWrittenToTheDataFolder()
	{
		using (GameSession game = InHangar())
		{
			game.Run("set Game/Game.m_Debug_DumpDataTreeToTextFile true", "set Game/Game.m_Debug_OutputMeshBankState true", "frames 1");
			Assert.Contains("ROOT.TEXT.GAMEMENU.NewGame|New game", File.ReadAllLines(game.DataFile("GameDataTree.DebugDump.txt")));
			Assert.Contains("MAPENTRY : [UPDG:Map:Hangar_Floor] IsLoaded: True", File.ReadAllText(game.DataFile("MeshBankState.DebugDump.txt")));
			Assert.Equal("False", Get(game, "Game/Game.m_Debug_DumpDataTreeToTextFile"));
		}
	}

	[Fact]
	public void AnAutoFixedMapIsSavedOnceAndEveryMapLoadsAndIsResavedAsItWas()
	{
		using (GameSession game = InHangar())
		{
			string maps = game.DataFile("GameData/UPDG/Map/");
			File.WriteAllText(maps + "Bare.Map.xml", "<ManifestData><m_Type>Map</m_Type></ManifestData>");
			int mapCount = Directory.GetFiles(maps).Length;
			game.Run("call LevelObject.Factory_CreateLO Shelf null true", "call MapRenderer.Factory_FromMap Shelf/LevelObject UPDG:Map:Bare true true",
				"frames 2", "set Game/Game.m_Debug_MeshBankStartSavingCompatibilityMaps true", "frames 3");
			Assert.Single(Host.Log, l => l.StartsWith("[Log] File written") && l.EndsWith("Bare.Map.xml"));
			Assert.Contains("<name>ma_Occurence#0</name>", File.ReadAllText(maps + "Bare.Map.xml"));
			game.Run("set Game/Game.m_Debug_MeshBankStartSavingCompatibilityMaps false", "set Game/Game.m_Debug_LoadAllMaps true", "frames 30",
				"set Game/Game.m_Debug_SaveAllMaps true", "frames 1");
			Assert.Equal(mapCount, Directory.GetFiles(maps + "Backups").Length);
			Assert.Equal(File.ReadAllText(maps + "Backups/Hangar_Floor.Map.backup.xml"), File.ReadAllText(maps + "Hangar_Floor.Map.xml"));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void FactoryResetForgetsTheLanguageAndStoresDefaultSettings()
	{
		using (GameSession game = InHangar())
		{
			game.Run("set Game/Game.m_Debug_ResetToFactorySettings true", "frames 1");
			string prefs = File.ReadAllText(Path.Combine(game.PrefsPath, "PlayerPrefs.txt"));
			Assert.DoesNotContain("Settings_ManifestLanguage", prefs);
			Assert.Contains("Settings_FOV=60", prefs);
		}
	}

	[Fact]
	public void FadeTestRenderSettingsAndLevelObjectVisualsFollowTheirSwitches()
	{
		using (GameSession game = InHangar())
		{
			const string fader = "GameMode_PigKilla/PigKillaPlayer/HeadCamera/Fader/MeshRenderer.enabled";
			game.Run("set Game/Game.m_Dbg_TestFadeTime 0.1", "set Game/Game.m_Dbg_TestFadeOut true", "frames 1");
			Assert.Equal("True", Get(game, fader));
			game.Run("frames 5");
			Assert.Equal("False", Get(game, fader));
			game.Run("set Game/Game.m_GameWorldClock 3", "frames 1");
			Assert.Equal("3", Get(game, "Game/Game.m_GameWorldClock"));
			game.Run("set Game/Game.m_Debug_ForceReloadRenderSettingsEachFrame true", "set Game/Game.showLevelObjects true", "frames 1");
			Assert.Equal("12", Get(game, "Game/Game.m_GameWorldClock"));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void F9StartsAndStopsAScreenshotMovieInANewFolder()
	{
		using (GameSession game = new GameSession())
		{
			game.Run("frames 2", "key F9", "frames 3", "key F9", "frames 2", "key F9", "frames 1");
			string movies = Path.Combine(game.PrefsPath, "ScreenshotMovies");
			Assert.Equal(3, Directory.GetFiles(Path.Combine(movies, "Sequence_0"), "Capture_*.png").Length);
			Assert.Single(Directory.GetFiles(Path.Combine(movies, "Sequence_1")));
			Assert.Contains(Host.Log, l => l.StartsWith("[Warning] F9 : SCREENSHOT MOVIE NOW OFF"));
		}
	}

	[Fact]
	public void FaceAnimBankAndItemEditorsSaveWhatTheyLoadBack()
	{
		using (GameSession game = new GameSession())
		{
			const string bank = "Game/MapFaceAnimEditor.m_MapFaceAnimBank.ma_MapFaceAnim[0]";
			game.Run("set Game/MapFaceAnimEditor.m_dbgCreateNewBank true", "frames 1", "set " + bank + ".m_Key Wink",
				"set " + bank + ".ma_MapFaceAnimFrame[1].m_Duration 0.2", "set Game/MapFaceAnimEditor.m_MapFaceAnimBankName UPDG:MapFaceAnimBank:Wink",
				"set Game/MapFaceAnimEditor.m_dbgSaveBankData true", "frames 1", "set Game/MapFaceAnimEditor.m_dbgCreateNewBank true", "frames 1");
			Assert.Equal("", Get(game, "Game/MapFaceAnimEditor.m_MapFaceAnimBank.ma_MapFaceAnim"));
			game.Run("set Game/MapFaceAnimEditor.m_dbgLoadBankData true", "frames 1");
			Assert.Equal("Wink", Get(game, bank + ".m_Key"));
			Assert.Equal("0.2", Get(game, bank + ".ma_MapFaceAnimFrame[1].m_Duration"));

			game.Run("set Game/ItemEditor.m_Item.m_Description A towel", "set Game/ItemEditor.m_Item.ma_VariantPrefab[0] Towel",
				"set Game/ItemEditor.m_ItemName UPDG:Item:Towel", "set Game/ItemEditor.m_Dbg_SaveItem true", "frames 1",
				"set Game/ItemEditor.m_Item null", "set Game/ItemEditor.m_Dbg_LoadItem true", "frames 1");
			Assert.Equal("A towel", Get(game, "Game/ItemEditor.m_Item.m_Description"));
			Assert.Equal("UPDG:Prefab:Towel", Get(game, "Game/ItemEditor.m_Item.ma_VariantPrefab[0]"));
		}
	}

	[Fact]
	public void AFaceAnimBankWithAnEmptySlotIsSavedBackWithIt()
	{
		using (GameSession game = new GameSession())
		{
			File.WriteAllText(game.DataFile("GameData/UPDG/MapFaceAnimBank/Gap.MapFaceAnimBank.xml"),
				"<MapFaceAnimBankData xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><ma_MapFaceAnimData><MapFaceAnimData xsi:nil=\"true\" />"
				+ "<MapFaceAnimData><m_Key>Wink</m_Key></MapFaceAnimData></ma_MapFaceAnimData></MapFaceAnimBankData>");
			game.Run("set Game/MapFaceAnimEditor.m_MapFaceAnimBankName UPDG:MapFaceAnimBank:Gap", "set Game/MapFaceAnimEditor.m_dbgLoadBankData true", "frames 1",
				"set Game/MapFaceAnimEditor.m_dbgSaveBankData true", "frames 1");
			string saved = File.ReadAllText(game.DataFile("GameData/UPDG/MapFaceAnimBank/Gap.MapFaceAnimBank.xml"));
			Assert.Contains("<MapFaceAnimData xsi:nil=\"true\" />", saved);
			Assert.Contains("<m_Key>Wink</m_Key>", saved);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void APrefabSavedFromObjectsLoadsThemOntoAnotherObject()
	{
		using (GameSession game = InHangar())
		{
			game.Run("call LevelObject.Factory_CreateLO Bucket null true", "call MapRenderer.Factory_FromMap Bucket/LevelObject UPDG:Map:Sponge true true",
				"add Bucket Prefab", "set Bucket/Prefab.m_PrefabFile UPDG:Prefab:Bucket", "set Bucket/Prefab.m_SavePrefab true", "frames 1");
			Assert.Equal("UPDG:Map:Sponge", File.ReadAllText(game.DataFile("GameData/UPDG/PrefabDependencies/Bucket.PrefabDependencies.txt")).Trim());
			game.Run("call LevelObject.Factory_CreateLO Shelf null true", "set Shelf/Transform.position.x 4", "add Shelf Prefab",
				"set Shelf/Prefab.m_KeepNameDuringLoading true", "set Shelf/Prefab.m_PrefabFile UPDG:Prefab:Bucket", "set Shelf/Prefab.m_LoadPrefab true", "frames 2");
			Assert.Equal("UPDG:Map:Sponge", Get(game, "Shelf/MapRenderer.fileName"));
			Assert.Equal("(4.0, 0.0, 0.0)", Get(game, "Shelf/Transform.position"));
		}
	}

	[Fact]
	public void AMapImportedWithOffsetAndSymmetryIsLoggedAndSaved()
	{
		using (GameSession game = InHangar())
		{
			const string floor = "Game/LevelRoot/Floor/MapRenderer.";
			game.Run("set " + floor + "m_ImportMapName UPDG:Map:Nowhere", "set " + floor + "m_ImportMapNow true", "frames 1");
			Assert.Contains("[Log] Import Map ERROR : no map found with this path : UPDG:Map:Nowhere", Host.Log);
			game.Run("set " + floor + "m_ImportMapName UPDG:Map:Char_Heron_Head", "set " + floor + "m_ImportMapOffset.y 2",
				"set " + floor + "m_ImportMapSymetry.x -1", "set " + floor + "m_ImportMapNow true", "frames 1", "set " + floor + "saveToDisk true", "frames 1");
			Map saved = FileIOManager.LoadAssetResource<Map>("UPDG:Map:Hangar_Floor");
			Assert.Equal(12, saved.ma_Point.Count);
			Assert.Equal(2.345f, saved.ma_Point.Max(p => p.m_Pos.y), 3);
			Assert.Equal("UPDG:Map:Char_Heron_Head", saved.ma_ImportLog[0].m_MapFileName);
			Assert.True(saved.ma_ImportLog[0].m_FlipNormals);
		}
	}

	[Fact]
	public void TheAnimatedActorEditorsLoadPlayAndSaveSkeletonPoseAnimBankAndPatch()
	{
		using (GameSession game = InHangar())
		{
			const string crane = "set Crane/Character.";
			const string arm = "Crane/Bone : Body 0/Bone : Arm 0/Transform.localRotation";
			game.Run("call LevelObject.Factory_CreateLO Crane null true", "add Crane Character", crane + "skeletonName UPDG:Skeleton:Heron",
				crane + "dbg_loadSkeletonDataFile true", "frames 1", crane + "poseName UPDG:SkeletonPose:Heron.ArmsUp", crane + "dbg_loadPose true", "frames 1");
			string armsUp = Get(game, arm);
			Assert.NotEqual("(0.0, 0.0, 0.0, 1.0)", armsUp);
			game.Run(crane + "poseName UPDG:SkeletonPose:Crane", crane + "dbg_savePose true", crane + "skeletonName UPDG:Skeleton:Crane",
				crane + "dbg_saveSkeletonData true", crane + "animEditName UPDG:SkeletonAnim:Heron.Move", crane + "dbg_loadAnim true", "frames 1",
				crane + "animEditName UPDG:SkeletonAnim:Crane", crane + "dbg_saveAnim true", crane + "dbg_playAnim true", "frames 10");
			Assert.NotEqual(armsUp, Get(game, arm));
			game.Run(crane + "dbg_stopAnim true", crane + "animBankName UPDG:SkeletonAnimBank:Heron", crane + "dbg_loadBankData true", "frames 1",
				crane + "animBankName UPDG:SkeletonAnimBank:Crane", crane + "dbg_saveBankData true", crane + "dbg_updateBank true",
				crane + "dbg_resizeSkeletonPatch true", "frames 1", crane + "skeletonPatchName UPDG:SkeletonPatch:Crane", crane + "dbg_saveSkeletonPatch true", "frames 1");
			Assert.Equal("15", Get(game, "Crane/Character.animBank.Count"));
			foreach (string file in new[] { "SkeletonPose/Crane.SkeletonPose.xml", "Skeleton/Crane.Skeleton.xml", "SkeletonDependencies/Crane.SkeletonDependencies.txt",
				"SkeletonAnim/Crane.SkeletonAnim.xml", "SkeletonAnimBank/Crane.SkeletonAnimBank.xml", "SkeletonPatch/Crane.SkeletonPatch.xml" })
			{
				Assert.True(File.Exists(game.DataFile("GameData/UPDG/" + file)), file);
			}
			Assert.Equal(6, FileIOManager.LoadAsset_Legacy<SkeletonPatchData>("UPDG:SkeletonPatch:Crane").a_BonePatchData.Length);
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void ACopiedSkeletonGetsCopiesOfItsBoneMapsAndKeepsBackups()
	{
		using (GameSession game = InHangar())
		{
			Assert.Equal(new[] { "True", "True", "True", "False" }, game.Run("call Game.copySkeleton UPDG:Skeleton:Heron false UPDG:Skeleton:Crane",
				"call Game.copySkeleton UPDG:Skeleton:Heron true UPDG:Skeleton:Crane", "call Game.copySkeleton UPDG:Skeleton:Heron true UPDG:Skeleton:Crane",
				"call Game.copySkeleton UPDG:Skeleton:Nowhere true UPDG:Skeleton:Crane"));
			Assert.True(File.Exists(game.DataFile("GameData/UPDG/Skeleton/Backups/Crane.Skeleton.backup.xml")));
			Assert.True(File.Exists(game.DataFile("GameData/UPDG/Map/Backups/Char_Crane_Head0.Map.backup.xml")));
			game.Run("call LevelObject.Factory_CreateLO Crane null true", "add Crane Character", "set Crane/Character.skeletonName UPDG:Skeleton:Crane",
				"set Crane/Character.dbg_loadSkeletonDataFile true", "frames 3");
			Assert.Equal("UPDG:Map:Char_Crane_Arm0", Get(game, "Crane/Bone : Body 0/Bone : Arm 1/Bone : Hand 1/MapRenderer.fileName"));
		}
	}

	[Fact]
	public void ATranslationBankTakesTheScriptsNewTextsAndKeepsItsTranslations()
	{
		using (GameSession game = new GameSession())
		{
			game.Run("call Game.updateTranslations UPDG:Script:DevTools EN");
			Assert.Equal(new[] { "ROOT.TEXT.DEVTOOLS.Test.start.0|Hello.", "ROOT.TEXT.DEVTOOLS.Test.start.1|Au revoir." },
				File.ReadAllLines(game.DataFile("GameData/UPDG/TextBank/DevTools.EN.TextBank.txt")));
			game.Run("call Game.updateTranslations UPDG:Script:DevTools FR");
			Assert.Contains("ROOT.TEXT.DEVTOOLS.Test.start.0|Bonjour.", File.ReadAllLines(game.DataFile("GameData/UPDG/TextBank/DevTools.FR.TextBank.txt")));
		}
	}

	[Fact]
	public void TheMainPackageItWritesLoadsAtTheNextStart()
	{
		using (GameSession game = new GameSession())
		{
			File.Delete(game.DataFile("GameData/GamePackage/UPDG.GamePackage.xml"));
			game.Run("call Game.DEBUG_CreateMainPackage");
			Host.Start(game.DataPath, game.PrefsPath);
			GameScene.Build();
			game.PickEnglish();
			Assert.Contains("label: PigKilla", game.Screen());
			game.NewGame();
			Assert.Equal("UPDG:Level:Hangar", game.Game.getCurrentLevel().GetFileName());
			Assert.Equal(2, game.Game.GetGamePackage().GetAvailableLanguageCount());
		}
	}

	[Fact]
	public void TheEnvelopeCheckPrintsItsEvaluations()
	{
		using (GameSession game = new GameSession())
		{
			string text = game.Run("call Game.EveloppeUnitTest")[0];
			Assert.Contains("test_0: with x=0.5f  , compute y= 0.75", text);
			Assert.Contains("test_1: with y=0.25f , compute x= 0.5", text);
		}
	}

	[Fact]
	public void MapsLevelsAndPrefabsExportAsBinThatLoadsBackTheSame()
	{
		using (GameSession game = new GameSession())
		{
			string target = Path.Combine(game.DataPath, "Build");
			string[] ids = { "UPDG:Map:Hangar_Floor", "UPDG:Level:Hangar", "UPDG:Prefab:DevSponge", "UPDG:TextureAtlas:TA.GEO" };
			foreach (string id in ids)
			{
				game.Run("call FileIOManager.ExportAsset " + id + " " + target);
			}
			Assert.True(File.Exists(Path.Combine(target, "GameData/UPDG/TextureAtlas/TA.GEO.TextureAtlas.xml")));
			for (int i = 0; i < 3; i++)
			{
				AssetPath path = new AssetPath(ids[i]);
				string xml = Reserialized(ids[i]);
				File.Delete(game.DataFile(path.ToFilePath(AssetFormat.Xml)));
				File.Copy(Path.Combine(target, path.ToFilePath(AssetFormat.Bin)), game.DataFile(path.ToFilePath(AssetFormat.Bin)));
				Assert.Equal(AssetFormat.Bin, path.AutoFormat);
				Assert.Equal(xml, Reserialized(ids[i]));
			}
			game.PickEnglish();
			game.NewGame();
			game.Run("frames 300");
			Assert.True(game.Player.m_TouchesFloor);
			Assert.Equal("UPDG:Map:Hangar_Floor", Get(game, "Game/LevelRoot/Floor/MapRenderer.fileName"));
			Assert.Empty(game.Errors());
		}
	}

	// The asset loaded and written again as XML; Bin keeps colors as Color32 and empty lists as none, so both are evened out.
	static string Reserialized(string id)
	{
		ManifestResourceData loaded = FileIOManager.LoadAssetResource<ManifestResourceData>(id);
		if (loaded is Map)
		{
			((Map)loaded).AfterLoadingSetup(id);
		}
		string xml = Regex.Replace(FileIOManager.SerializeObject(CommonSerializer.SaveField(loaded)), @"\s*<ma_\w+ />", "");
		return Regex.Replace(xml, @"\d+\.\d+", m => Math.Round(double.Parse(m.Value, CultureInfo.InvariantCulture), 2).ToString(CultureInfo.InvariantCulture));
	}

	[Fact]
	public void PoseScaleRewritesThePoseAndAnAtlasFlaggedForSaveIsSaved()
	{
		using (GameSession game = new GameSession())
		{
			game.Run("frames 30", "call Conversion.PoseScale UPDG:SkeletonPose:Heron.ArmsUp 2");
			Assert.Equal(1.8f, FileIOManager.LoadAsset_Legacy<Pose>("UPDG:SkeletonPose:Heron.ArmsUp").a_PoseNode[0].localPosition.y, 3);
			Assert.Equal("TA.HERON", Get(game, "Game/Game.ma_TextureAtlas[1].m_Key"));
			game.Run("set Game/Game.ma_TextureAtlas[1].m_Dbg_Save true", "call Game.updateTextureAtlasDebugSave");
			Assert.Equal("False", Get(game, "Game/Game.ma_TextureAtlas[1].m_Dbg_Save"));
			Assert.True(File.Exists(game.DataFile("GameData/UPDG/TextureAtlas/Backups/TA.HERON.TextureAtlas.backup.xml")));
		}
	}

	[Fact]
	public void TriggerStateSpawnerAndPickUpSwitchesActOnTheirObjects()
	{
		using (GameSession game = InHangar())
		{
			game.Run("call LevelObject.Factory_CreateLO Switch null true", "add Switch Trigger", "add Switch JournalAction",
				"set Switch/JournalAction.m_JOURNALVarKey DEVTOOLS.Switched", "set Switch/Trigger.m_Action[0] Switch/JournalAction",
				"set Switch/Trigger.m_dbg_ValidateNow true", "add Switch State", "set Switch/State.initInt[0] 5", "set Switch/State.currentInt[0] 2",
				"set Switch/State.debug_ReinitNow true", "add Switch NPCSpawner", "set Switch/NPCSpawner.NPCClass BouncyNPC",
				"set Switch/NPCSpawner.debug_respawn true", "frames 1");
			Assert.Equal(1, Game.getDataTree().getIntData("JOURNAL.DEVTOOLS.Switched"));
			Assert.Equal("5", Get(game, "Switch/State.currentInt[0]"));
			Assert.Equal("3", Get(game, "Switch/BouncyNPC.m_Radius"));

			game.Run("call LevelObject.Factory_CreateLO Stand null true", "set Stand/Transform.position.x 8", "add Stand PickUp",
				"set Stand/PickUp.m_ItemFile UPDG:Item:DevSponge", "set Stand/PickUp.m_SpawnLimitCount 0", "set Stand/PickUp.m_DbgSpawn true", "frames 2");
			Assert.Equal("UPDG:Map:Sponge", Get(game, "Stand/DevSponge/MapRenderer.fileName"));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void AParticleComponentDrivesTheEmitterAndAnimatorItsObjectAlreadyHad()
	{
		using (GameSession game = InHangar())
		{
			game.Run("call LevelObject.Factory_CreateLO Fx null true", "add Fx EllipsoidParticleEmitter", "add Fx ParticleAnimator", "add Fx ParticleLOComponent",
				"set Fx/ParticleAnimator.damping 0.5", "call Fx/ParticleLOComponent.WriteCurrentSettings", "call Fx/ParticleLOComponent.Action_Enable false");
			Assert.Equal("0.5", Get(game, "Fx/ParticleLOComponent.m_CurrentSettings.animator_damping"));
			Assert.Equal("False", Get(game, "Fx/EllipsoidParticleEmitter.emit"));
		}
	}

	[Fact]
	public void CombinerCutsceneLightSpongeBouncyAndInitPoseSwitchesActOnTheirObjects()
	{
		using (GameSession game = InHangar())
		{
			game.Run("add Game/LevelRoot/Floor MeshCombiner", "set Game/LevelRoot/Floor/MeshCombiner.mb_dbg_CombineNow true", "frames 1");
			Assert.Equal("8", Get(game, "Combiner (tmp)/MeshFilter.mesh.vertices.Length"));
			Assert.Equal("", Get(game, "Game/LevelRoot/Floor/MeshFilter.sharedMesh"));

			game.Run("set Game/Game.m_CurrentLevel.m_LevelContent.ma_DialogSourceFiles[0] UPDG:Script:DevTools", "call Game/Game.m_CurrentLevel.parseDialogSourceFilesNow",
				"call LevelObject.Factory_CreateLO Stage null true", "add Stage Cutscene", "set Stage/Cutscene.m_DialogKey ROOT.DIALOG.DEVTOOLS.Test",
				"set Stage/Cutscene.m_Reload true", "frames 1");
			Assert.Equal("Always", Get(game, "Stage/Cutscene.ma_Rule[0].m_Name"));

			game.Run("call LevelObject.Factory_CreateLO Lamp null true", "add Lamp LightLOComponent", "set Lamp/LightLOComponent.m_Dbg_TimeSlotTemplate _22To6",
				"set Lamp/LightLOComponent.m_Dbg_SetTemplate true", "frames 1");
			Assert.Equal("22", Get(game, "Lamp/LightLOComponent.activityStartTime"));
			Assert.Equal("False", Get(game, "Lamp/Light.enabled"));

			game.Run("set GameMode_PigKilla/PigKillaPlayer/Heron/Character.m_Dbg_EquipSponge true", "frames 2");
			Assert.Equal("UPDG:Map:MassageOilBottle", Get(game, "GameMode_PigKilla/PigKillaPlayer/Heron/Bone : Body 0/Bone : Arm 1/Bone : Hand 1/DBG  Heron's awesome sauce/MapRenderer.fileName"));

			game.Run("call LevelObject.Factory_CreateLO Ball null true", "set Ball/Transform.position.z 8", "add Ball BouncyNPC", "frames 2",
				"set Ball/BouncyNPC.m_Radius 1", "set Ball/BouncyNPC.m_UpdateGeometryNow true", "frames 2");
			Assert.Equal(1f, HostCommands.FindObject("Ball").GetComponent<MeshFilter>().sharedMesh.vertices[0].magnitude, 3);

			game.Run("call LevelObject.Factory_CreateLO Crate null true", "call LevelObject.Factory_CreateLO Lid Crate true", "set Crate/Lid/LevelObject.mb_hasInitPose true",
				"set Crate/Lid/Transform.position.y 3", "frames 1", "set Crate/LevelObject.m_ForceSaveChildrenInitPos true", "frames 1");
			Assert.Equal("(0.0, 3.0, 0.0)", Get(game, "Crate/Lid/LevelObject.m_initPose.position"));
			Assert.Empty(game.Errors());
		}
	}

	[Fact]
	public void GameConfigStartsInItsModeAndTestComponentsUpdate()
	{
		using (GameSession game = new GameSession())
		{
			game.Run("add Game GameConfig", "set Game/GameConfig.gameStartMode GameMode_Editor/GameMode_Editor", "frames 2");
			Assert.IsType<GameMode_Editor>(game.Game.getMode());
			game.PickEnglish();
			game.NewGame();
			game.Run("call LevelObject.Factory_CreateLO Gyro null true", "add Gyro QuaternionTest", "set Gyro/Transform.position.y 2",
				"set Gyro/QuaternionTest.reference.save true", "add Game/LevelRoot/Floor TexturePan", "set Game/LevelRoot/Floor/TexturePan.mf_PanSpeed 0.5", "frames 10");
			Assert.Equal("-3", Get(game, "Gyro/QuaternionTest.aModB"));
			Assert.Equal("(0.0, 2.0, 0.0)", Get(game, "Gyro/QuaternionTest.reference.position"));
			Assert.Equal("(0.1, 1.1)", Get(game, "Game/LevelRoot/Floor/MeshFilter.sharedMesh.uv[0]"));
			Assert.Empty(game.Errors());
		}
	}
}
