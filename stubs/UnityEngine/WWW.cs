// Stand-in for the Unity engine: WWW for file:// URLs, read at once. Written from the calls in src/.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW
	{
		readonly string m_Path;

		readonly byte[] m_Bytes;

		public WWW(string url)
		{
			m_Path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
			m_Bytes = File.Exists(m_Path) ? File.ReadAllBytes(m_Path) : new byte[0];
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(m_Bytes); }
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileName(m_Path);
			return clip;
		}

		// Takes the size from a PNG header; the pixels are not decoded.
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_Bytes.Length >= 24 && m_Bytes[1] == 'P' && m_Bytes[2] == 'N' && m_Bytes[3] == 'G')
			{
				tex.Resize(ReadBigEndian(16), ReadBigEndian(20));
			}
		}

		int ReadBigEndian(int offset)
		{
			return (m_Bytes[offset] << 24) | (m_Bytes[offset + 1] << 16) | (m_Bytes[offset + 2] << 8) | m_Bytes[offset + 3];
		}
	}
}
