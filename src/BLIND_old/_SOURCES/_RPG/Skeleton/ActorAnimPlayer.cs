using System;
using UnityEngine;

// Plays the anims of one layer of an AnimatedActor.
// The global layer is applied fully; another layer (Arms) is mixed in with a weight
// that ramps up to its max while an anim plays and back down to 0 after a blended stop.
// Saved by name in the actor's player save (ma_AnimPlayer), the anim by its DataTree key.
public class ActorAnimPlayer : ManifestSerializable
{
	// Params --------------------------------------
	// Cross-fade time from the layer's current pose to a new anim (not in the data).
	private const float c_BlendDuration = 0.25f;
	// Time for a layer weight to go from 0 to its max, or back.
	private const float c_LayerRampDuration = 0.25f;

	// Saved ---------------------------------------
	private AnimLayer m_Layer = AnimLayer.Global;
	private bool mb_IsGlobalLayer = true;
	private float m_LayerMaxCoeff = 1.0f;
	private float m_LayerCoeff = 1.0f;

	private string m_AnimKey = string.Empty;
	private AnimFlag m_Flags = AnimFlag.None;
	private AnimStatus m_Status = AnimStatus.Stopped;
	private float m_Timer = 0.0f;
	private float m_Pitch = 1.0f;

	private string m_QueuedAnimKey = string.Empty;
	private AnimFlag m_QueuedFlags = AnimFlag.None;

	// Runtime -------------------------------------
	[NonSerialized]
	private Anim m_Anim = null;
	[NonSerialized]
	private Anim m_QueuedAnim = null;

	// Output pose; it may be an Anim's own pose, never change it.
	[NonSerialized]
	private Pose m_LayerPose = null;

	[NonSerialized]
	private Pose m_BlendStartPose = null;
	[NonSerialized]
	private float m_BlendTimer = 0.0f;

	public ActorAnimPlayer()
	: base()
	{
	}

	// Layer ---------------------------------------

	public void InitGlobalLayer()
	{
		m_Layer = AnimLayer.Global;
		mb_IsGlobalLayer = true;
		m_LayerMaxCoeff = 1.0f;
		m_LayerCoeff = 1.0f;
	}

	public void InitLayer(AnimLayer layer, float maxCoeff)
	{
		m_Layer = layer;
		mb_IsGlobalLayer = false;
		m_LayerMaxCoeff = maxCoeff;
		m_LayerCoeff = 0.0f;
	}

	public AnimLayer GetLayer()
	{
		return m_Layer;
	}

	public float GetLayerCoeff()
	{
		return m_LayerCoeff;
	}

	public float GetLayerMaxCoeff()
	{
		return m_LayerMaxCoeff;
	}

	// The global layer stays active while it holds a pose, even when stopped.
	public bool IsLayerActive()
	{
		return (m_LayerPose != null) && (mb_IsGlobalLayer || m_LayerCoeff > 0.0f);
	}

	public Pose GetLayerPose()
	{
		return m_LayerPose;
	}

	// Anim ----------------------------------------

	public bool AnimIsStopped()
	{
		return m_Status == AnimStatus.Stopped;
	}

	public Anim AnimCurrentGet()
	{
		Anim anim = null;
		if (!AnimIsStopped())
		{
			anim = m_Anim;
		}
		return anim;
	}

	public float AnimPitchGet()
	{
		return m_Pitch;
	}

	public void AnimPitchSet(float pitch)
	{
		m_Pitch = pitch;
	}

	public void AnimPlay(Anim anim, AnimFlag flags)
	{
		if (anim == null)
		{
			Debug.LogWarning("ActorAnimPlayer.AnimPlay called without an anim on layer " + m_Layer);
			return;
		}

		bool isPlaying = (m_Anim != null) && !AnimIsStopped();

		if (isPlaying && HasFlag(flags, AnimFlag.Queue))
		{
			m_QueuedAnim = anim;
			m_QueuedFlags = flags & ~AnimFlag.Queue;
		}
		else if (isPlaying && (anim == m_Anim) && !HasFlag(flags, AnimFlag.ForceRestart))
		{
			// Re-asserted: keep the timer.
			m_Flags = flags & ~AnimFlag.Queue;
			m_Status = HasFlag(m_Flags, AnimFlag.Loop) ? AnimStatus.Looping : AnimStatus.Playing;
		}
		else
		{
			StartAnim(anim, flags);
		}
	}

	// Idempotent: may be called every frame.
	public void AnimStop(bool blend)
	{
		m_Status = AnimStatus.Stopped;
		m_QueuedAnim = null;
		if (!mb_IsGlobalLayer && !blend)
		{
			m_LayerCoeff = 0.0f;
		}
	}

	public void AnimStopAndClearPose()
	{
		m_Status = AnimStatus.Stopped;
		m_Anim = null;
		m_QueuedAnim = null;
		m_LayerPose = null;
		m_BlendStartPose = null;
		m_Timer = 0.0f;
		if (!mb_IsGlobalLayer)
		{
			m_LayerCoeff = 0.0f;
		}
	}

	public void Update()
	{
		float deltaTime = Time.deltaTime;

		// Timer
		if (m_Anim != null && !AnimIsStopped())
		{
			m_Timer += deltaTime * m_Pitch;
			if (m_Timer < 0.0f)
			{
				m_Timer = 0.0f;
			}

			float duration = m_Anim.getDuration();
			if (m_Timer >= duration)
			{
				if (m_QueuedAnim != null)
				{
					StartAnim(m_QueuedAnim, m_QueuedFlags);
				}
				else if (HasFlag(m_Flags, AnimFlag.Loop) && duration > 0.0f)
				{
					m_Timer = m_Timer % duration;
				}
				else
				{
					m_Timer = duration;
					if (HasFlag(m_Flags, AnimFlag.StopAtEnd))
					{
						AnimStop(true);
					}
				}
			}
		}

		// Layer weight
		if (!mb_IsGlobalLayer)
		{
			float targetCoeff = AnimIsStopped() ? 0.0f : m_LayerMaxCoeff;
			float rampSpeed = m_LayerMaxCoeff / c_LayerRampDuration;
			m_LayerCoeff = Mathf.MoveTowards(m_LayerCoeff, targetCoeff, rampSpeed * deltaTime);
		}

		// Pose
		if (m_Anim != null)
		{
			Pose pose = ComputeAnimPose(m_Anim, m_Timer);
			if (pose != null && m_BlendStartPose != null)
			{
				m_BlendTimer += deltaTime;
				float blendRatio = m_BlendTimer / c_BlendDuration;
				if (blendRatio >= 1.0f)
				{
					m_BlendStartPose = null;
				}
				else
				{
					pose = Anim.blendPose(m_BlendStartPose, pose, blendRatio);
				}
			}

			if (pose != null)
			{
				m_LayerPose = pose;
			}
		}
	}

	private void StartAnim(Anim anim, AnimFlag flags)
	{
		bool noBlend = HasFlag(flags, AnimFlag.NoBlend);

		// Cross-fade from what the layer shows now.
		m_BlendStartPose = null;
		m_BlendTimer = 0.0f;
		if (!noBlend && IsLayerActive())
		{
			m_BlendStartPose = m_LayerPose;
		}

		if (noBlend && !mb_IsGlobalLayer)
		{
			m_LayerCoeff = m_LayerMaxCoeff;
		}

		m_Anim = anim;
		m_AnimKey = anim.getKey();
		m_Flags = flags & ~AnimFlag.Queue;
		m_Timer = 0.0f;
		m_Status = HasFlag(m_Flags, AnimFlag.Loop) ? AnimStatus.Looping : AnimStatus.Playing;

		m_QueuedAnim = null;
	}

	// Anim.getComputedPose gives null at the end of the anim and for a zero length anim: hold the last pose.
	private static Pose ComputeAnimPose(Anim anim, float timer)
	{
		Pose pose = null;
		if (timer < anim.getDuration())
		{
			pose = anim.getComputedPose(timer);
		}

		if (pose == null)
		{
			pose = GetAnimEndPose(anim);
		}
		return pose;
	}

	private static Pose GetAnimEndPose(Anim anim)
	{
		Pose pose = null;
		for (int i = anim.getStepCount() - 1; (i >= 0) && (pose == null); --i)
		{
			AnimStep step = anim.a_AnimStep[i];
			if (step != null)
			{
				pose = step.pose;
			}
		}

		if (pose == null)
		{
			pose = anim.getInitPose();
		}
		return pose;
	}

	private static bool HasFlag(AnimFlag flags, AnimFlag flag)
	{
		return (flags & flag) != 0;
	}

	// Save ----------------------------------------

	public override string[] PlayerSaveMembers_OnNewObject()
	{
		return new string[] {
			"m_Layer",
			"mb_IsGlobalLayer",
			"m_LayerMaxCoeff",
			"m_LayerCoeff",
			"m_AnimKey",
			"m_Flags",
			"m_Status",
			"m_Timer",
			"m_Pitch",
			"m_QueuedAnimKey",
			"m_QueuedFlags"};
	}

	public override void BeforeSave(SaveType saveType)
	{
		m_AnimKey = string.Empty;
		if (m_Anim != null)
		{
			m_AnimKey = m_Anim.getKey();
		}

		m_QueuedAnimKey = string.Empty;
		if (m_QueuedAnim != null)
		{
			m_QueuedAnimKey = m_QueuedAnim.getKey();
		}
	}

	public override void AfterLoading(SaveType saveType)
	{
		m_Anim = FindAnim(m_AnimKey);
		m_QueuedAnim = null;
		m_LayerPose = null;
		m_BlendStartPose = null;
		m_BlendTimer = 0.0f;

		if (m_Anim == null)
		{
			m_AnimKey = string.Empty;
			m_Status = AnimStatus.Stopped;
			m_Timer = 0.0f;
			m_QueuedAnimKey = string.Empty;
			if (!mb_IsGlobalLayer)
			{
				m_LayerCoeff = 0.0f;
			}
		}
		else
		{
			if (!AnimIsStopped())
			{
				m_QueuedAnim = FindAnim(m_QueuedAnimKey);
			}
			m_LayerPose = ComputeAnimPose(m_Anim, m_Timer);
		}
	}

	private static Anim FindAnim(string key)
	{
		Anim anim = null;
		if (key != null && key != string.Empty)
		{
			DataTree dataTree = Game.getDataTree();
			if (dataTree != null)
			{
				anim = dataTree.getAnim(key);
			}
		}
		return anim;
	}
}
