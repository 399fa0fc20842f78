/*
 * Sound loading requests wait in a static queue shared by every instance: PushLoadingRequest adds
 * them, and each Update hands at most one to Game, oldest first, when Game reports a free async
 * loading token. m_LocalMaximumLoadingRequests records the largest queue length since the queue
 * was last empty. The class also plays 2D one-shot clips by key, stops every
 * AudioSourceLOComponent in the scene, and adds AudioSource components to level objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    static List<SoundLoadingRequest>	m_LoadingRequests = new List<SoundLoadingRequest>();
    static List<AudioSource> m_ManagedAudioSources  = new List<AudioSource>();
    static int m_LocalMaximumLoadingRequests = 0;

    void Start()
    {
    }

    void Update()
    {
        UpdateLoading();
    }

    static public void PushLoadingRequest(string file, string key, bool is3d, bool isStream)
    {
        // The peak resets only when a push lands on an empty queue. For example, push 3 requests,
        // let all 3 drain, then push 1, and the peak becomes 1. If one request were still waiting,
        // the peak would stay at 3.
        if (m_LoadingRequests.Count == 0)
            m_LocalMaximumLoadingRequests = 0;
        SoundLoadingRequest o = new SoundLoadingRequest(file, key, is3d, isStream);
        m_LoadingRequests.Add(o);
        if (m_LocalMaximumLoadingRequests < m_LoadingRequests.Count)
            m_LocalMaximumLoadingRequests = m_LoadingRequests.Count;
    }

    static public void StopAllSounds()
    {
        AudioSourceLOComponent[] sounds = FindObjectsOfType(typeof(AudioSourceLOComponent)) as AudioSourceLOComponent[];
        foreach (AudioSourceLOComponent sound in sounds)
        {
            sound.SoundStop();
        }
    }
    
    static public int GetLocalMaximumLoadingRequestCount()
    {
        return m_LocalMaximumLoadingRequests;
    }

    static public int GetLoadingRequestCount()
    {
        return m_LoadingRequests.Count;
    }

    public void UpdateLoading()
    {
        if (m_LoadingRequests.Count > 0)
        {
            // If no token is free, the head request stays queued and is retried on the next
            // Update. It is removed only after it has been handed to AsyncSoundLoad.
            if (Game.getInstance().AsyncLoadingTokenAvailable())
            {
                SoundLoadingRequest o = m_LoadingRequests[0];
                Game.getInstance().AsyncSoundLoad(o);
                m_LoadingRequests.RemoveAt(0);
            }
        }
    }
    static public bool HasLoadingRequests()
    {
        return (m_LoadingRequests.Count > 0);
    }

    static public void Play2D(string key)
    {
        AudioClip clip = Game.getDataTree().getAudioClip(key);
        // A null or destroyed clip tests false, so an unknown key plays nothing and gives no
        // warning.
        if (clip) 
            Game.getInstance().PlayOneShot(clip, 1.0f); 
    }

    /// <summary>
    /// Creates an AudioSource and attaches it to the given levelObject.
    /// </summary>
    /// <param name="lo">LevelObject that shall own the AudioSource.</param>
	static public AudioSource CreateAudioSource(LevelObject lo)
	{
		AudioSource source = null;

		// check ...
		if (lo != null)
		{
			// try to found an existing AudioSource component for the object
			source = lo.GetComponent<AudioSource>() as AudioSource;	
			
			// if no sound component ...
			if (source == null)
			{
				//... create one:
				source = lo.gameObject.AddComponent<AudioSource>();
				// Only components created here go into m_ManagedAudioSources. An AudioSource the
				// object already had is returned but is not added to the list.
				m_ManagedAudioSources.Add(source);
			}
			else 
			{
				Debug.LogWarning("SoundManager.CreateAudioSource LevelObject already has an AudioSource, only one is handled per LO");
			}
		}
		
		return source;
	}

}
