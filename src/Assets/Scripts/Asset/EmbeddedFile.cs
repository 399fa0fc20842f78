/*
 * A serializable record pairing an asset package and name with a file's raw bytes.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class EmbeddedFile
{
#pragma warning disable 0414
    public string m_AssetPackage;
    public string m_AssetName;
#pragma warning restore 0414

    public byte[] m_Data;
}
