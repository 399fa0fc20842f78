/*
 * Describes a game package for serialization: code name, first level file, header localization
 * file, text branch key and a list of language records. Setters fill it field by field. The key
 * getters build localization keys by appending dotted segments to the text branch key, so that key
 * should be set before they are used.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GamePackage : ManifestResourceData
{
	public string m_PackageCodeName = string.Empty;

	public string m_PackageFirstLevelFile = string.Empty;

	public string m_PackageHeaderLocalization = string.Empty;

	public string m_PackageTextBranchKey = string.Empty;

	public List<AvailableLanguage> ma_AvailableLanguage = new List<AvailableLanguage>();

	public override string[] DataSaveMembers()
	{
		// Names the five saved fields, the language list among them; each string must match a
		// field name.
		return new string[5] { "m_PackageCodeName", "m_PackageFirstLevelFile", "m_PackageHeaderLocalization", "m_PackageTextBranchKey", "ma_AvailableLanguage" };
	}

	public void SetCodeName(string codeName)
	{
		m_PackageCodeName = codeName;
	}

	public void SetFirstLevelFile(string filename)
	{
		m_PackageFirstLevelFile = filename;
	}

	public void SetHeaderLocalization(string filename)
	{
		m_PackageHeaderLocalization = filename;
	}

	public void SetPackageTextBranchKey(string key)
	{
		m_PackageTextBranchKey = key;
	}

	/// <summary>
	/// Wraps the pair in a new record and appends it; duplicates are not checked.
	/// </summary>
	public void AddAvailableLanguage(string code, string nativeName)
	{
		AvailableLanguage availableLanguage = new AvailableLanguage();
		availableLanguage.SetCode(code);
		availableLanguage.SetNativeName(nativeName);
		ma_AvailableLanguage.Add(availableLanguage);
	}

	public string GetCodename()
	{
		return m_PackageCodeName;
	}

	public string GetFirstLevelFile()
	{
		return m_PackageFirstLevelFile;
	}

	public string GetHeaderLocalization()
	{
		return m_PackageHeaderLocalization;
	}

	public string GetTextBranchkey()
	{
		return m_PackageTextBranchKey;
	}

	public int GetAvailableLanguageCount()
	{
		return ma_AvailableLanguage.Count;
	}

	public AvailableLanguage GetAvailableLanguage(int rank)
	{
		// A null list or a rank outside 0 to Count-1 yields null rather than throwing.
		if (ma_AvailableLanguage != null && rank >= 0 && rank < ma_AvailableLanguage.Count)
		{
			return ma_AvailableLanguage[rank];
		}
		return null;
	}

	public string GetTitleKey()
	{
		return m_PackageTextBranchKey + ".Title";
	}

	public string GetTitleSpectacularKey()
	{
		// With branch key PACK this gives PACK.Title.Spectacular.
		return GetTitleKey() + ".Spectacular";
	}

	public string GetLevelNameBranchKey()
	{
		return m_PackageTextBranchKey + ".LEVELNAME";
	}

	public string GetLevelNameKey(string levelFileName)
	{
		AssetPath assetPath = new AssetPath(levelFileName);
		// With branch key PACK this gives PACK.LEVELNAME, a dot, then the asset name that
		// AssetPath takes from the file name.
		return GetLevelNameBranchKey() + "." + assetPath.m_AssetName;
	}
}
