// Stand-in for the Unity engine: AudioClip and AudioSource, data holders that play nothing. Written from the calls in src/.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;

		public bool loop;

		public float pitch = 1f;

		public float volume = 1f;

		public int timeSamples;

		bool m_Playing;

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		public void Play()
		{
			m_Playing = clip != null;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		public void Stop()
		{
			m_Playing = false;
			timeSamples = 0;
		}

		// Nothing is heard: the host's log shows the clip, "[Sound] name".
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			// volumeScale is ignored, unlike Unity.
			Host.WriteLog("Sound", clip == null ? null : clip.name);
		}
	}
}
