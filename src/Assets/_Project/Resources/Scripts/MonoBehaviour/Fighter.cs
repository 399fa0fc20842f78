/*
 * Tracks a hit-point pool for a level object and reacts to damage. Awake registers it with Game
 * and OnDestroy unregisters it. Hit lowers HP and calls OnHit, which copies HP into an optional
 * parameter state and fires an optional trigger. When HP reaches zero, OnDefeat refills it to
 * GetMaxHP. Subclasses add saved member names through the two Enemy list methods.
 */
using UnityEngine;

public class Fighter : LevelObjectComponent 
{
	public Trigger m_OnHitTrigger                   = null;
	public State   m_OnHitFillParamsState           = null;
	public int 	   m_OnHitFillParamsState_IntRankForHP = -1;
	public int 	   m_OnHitFillParamsState_FloatRankForHP = -1;
	
	// Override these methods
	public virtual bool Massage_VulnerabilityGet () { return false; }
	public virtual float Massage_VulnerabilityRadiusGet () { return 0.0f; }
	
	protected float m_HP = 10.0f;
	
	virtual public float 	GetMaxHP() 			{ return 10.0f;}
	virtual public float 	ForbiddenRadiusGet()	{ return -1.0f; }
	
	virtual public void FighterAwake()
	{
	}
	
	public void Awake()
	{
		Game.AddFighter(this);
	
		FighterAwake();
	}
		
	public void OnDestroy()
	{
		Game.RemoveFighter(this);
	}
	
	virtual public void Hit(float damage)
	{
		// Damage is ignored once HP is not positive. Example: HP 10 and Hit(12) gives -2, OnHit
		// reports -2, then HP is clamped to 0 and OnDefeat restores 10.
		if(m_HP > 0)
		{
			m_HP -= damage;
			
			OnHit();
			
			if(m_HP <= 0)
			{
				m_HP = 0;
				
				OnDefeat();
			}
		}
	}

	public float GetHP()
	{
		return m_HP;
	}
	
	virtual public void Eject(Vector3 direction, float strength)
	{
	}
	
	virtual public void OnHit () 
	{
		if(m_OnHitFillParamsState)
		{
			// A rank of -1 skips writing that parameter.
			if(m_OnHitFillParamsState_IntRankForHP != -1)
			{
				m_OnHitFillParamsState.setInt(m_OnHitFillParamsState_IntRankForHP, (int) m_HP);
			}
			
			if(m_OnHitFillParamsState_FloatRankForHP != -1)
			{
				m_OnHitFillParamsState.setFloat(m_OnHitFillParamsState_FloatRankForHP, m_HP);
			}
		}
		
		if(m_OnHitTrigger != null)
		{
			// The stimulus carries the parameter state, which may be null.
			Stimulus stimulus = new Stimulus(m_OnHitFillParamsState);
			m_OnHitTrigger.ValidateActions(stimulus);
		}
	}
	
	virtual public void OnDefeat ()
	{
		m_HP = GetMaxHP();
	}
	
	override public string[] ComponentDataSaveMembers()
	{
		return Utils.ArrayConcat(
		new string[]{"m_OnHitTrigger" , "m_OnHitFillParamsState", "m_OnHitFillParamsState_IntRankForHP" , "m_OnHitFillParamsState_FloatRankForHP"}, EnemyDataSaveMembers());
	}
	
	override public string[] PlayerSaveMembers()
	{
		return Utils.ArrayConcat(new string[]{"m_HP"}, EnemyPlayerSaveMembers());
	}
	
	virtual public string[] EnemyDataSaveMembers()
	{
		return null;
	}
	
	virtual public string[] EnemyPlayerSaveMembers()
	{
		return null;
	}
}
