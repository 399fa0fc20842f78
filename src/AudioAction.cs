/*
 * Plays, loops, pauses or stops sound on an AudioSourceLOComponent when the action validates.
 * GetAudioSourceLOComponent resolves the target, falling back to this object's own LevelObject
 * when the selection gives null. OnValidation then switches on m_ActionType. AfterLoading rewrites
 * a custom sound key that starts with the "SOUND." prefix into the "UPDG.Audio." form.
 */
using UnityEngine;

// Action for playing 3D sounds in a LO's AudioSource comp.
[AddComponentMenu("Manifest/LO Component/Action/Audio Action")]
[RequireComponent(typeof(LevelObject))]
public class AudioAction : Action
{
	public AudioActionType m_ActionType;
	
	public Action_StringSelection    m_SoundKey = new Action_StringSelection();
	public Action_LevelObjectSelection m_AudioSourceLO = new Action_LevelObjectSelection();

	public override string [] ActionDataSaveMembers()
	{
		return new string []
		{
			"m_SoundKey",
			"m_AudioSourceLO",
			"m_ActionType",
        };
	}

	public override void AfterLoading(SaveType saveType)
	{
		if (m_SoundKey.customValue != string.Empty && m_SoundKey.customValue.StartsWith("SOUND."))
		{
			// For example, "SOUND.Door" becomes "UPDG.Audio.Door". Only the custom value is
			// rewritten.
			m_SoundKey.customValue = "UPDG.Audio." + m_SoundKey.customValue.Substring("SOUND.".Length);
		}
	}

	public AudioSourceLOComponent GetAudioSourceLOComponent()
	{
		LevelObject targetLevelObject = m_AudioSourceLO.getValue(this);
		if (targetLevelObject == null)
		{
			// If the selection gives no object, the sound plays on this action's own LevelObject.
			targetLevelObject = GetComponent<LevelObject>();
		}
		AudioSourceLOComponent targetAudioSourceLO = null;
		if (targetLevelObject != null)
		{
			targetAudioSourceLO = targetLevelObject.GetComponent<AudioSourceLOComponent>();
		}
		return targetAudioSourceLO;
	}
	
	public bool UsesSoundKey()
	{
		// Pause and Stop act on whatever is playing and never read m_SoundKey.
		return m_ActionType != AudioActionType.Pause && m_ActionType != AudioActionType.Stop;
	}

	public override void OnValidation(Stimulus _stimulus)
	{
		AudioSourceLOComponent targetAudioSourceLO = GetAudioSourceLOComponent();
		
		if (targetAudioSourceLO != null)
		{
			switch (m_ActionType)
			{
				case AudioActionType.Play:
					// Play and Loop differ only in the loop flag passed to SoundPlay.
					targetAudioSourceLO.SoundPlay(m_SoundKey.getValue(this), false);
					break;
				case AudioActionType.Loop:
					targetAudioSourceLO.SoundPlay(m_SoundKey.getValue(this), true);
					break;
				case AudioActionType.Pause:
					targetAudioSourceLO.SoundPause();
					break;
				case AudioActionType.Stop:
					targetAudioSourceLO.SoundStop();
					break;
			}
		}
		else
		{
			// Without a target component, nothing plays and only this warning is logged.
			Debug.LogWarning("AudioAction has failed because target LO has no AudioSourceLOComponent or target LO is null. AudioAction is "+name);
		}
	}
} 
