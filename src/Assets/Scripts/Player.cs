/*
 * Base player component: public entry points update the alive or cutscene state and then call a
 * virtual On hook that subclasses override, whose defaults do nothing, return null or return
 * false. Position, facing and teleport act directly on the object's transform.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	public bool m_CutsceneIsPlaying;
	public GameObject m_Camera;
	public Player()
	{
	}
			
	// API
	public void Die ()
	{
		m_IsAlive = false;
		// Recorded before OnDeath so the hook can already read GetDeathTime.
		m_DeathTime = Time.time;
		OnDeath();
	}
	
	public void ResetCurrentGameData()
	{
		OnResetCurrentGameData();
	}
	
	// API
	public virtual void OnResetCurrentGameData()
	{
	}
	
	public bool IsAlive()
	{
		return m_IsAlive;
	}
	
	public float GetDeathTime()
	{
		return m_DeathTime;
	}
	
	// API
	public void Revive()
	{
		m_IsAlive = true;
		OnRevive();
	}
	
	// API
	public virtual void OnRevive()
	{
	
	}
	
	public virtual void OnDeath()
	{
	
	}
	
	
	public void BeforeUnload()
	{
		OnBeforeUnload();
	}
	
	public void AfterLevelLoading(AfterLevelLoadingCallback callbackType)
	{
		OnAfterLevelLoading(callbackType);
	}
	
	public void Init()
	{
		OnInit();
	}
	
	public virtual void OnBeforeUnload()
	{
	
	}
	
	public virtual void OnAfterLevelLoading(AfterLevelLoadingCallback callbackType)
	{
	
	}
	
	public virtual void OnInit()
	{
		
	}
	
	
	/// <summary>
	/// The flag makes repeated starts or ends run the hooks once per change; it is set after the
	/// hook, so the hook still sees the previous state.
	/// </summary>
	public void StartCutscene(bool firstPersonCutscene)
	{
		if ( !m_CutsceneIsPlaying)
		{
			OnCutsceneStart(firstPersonCutscene);
			m_CutsceneIsPlaying = true;
		}
	}

	public void EndCutscene(bool firstPersonCutscene)
	{
		if (m_CutsceneIsPlaying)
		{
			OnCutsceneEnd(firstPersonCutscene);
			m_CutsceneIsPlaying = false;
		}
	}
	
	public bool CutsceneIsPlaying()
	{
		return m_CutsceneIsPlaying;
	}

	public virtual void OnCheckpointSet(CheckpointType type)
	{
	}
	
	public virtual void OnCutsceneStart(bool firstPersonCutscene)
	{
	}

	public virtual void OnCutsceneEnd(bool firstPersonCutscene)
	{
	}
	
	/// <summary>
	/// Save content defaults to none, and AvailableForSaveLoad is false unless a subclass overrides
	/// it.
	/// </summary>
	public virtual ManifestSerializable GetContent()
	{
		return null;
	}

	public virtual bool SetContent(ManifestData data)
	{
		return false;
	}

    public virtual bool AvailableForSaveLoad()
    {
        return false;
    }
	
	public virtual Vector3 getPosition()
	{
        return transform.position;
	}

	public virtual Vector3 getSight()
	{
        return transform.forward;
	}
	
	public virtual GameObject GetCamera()
	{
		return m_Camera;
	}
	
	public virtual void teleport(Vector3 position, Quaternion rotation)
	{
        transform.position = position;
        transform.rotation = rotation;
	}
	
	
    protected float m_DeathTime;
    protected bool m_IsAlive = true;

}
