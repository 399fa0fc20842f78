/*
 * Holds per-bone patch settings, an optional occurrence key and an optional alternate texture
 * atlas key, copied from a BonePatchData, plus a name shown for debugging.
 */
using UnityEngine;
using System;

[Serializable]
public class BonePatch
{
    public bool m_UseOccurenceKey = false;
    public bool m_UseAltTextureAtlas = false;
        
    public string m_OccurenceKey = string.Empty;
    public string m_AltTextureAtlasKey= string.Empty;

    public string m_dbg_ReadOnly_BoneName = "Please Refresh Skeleton Patch";

    public BonePatch()
    {
    }

    /// <summary>
    /// Copies the four settings but leaves the debug name untouched.
    /// </summary>
    public void setVars(BonePatchData bonePatchData)
    {
        m_UseOccurenceKey = bonePatchData.m_UseOccurenceKey;
        m_OccurenceKey = bonePatchData.m_OccurenceKey;
        m_UseAltTextureAtlas = bonePatchData.m_UseAltTextureAtlas;
        m_AltTextureAtlasKey = bonePatchData.m_AltTextureAtlasKey;
    }

    public void SetDebugDisplayName(string displayName)
    {
        m_dbg_ReadOnly_BoneName = displayName;
    }

    public bool usesAltTextureAtlas()
    {
        return m_UseAltTextureAtlas;
    }

    /// <summary>
    /// Returns the key whether or not usesAltTextureAtlas is true.
    /// </summary>
    public string getAltTextureAtlasKey()
    {
        return m_AltTextureAtlasKey;
    }
}
