///////////////////////////////////////////////////////////////////////////////////////////
/// 
///  MapImportLog.cs
///
///////////////////////////////////////////////////////////////////////////////////////////

using System;
using UnityEngine;


/// <summary>
/// Holds one imported map's file name, date text, a symmetry-modifier vector, a normal-flip flag
/// and an integer tag, with defaults when built without arguments. DataSaveMembers passes the field
/// names to the ManifestResourceData base. AfterLoading rewrites the stored file name through
/// AssetPath.SafeLegacyPathConvert.
/// </summary>
public class MapImportLog : ManifestResourceData
{
    public string m_MapFileName = String.Empty;
    public string m_Date = String.Empty;
    public Vector3 m_SymetryModifier = Vector3.one;
    public bool m_FlipNormals = false;
    public int m_Tag = 0;

    public MapImportLog()
    {

    }

    public MapImportLog(string fileName, string date, Vector3 symetryModifier, bool flipNormals, int tag)
    {
        this.m_MapFileName = fileName;
        this.m_Date = date;
        this.m_SymetryModifier = symetryModifier;
        this.m_FlipNormals = flipNormals;
        this.m_Tag = tag;
    }

    /// <summary>
    /// The strings are field names, so they must match the declarations above exactly; a renamed
    /// field must also be renamed here.
    /// </summary>
    public override string[] DataSaveMembers()
    {
        return new string[]
        {
            "m_MapFileName",
            "m_Date",
            "m_SymetryModifier",
            "m_FlipNormals",
            "m_Tag"
        };
    }
    public override void AfterLoading()
    {
        // The converted path overwrites the name that was read in, so only the converted form is
        // kept.
        this.m_MapFileName = AssetPath.SafeLegacyPathConvert("UPDG",AssetType.Map, m_MapFileName);
    }
    public string GetMapFileName()
    {
        return this.m_MapFileName;
    }

    public string GetDate()
    {
        return this.m_Date;
    }

    public int GetTag()
    {
        return this.m_Tag;
    }

    public Vector3 GetSymetryModifier()
    {
        return this.m_SymetryModifier;
    }

    public bool GetFlipNormals()
    {
        return this.m_FlipNormals;
    }

    public override string ToString() {
        // Joins name and date with " on ", giving text like "a.map on today".
        return m_MapFileName + " on " + m_Date;
    }

    public void SetDate(string newDate)
    {
        this.m_Date = newDate;
    }
}
