/*
 * Wraps this object's AudioSource so that playback survives player saves and follows game state.
 * SoundPlay looks up a clip by key in the game data tree, and the play, stop and pause calls
 * record the resulting status and sound key. BeforeSave copies the live sample position, volume,
 * pitch and loop flag into fields. AfterLoading pushes those values back and restarts or re-pauses
 * playback. Each frame, Update copies volume and pitch from a State float when one is set, can
 * stop or pause on mute, and pauses while the game menu is active, resuming afterwards.
 */
using UnityEngine;

// Controls ManifestPlugin's access to Unity3D's AudioSource comp.
[RequireComponent(typeof(LevelObject))]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Manifest/LO Component/AudioSource")]
public class AudioSourceLOComponent : LevelObjectComponent
{
	#region serialization
	private int m_CurrentSample = 0;
	private AudioSourceStatus m_Status = AudioSourceStatus.Stopped;
	private bool m_Loop;

	/// <summary>
	/// Set only when Update paused the source for the menu, so that only that pause is undone later
	/// and BeforeSave does not treat it as a stop.
	/// </summary>
	private bool m_PausedByMenu;
	
	public State m_ReadVolumeInState;
	public int m_ReadVolumeFloatRank;

	public State m_ReadPitchInState;
	public int m_ReadPitchFloatRank;

	public bool m_AutoStopWhenMuted;
	public bool m_AutoPauseWhenMuted;



	private float m_Volume = 1.0f;
	private float m_Pitch = 1.0f;

	private string m_SoundKey = string.Empty;
	#endregion
	
	private AudioSource m_Source;
	
	#region serialization

	public override void BeforeSave(SaveType saveType)
	{
		base.BeforeSave(saveType);

		if (saveType == SaveType.Player)
		{
			var source = GetComponent<AudioSource>();
			if (source)
			{
				// A source that finished on its own is marked Stopped, while explicit and menu
				// pauses keep their status even though isPlaying is false.
				if (m_Status != AudioSourceStatus.Paused && !source.isPlaying && !m_PausedByMenu)
				{
					m_Status = AudioSourceStatus.Stopped;
				}
				m_CurrentSample = source.timeSamples;
				m_Volume = source.volume;
				m_Loop = source.loop;
				m_Pitch = source.pitch;
			}
		}
	}

	public override void AfterLoading(SaveType saveType)
	{
		if (saveType == SaveType.Player)
		{
			var source = GetComponent<AudioSource>();
			if (source)
			{
				source.volume = m_Volume;
				source.pitch = m_Pitch;
				source.timeSamples = m_CurrentSample;
				if (m_Status == AudioSourceStatus.Playing)
				{
					SoundPlay(m_SoundKey, m_Loop, (ulong)m_CurrentSample);
				}
				else if (m_Status == AudioSourceStatus.Paused)
				{
					// SoundPause acts only on a playing source, so a saved pause is restored by
					// playing from the saved sample and then pausing at once.
					SoundPlay(m_SoundKey, m_Loop, (ulong)m_CurrentSample);
					SoundPause();
				}
			}
		}
	}

	public override string [] ComponentDataSaveMembers()
	{
        return new string [] {
			"m_ReadVolumeInState",
			"m_ReadVolumeFloatRank",
			"m_ReadPitchInState",
			"m_ReadPitchFloatRank",
			"m_AutoStopWhenMuted",
			"m_AutoPauseWhenMuted",
        };
	}
	
	public override string [] ComponentPlayerSaveMembers()
	{
		return new string [] {
			"m_Volume",
			"m_Pitch",
			"m_CurrentSample",
			"m_Status",
			"m_Loop",
			"m_SoundKey",
		};
	}
	#endregion

	public AudioSource GetAudioSource()
	{
		if (m_Source == null)
		{
			m_Source = GetComponent<AudioSource>();
		}
		return m_Source;
	}

	public void SoundPlay(string soundKey, bool loop, ulong sample = 0)
	{
		var audioClip = GetAudioClip(soundKey);
		var source = GetAudioSource();
		if (audioClip != null && source != null)
		{
			// Calling again with the clip already playing and sample 0 keeps the current position,
			// and loop is not updated.
			if (source.clip != audioClip || !source.isPlaying || sample != 0)
			{
				source.clip = audioClip;
				source.loop = loop;
				source.Play();
				// The seek is applied after Play, and a sample of 0 means play from the start.
				if (sample != 0)
				{
					source.timeSamples = (int) sample;
				}
			}

			// Status and key change only when both clip and source exist, so a missing clip leaves
			// the previous state.
			m_SoundKey = soundKey;
			m_Status = AudioSourceStatus.Playing;
		}
	}

    private static AudioClip GetAudioClip(string soundKey)
    {
        var audioClip = Game.getDataTree().getAudioClip(soundKey);
        if (audioClip == null && audioClip == null)
		{
            Debug.LogWarning("AudioSourceLOCom could not find sound " + soundKey);
        }
        return audioClip;
    }

	public void SoundStop()
	{
		var source = GetAudioSource();
		if (source)
		{
			source.Stop();
			m_Status = AudioSourceStatus.Stopped;
		}
	}

	public void SoundPause()
	{
		var source = GetAudioSource();
		if (source && source.isPlaying)
		{
			source.Pause();
			m_Status = AudioSourceStatus.Paused;
		}
	}

	void Start ()
	{
	
	}

	void Update()
	{
		var source = GetAudioSource();

		if (m_ReadVolumeInState != null)
		{
			float volume = m_ReadVolumeInState.getFloat(m_ReadVolumeFloatRank);

			// Mute handling runs only on the frame the read volume changes, so a source already at
			// 0 that starts playing later is not stopped.
			if (source && source.volume != volume)
			{
				source.volume = volume;


				if (volume <= 0.0f && source.isPlaying)
				{
					if (m_AutoStopWhenMuted)
					{
						SoundStop();
					}
					else if (m_AutoPauseWhenMuted)
					{
						SoundPause();
					}
				}
			}
		}

		if (m_ReadPitchInState != null)
		{
			float pitch = m_ReadPitchInState.getFloat(m_ReadPitchFloatRank);

			if (source && source.pitch != pitch)
			{
				source.pitch = pitch;
			}
		}
		
		if (Game.getInstance().MenuIsActive())
		{
			if (source.isPlaying)
			{
				source.Pause();
				m_PausedByMenu = true;
			}
		}
		else // menu is not active
		{
			if (m_PausedByMenu)
			{
				m_PausedByMenu = false;
				source.Play();
			}
		}
	}
}
