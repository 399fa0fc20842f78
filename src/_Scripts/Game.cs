/*
 * Runs the game as one MonoBehaviour that owns the shared DataTree, the game package, the level
 * list, save slots, game modes, the screen fader and the sky and fog. Awake builds the DataTree
 * first, then loads the package, levels, saves, mesh bank and languages, and creates the fader and
 * the menu. Level loads, game save loads and spawn point moves are stored as pending requests.
 * Update fulfils them in a fixed order once DataIsLoading reports that meshes and sounds are idle.
 * Map and sound files are read by coroutines that count themselves in mi_AsyncLoadingTokenCount.
 * Most other classes reach this object through the static getInstance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Game : MonoBehaviour
{
	private const int c_MaxAsyncLoadingToken = 1;

	public Level m_CurrentLevel = new Level();

	public GUISkin m_GUISkin;

	public GameObject m_SkyBox;

	public GameObject m_SkyTop;

	public GameObject m_OpaqueClouds;

	public GameObject m_TransparentClouds;

	/// <summary>
	/// One instance per mode; SetMode, BeforeUnload, AfterLevelLoading and ResetCurrentGameData all
	/// walk this array, so every slot is expected to hold a mode.
	/// </summary>
	public GameMode[] ma_GameMode = new GameMode[3];

	public DialogFileParser m_DialogFileParser = new DialogFileParser();

	private static MapFaceAnimEditor m_MapFaceAnimEditor = null;

	private GameObject[] ma_Floor;

	private GameObject[] ma_Sky;

	public Material[] ma_MaterialReferenceForPlayerBuiltInShaders;

	public List<TextureAtlas> ma_TextureAtlas = new List<TextureAtlas>();

	private static Game instance = null;

	private static int s_PhysicsTriggerFrameBlock = 0;

	/// <summary>
	/// Static tree shared by every Game caller; texts, atlases, maps, anims and audio clips are all
	/// merged into or registered on it, so it must exist before LoadGamePackage runs in Awake.
	/// </summary>
	public static DataTree m_DataTree = null;

	private string m_CurrentMenuLanguage = "FR";

	private string m_CurrentGamePackageLanguage = "FR";

	public int m_Debug_Language = 1;

	public float m_Debug_TimeStretch = 1f;

	public const int c_SaveSlotCount = 4;

	public const int c_PlayerLayer = 10;

	public const int c_NoPlayerCollisionLayer = 11;

	public const string c_GameDataPath = "GameData/";

	/// <summary>
	/// Display names per menu language, kept parallel to ma_AvailableLanguageCode;
	/// ParseAvailableLanguageFile replaces both arrays together.
	/// </summary>
	private string[] ma_AvailableLanguage = new string[1] { "FR" };

	private string[] ma_AvailableLanguageCode = new string[1] { "FranÃ§ais" };

	public GameMode currentGameMode = null;

	public System.Type currentGameModeType = null;

	private PigKillaModePlayer m_Tmp_PigKillaPlayer = null;

	public GameGUI gameGUI = null;

	private MeshBank meshBank = null;

	private List<string> ma_LevelFileName = new List<string>();

	/// <summary>
	/// Spawn point index to apply after a level link; -1 means no request is pending.
	/// </summary>
	private int m_ResquestSpawnPointTarget = -1;

	/// <summary>
	/// Preloaded saves for slots 0 to 3, read in PreLoadGameSaves; a null entry means that slot has
	/// no save file.
	/// </summary>
	private GameSave[] ma_GameSave = new GameSave[4];

	public DialogPlayer dialogPlayer;

	public bool showLevelObjects = false;

	private bool previousShowLevelObjects = false;

	private bool m_ScreenshotMovieActive = false;

	private string m_ScreenshotMovieFolder = string.Empty;

	private int m_ScreenshotMovieFrameRate = 30;

	public bool m_Debug_DumpDataTreeToTextFile = false;

	public bool m_Debug_ForceReloadRenderSettingsEachFrame = false;

	public GameObject m_FadeObject;

	/// <summary>
	/// Number of map and sound loading coroutines currently running; AsyncLoadingTokenAvailable
	/// reports free only while it is 0.
	/// </summary>
	private int mi_AsyncLoadingTokenCount;

	private bool m_LoadingSound;

	public bool m_Debug_OutputMeshBankState = false;

	public bool m_Debug_MeshBankStartSavingCompatibilityMaps = false;

	private GameMenu m_GameMenu;

	public bool m_Debug_LoadDebugLanguage = false;

	public bool m_Debug_LoadAllMaps = false;

	public bool m_Debug_SaveAllMaps = false;

	public bool m_Debug_ResetToFactorySettings = false;

	private GameObject m_LevelRoot = null;

	private bool mb_GameModesInitialized = false;

	/// <summary>
	/// Pending after-load action; Update broadcasts it to the game modes and then resets it to
	/// None.
	/// </summary>
	private AfterLevelLoadingCallback m_RequestAfterLevelLoadingCallback;

	/// <summary>
	/// Save waiting to be applied once the level it targets has finished loading.
	/// </summary>
	private GameSave m_RequestGameSaveLoading;

	/// <summary>
	/// Working copy of the player's progress that manual saves, quick saves and level links all
	/// write through.
	/// </summary>
	private GameSave m_CachedGameSave;

	private GamePackage m_GamePackage;

	private Color m_Ambient_Editor = Color.grey;

	private Color m_Ambient_Game = Color.white;

	public float m_GameWorldClock = 12f;

	private LightsSetting m_LightsSetting;

	private bool m_FadeIsActive;

	/// <summary>
	/// True while the fader runs from transparent to opaque, false while it runs from opaque to
	/// transparent.
	/// </summary>
	private bool m_FadeIn;

	private float m_FadeTimer;

	private float m_FadeTime;

	private float m_FadeAlpha;

	private Color m_FadeColor = Color.black;

	public bool m_Dbg_TestFadeIn;

	public bool m_Dbg_TestFadeOut;

	public float m_Dbg_TestFadeTime = 1f;

	public Color m_Dbg_TestFadeColor = Color.black;

	/// <summary>
	/// Static registry filled by AddFighter and RemoveFighter; indices from GetFighter shift
	/// whenever an entry is removed.
	/// </summary>
	private static List<Fighter> ma_Fighter = new List<Fighter>();

	public float GetWorldClock()
	{
		return m_GameWorldClock;
	}

	/// <summary>
	/// Wraps the clock into 0 to 24 hours, e.g. 25 becomes 1 and 24 becomes 0; zero or negative
	/// values leave the clock unchanged.
	/// </summary>
	public void SetWorldClock(float f_Clock)
	{
		if (f_Clock > 0f)
		{
			m_GameWorldClock = f_Clock % 24f;
		}
	}

	/// <summary>
	/// Only a real change reapplies the ambient colour, so setting the same value again has no
	/// effect.
	/// </summary>
	public void SetLightsSetting(LightsSetting setting)
	{
		if (m_LightsSetting != setting)
		{
			m_LightsSetting = setting;
			OnLightsSettingChange();
		}
	}

	/// <summary>
	/// Destroys the sky top and cloud instances and clears the array, so RebuildSkyTop knows
	/// nothing is left to remove.
	/// </summary>
	public void DestroySkyTop()
	{
		foreach (GameObject gameObject in ma_Floor)
		{
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		ma_Floor = null;
	}

	/// <summary>
	/// Rebuilds the sky top from the level's m_SkyTopPosition marker. Earlier instances are removed
	/// first, and they are also removed when the current level has no marker.
	/// </summary>
	public void RebuildSkyTop()
	{
		bool noSkyTopPosition = true;
		if (m_CurrentLevel != null && m_CurrentLevel.m_LevelContent != null)
		{
			LevelObject skyTopPosition = m_CurrentLevel.m_LevelContent.m_SkyTopPosition;
			if (skyTopPosition != null)
			{
				noSkyTopPosition = false;
				if (ma_Floor != null)
				{
					DestroySkyTop();
				}
				if (m_SkyTop != null && m_TransparentClouds != null)
				{
					// Slot 0 is the sky top, placed one unit below the marker along its local up
					// axis; slot 1 is the transparent clouds at the marker itself. Both are scaled
					// 200 times.
					ma_Floor = new GameObject[2];
					ma_Floor[0] = (UnityEngine.Object.Instantiate(m_SkyTop, skyTopPosition.transform.position - skyTopPosition.transform.up, skyTopPosition.transform.rotation) as GameObject);
					ma_Floor[0].transform.localScale = new Vector3(200f, 200f, 200f);
					ma_Floor[1] = (UnityEngine.Object.Instantiate(m_TransparentClouds, skyTopPosition.transform.position, skyTopPosition.transform.rotation) as GameObject);
					ma_Floor[1].transform.localScale = new Vector3(200f, 200f, 200f);
				}
			}
		}
		if (noSkyTopPosition && ma_Floor != null)
		{
			DestroySkyTop();
		}
	}

	public void RebuildFloorClouds()
	{
	}

	public GameObject GetSkybox()
	{
		return m_SkyBox;
	}

	public Material GetSkyboxMaterial()
	{
		Material result = null;
		if (m_SkyBox)
		{
			Renderer renderer = m_SkyBox.renderer;
			if (renderer != null)
			{
				result = renderer.material;
			}
		}
		return result;
	}

	public GameObject GetSkyTop()
	{
		return m_SkyTop;
	}

	public Material GetSkyTopMaterial()
	{
		Material result = null;
		if (m_SkyTop)
		{
			Renderer renderer = m_SkyTop.renderer;
			if (renderer != null)
			{
				result = renderer.material;
			}
		}
		return result;
	}

	public LightsSetting GetLightsSetting()
	{
		return m_LightsSetting;
	}

	/// <summary>
	/// Always stores the colour, but pushes it to RenderSettings only when the editor lighting is
	/// the active setting; the game variant below works the same way.
	/// </summary>
	public void SetAmbientLight_Editor(Color ambient)
	{
		m_Ambient_Editor = ambient;
		if (m_LightsSetting == LightsSetting.Editor)
		{
			RenderSettings.ambientLight = m_Ambient_Editor;
		}
	}

	public void SetAmbientLight_Game(Color ambient)
	{
		m_Ambient_Game = ambient;
		if (m_LightsSetting == LightsSetting.Game)
		{
			RenderSettings.ambientLight = m_Ambient_Game;
		}
	}

	/// <summary>
	/// Reapplies the stored ambient colour for the active setting; any other setting value leaves
	/// RenderSettings untouched.
	/// </summary>
	public void OnLightsSettingChange()
	{
		switch (m_LightsSetting)
		{
		case LightsSetting.Game:
			RenderSettings.ambientLight = m_Ambient_Game;
			break;
		case LightsSetting.Editor:
			RenderSettings.ambientLight = m_Ambient_Editor;
			break;
		}
	}

	/// <summary>
	/// Expects currentGameMode to be set and, when that mode uses the cloud floor kill, to have a
	/// player. Otherwise the level's own fog settings apply.
	/// </summary>
	public void FogUpdate()
	{
		bool fogApplied = false;
		if (currentGameMode.UsesCloudFloorKill())
		{
			Player currentPlayer = GetCurrentPlayer();
			Vector3 playerPos = currentPlayer.getPosition();
			float density = 0.004f;
			float cloudFloorY = -10f;
			float fogHeight = 6f;
			float maxDensity = 1f;
			float y = playerPos.y;
			// The fog band spans 6 units above the cloud floor at -10, so its top is at -4. At y =
			// -7 the ratio is (6 - 3) / 6 = 0.5. The target density is then about 0.502 and the
			// colour lies halfway from grey to black.
			bool belowFogTop = y < cloudFloorY + fogHeight;
			if (belowFogTop)
			{
				fogApplied = true;
				RenderSettings.fog = true;
				float fogRatio = 1f;
				if (belowFogTop)
				{
					fogRatio = (fogHeight - (y - cloudFloorY)) / fogHeight;
				}
				// Mathf.Lerp clamps its factor, so below the cloud floor the ratio exceeds 1 yet
				// the density stops at 1 and the colour at black.
				density = Mathf.Lerp(density, maxDensity, fogRatio);
				// Eases the live density toward the target at a rate of 16 times the frame time
				// instead of jumping, which smooths entering and leaving the band.
				RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, density, Time.deltaTime * 16f);
				RenderSettings.fogColor = Color.Lerp(Color.grey, Color.black, fogRatio);
			}
		}
		if (!fogApplied)
		{
			Level level = getCurrentLevel();
			if (level != null)
			{
				level.ApplyFog();
			}
		}
	}

	/// <summary>
	/// Parses the menu language manifest, one "code|name" per line. It counts lines that contain a
	/// pipe to size the arrays, then fills them only from lines that split into exactly two fields.
	/// Each such line contains a pipe, so rank never passes the array size.
	/// </summary>
	public static void ReadManifestMenuLangConfig(ref string[] languageCodes, ref string[] languageNames)
	{
		string text = FileIOManager.LoadAssetText("Manifest:Config:MenuLang");
		Debug.Log("Available Texts: " + text);
		string[] lines = text.Split('\n');
		int languageCount = 0;
		foreach (string line in lines)
		{
			if (line.Contains("|"))
			{
				languageCount++;
			}
		}
		int rank = 0;
		languageNames = new string[languageCount];
		languageCodes = new string[languageCount];
		foreach (string line in lines)
		{
			string[] fields = line.Split('|');
			if (fields.Length == 2)
			{
				languageCodes[rank] = fields[0];
				languageNames[rank] = fields[1];
				rank++;
			}
			else
			{
				Debug.LogWarning("Invalid line in ManifestMenuLanguages.txt : {" + line + "}\n");
			}
		}
	}

	public void ParseAvailableLanguageFile()
	{
		// Codes land in ma_AvailableLanguageCode and display names in ma_AvailableLanguage,
		// replacing both arrays.
		ReadManifestMenuLangConfig(ref ma_AvailableLanguageCode, ref ma_AvailableLanguage);
	}

	public bool IsSelectedGamePackLanguage(int languageSlot)
	{
		bool result = false;
		// Returns false when no package is loaded or the slot is out of range, instead of
		// throwing.
		if (m_GamePackage != null && languageSlot >= 0 && languageSlot < m_GamePackage.GetAvailableLanguageCount())
		{
			AvailableLanguage availableLanguage = m_GamePackage.GetAvailableLanguage(languageSlot);
			result = availableLanguage.GetCode() == m_CurrentGamePackageLanguage;
		}
		return result;
	}

	public bool IsSelectedMenuLanguage(int languageSlot)
	{
		bool result = false;
		// The bound comes from the names array but the codes array is read; after parsing both
		// have the same length.
		if (languageSlot >= 0 && languageSlot < ma_AvailableLanguage.Length)
		{
			result = ma_AvailableLanguageCode[languageSlot] == m_CurrentMenuLanguage;
		}
		return result;
	}

	/// <summary>
	/// Returns -1 when the code is not in the menu list; Awake turns -1 into slot 0.
	/// </summary>
	public int GetMenuLanguageCodeRank(string code)
	{
		int result = Array.IndexOf(ma_AvailableLanguageCode, code);
		return result;
	}

	/// <summary>
	/// Linear search over the package's languages that stops at the first match. It dereferences
	/// m_GamePackage, so a package must be loaded.
	/// </summary>
	public int GetGamePackLanguageCodeRank(string code)
	{
		int availableLanguageCount = m_GamePackage.GetAvailableLanguageCount();
		int result = -1;
		for (int i = 0; i < availableLanguageCount && result == -1; i++)
		{
			if (m_GamePackage.GetAvailableLanguage(i).GetCode() == code)
			{
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Throws for a slot outside the parsed list; callers pass ranks from GetMenuLanguageCodeRank
	/// or 0.
	/// </summary>
	public void SetMenuLanguage(int languageSlot)
	{
		m_CurrentMenuLanguage = ma_AvailableLanguageCode[languageSlot];
		ReloadSystemTexts();
	}

	/// <summary>
	/// Without a package the language code stays as it was, but the header, dialog texts and level
	/// helpers are still reloaded in that language.
	/// </summary>
	public void SetGamePackLanguage(int languageSlot)
	{
		AvailableLanguage availableLanguage = null;
		if (m_GamePackage != null)
		{
			availableLanguage = m_GamePackage.GetAvailableLanguage(languageSlot);
			m_CurrentGamePackageLanguage = availableLanguage.GetCode();
		}
		ReloadGamePackageLocaHeader();
		PatchDialogTextsWithCurrentLanguage();
		if (m_CurrentLevel != null)
		{
			LoadLevelLocaHelpers(m_CurrentLevel);
		}
	}

	/// <summary>
	/// Both preference strings must be non-empty; if only one was ever saved, Awake falls back to
	/// slot 0 for both.
	/// </summary>
	public static bool ArePreferredLanguagesSet()
	{
		return PlayerPrefs.GetString(InputManager.GetSettingsPrefName_ManifestLanguage()).Length > 0 && PlayerPrefs.GetString(InputManager.GetSettingsPrefName_GamePackLanguage()).Length > 0;
	}

	public void SaveLanguagePrefs()
	{
		PlayerPrefs.SetString(InputManager.GetSettingsPrefName_GamePackLanguage(), m_CurrentGamePackageLanguage);
		PlayerPrefs.Save();
		PlayerPrefs.SetString(InputManager.GetSettingsPrefName_ManifestLanguage(), m_CurrentMenuLanguage);
		PlayerPrefs.Save();
	}

	public string GetCurrentGamePackLanguage()
	{
		return m_CurrentGamePackageLanguage;
	}

	public int GetAvailableLanguageCount()
	{
		return ma_AvailableLanguage.Length;
	}

	public string GetAvailableLanguage(int rank)
	{
		return ma_AvailableLanguage[rank];
	}

	/// <summary>
	/// Merges the game menu texts for the current menu language into the shared tree, reloads the
	/// package header, then lets the menu refresh its labels.
	/// </summary>
	public void ReloadSystemTexts()
	{
		LoadLocalizedDataTree("Manifest:TextBank:TEXT.GAMEMENU", m_CurrentMenuLanguage);
		ReloadGamePackageLocaHeader();
		if (m_GameMenu != null)
		{
			m_GameMenu.UpdateLocalizedText();
		}
	}

	/// <summary>
	/// A missing text bank is logged and skipped, so texts already in the tree stay as they were.
	/// </summary>
	public void LoadLocalizedDataTree(string textsCommonName, string languageCode)
	{
		DataTree dataTree = DataTree.ImportTexts(textsCommonName, languageCode);
		if (dataTree == null)
		{
			Debug.LogError("ERROR: no file found for dataTree : " + textsCommonName + " with language " + languageCode);
		}
		else
		{
			m_DataTree.mergeData(dataTree);
		}
	}

	public void OnGUI()
	{
		if (m_GameMenu != null)
		{
			m_GameMenu.OnGameGUI();
		}
	}

	/// <summary>
	/// Forwards to the menu of the singleton, so it needs Awake to have created m_GameMenu.
	/// </summary>
	public static void GUI_GameInfoDisplay(string text, int slot = 0)
	{
		getInstance().m_GameMenu.GUI_GameInfoDisplay(text, slot);
	}

	public bool MenuIsActive()
	{
		return m_GameMenu.IsActive();
	}

	/// <summary>
	/// A level counts as loaded only once its root exists and no mesh or sound loading is still
	/// running.
	/// </summary>
	public bool LevelIsLoaded()
	{
		bool result = m_LevelRoot != null && !DataIsLoading();
		return result;
	}

	public static void SkipCine()
	{
		DialogPlayer dialogPlayer = getInstance().getDialogPlayer();
		if (dialogPlayer != null && dialogPlayer.CutsceneIsPlaying())
		{
			dialogPlayer.SkipCutscene();
		}
	}

	/// <summary>
	/// Reads the atlas image through WWW and waits a frame-spanning yield for it. It then builds a
	/// material from the atlas shader and loads the image into a 4x4 texture, which
	/// LoadImageIntoTexture resizes to the image. Only then is the atlas registered and
	/// initialised. Missing files and shaders are logged, not stopped.
	/// </summary>
	private IEnumerator TAMaterialCreate(TextureAtlas atlas)
	{
		string shaderName = atlas.m_ShaderName;
		AssetPath imagePath = atlas.getImageAssetPath();
		string fullFileName = "file://" + Application.dataPath + "/" + imagePath.ToFilePath(AssetFormat.Raw);
		if (!File.Exists(Application.dataPath + "/" + imagePath.ToFilePath(AssetFormat.Raw)))
		{
			Debug.LogError("TAMaterialCreate Failed to find TA image " + fullFileName);
		}
		WWW www = new WWW(fullFileName);
		yield return www;
		Shader shader = Shader.Find(shaderName);
		if (shader == null)
		{
			Debug.LogError("TAMaterialCreate Failed to find Shader " + shaderName);
		}
		Material tmpMaterial = new Material(shader);
		Texture2D texture = new Texture2D(4, 4);
		www.LoadImageIntoTexture(texture);
		tmpMaterial.mainTexture = texture;
		atlas.m_Material = tmpMaterial;
		ma_TextureAtlas.Add(atlas);
		atlas.afterLoadingInit();
	}

	/// <summary>
	/// Fills a texture the caller already owns; the caller sees the image only after the WWW
	/// request completes on a later frame.
	/// </summary>
	private IEnumerator LoadTexture2DCoroutine(string imageName, Texture2D texture)
	{
		AssetPath path = new AssetPath(imageName);
		string fullFileName = "file://" + Application.dataPath + "/" + path.ToFilePath(AssetFormat.Raw);
		WWW www = new WWW(fullFileName);
		yield return www;
		www.LoadImageIntoTexture(texture);
	}

	public void LoadTexture2D(string imageName, Texture2D texture)
	{
		StartCoroutine(LoadTexture2DCoroutine(imageName, texture));
	}

	/// <summary>
	/// Atlases that already have a material are ignored; the material is assigned only when the
	/// coroutine finishes.
	/// </summary>
	public void CreateMaterial(TextureAtlas atlas)
	{
		if (atlas != null && atlas.m_Material == null)
		{
			StartCoroutine(TAMaterialCreate(atlas));
		}
	}

	/// <summary>
	/// Looks the atlas up in the shared tree by asset path first. On a miss it loads the resource,
	/// tags it with the package parsed from the path and caches it under the same path. Material
	/// creation then starts, so a newly loaded atlas is returned before its material exists.
	/// </summary>
	public TextureAtlas GetTextureAtlas(string textureAtlasAssetPath)
	{
		TextureAtlas textureAtlas = m_DataTree.getTextureAtlas(textureAtlasAssetPath);
		if (textureAtlas == null)
		{
			textureAtlas = FileIOManager.LoadAssetResource<TextureAtlas>(textureAtlasAssetPath);
			if (textureAtlas != null)
			{
				AssetPath assetPath = new AssetPath(textureAtlasAssetPath);
				textureAtlas.setAssetPackage(assetPath.m_AssetPackage);
				m_DataTree.addTextureAtlas(textureAtlas, textureAtlasAssetPath);
				CreateMaterial(textureAtlas);
			}
			else
			{
				Debug.LogWarning("TextureAtlas " + textureAtlasAssetPath + " could not be loaded : File not found !");
			}
		}
		return textureAtlas;
	}

	/// <summary>
	/// True only while no map or sound coroutine is running.
	/// </summary>
	public bool AsyncLoadingTokenAvailable()
	{
		return mi_AsyncLoadingTokenCount < 1;
	}

	/// <summary>
	/// The entry is acknowledged before the coroutine starts, so its loading state changes in the
	/// same call.
	/// </summary>
	public void AsyncMapLoad(MapEntry entry)
	{
		entry.AcknowledgeLoadingRequest();
		StartCoroutine(MapLoadingCoroutine(entry));
	}

	private IEnumerator MapLoadingCoroutine(MapEntry entry)
	{
		// The token is taken before the first yield and given back at the end of both branches,
		// keeping AsyncLoadingTokenAvailable false for the whole load.
		mi_AsyncLoadingTokenCount++;
		string mapName = entry.m_MapName;
		AssetPath mapPath = new AssetPath(mapName);
		// AutoFormat picks the file format, which decides whether the downloaded data is read as
		// XML text or passed to BinaryParser as bytes.
		AssetFormat format = mapPath.AutoFormat;
		string localPath = Application.dataPath + "/" + mapPath.ToFilePath(format);
		string wwwFileName = "file://" + localPath;
		if (File.Exists(localPath))
		{
			WWW www = new WWW(wwwFileName);
			yield return www;
			ManifestData data = null;
			if (format == AssetFormat.Xml)
			{
				data = FileIOManager.DeserializeObject<ManifestData>(www.text);
			}
			else if (format == AssetFormat.Bin)
			{
				BinaryParser bp = new BinaryParser();
				data = bp.Load(www.bytes);
			}
			// After deserialisation the map registers its occurrences and anim slots in the shared
			// tree, so keys used by playMapOccurenceAnim resolve only after this point.
			Map map = CommonSerializer.LoadResource(data) as Map;
			map.AfterLoadingSetup(mapName);
			map.pushMapOccurencesToDataTree();
			map.pushAnimSlotsToDataTree();
			entry.m_Map = map;
		}
		else
		{
			Debug.LogError("Loading Error /!\\ Map not found : " + localPath);
			// A missing file still yields a placeholder map and SetLoaded below, so whoever waits
			// on the entry is released even on failure.
			entry.m_Map = new Map("ERROR IN LOADING !");
		}
		entry.SetLoaded();
		mi_AsyncLoadingTokenCount--;
	}

	public void AsyncSoundLoad(SoundLoadingRequest request)
	{
		StartCoroutine(AudioClipLoadingCoroutine(request));
	}

	private IEnumerator AudioClipLoadingCoroutine(SoundLoadingRequest request)
	{
		// m_LoadingSound makes DataIsLoading report true for the whole load, which holds back
		// pending level and save requests in Update.
		mi_AsyncLoadingTokenCount++;
		m_LoadingSound = true;
		AssetPath path = new AssetPath(request.m_AudioFile);
		string localPath = Application.dataPath + "/" + path.ToFilePath(AssetFormat.Raw);
		string wwwFileName = "file://" + localPath;
		if (File.Exists(localPath))
		{
			WWW www = new WWW(wwwFileName);
			yield return www;
			AudioClip clip = www.GetAudioClip(request.m_Is3d, request.m_IsStream);
			// Registers the clip under the package name plus ".Audio." plus the request key, e.g.
			// package P and key Jump give "P.Audio.Jump".
			string key = path.m_AssetPackage + ".Audio." + request.m_Key;
			getDataTree().addAudioClip(clip, key);
		}
		else
		{
			Debug.LogError("Loading Error : Audio file not found : " + localPath);
		}
		m_LoadingSound = false;
		mi_AsyncLoadingTokenCount--;
	}

	public static void AddFighter(Fighter fighter)
	{
		ma_Fighter.Add(fighter);
	}

	public static void RemoveFighter(Fighter fighter)
	{
		ma_Fighter.Remove(fighter);
	}

	public static int GetFighterCount()
	{
		return ma_Fighter.Count;
	}

	/// <summary>
	/// Out-of-range ranks, including negative ones, return null instead of throwing.
	/// </summary>
	public static Fighter GetFighter(int rank)
	{
		Fighter result = null;
		if (rank < ma_Fighter.Count && rank >= 0)
		{
			result = ma_Fighter[rank];
		}
		return result;
	}

	public static DataTree getDataTree()
	{
		return m_DataTree;
	}

	/// <summary>
	/// Builds a text report of getY and getFirstX results for two fixed three-point envelopes, one
	/// starting at 0 and one at 1; it only returns the text and checks nothing.
	/// </summary>
	public string EveloppeUnitTest()
	{
		Enveloppe enveloppe = new Enveloppe(0f, 3);
		enveloppe.setValuePair(0, 0.5f, 0.25f);
		enveloppe.setValuePair(1, 0.75f, 0.25f);
		enveloppe.setValuePair(2, 1f, 0.5f);
		string text = "Enveloppe Unit Test:\n";
		text += "test_0: with x=0.125, compute y= " + enveloppe.getY(0.125f) + "\n";
		text += "test_0: with x=0.25f , compute y= " + enveloppe.getY(0.25f) + "\n";
		text += "test_0: with x=0.5f  , compute y= " + enveloppe.getY(0.5f) + "\n";
		text += "test_0: with x=0.75 , compute y= " + enveloppe.getY(0.75f) + "\n";
		text += "test_0: with x=1.00 , compute y= " + enveloppe.getY(1f) + "\n";
		text += "test_0: with x=2.0f  , compute y= " + enveloppe.getY(2f) + "\n";
		text += "---\n";
		text += "test_0: with y=0.0f  , compute x= " + enveloppe.getFirstX(0f) + "\n";
		text += "test_0: with y=0.125, compute x= " + enveloppe.getFirstX(0.125f) + "\n";
		text += "test_0: with y=0.5f  , compute x= " + enveloppe.getFirstX(0.5f) + "\n";
		text += "test_0: with y=0.76 , compute x= " + enveloppe.getFirstX(0.76f) + "\n";
		text += "test_0: with y=1.0f  , compute x= " + enveloppe.getFirstX(1f) + "\n";
		text += "test_0: with y=2.0f  , compute x= " + enveloppe.getFirstX(2f) + "\n";
		text += "---\n";
		Enveloppe enveloppe2 = new Enveloppe(1f, 3);
		enveloppe2.setValuePair(0, 0.5f, 0.25f);
		enveloppe2.setValuePair(1, 0.25f, 0.25f);
		enveloppe2.setValuePair(2, 0f, 0.5f);
		text += "test_1: with y=0.0f  , compute x= " + enveloppe2.getFirstX(0f) + "\n";
		text += "test_1: with y=0.125, compute x= " + enveloppe2.getFirstX(0.125f) + "\n";
		text += "test_1: with y=0.25f , compute x= " + enveloppe2.getFirstX(0.25f) + "\n";
		text += "test_1: with y=0.5f  , compute x= " + enveloppe2.getFirstX(0.5f) + "\n";
		text += "test_1: with y=0.76 , compute x= " + enveloppe2.getFirstX(0.76f) + "\n";
		text += "test_1: with y=1.0f  , compute x= " + enveloppe2.getFirstX(1f) + "\n";
		text += "test_1: with y=2.0f  , compute x= " + enveloppe2.getFirstX(2f) + "\n";
		text += "---\n";
		return text;
	}

	/// <summary>
	/// Rebuilds the level list from the level assets of every package, in package order; ranks used
	/// by the LevelList methods index into this list.
	/// </summary>
	public void RefreshLevelList()
	{
		ma_LevelFileName.Clear();
		string[] assetPackages = AssetPath.GetAssetPackages();
		foreach (string assetPackage in assetPackages)
		{
			ma_LevelFileName.AddRange(FileIOManager.GetDirectoryAssets(assetPackage, AssetType.Level));
		}
	}

	/// <summary>
	/// Out-of-range ranks return an empty string; the check covers only the upper bound, so a
	/// negative rank throws.
	/// </summary>
	public string LevelList_GetLevelPath(int rank)
	{
		if (rank < ma_LevelFileName.Count)
		{
			return ma_LevelFileName[rank];
		}
		return string.Empty;
	}

	/// <summary>
	/// Same lookup as LevelList_GetLevelPath, but the fallback is "Error", which LevelList_Load
	/// would then try to load as a file name.
	/// </summary>
	public string LevelList_GetLevelName(int rank)
	{
		string result = "Error";
		if (rank < ma_LevelFileName.Count)
		{
			result = ma_LevelFileName[rank];
		}
		return result;
	}

	public int LevelList_GetSize()
	{
		return ma_LevelFileName.Count;
	}

	/// <summary>
	/// Unloads any loaded level first so game modes and the level get their unload hooks, then
	/// creates a fresh root before deserialising.
	/// </summary>
	private void LoadLevelRaw(string filename)
	{
		if (m_LevelRoot != null)
		{
			UnloadLevel();
		}
		CreateLevelRoot();
		m_CurrentLevel.SetFileName(filename);
		m_CurrentLevel.CommonDeserialize();
	}

	/// <summary>
	/// The callback is only recorded here; Update runs it once DataIsLoading turns false.
	/// </summary>
	public void LevelList_Load(string filename, AfterLevelLoadingCallback callbackType)
	{
		LoadLevelRaw(filename);
		m_RequestAfterLevelLoadingCallback = callbackType;
	}

	public void LevelList_Load(int rank, AfterLevelLoadingCallback callbackType)
	{
		LevelList_Load(LevelList_GetLevelName(rank), callbackType);
	}

	/// <summary>
	/// Links from the loaded level to another and arrives at a spawn point. The cached save is
	/// updated before LoadLevelRaw so it is taken while the outgoing level still exists. It is then
	/// pointed at the target level and queued for loading together with the spawn point.
	/// </summary>
	public void LevelLink(string filename, int spawnpoint)
	{
		if (!(m_LevelRoot == null))
		{
			if (!m_GameMenu.IsActive())
			{
				m_GameMenu.SetActive(true);
			}
			m_RequestAfterLevelLoadingCallback = AfterLevelLoadingCallback.LevelLink;
			UpdateCachedGameSave();
			LoadLevelRaw(filename);
			ChangeCachedGameSaveCurrentLevel(filename);
			// Update applies the queued requests in this order after loading: the save, then the
			// LevelLink callback, then the respawn at the spawn point.
			m_RequestGameSaveLoading = m_CachedGameSave;
			m_ResquestSpawnPointTarget = spawnpoint;
		}
		else
		{
			Debug.LogWarning("Trying to link to a level, but no level is loaded ! Request ignored.");
		}
	}

	/// <summary>
	/// Clears the cached save, the journal and inventory branches and each mode's data before
	/// loading the package's first level with the NewGame callback.
	/// </summary>
	public void StartNewGame()
	{
		if (m_GamePackage != null)
		{
			ResetCurrentGameData();
			string firstLevelFile = m_GamePackage.GetFirstLevelFile();
			LevelList_Load(firstLevelFile, AfterLevelLoadingCallback.NewGame);
		}
		else
		{
			Debug.LogWarning("New Game Fail : no game package loaded");
		}
	}

	/// <summary>
	/// Creates the root at most once, as a child of this object at the origin; level content goes
	/// under it so one Destroy removes the whole level.
	/// </summary>
	public void CreateLevelRoot()
	{
		if (m_LevelRoot == null)
		{
			m_LevelRoot = new GameObject("LevelRoot");
			m_LevelRoot.transform.parent = base.transform;
			m_LevelRoot.transform.position = Vector3.zero;
			m_LevelRoot.transform.rotation = Quaternion.identity;
		}
	}

	public GameObject GetLevelRoot()
	{
		return m_LevelRoot;
	}

	public void QuitLevelAndGame()
	{
		ClearCachedGameSave();
		UnloadLevel();
	}

	/// <summary>
	/// Order matters: the level's BeforeUnload runs and a playing cutscene is skipped before the
	/// modes are told, then the root is destroyed, and the level's Unload runs last.
	/// </summary>
	public void UnloadLevel()
	{
		if (m_CurrentLevel != null)
		{
			m_CurrentLevel.BeforeUnload();
		}
		SkipCine();
		BeforeUnload();
		if (m_LevelRoot != null)
		{
			UnityEngine.Object.Destroy(m_LevelRoot);
			m_LevelRoot = null;
		}
		if (m_CurrentLevel != null)
		{
			m_CurrentLevel.Unload();
		}
	}

	public void BeforeUnload()
	{
		foreach (GameMode gameMode in ma_GameMode)
		{
			gameMode.BeforeLevelUnload();
		}
	}

	public void AfterLevelLoading(AfterLevelLoadingCallback callbackType)
	{
		foreach (GameMode gameMode in ma_GameMode)
		{
			gameMode.AfterLevelLoading(callbackType);
		}
	}

	/// <summary>
	/// Initialises every mode and deactivates all except currentGameMode; Update calls this once,
	/// on its first frame.
	/// </summary>
	public void InitGameModes()
	{
		foreach (GameMode gameMode in ma_GameMode)
		{
			gameMode.Init();
			if (gameMode != currentGameMode)
			{
				gameMode.Activate(false);
			}
		}
	}

	/// <summary>
	/// Writes a hard-coded package asset with the first level, text bank keys and two languages.
	/// </summary>
	public void DEBUG_CreateMainPackage()
	{
		GamePackage gamePackage = new GamePackage();
		gamePackage.SetCodeName("UPDG");
		gamePackage.SetFirstLevelFile("Hangar");
		gamePackage.SetHeaderLocalization("UPDG:TextBank:TEXT.GAMEPACK.UPDG");
		gamePackage.SetPackageTextBranchKey("TEXT.GAMEPACK.UPDG");
		gamePackage.AddAvailableLanguage("FR", "Français");
		gamePackage.AddAvailableLanguage("EN", "English");
		ManifestData d_data = CommonSerializer.SaveField(gamePackage);
		AssetPath assetPath = new AssetPath(string.Empty, AssetType.GamePackage, "UPDG");
		FileIOManager.SaveAsset_Legacy(d_data, assetPath.ToString());
	}

	/// <summary>
	/// Merges the package header texts for the current package language; a missing bank is silently
	/// skipped.
	/// </summary>
	public void ReloadGamePackageLocaHeader()
	{
		if (m_GamePackage != null)
		{
			string headerLocalization = m_GamePackage.GetHeaderLocalization();
			DataTree dataTree = DataTree.ImportTexts(headerLocalization, m_CurrentGamePackageLanguage);
			if (dataTree != null)
			{
				m_DataTree.mergeData(dataTree);
			}
		}
	}

	public void LoadGamePackage(GamePackage pack)
	{
		m_GamePackage = pack;
		ReloadGamePackageLocaHeader();
	}

	public GamePackage GetGamePackage()
	{
		return m_GamePackage;
	}

	/// <summary>
	/// Drops the cached save and the journal and inventory branches of the shared tree, then lets
	/// each mode reset its own data.
	/// </summary>
	public void ResetCurrentGameData()
	{
		ClearCachedGameSave();
		m_DataTree.discardBranch("ROOT.JOURNAL");
		m_DataTree.discardBranch("ROOT.INVENTORY");
		for (int i = 0; i < ma_GameMode.Length; i++)
		{
			ma_GameMode[i].ResetCurrentGameData();
		}
	}

	/// <summary>
	/// Tries the package assets in directory order and keeps the first one that deserialises as a
	/// GamePackage; if none does, m_GamePackage stays as it was.
	/// </summary>
	public void LoadGamePackage()
	{
		bool loaded = false;
		string[] directoryAssets = FileIOManager.GetDirectoryAssets(string.Empty, AssetType.GamePackage);
		if (directoryAssets.Length > 0)
		{
			Debug.Log("Found " + directoryAssets.Length + " GamePackages, will pick the first one (TODO: Selection menu).");
		}
		else
		{
			Debug.LogError("No GamePackage found !");
		}
		for (int i = 0; i < directoryAssets.Length && !loaded; i++)
		{
			ManifestData manifestData = FileIOManager.LoadAsset_Legacy<ManifestData>(directoryAssets[i]);
			GamePackage gamePackage = CommonSerializer.LoadResource(manifestData) as GamePackage;
			if (gamePackage != null)
			{
				LoadGamePackage(gamePackage);
				Debug.Log("Loaded GamePack " + directoryAssets[i]);
				loaded = true;
			}
		}
	}

	/// <summary>
	/// Returns the existing component of type T on this object, adding one only when none is
	/// present.
	/// </summary>
	public T AddEditorComponent<T>() where T : MonoBehaviour
	{
		T t = GetComponent<T>();
		if (!t)
		{
			t = base.gameObject.AddComponent<T>();
		}
		return t;
	}

	/// <summary>
	/// Does nothing when this object has no AudioSource; Awake adds one, so it only fails before
	/// Awake.
	/// </summary>
	public void PlayOneShot(AudioClip clip, float volume)
	{
		AudioSource audioSource = GetComponent<AudioSource>();
		if (audioSource != null)
		{
			audioSource.PlayOneShot(clip, volume);
		}
	}

	/// <summary>
	/// The shared tree is created before anything else because LoadGamePackage already merges
	/// header texts into it. Saved language codes are resolved to ranks, and a code no longer
	/// available falls back to slot 0.
	/// </summary>
	public void Awake()
	{
		m_DataTree = new DataTree();
		m_DataTree.createRootNode();
		LoadGamePackage();
		RefreshLevelList();
		PreLoadGameSaves();
		initMeshBank();
		InputManager.Initialize(true);
		ParseAvailableLanguageFile();
		if (ArePreferredLanguagesSet())
		{
			int gamePackLanguageRank = GetGamePackLanguageCodeRank(PlayerPrefs.GetString(InputManager.GetSettingsPrefName_GamePackLanguage()));
			int menuLanguageRank = GetMenuLanguageCodeRank(PlayerPrefs.GetString(InputManager.GetSettingsPrefName_ManifestLanguage()));
			if (gamePackLanguageRank == -1)
			{
				gamePackLanguageRank = 0;
			}
			if (menuLanguageRank == -1)
			{
				menuLanguageRank = 0;
			}
			SetMenuLanguage(menuLanguageRank);
			SetGamePackLanguage(gamePackLanguageRank);
		}
		else
		{
			SetMenuLanguage(0);
			SetGamePackLanguage(0);
		}
		// Objects on layer 8 no longer collide with one another.
		Physics.IgnoreLayerCollision(8, 8, true);
		m_MapFaceAnimEditor = AddEditorComponent<MapFaceAnimEditor>();
		AddEditorComponent<ItemEditor>();
		SoundManager soundManager = GetComponent<SoundManager>();
		if (soundManager == null)
		{
			base.gameObject.AddComponent<SoundManager>();
		}
		AudioSource audioSource = GetComponent<AudioSource>();
		if (audioSource == null)
		{
			base.gameObject.AddComponent<AudioSource>();
		}
		// The fader is a unit plane with an unlit alpha colour material; FadeOff right after sets
		// alpha 0, which also disables its renderer.
		m_FadeObject = new GameObject("Fader");
		MatterMaker.AddUnitPlane(m_FadeObject);
		Shader shader = Shader.Find("UnlitAlphaColor");
		Material material = new Material(shader);
		if (m_FadeObject.renderer != null)
		{
			m_FadeObject.renderer.material = material;
		}
		FadeOff();
		if (!dialogPlayer)
		{
			dialogPlayer = GetComponent<DialogPlayer>();
		}
		Conversion conversion = new Conversion();
		conversion.Exec();
		// The menu starts active, and Update skips fade and fog while it stays active.
		m_GameMenu = new GameMenu(m_GUISkin);
		m_GameMenu.UpdateLocalizedText();
		m_GameMenu.SetActive(true);
		string[] joystickNames = Input.GetJoystickNames();
		if (joystickNames != null)
		{
			for (int i = 0; i < joystickNames.Length; i++)
			{
				Debug.Log("Connected " + i + " : " + joystickNames[i]);
			}
		}
	}

	/// <summary>
	/// Puts the fader 0.25 units in front of the active mode's camera and parents it there so it
	/// follows the view; with no mode set it stays where it was.
	/// </summary>
	public void AttachFaderToCam()
	{
		if (currentGameMode != null)
		{
			GameObject camera = currentGameMode.GetCamera();
			m_FadeObject.transform.position = camera.transform.position + camera.transform.forward * 0.25f;
			m_FadeObject.transform.rotation = camera.transform.rotation;
			m_FadeObject.transform.parent = camera.transform;
			m_FadeObject.SetActive(true);
		}
	}

	public void FadeOut(float time, Color color)
	{
		m_FadeColor = color;
		FadeOut(time);
	}

	/// <summary>
	/// Runs the overlay from opaque to transparent over the given time, restarting the timer from
	/// wherever a running fade was.
	/// </summary>
	public void FadeOut(float time)
	{
		if (m_FadeIsActive && m_FadeIn)
		{
			Debug.LogWarning("Todo: correct time ratio in fade");
		}
		m_FadeIsActive = true;
		m_FadeIn = false;
		m_FadeTime = time;
		m_FadeTimer = 0f;
		m_FadeAlpha = 1f;
	}

	/// <summary>
	/// Hides the overlay at once; FadeOn shows it fully at once in the given colour.
	/// </summary>
	public void FadeOff()
	{
		UpdateMaterialAlpha(0f);
	}

	public void FadeOn(Color color)
	{
		m_FadeColor = color;
		UpdateMaterialAlpha(1f);
	}

	/// <summary>
	/// Runs the overlay from transparent to opaque over the given time; UpdateFade advances it each
	/// frame while the menu is closed.
	/// </summary>
	public void FadeIn(float time, Color color)
	{
		m_FadeColor = color;
		if (m_FadeIsActive && !m_FadeIn)
		{
			Debug.LogWarning("Todo: correct time ratio in fade");
		}
		m_FadeIsActive = true;
		m_FadeIn = true;
		m_FadeTime = time;
		m_FadeTimer = 0f;
		m_FadeAlpha = 0f;
	}

	/// <summary>
	/// The renderer is disabled whenever alpha is exactly 0, so a fully faded-out overlay costs
	/// nothing to draw.
	/// </summary>
	public void UpdateMaterialAlpha(float alpha)
	{
		m_FadeAlpha = alpha;
		if (m_FadeObject)
		{
			Material material = m_FadeObject.renderer.material;
			if (material != null)
			{
				Color black = m_FadeColor;
				black.a = m_FadeAlpha;
				material.SetColor("_Color", black);
			}
			m_FadeObject.renderer.enabled = m_FadeAlpha != 0f;
		}
	}

	/// <summary>
	/// Inspector test flags trigger a fade once and clear themselves. While a fade runs, the timer
	/// advances by frame time and is clamped at the end, which also stops the fade. Example: a 2
	/// second fade in is at alpha 0.25 after 0.5 seconds.
	/// </summary>
	public void UpdateFade()
	{
		if (m_Dbg_TestFadeIn)
		{
			m_Dbg_TestFadeIn = false;
			FadeIn(m_Dbg_TestFadeTime, m_Dbg_TestFadeColor);
		}
		if (m_Dbg_TestFadeOut)
		{
			m_Dbg_TestFadeOut = false;
			FadeOut(m_Dbg_TestFadeTime, m_Dbg_TestFadeColor);
		}
		if (m_FadeIsActive)
		{
			m_FadeTimer += Time.deltaTime;
			if (m_FadeTimer > m_FadeTime)
			{
				m_FadeTimer = m_FadeTime;
				m_FadeIsActive = false;
			}
			float a = 0f;
			float b = 1f;
			if (!m_FadeIn)
			{
				a = 1f;
				b = 0f;
			}
			float alpha = Mathf.Lerp(a, b, m_FadeTimer / m_FadeTime);
			UpdateMaterialAlpha(alpha);
		}
	}

	/// <summary>
	/// Merges into the shared tree; before Awake creates it, the data is dropped with an error log.
	/// </summary>
	public void mergeDataTree(DataTree dataTree)
	{
		if (m_DataTree != null)
		{
			m_DataTree.mergeData(dataTree);
		}
		else
		{
			Debug.LogError("Game trying to merge data tree, but it doesn't have one yet");
		}
	}

	/// <summary>
	/// For each dialog source of the current level: when its native language is the package
	/// language, the level reloads its native patch. Otherwise the text bank at the same package
	/// and name is merged in the package language.
	/// </summary>
	public void PatchDialogTextsWithCurrentLanguage()
	{
		if (!(m_CurrentLevel != null) || m_GamePackage == null)
		{
			return;
		}
		int dialogSourceFileCount = m_CurrentLevel.getDialogSourceFileCount();
		for (int i = 0; i < dialogSourceFileCount; i++)
		{
			string dialogSourceFilename = m_CurrentLevel.getDialogSourceFilename(i);
			string dialogNativeLanguageCode = m_CurrentLevel.GetDialogNativeLanguageCode(i);
			Debug.Log("NativeLang " + dialogNativeLanguageCode + " current code : " + m_CurrentGamePackageLanguage);
			if (dialogNativeLanguageCode == m_CurrentGamePackageLanguage)
			{
				m_CurrentLevel.ReloadDialogNativeLanguagePatch(i);
				continue;
			}
			AssetPath assetPath = new AssetPath(dialogSourceFilename);
			assetPath.m_AssetType = AssetType.TextBank;
			Debug.Log("Load localized data tree " + assetPath.ToString());
			LoadLocalizedDataTree(assetPath.ToString(), m_CurrentGamePackageLanguage);
		}
	}

	/// <summary>
	/// True only when the package and the menu have the same number of languages and each package
	/// code appears among the menu codes; false without a package.
	/// </summary>
	public bool GameAndMenuLanguageListsMatch()
	{
		bool match = false;
		if (m_GamePackage != null && m_GamePackage.GetAvailableLanguageCount() == GetAvailableLanguageCount())
		{
			int availableLanguageCount = GetAvailableLanguageCount();
			match = true;
			for (int i = 0; i < availableLanguageCount && match; i++)
			{
				string code = m_GamePackage.GetAvailableLanguage(i).GetCode();
				match = Array.IndexOf(ma_AvailableLanguageCode, code) != -1;
			}
		}
		return match;
	}

	/// <summary>
	/// Merges each non-empty data forest entry of the level as a text bank in the package language;
	/// null entries and missing banks are logged and skipped.
	/// </summary>
	public void LoadLevelLocaHelpers(Level level)
	{
		if (level == null)
		{
			Debug.LogError("ERROR: Merging forest with a null level");
			return;
		}
		int dataForestEntryCount = level.getDataForestEntryCount();
		for (int i = 0; i < dataForestEntryCount; i++)
		{
			string dataForestEntry = level.getDataForestEntry(i);
			if (dataForestEntry == null)
			{
				Debug.LogError("ERROR: null string encountered while merging level's data forest");
			}
			else if (!(dataForestEntry == string.Empty))
			{
				DataTree dataTree = DataTree.ImportTexts(dataForestEntry, m_CurrentGamePackageLanguage);
				if (dataTree != null)
				{
					m_DataTree.mergeData(dataTree);
				}
				else
				{
					Debug.LogError("ERROR: no file found for dataTree : " + dataForestEntry + " in language " + m_CurrentGamePackageLanguage);
				}
			}
		}
	}

	/// <summary>
	/// Registers each anim of the bank in the shared tree under bank name, ":ANIM:" and the anim's
	/// sub key, e.g. bank B and sub key Walk give "B:ANIM:Walk", and stores that key on the anim.
	/// </summary>
	public void loadAnimBankInDataTree(string animBankName)
	{
		MapFaceAnimBank mapFaceAnimBank = m_MapFaceAnimEditor.loadFaceAnimBank(animBankName);
		if (mapFaceAnimBank != null)
		{
			int animCount = mapFaceAnimBank.GetAnimCount();
			for (int i = 0; i < animCount; i++)
			{
				MapFaceAnim anim = mapFaceAnimBank.GetAnim(i);
				if (anim != null)
				{
					anim.SafeConvert();
					string subKey = animBankName + ":ANIM:" + anim.GetSubKey();
					if (subKey != null && !subKey.Equals(string.Empty))
					{
						m_DataTree.addMapFaceAnim(anim, subKey);
						anim.SetFullKey(subKey);
					}
				}
			}
		}
	}

	public void Start()
	{
	}

	public DialogPlayer getDialogPlayer()
	{
		return dialogPlayer;
	}

	/// <summary>
	/// The parser fills nativePatch and reports the source's native language through the ref
	/// argument. Its text tree is then merged into the shared tree.
	/// </summary>
	public void loadDialogSourceFile(string dialogAssetPath, DataTree nativePatch, ref string nativeLanguageCode)
	{
		m_DialogFileParser.load(dialogAssetPath, nativePatch);
		nativeLanguageCode = m_DialogFileParser.GetNativeLanguageCode();
		m_DataTree.mergeData(m_DialogFileParser.GetTextTree());
	}

	/// <summary>
	/// Builds a text bank for one language from a dialog source. Native texts come first. When the
	/// language is not the native one, the existing translated bank is merged over them so
	/// translated entries win. The result is saved under the translation's language code.
	/// </summary>
	public static void updateTranslations(string dialogSourceAssetPath, string translationCode)
	{
		DialogFileParser dialogFileParser = new DialogFileParser();
		DataTree dataTree = new DataTree();
		dataTree.createRootNode();
		dialogFileParser.load(dialogSourceAssetPath, dataTree);
		string nativeLanguageCode = dialogFileParser.GetNativeLanguageCode();
		bool translated = translationCode != nativeLanguageCode;
		AssetPath assetPath = new AssetPath(dialogSourceAssetPath);
		if (translated)
		{
			DataTree dataTree2 = DataTree.ImportTexts(new AssetPath(assetPath.m_AssetPackage, AssetType.TextBank, assetPath.m_AssetName).ToString(), translationCode);
			if (dataTree2 != null)
			{
				dataTree.mergeData(dataTree2);
			}
		}
		AssetPath assetPath2 = new AssetPath(assetPath.m_AssetPackage, AssetType.TextBank, assetPath.m_AssetName, translationCode);
		FileIOManager.SaveAssetText(dataTree.ToTextHelper(), assetPath2);
	}

	/// <summary>
	/// Fixes the capture frame rate so game time advances 1/30 second per rendered frame however
	/// slow capture is. It then creates the first Sequence_N folder that does not exist yet, e.g.
	/// Sequence_0 and Sequence_1 taken gives Sequence_2.
	/// </summary>
	public void ScreenshotMovieStart()
	{
		Time.captureFramerate = m_ScreenshotMovieFrameRate;
		string text = "ScreenshotMovies/Sequence";
		// In the editor the path stays relative; in a build it goes under the persistent data
		// path.
		if (!Application.isEditor)
		{
			text = Application.persistentDataPath + "/" + text;
		}
		Debug.Log(Application.persistentDataPath);
		int sequenceRank = 0;
		m_ScreenshotMovieFolder = text + "_" + sequenceRank;
		while (Directory.Exists(m_ScreenshotMovieFolder))
		{
			sequenceRank++;
			m_ScreenshotMovieFolder = text + "_" + sequenceRank;
		}
		Directory.CreateDirectory(m_ScreenshotMovieFolder);
		m_ScreenshotMovieActive = true;
		Debug.LogWarning("F9 : SCREENSHOT MOVIE NOW ON - Folder : " + m_ScreenshotMovieFolder);
	}

	public void ScreenshotMovieStop()
	{
		Time.captureFramerate = 0;
		m_ScreenshotMovieActive = false;
		Debug.LogWarning("F9 : SCREENSHOT MOVIE NOW OFF - Folder : " + m_ScreenshotMovieFolder);
	}

	/// <summary>
	/// F9 toggles capture. While capture is on, every frame is saved, named by frame number padded
	/// to four digits, e.g. frame 125 gives Capture_0125.png.
	/// </summary>
	public void ScreenshotMovieUpdate()
	{
		if (Input.GetKeyDown(KeyCode.F9))
		{
			if (m_ScreenshotMovieActive)
			{
				ScreenshotMovieStop();
			}
			else
			{
				ScreenshotMovieStart();
			}
		}
		if (m_ScreenshotMovieActive)
		{
			string filename = string.Format("{0}/Capture_{1:D04}.png", m_ScreenshotMovieFolder, Time.frameCount);
			Application.CaptureScreenshot(filename);
		}
		if (Input.GetKeyDown(KeyCode.Escape) || InputManager.GetKeyDown(11))
		{
			// Escape toggles the menu only when no menu item is selected, nothing is loading and
			// the menu accepts escape. The menu must also be closed or have a loaded level behind
			// it, so it cannot be closed with no level loaded.
			if (m_GameMenu.GetSelectedItem() == null && !DataIsLoading() && !m_GameMenu.IgnoreEscape() && (LevelIsLoaded() || !m_GameMenu.IsActive()))
			{
				m_GameMenu.ToggleActivity();
			}
		}
	}

	public void SetMainFOVFromPlayerPreferences()
	{
		float setting_Float = InputManager.GetSetting_Float(1);
		SetMainFOV(setting_Float);
	}

	/// <summary>
	/// Applies the FOV to the PigKilla mode camera even when another mode is active; it only logs
	/// when that mode is not found.
	/// </summary>
	public void SetMainFOV(float fov)
	{
		GameMode_PigKilla mode = getMode<GameMode_PigKilla>();
		if (mode)
		{
			GameObject camera = mode.GetCamera();
			if (camera)
			{
				Camera cameraComponent = camera.GetComponent<Camera>();
				if (cameraComponent)
				{
					cameraComponent.fov = fov;
				}
			}
		}
		else
		{
			Debug.Log("Failed to set FOV : too early to access main game mode");
		}
	}

	/// <summary>
	/// Re-setting the current checkpoint is ignored, so the player is notified only when the
	/// checkpoint actually changes.
	/// </summary>
	public void SetCheckpoint(LevelObject lo, CheckpointType type)
	{
		if (currentGameMode != null)
		{
			Player player = currentGameMode.GetPlayer();
			if (player != null && m_CurrentLevel != null && m_CurrentLevel.GetCheckpoint() != lo)
			{
				m_CurrentLevel.SetCheckpoint(lo, type);
				player.OnCheckpointSet(type);
			}
		}
	}

	/// <summary>
	/// Creates the cached save on first use and refreshes it from the current game state through
	/// GameSave.Save.
	/// </summary>
	public void UpdateCachedGameSave()
	{
		if (m_CachedGameSave == null)
		{
			m_CachedGameSave = new GameSave();
		}
		m_CachedGameSave.Save();
	}

	/// <summary>
	/// A rank of -1 means the level has no entry in the save yet; it is stored as is and stays
	/// wrong until the next Save.
	/// </summary>
	public void ChangeCachedGameSaveCurrentLevel(string levelFilename)
	{
		if (m_CachedGameSave != null)
		{
			int levelSaveRank = m_CachedGameSave.FindLevelSaveRank(levelFilename);
			if (levelSaveRank == -1)
			{
				Debug.LogWarning("First time visit of : " + levelFilename + " cached game save will be incorrect until next call to Save()");
			}
			m_CachedGameSave.m_CurrentLevelSave = levelSaveRank;
		}
	}

	public void ReplaceCachedGameSave(GameSave save)
	{
		m_CachedGameSave = save;
	}

	public void ClearCachedGameSave()
	{
		m_CachedGameSave = null;
	}

	/// <summary>
	/// Writes the refreshed cache under "QuickSave." plus the slot number, e.g. slot 2 gives
	/// "QuickSave.2".
	/// </summary>
	public void QuickSave(int slot)
	{
		UpdateCachedGameSave();
		string path = AssetPath.SafeLegacyPathConvert(string.Empty, AssetType.GameSave, "QuickSave." + slot);
		FileIOManager.SaveAssetResource(m_CachedGameSave, path);
	}

	/// <summary>
	/// The cache takes the result of Clone while the loaded save itself is the one applied; an
	/// empty slot only logs a warning.
	/// </summary>
	public void QuickLoad(int slot)
	{
		string path = AssetPath.SafeLegacyPathConvert(string.Empty, AssetType.GameSave, "QuickSave." + slot);
		GameSave gameSave = FileIOManager.LoadAssetResource<GameSave>(path);
		if (gameSave != null)
		{
			ReplaceCachedGameSave(gameSave.Clone());
			InitiateLoading(gameSave);
		}
		else
		{
			Debug.LogWarning("Quick save slot " + slot + " is empty !");
		}
	}

	/// <summary>
	/// Stores the result of Clone in the slot array, so the preloaded slot reflects this save
	/// without being the cached object itself.
	/// </summary>
	public void SaveGame(int slot)
	{
		UpdateCachedGameSave();
		string path = AssetPath.SafeLegacyPathConvert(string.Empty, AssetType.GameSave, "Save." + slot);
		FileIOManager.SaveAssetResource(m_CachedGameSave, path);
		ma_GameSave[slot] = m_CachedGameSave.Clone();
	}

	/// <summary>
	/// False whenever no level root exists, whatever the stored file name.
	/// </summary>
	public bool LevelIsCurrent(string filename)
	{
		bool result = false;
		if (m_LevelRoot != null)
		{
			result = m_CurrentLevel.GetFileName() == filename;
		}
		return result;
	}

	/// <summary>
	/// Out-of-range level ranks are ignored. When the save targets another level, that level is
	/// loaded and the save is queued for Update. When it targets the current level, it is applied
	/// at once and the menu closes.
	/// </summary>
	public void InitiateLoading(GameSave gameSave)
	{
		if (gameSave != null && gameSave.ma_LevelPlayerSave != null)
		{
			int currentLevelSave = gameSave.m_CurrentLevelSave;
			if (currentLevelSave >= 0 && currentLevelSave < gameSave.ma_LevelPlayerSave.Count)
			{
				LevelSave levelSave = gameSave.ma_LevelPlayerSave[currentLevelSave];
				string levelFilename = levelSave.m_LevelFilename;
				if (!LevelIsCurrent(levelFilename))
				{
					LevelList_Load(levelFilename, AfterLevelLoadingCallback.GameSave);
					m_RequestGameSaveLoading = gameSave;
				}
				else
				{
					gameSave.Load();
					ExitMenuToPigKillaMode();
				}
			}
		}
	}

	/// <summary>
	/// Uses the preloaded slot array rather than reading the file; throws for slots outside 0 to 3.
	/// </summary>
	public void LoadGame(int slot)
	{
		if (ma_GameSave[slot] != null)
		{
			ReplaceCachedGameSave(ma_GameSave[slot].Clone());
			InitiateLoading(ma_GameSave[slot]);
		}
		else
		{
			Debug.LogWarning("Quick save slot " + slot + " is empty !");
		}
	}

	/// <summary>
	/// Returns null when the file for ":GameSave:Save." plus the slot does not exist.
	/// </summary>
	public GameSave PreLoadGameSave(int slot)
	{
		GameSave result = null;
		string assetID = ":GameSave:Save." + slot;
		if (FileIOManager.AssetExists(assetID))
		{
			result = FileIOManager.LoadAssetResource<GameSave>(assetID);
		}
		return result;
	}

	/// <summary>
	/// Creates the save folder if needed, then preloads all four slots and logs how long it took.
	/// </summary>
	private void PreLoadGameSaves()
	{
		string path = Application.dataPath + "/" + AssetPath.GetSaveFilesPath();
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		ma_GameSave[0] = PreLoadGameSave(0);
		ma_GameSave[1] = PreLoadGameSave(1);
		ma_GameSave[2] = PreLoadGameSave(2);
		ma_GameSave[3] = PreLoadGameSave(3);
		Debug.Log("GameSave preloading time : " + (Time.realtimeSinceStartup - realtimeSinceStartup));
	}

	public GameSave GetGameSave(int slot)
	{
		return ma_GameSave[slot];
	}

	public void updateTextureAtlasDebugSave()
	{
		foreach (TextureAtlas item in ma_TextureAtlas)
		{
			if (item != null && item.m_Dbg_Save)
			{
				item.save();
				item.m_Dbg_Save = false;
			}
		}
	}

	/// <summary>
	/// True while the sound manager has requests, a sound coroutine runs or the mesh bank is
	/// loading; Update holds every pending request until this turns false.
	/// </summary>
	public bool DataIsLoading()
	{
		bool meshesLoading = false;
		if (meshBank != null)
		{
			meshesLoading = meshBank.IsLoading();
		}
		return SoundManager.HasLoadingRequests() || m_LoadingSound || meshesLoading;
	}

	public bool IsLoadingSound()
	{
		return m_LoadingSound;
	}

	public bool IsPausedOrLoading()
	{
		return MenuIsActive() || DataIsLoading();
	}

	/// <summary>
	/// Acts only when the menu is open: closes it and switches to PigKilla mode unless that mode is
	/// already current.
	/// </summary>
	public void ExitMenuToPigKillaMode()
	{
		if (m_GameMenu.IsActive())
		{
			m_GameMenu.SetActive(false);
			if (currentGameMode == null || currentGameModeType != typeof(GameMode_PigKilla))
			{
				SetMode(typeof(GameMode_PigKilla));
			}
		}
	}

	/// <summary>
	/// Broadcasts the stored callback to all modes, resets it to None so it runs once, closes the
	/// menu, and starts the level if it has not started yet.
	/// </summary>
	public void FulfilRequest_AftearLevelLoadingCallback()
	{
		Debug.Log("All clear, after level loading " + m_RequestAfterLevelLoadingCallback);
		AfterLevelLoading(m_RequestAfterLevelLoadingCallback);
		m_RequestAfterLevelLoadingCallback = AfterLevelLoadingCallback.None;
		ExitMenuToPigKillaMode();
		Level level = getInstance().getCurrentLevel();
		if (level != null && !level.isLevelStarted())
		{
			level.startLevel();
		}
	}

	/// <summary>
	/// Clears the request after applying it so the save is loaded only once.
	/// </summary>
	public void FulfilRequest_GameSaveLoading()
	{
		m_RequestGameSaveLoading.Load();
		m_RequestGameSaveLoading = null;
		Debug.Log("All clear, game save was loaded");
		ExitMenuToPigKillaMode();
	}

	/// <summary>
	/// Sets the requested spawn point as a soft checkpoint and respawns the player. Out-of-range
	/// targets are only logged. The request is cleared in every case.
	/// </summary>
	public void FulfilRequest_SpawnPointTarget()
	{
		if (currentGameModeType != typeof(GameMode_PigKilla))
		{
			Debug.LogWarning("Respawning playing through level link, but GameMode has not been set to PigKilla, is this intentional ?");
		}
		Level level = getCurrentLevel();
		if (level != null)
		{
			int spawnPointCount = level.getSpawnPointCount();
			if (m_ResquestSpawnPointTarget >= 0 && m_ResquestSpawnPointTarget < spawnPointCount)
			{
				LevelObject spawnPoint = level.getSpawnPoint(m_ResquestSpawnPointTarget);
				SetCheckpoint(spawnPoint, CheckpointType.Soft);
				currentGameMode.RespawnPlayer();
				Debug.Log("All clear, link spawpoint was set as checkpoint and player respawned");
			}
			else
			{
				Debug.LogError("Target spawnpoint " + m_ResquestSpawnPointTarget + "  does not exist in currently loaded level ! ");
			}
		}
		else
		{
			Debug.LogError("Level was not correctly loaded, requested spawn point target could not be fetched");
		}
		m_ResquestSpawnPointTarget = -1;
	}

	/// <summary>
	/// Runs once per frame. Game modes are initialised on the first frame. Once loading is idle,
	/// pending requests are fulfilled: save, then callback, then spawn point. Input, mesh bank,
	/// menu, fade, fog and screenshots are then updated. Debug flags from the inspector each run
	/// once and clear themselves.
	/// </summary>
	public void Update()
	{
		if (!mb_GameModesInitialized)
		{
			InitGameModes();
			mb_GameModesInitialized = true;
		}
		if (!DataIsLoading())
		{
			if (m_RequestGameSaveLoading != null)
			{
				FulfilRequest_GameSaveLoading();
			}
			if (m_RequestAfterLevelLoadingCallback != AfterLevelLoadingCallback.None)
			{
				FulfilRequest_AftearLevelLoadingCallback();
			}
			if (m_ResquestSpawnPointTarget != -1)
			{
				FulfilRequest_SpawnPointTarget();
			}
		}
		InputManager.OnGameUpdate();
		meshBank.update();
		showLevelObjectsUpdate();
		if (!m_GameMenu.IsActive())
		{
			UpdateFade();
			FogUpdate();
		}
		ScreenshotMovieUpdate();
		if (m_Debug_DumpDataTreeToTextFile)
		{
			DumpDataTree();
			m_Debug_DumpDataTreeToTextFile = false;
		}
		if (m_Debug_OutputMeshBankState)
		{
			OuputMeshBankState();
			m_Debug_OutputMeshBankState = false;
		}
		if (m_Debug_ResetToFactorySettings)
		{
			m_Debug_ResetToFactorySettings = false;
			InputManager.ResetSettings(true);
		}
		if (m_Debug_ForceReloadRenderSettingsEachFrame && m_CurrentLevel != null)
		{
			m_CurrentLevel.m_LevelContent.worldRenderSettings.SetAsCurrent();
		}
		meshBank.mb_Dbg_CompatibilityOccurenceSave = m_Debug_MeshBankStartSavingCompatibilityMaps;
		if (m_GameMenu != null)
		{
			m_GameMenu.OnGameUpdate();
		}
		if (m_Debug_LoadAllMaps)
		{
			if (m_CurrentLevel != null)
			{
				m_CurrentLevel.DebugLoadEveryMaps("UPDG");
			}
			m_Debug_LoadAllMaps = false;
		}
		if (m_Debug_SaveAllMaps)
		{
			if (m_CurrentLevel != null)
			{
				m_CurrentLevel.DebugSaveEveryMapsNewFormat();
			}
			m_Debug_SaveAllMaps = false;
		}
	}

	/// <summary>
	/// Counts down the trigger block once per physics step, not per rendered frame.
	/// </summary>
	public void FixedUpdate()
	{
		if (s_PhysicsTriggerFrameBlock > 0)
		{
			s_PhysicsTriggerFrameBlock--;
		}
	}

	public static bool ArePhysicsTriggerEnabled()
	{
		return s_PhysicsTriggerFrameBlock <= 0;
	}

	/// <summary>
	/// Only raises the block, never shortens it; e.g. blocking 3 steps while 5 remain keeps 5.
	/// </summary>
	public static void BlockPhysicsTrigger(int frameCount)
	{
		if (s_PhysicsTriggerFrameBlock < frameCount)
		{
			s_PhysicsTriggerFrameBlock = frameCount;
		}
	}

	public void OuputMeshBankState()
	{
		string text = "meshBank is null";
		if (meshBank != null)
		{
			text = meshBank.GetStateReport();
		}
		Debug.Log(text);
		FileIOManager.SaveText(text, "MeshBankState.DebugDump.txt");
	}

	public void DumpDataTree()
	{
		if (m_DataTree != null)
		{
			string text = m_DataTree.ToString();
			FileIOManager.SaveText(text, "GameDataTree.DebugDump.txt");
		}
	}

	public void setCurrentLevel(Level _level)
	{
		m_CurrentLevel = _level;
	}

	public Level getCurrentLevel()
	{
		return m_CurrentLevel;
	}

	public void initMeshBank()
	{
		meshBank = new MeshBank();
		meshBank.Init();
	}

	/// <summary>
	/// Creates the mesh bank on first access if Awake has not yet done so.
	/// </summary>
	public MeshBank getMeshBank()
	{
		if (meshBank == null)
		{
			initMeshBank();
		}
		return meshBank;
	}

	/// <summary>
	/// Does nothing when the requested type is already current; otherwise activates the mode whose
	/// exact type matches.
	/// </summary>
	public void SetMode(System.Type gameModeType)
	{
		if (currentGameModeType != gameModeType)
		{
			int gameModeCount = ma_GameMode.Length;
			for (int i = 0; i < gameModeCount; i++)
			{
				System.Type type = ma_GameMode[i].GetType();
				if (type == gameModeType)
				{
					SetMode(ma_GameMode[i]);
				}
			}
		}
	}

	/// <summary>
	/// Deactivates the old mode before activating the new one, records its type (null for no mode)
	/// and moves the fader to the new mode's camera.
	/// </summary>
	public void SetMode(GameMode _gameMode)
	{
		if (currentGameMode)
		{
			currentGameMode.Activate(false);
		}
		currentGameMode = _gameMode;
		if (currentGameMode)
		{
			currentGameMode.Activate(true);
			currentGameModeType = currentGameMode.GetType();
		}
		else
		{
			currentGameModeType = null;
		}
		AttachFaderToCam();
	}

	public GameMode getMode()
	{
		return currentGameMode;
	}

	public GameMode getMode(System.Type modeType)
	{
		foreach (GameMode gameMode in ma_GameMode)
		{
			if (gameMode != null && gameMode.GetType() == modeType)
			{
				return gameMode;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches the exact runtime type only, so a subclass of T is not returned.
	/// </summary>
	public T getMode<T>() where T : class
	{
		foreach (GameMode gameMode in ma_GameMode)
		{
			if (gameMode != null && gameMode.GetType() == typeof(T))
			{
				return gameMode as T;
			}
		}
		return null;
	}

	public Player GetCurrentPlayer()
	{
		Player result = null;
		if (currentGameMode != null)
		{
			result = currentGameMode.GetPlayer();
		}
		return result;
	}

	public System.Type getModeType()
	{
		return currentGameModeType;
	}

	public void SetPigKillaPlayer_TmpUntilThereIsABoardGameOrSomething(PigKillaModePlayer player)
	{
		m_Tmp_PigKillaPlayer = player;
	}

	/// <summary>
	/// False until a PigKilla player has been registered; otherwise that player decides.
	/// </summary>
	public bool CanSaveGame()
	{
		bool result = false;
		if (m_Tmp_PigKillaPlayer != null)
		{
			result = m_Tmp_PigKillaPlayer.AvailableForSaveLoad();
		}
		return result;
	}

	/// <summary>
	/// Returns a one-entry array with the PigKilla player's content, or null when no such player is
	/// registered.
	/// </summary>
	public ManifestData[] GeneratePlayerContents(Dictionary<TaggedBehaviour, int> d_tag)
	{
		ManifestData[] result = null;
		if (m_Tmp_PigKillaPlayer != null)
		{
			result = new ManifestData[1];
			ManifestSerializable content = m_Tmp_PigKillaPlayer.GetContent();
			result[0] = CommonSerializer.SaveField(SaveType.Player, content, d_tag);
		}
		return result;
	}

	/// <summary>
	/// Offers each data entry to the players of the modes in array order; the first player whose
	/// SetContent accepts it takes it, and entries no player accepts are dropped.
	/// </summary>
	public void LoadPlayerContents(ManifestData[] a_Data)
	{
		if (a_Data == null || a_Data.Length <= 0)
		{
			return;
		}
		int gameModeCount = ma_GameMode.Length;
		int dataCount = a_Data.Length;
		for (int i = 0; i < dataCount; i++)
		{
			bool contentSet = false;
			for (int j = 0; j < gameModeCount && !contentSet; j++)
			{
				Player player = ma_GameMode[j].GetPlayer();
				if (player != null && player.SetContent(a_Data[i]))
				{
					contentSet = true;
				}
			}
		}
	}

	/// <summary>
	/// Finds the "GameGUI" object on first call and caches its component.
	/// </summary>
	public GameGUI getGameGUI()
	{
		if (gameGUI == null)
		{
			GameObject gameObject = GameObject.Find("GameGUI");
			gameGUI = gameObject.GetComponent<GameGUI>();
		}
		return gameGUI;
	}

	/// <summary>
	/// Lazy singleton: reuses the cached instance. Otherwise it finds or creates an object named
	/// "Game" and adds a Game component if it has none.
	/// </summary>
	public static Game getInstance()
	{
		if (instance == null)
		{
			GameObject gameObject = GameObject.Find("Game");
			if (gameObject == null)
			{
				gameObject = new GameObject("Game");
			}
			instance = gameObject.GetComponent<Game>();
			if (instance == null)
			{
				instance = gameObject.AddComponent<Game>();
			}
		}
		return instance;
	}

	/// <summary>
	/// Scans all LevelObjects only when the flag changed since the last frame, then shows or hides
	/// their editor visuals.
	/// </summary>
	public void showLevelObjectsUpdate()
	{
		if (previousShowLevelObjects != showLevelObjects)
		{
			previousShowLevelObjects = showLevelObjects;
			LevelObject[] levelObjects = UnityEngine.Object.FindObjectsOfType(typeof(LevelObject)) as LevelObject[];
			foreach (LevelObject levelObject in levelObjects)
			{
				levelObject.showEditorVisual(showLevelObjects);
			}
		}
	}

	public GameObject createNewActorMapRenderer()
	{
		return createNewMapRenderer(false, false);
	}

	/// <summary>
	/// System renderers are neither saved nor linked to a collision map, and are marked as system
	/// objects.
	/// </summary>
	public GameObject createNewSystemMapRenderer()
	{
		GameObject gameObject = new GameObject();
		gameObject.AddComponent<LevelObject>();
		LevelObject levelObject = gameObject.GetComponent<LevelObject>();
		MapRenderer mapRenderer = MapRenderer.Factory_AddMapRenderer(levelObject, false, false);
		levelObject.SetSaveEnabled(false);
		levelObject.setIsSystemObject(true);
		mapRenderer.SetSaveEnabled(false);
		mapRenderer.setLinkColmapToVisual(false);
		return gameObject;
	}

	/// <summary>
	/// The factory's third argument is always true here, while saving follows b_SaveEnabled;
	/// b_CollisionEnabled is not read.
	/// </summary>
	public GameObject createNewMapRenderer(bool b_SaveEnabled, bool b_CollisionEnabled)
	{
		GameObject gameObject = new GameObject();
		gameObject.AddComponent<LevelObject>();
		LevelObject levelObject = gameObject.GetComponent<LevelObject>();
		MapRenderer mapRenderer = MapRenderer.Factory_AddMapRenderer(levelObject, b_SaveEnabled, true);
		levelObject.SetSaveEnabled(b_SaveEnabled);
		levelObject.setIsSystemObject(false);
		mapRenderer.SetSaveEnabled(b_SaveEnabled);
		mapRenderer.setLinkColmapToVisual(true);
		return gameObject;
	}

	public static string getGameDataPath()
	{
		return c_GameDataPath;
	}

	/// <summary>
	/// Resolves the occurrence, the slot index and the anim through the shared tree, combines the
	/// loop and auto-stop flags, and plays only when all three are valid; each missing part is
	/// logged separately.
	/// </summary>
	public static void playMapOccurenceAnim(string fullOccurenceKey, string animSlotKey, string faceAnimKey, bool finiteAnim_Loop, bool finiteAnim_AutoStop)
	{
		MapOccurence mapOccurence = m_DataTree.getMapOccurence(fullOccurenceKey);
		int intData = m_DataTree.getIntData(animSlotKey);
		MapFaceAnim mapFaceAnim = m_DataTree.getMapFaceAnim(faceAnimKey);
		MapFaceAnimPlayFlag mapFaceAnimPlayFlag = MapFaceAnimPlayFlag.None;
		if (finiteAnim_Loop)
		{
			mapFaceAnimPlayFlag |= MapFaceAnimPlayFlag.FiniteAnim_Loop;
		}
		if (finiteAnim_AutoStop)
		{
			mapFaceAnimPlayFlag |= MapFaceAnimPlayFlag.FiniteAnim_AutoStop;
		}
		string text = "ERROR on play occurence anim: Map@" + fullOccurenceKey + " Slot@" + animSlotKey + " Anim@" + faceAnimKey + " --> ";
		if (mapOccurence == null)
		{
			Debug.LogWarning(text + " ERROR: map occurence could not be fetched!");
		}
		if (mapFaceAnim == null)
		{
			Debug.LogWarning(text + " ERROR: anim could not be fetched!");
		}
		if (mapOccurence != null && !mapOccurence.animSlotIsValid(intData))
		{
			Debug.LogWarning(text + " ERROR: map rejects anim slot " + intData);
		}
		if (mapOccurence != null && mapFaceAnim != null && mapOccurence.animSlotIsValid(intData))
		{
			mapOccurence.animPlay(intData, mapFaceAnim, mapFaceAnimPlayFlag);
		}
	}

	/// <summary>
	/// Stops the anim in the resolved slot; an unknown occurrence or invalid slot is only logged.
	/// </summary>
	public static void mapOccurenceAnimStop(string fullOccurenceKey, string animSlotKey)
	{
		string text = "ERROR on Map Occurence Anim Stop: Map@" + fullOccurenceKey + " slot@" + animSlotKey + " --> ";
		MapOccurence mapOccurence = m_DataTree.getMapOccurence(fullOccurenceKey);
		int intData = m_DataTree.getIntData(animSlotKey);
		if (mapOccurence != null)
		{
			if (mapOccurence.animSlotIsValid(intData))
			{
				mapOccurence.animStop(intData);
			}
			else
			{
				Debug.LogWarning(text + " ERROR: animSlot is not valid!");
			}
		}
		else
		{
			Debug.LogWarning(text + " ERROR: map occurence could not be fetched!");
		}
	}

	/// <summary>
	/// Gives a skeleton's bones their own copies of their map files. The first pass stores, per
	/// bone, the index of an earlier bone with the same map, or -1. One value is added per bone, so
	/// ranks are bone indices. Example: maps m1, m2, m1 give -1, -1, 0 and two unique maps.
	/// </summary>
	public static SkeletonData cloneBones(SkeletonData skeletonData, string targetName)
	{
		StrIntArray strIntArray = new StrIntArray();
		int boneCount = skeletonData.getBoneCount();
		int uniqueMapCount = 0;
		for (int i = 0; i < boneCount; i++)
		{
			BoneData boneData = skeletonData.getBoneData(i);
			if (boneData == null)
			{
				// A null bone aborts the whole clone and returns null.
				Debug.LogError("Null bone data in cloneBones is unsupported, unexpected");
				return null;
			}
			string mapFile = boneData.mapFile;
			if (!(mapFile == string.Empty) && mapFile != null)
			{
				int mapRank = strIntArray.SearchRank(mapFile);
				strIntArray.AddValue(mapFile, mapRank);
				if (mapRank == -1)
				{
					uniqueMapCount++;
				}
			}
			else
			{
				strIntArray.AddValue(string.Empty, -1);
			}
		}
		Debug.Log("Game.cloneBones Skeleton has " + uniqueMapCount + " unique maps for " + boneCount + " bones.");
		int valueCount = strIntArray.getValueCount();
		for (int j = 0; j < valueCount; j++)
		{
			string stringValue = strIntArray.getStringValue(j);
			int intValue = strIntArray.getIntValue(j);
			// A first use of a map is copied to a new asset named "Char_", the target name and the
			// bone id. A later duplicate takes the new name from its earlier bone, which the loop
			// has already renamed because ranks point backward.
			if (intValue == -1)
			{
				BoneData boneData2 = skeletonData.getBoneData(j);
				if (stringValue != null && stringValue != string.Empty)
				{
					string text = "Char_" + targetName + "_" + boneData2.boneId.ToCompactString();
					AssetPath sourceAsset = new AssetPath(stringValue);
					AssetPath targetAsset = new AssetPath(sourceAsset.m_AssetPackage, sourceAsset.m_AssetType, text);
					FileIOManager.CopyAssetWithBackup(sourceAsset, targetAsset);
					boneData2.mapFile = text;
				}
			}
			else
			{
				BoneData boneData3 = skeletonData.getBoneData(intValue);
				string mapFile2 = boneData3.mapFile;
				boneData3 = skeletonData.getBoneData(j);
				boneData3.mapFile = mapFile2;
			}
		}
		return skeletonData;
	}

	/// <summary>
	/// Loads and converts the source skeleton, optionally gives its bones copied maps named after
	/// the new skeleton's asset name, and saves it under the new name; returns false only when the
	/// source could not be loaded.
	/// </summary>
	public static bool copySkeleton(string sourceName, bool duplicateBoneMaps, string newSkeletonName)
	{
		bool result = false;
		SkeletonData skeletonData = FileIOManager.LoadAsset_Legacy<SkeletonData>(sourceName);
		if (skeletonData != null)
		{
			skeletonData.SafeConvert();
			if (duplicateBoneMaps)
			{
				skeletonData = cloneBones(skeletonData, new AssetPath(newSkeletonName).m_AssetName);
			}
			FileIOManager.SaveAsset_Legacy(skeletonData, newSkeletonName);
			result = true;
		}
		return result;
	}
}
