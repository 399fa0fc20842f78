using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Asset address PACKAGE:Type:Name (the package may be empty, the name keeps its dots and media extension).
// Files live under GameData/<Package>/<Type>/<Name>.<Type> plus .xml (Xml), .mbd (Bin) or .txt (text types);
// an empty package drops its folder level, and media (Audio, images) keep only their own extension.
public class AssetPath
{
	public string m_AssetPackage = string.Empty;

	public AssetType m_AssetType = AssetType.Invalid;

	public string m_AssetName = string.Empty;

	private string m_Source = string.Empty;

	public AssetPath(string assetId)
	{
		m_Source = assetId;
		if (assetId == null)
		{
			return;
		}
		string[] parts = assetId.Split(':');
		if (parts.Length == 3 && Enum.IsDefined(typeof(AssetType), parts[1]))
		{
			m_AssetPackage = parts[0];
			m_AssetType = (AssetType)Enum.Parse(typeof(AssetType), parts[1]);
			m_AssetName = parts[2];
		}
	}

	public AssetPath(string package, AssetType type, string name)
	{
		m_AssetPackage = package;
		m_AssetType = type;
		m_AssetName = name;
	}

	public AssetPath(string package, AssetType type, string name, string language) : this(package, type, name + "." + language)
	{
	}

	public AssetFormat AutoFormat
	{
		get
		{
			if (IsRawData(m_AssetType) || IsText(m_AssetType))
			{
				return AssetFormat.Raw;
			}
			if (FileIOManager.TypeExportsAsManifestBinData(m_AssetType) && !FileIOManager.Exists(ToFilePath(AssetFormat.Xml)) && (FileIOManager.Exists(ToFilePath(AssetFormat.Bin)) || TypeFolderHoldsBinFiles()))
			{
				return AssetFormat.Bin;
			}
			return AssetFormat.Xml;
		}
	}

	// With neither of its own files there (a name to come, or a folder listing's placeholder), the type's Bin files in its folder decide.
	private bool TypeFolderHoldsBinFiles()
	{
		string folder = Application.dataPath + "/" + GetTypeFolder(m_AssetPackage, m_AssetType);
		return Directory.Exists(folder) && Directory.GetFiles(folder, "*" + GetTypeExtension(m_AssetType) + GetFormatExtension(m_AssetType, AssetFormat.Bin)).Length > 0;
	}

	public bool IsValid()
	{
		return m_AssetType != AssetType.Invalid;
	}

	public override string ToString()
	{
		if (!IsValid())
		{
			return m_Source;
		}
		return m_AssetPackage + ":" + m_AssetType + ":" + m_AssetName;
	}

	public string ToFilePath(AssetFormat format)
	{
		return ToFilePath(m_AssetPackage, m_AssetType, m_AssetName, format);
	}

	public static string ToFilePath(string package, AssetType type, string name, AssetFormat format)
	{
		return GetTypeFolder(package, type) + "/" + name + GetTypeExtension(type) + GetFormatExtension(type, format);
	}

	public static string GetTypeFolder(string package, AssetType type)
	{
		string root = Game.c_GameDataPath;
		if (!string.IsNullOrEmpty(package))
		{
			root = root + package + "/";
		}
		return root + type;
	}

	public static string GetTypeExtension(AssetType type)
	{
		if (IsRawData(type))
		{
			return string.Empty;
		}
		return "." + type;
	}

	public static string GetFormatExtension(AssetType type, AssetFormat format)
	{
		if (IsRawData(type))
		{
			return string.Empty;
		}
		if (IsText(type))
		{
			return ".txt";
		}
		switch (format)
		{
		case AssetFormat.Xml:
			return ".xml";
		case AssetFormat.Bin:
			return ".mbd";
		case AssetFormat.CompressedBin:
			return ".mbdz";
		}
		return string.Empty;
	}

	public static bool IsRawData(AssetType type)
	{
		return type == AssetType.Audio || type == AssetType.TextureAtlasImage || type == AssetType.Image;
	}

	public static bool IsText(AssetType type)
	{
		switch (type)
		{
		case AssetType.TextBank:
		case AssetType.Script:
		case AssetType.Config:
		case AssetType.LevelDependencies:
		case AssetType.GamePackageDependencies:
		case AssetType.SkeletonDependencies:
		case AssetType.PrefabDependencies:
			return true;
		}
		return false;
	}

	// A legacy name ("Hangar", or "UPDG:Hangar") becomes a full id of the given type; "" and full ids are kept.
	public static string SafeLegacyPathConvert(string package, AssetType type, string path)
	{
		if (string.IsNullOrEmpty(path) || new AssetPath(path).IsValid())
		{
			return path;
		}
		string[] parts = path.Split(':');
		if (parts.Length == 2)
		{
			return parts[0] + ":" + type + ":" + parts[1];
		}
		return package + ":" + type + ":" + path;
	}

	public static void ArrayConvert(string package, AssetType type, ref string[] paths)
	{
		if (paths == null)
		{
			return;
		}
		for (int i = 0; i < paths.Length; i++)
		{
			paths[i] = SafeLegacyPathConvert(package, type, paths[i]);
		}
	}

	// The package folders under GameData (the type folders of the empty package are not packages).
	public static string[] GetAssetPackages()
	{
		List<string> packages = new List<string>();
		foreach (string folder in FileIOManager.GetSubDirectories(Game.c_GameDataPath))
		{
			if (!Enum.IsDefined(typeof(AssetType), folder))
			{
				packages.Add(folder);
			}
		}
		return packages.ToArray();
	}

	public static string GetSaveFilesPath()
	{
		return GetTypeFolder(string.Empty, AssetType.GameSave);
	}
}
