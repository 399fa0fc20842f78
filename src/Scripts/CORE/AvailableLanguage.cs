/*
 * Stores one language as a code plus its name in that language, as a serializable manifest record.
 */
using System;

[Serializable]
public class AvailableLanguage : ManifestResourceData
{
	public string m_Code = string.Empty;

	public string m_NativeName = string.Empty;

	public override string[] DataSaveMembers()
	{
		// These strings must match the field names exactly.
		return new string[2] { "m_Code", "m_NativeName" };
	}

	public void SetCode(string code)
	{
		m_Code = code;
	}

	public void SetNativeName(string nativeName)
	{
		m_NativeName = nativeName;
	}

	public string GetCode()
	{
		return m_Code;
	}

	public string GetNativeName()
	{
		return m_NativeName;
	}
}
