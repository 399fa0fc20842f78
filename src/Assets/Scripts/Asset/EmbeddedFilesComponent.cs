/*
 * A Unity component holding an array of embedded file records.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class EmbeddedFilesComponent : MonoBehaviour
{
    public EmbeddedFile[] m_Files;
}
