/*
 * Bundles the values for loading one sound: its file, a key, and whether it is 3D or streamed.
 */
using UnityEngine;


public class SoundLoadingRequest
{
	public string m_AudioFile = string.Empty;
	public string m_Key = string.Empty;
	
	public bool m_Is3d;
	public bool m_IsStream;
	
	public SoundLoadingRequest(string file, string key, bool is3d, bool isStream)
	{
		m_AudioFile = file;
		m_Key = key;
		m_Is3d = is3d;
		m_IsStream = isStream;
	}
}
