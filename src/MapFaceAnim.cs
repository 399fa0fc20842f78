/*
 * Runtime face animations are built from the serialized records (bank, anim, frame) through
 * setVars, and turned back into records by the Data constructors. Each frame shows one texture for
 * its duration, then may blend toward the next frame's texture. MapFaceAnimPlayer advances a timer
 * by Time.deltaTime in Update, then asks its animation to map that timer to a fixed texture or a
 * blend pair with a ratio. It raises a dirty flag only when that state differs; a consumer polls
 * StateHasChanged and clears it with AckStateChange. A player save stores the animation as its
 * full key and looks it up again in the data tree after loading.
 */
using UnityEngine;

[System.Serializable]
public class MapFaceAnim
{
  public MapFaceAnimFrame[] ma_MapFaceAnimFrame;
  public string m_Key = string.Empty;
  /// <summary>
  /// Neither setVars nor MapFaceAnimData fills this, so it stays empty until SetFullKey is called,
  /// and BeforeSave then writes an empty key.
  /// </summary>
  private string m_FullKey = string.Empty;
  public MapFaceAnim()
  {
  }

  public void SetFullKey(string fullKey)
  {
    m_FullKey = fullKey;
  }

  public string GetFullKey()
  {
    return m_FullKey;
  }

  public int GetFrameCount()
  {
    int retour = 0;
    if(ma_MapFaceAnimFrame != null)
      retour = ma_MapFaceAnimFrame.Length;
    return retour;
  }

  /// <summary>
  /// Returns null for any out-of-range rank, including every rank when there are no frames, and for
  /// null entries kept from the data.
  /// </summary>
  public MapFaceAnimFrame GetFrame(int rank)
  {
    int nbFrame = GetFrameCount();
    MapFaceAnimFrame retour = null;
    if(rank >= 0 && rank < nbFrame)
      retour = ma_MapFaceAnimFrame[rank];
    return retour;
  }

  /// <summary>
  /// Null frame records become null frames at the same index; a null or empty frame array leaves
  /// ma_MapFaceAnimFrame as it was.
  /// </summary>
  public void setVars(MapFaceAnimData animData, Level level)
  {
    m_Key = animData.m_Key;
    if(animData.ma_MapFaceAnimFrameData != null)
    {
      int nbFrame = animData.ma_MapFaceAnimFrameData.Length;
      if(nbFrame > 0)
      {
        ma_MapFaceAnimFrame = new MapFaceAnimFrame[nbFrame];
        for(int i = 0; i < nbFrame; i++)
        {
          MapFaceAnimFrameData frameData = animData.ma_MapFaceAnimFrameData[i];
          if(frameData != null)
          {
            ma_MapFaceAnimFrame[i] = new MapFaceAnimFrame();
            ma_MapFaceAnimFrame[i].setVars(frameData, level);
          }
        }
      }
    }
  }

  public void SafeConvert()
  {
    // Drops everything up to and including the first ".ANIM.", e.g. "a.ANIM.walk": index 1, start
    // 7, length 11-6-1=4, giving "walk"; keys without the marker stay unchanged.
    int usefulIndex = m_Key.IndexOf(".ANIM.");
    if(usefulIndex != -1)
      m_Key = m_Key.Substring(usefulIndex + ".ANIM.".Length, m_Key.Length - ".ANIM.".Length - usefulIndex);
  }

  public string GetSubKey()
  {
    return m_Key;
  }

  /// <summary>
  /// Sums duration and blend of each non-null frame, the last frame's blend included: frames (1,
  /// 0.5) and (2, 0) give 3.5.
  /// </summary>
  public float GetLength()
  {
    float retour = 0;
    int nbFrame = GetFrameCount();
    for(int i = 0; i < nbFrame; i++)
    {
      MapFaceAnimFrame frame = GetFrame(i);
      if(frame != null)
      {
        retour += frame.GetDuration();
        retour += frame.GetBlendToNextFrame();
      }
    }
    return retour;
  }

  /// <summary>
  /// A zero or negative total, which includes having no frames, makes the animation infinite, so
  /// only frame 0 is shown.
  /// </summary>
  public bool IsFinite()
  {
    float length = GetLength();
    bool retour = false;
    if(length > 0)
      retour = true;
    return retour;
  }

  /// <summary>
  /// Frames (A: duration 1, blend 0.5) and (B: duration 2): timer 0.8 shows A; 1.2 leaves 0.2 after
  /// A, under 0.5, so A blends to B at ratio 0.4; 1.6 leaves 0.6, past the blend, then 0.1 shows B.
  /// </summary>
  public void AnimPlayerStateUpdate(MapFaceAnimPlayer player)
  {
    bool isFinite = IsFinite();
    MapFaceAnimFrame currentFrame = null;

    int nbFrame = GetFrameCount();
    if(isFinite)
    {
      bool setState = false;
      float timer = player.GetTimer();
      for(int i = 0; i < nbFrame && !setState; i++)
      {
        currentFrame = GetFrame(i);
        if(currentFrame == null)
          continue;
        // The last frame is chosen whatever time remains, so a timer held at the length keeps the
        // final texture and the last frame's blend is never played.
        bool last = (i == nbFrame - 1);
        float duration = currentFrame.GetDuration();
        if(timer <= duration || last)
        {
          player.SetState(currentFrame.GetTextureId());
          setState = true;
        }
        else
        {
          timer -= duration;
          float blendToNext = currentFrame.GetBlendToNextFrame();
          // The timer is above zero here, so a zero blend never enters this branch and the
          // division can't be by zero.
          if(timer < blendToNext)
          {
            float ratio = timer / blendToNext;
            int startTextureId = currentFrame.GetTextureId();
            MapFaceAnimFrame nextFrame = GetFrame(i + 1);
            // A missing next entry blends the current texture with itself.
            int endTextureId = (nextFrame != null) ? nextFrame.GetTextureId() : startTextureId;
            player.SetState_Blending(startTextureId, endTextureId, ratio);
            setState = true;
          }
          else
            timer -= blendToNext;
        }
      }
    }
    else
    {
      // Infinite animations ignore the timer and use frame 0 only.
      currentFrame = GetFrame(0);
      if(nbFrame > 1)
        Debug.Log("Error: infinite Map Face Anim (" + m_Key + ") with more than one frame (" + nbFrame + "), ignoring all but first. Please fix the data.");
      if(currentFrame == null)
        Debug.Log("Error: No frame 0 for anim " + m_Key + ", frameCount is " + nbFrame);
      else
      {
        int textureId = currentFrame.GetTextureId();
        player.SetState(textureId);
      }
    }
  }

}

[System.Serializable]
public class MapFaceAnimBank
{
  public MapFaceAnim[] ma_MapFaceAnim;

  // Constructor
  public MapFaceAnimBank()
  {
  }

  public int GetAnimCount()
  {
    return Utils.StaticArraySafeGetLength(ma_MapFaceAnim);
  }

  public MapFaceAnim GetAnim(int rank)
  {
    int nbAnim = GetAnimCount();
    MapFaceAnim retour = null;
    if(rank >= 0 && rank < nbAnim)
      retour = ma_MapFaceAnim[rank];
    return retour;
  }

  /// <summary>
  /// Null entries stay null; an empty or missing source array leaves ma_MapFaceAnim as it was.
  /// </summary>
  public void setVars(MapFaceAnimBankData animBankData, Level level)
  {
    int arraySize = Utils.StaticArraySafeGetLength(animBankData.ma_MapFaceAnimData);

    //Sets mapFaceAnims
    if(arraySize > 0)
    {
      ma_MapFaceAnim = new MapFaceAnim[arraySize];

      for(int i = 0; i < arraySize; i++)
      {
        MapFaceAnimData animData = animBankData.ma_MapFaceAnimData[i];
        if(animData != null)
        {
          ma_MapFaceAnim[i] = new MapFaceAnim();
          ma_MapFaceAnim[i].setVars(animData, level);
        }
      }
    }
  }

}

[System.Serializable]
public class MapFaceAnimFrame
{
  public int m_TextureId;
  public float m_Duration;
  public float m_BlendToNextFrame;

  public MapFaceAnimFrame()
  {
  }

  public void setVars(MapFaceAnimFrameData frameData, Level level)
  {
    m_TextureId = frameData.m_TextureId;
    m_Duration = frameData.m_Duration;
    m_BlendToNextFrame = frameData.m_BlendToNextFrame;
  }

  public float GetDuration()
  {
    return m_Duration;
  }

  public float GetBlendToNextFrame()
  {
    return m_BlendToNextFrame;
  }

  public int GetTextureId()
  {
    return m_TextureId;
  }

}

public class MapFaceAnimPlayer : ManifestSerializable
{
  //////////
  // Attributes

  // State
  public MapFaceAnim m_CurrentAnim;
  public float m_CurrentTimer;
  /// <summary>
  /// This and m_AnimIsFinite are cached by Play, so later changes to the animation's frames are not
  /// seen until Play is called again.
  /// </summary>
  public float m_CurrentAnimLength;
  public bool m_AnimIsFinite;
  public MapFaceAnimPlayFlag m_AnimPlayFlags;
  /// <summary>
  /// The four blending fields are meaningful only while this is true; otherwise
  /// m_Fixed_CurrentTexture is the shown texture.
  /// </summary>
  public bool m_Blending_Active;
  public int m_Blending_StartTexture;
  public int m_Blending_EndTexture;
  public float m_Blending_Ratio;
  public int m_Fixed_CurrentTexture;

  // Dirty flag
  public bool m_StateHasChanged;

  // Serialization properties
  private string m_AnimKey = "unsetMapAnimKey";

  //////////
  // Messages
  public MapFaceAnimPlayer()
  {
  }

  /// <summary>
  /// For player saves the animation is recorded by full key; no animation saves an empty key, which
  /// AfterLoading skips.
  /// </summary>
  public override void BeforeSave(SaveType saveType)
  {
    if(saveType == SaveType.Player)
    {
      m_AnimKey = string.Empty;
      if(m_CurrentAnim != null)
        m_AnimKey = m_CurrentAnim.GetFullKey();
    }
  }

  /// <summary>
  /// Blend and fixed texture fields are not saved, so they are rebuilt by the next Update.
  /// </summary>
  public override void AfterLoading(SaveType saveType)
  {
    if(saveType == SaveType.Player)
    {
      if(!string.IsNullOrEmpty(m_AnimKey))
        m_CurrentAnim = Game.getDataTree().getMapFaceAnim(m_AnimKey);
    }
  }

  //////////
  // Serialize methods

  public override string[] PlayerSaveMembers_OnNewObject()
  {
    // These names must match fields of this class; the animation reference itself is saved through
    // m_AnimKey.
    return new string[] { "m_AnimKey", "m_CurrentTimer", "m_CurrentAnimLength", "m_AnimIsFinite", "m_AnimPlayFlags" };
  }

  /// <summary>
  /// The timer and cached length are reset only for a non-null animation; a null one stops playback
  /// but still flags a change.
  /// </summary>
  public void Play(MapFaceAnim anim, MapFaceAnimPlayFlag flags)
  {
    m_CurrentAnim = anim;
    m_AnimPlayFlags = flags;
    m_Blending_Active = false;
    if(m_CurrentAnim != null)
    {
      m_CurrentTimer = 0;
      m_AnimIsFinite = m_CurrentAnim.IsFinite();
      m_CurrentAnimLength = m_CurrentAnim.GetLength();
    }
    NotifyStateChange();
  }

  public void Stop()
  {
    m_CurrentAnim = null;
    NotifyStateChange();
  }
  public void Update()
  {
    // Cleared before the animation re-evaluates, so SetState_Blending flags a change on every
    // update that blends.
    m_Blending_Active = false;
    if(m_CurrentAnim != null)
    {
      if(m_AnimIsFinite)
      {
        // The timer moves only for finite animations still below their length; infinite ones keep
        // it unchanged.
        if(m_CurrentTimer < m_CurrentAnimLength)
        {
          m_CurrentTimer += Time.deltaTime;
          if(m_CurrentTimer >= m_CurrentAnimLength)
          {
            // AutoStop wins over Loop; with neither, the timer clamps at the length and the last
            // frame holds. Looping restarts at 0, dropping the overshoot.
            if((m_AnimPlayFlags & MapFaceAnimPlayFlag.FiniteAnim_AutoStop) == MapFaceAnimPlayFlag.FiniteAnim_AutoStop)
              Stop();
            else if((m_AnimPlayFlags & MapFaceAnimPlayFlag.FiniteAnim_Loop) == MapFaceAnimPlayFlag.FiniteAnim_Loop)
              m_CurrentTimer = 0;
            else
              m_CurrentTimer = m_CurrentAnimLength;
          }
        }
      }
      // Checked again because Stop above may have cleared the animation.
      if(m_CurrentAnim != null)
        m_CurrentAnim.AnimPlayerStateUpdate(this);
    }
  }

  /// <summary>
  /// Compares each value with the current state so the dirty flag is raised only on a real change;
  /// the ratio uses exact float equality.
  /// </summary>
  public void SetState_Blending(int startTextureId, int endTextureId, float blendRatio)
  {
    bool change = false;
    if(!m_Blending_Active)
    {
      m_Blending_Active = true;
      change = true;
    }
    if(m_Blending_StartTexture != startTextureId)
    {
      m_Blending_StartTexture = startTextureId;
      change = true;
    }
    if(m_Blending_EndTexture != endTextureId)
    {
      m_Blending_EndTexture = endTextureId;
      change = true;
    }
    if(m_Blending_Ratio != blendRatio)
    {
      m_Blending_Ratio = blendRatio;
      change = true;
    }
    
    if(change)
      NotifyStateChange();
  }

  /// <summary>
  /// Leaving blending counts as a change even when the fixed texture is unchanged.
  /// </summary>
  public void SetState(int textureId)
  {
    bool change = false;
    if(m_Blending_Active)
    {
      m_Blending_Active = false;
      change = true;
    }
    if(m_Fixed_CurrentTexture != textureId)
    {
      m_Fixed_CurrentTexture = textureId;
      change = true;
    }
    
    if(change)
      NotifyStateChange();
  }

  //////////
  // State change methods

  public bool StateHasChanged()
  {
    return m_StateHasChanged;
  }

  public void AckStateChange()
  {
    m_StateHasChanged = false;
  }

  public void NotifyStateChange()
  {
    m_StateHasChanged = true;
  }

  //////////
  // Property accessors

  public bool IsPlaying()
  {
    bool retour = false;
    if(m_CurrentAnim != null)
      retour = true;
    return retour;
  }

  public bool IsBlending()
  {
    return m_Blending_Active;
  }

  public int GetBlendingStartTexture()
  {
    return m_Blending_StartTexture;
  }

  public int GetBlendingEndTexture()
  {
    return m_Blending_EndTexture;
  }

  public float GetBlendingRatio()
  {
    return m_Blending_Ratio;
  }

  public int GetFixedTexture()
  {
    return m_Fixed_CurrentTexture;
  }

  public float GetTimer()
  {
    return m_CurrentTimer;
  }

}

/// <summary>
/// Mirrors MapFaceAnimBank for storage; a bank with no animations leaves ma_MapFaceAnimData null,
/// and null animations stay null entries.
/// </summary>
public class MapFaceAnimBankData
{
  //Constructor
  public MapFaceAnimBankData()
  {
  }
  public MapFaceAnimBankData(MapFaceAnimBank animBank)
  {
    int arraySize = animBank.GetAnimCount();

    if(arraySize > 0)
    {
      ma_MapFaceAnimData = new MapFaceAnimData[arraySize];

      for(int i = 0; i < arraySize; i++)
      {
        MapFaceAnim mapFaceAnim = animBank.GetAnim(i);
        if(mapFaceAnim != null)
          ma_MapFaceAnimData[i] = new MapFaceAnimData(mapFaceAnim);
      }
    }
  }
  //Attributes
  public MapFaceAnimData[] ma_MapFaceAnimData;
}

public class MapFaceAnimData
{
  // Constructor
  public MapFaceAnimData()
  {
  }

  /// <summary>
  /// Copies m_Key but not the full key; no frames leaves the frame array null, and null frames stay
  /// null entries.
  /// </summary>
  public MapFaceAnimData(MapFaceAnim mapFaceAnim)
  {
    m_Key = mapFaceAnim.m_Key;

    int arraySize = mapFaceAnim.GetFrameCount();

    if(arraySize > 0)
    {
      ma_MapFaceAnimFrameData = new MapFaceAnimFrameData[arraySize];

      for(int i = 0; i < arraySize; i++)
      {
        MapFaceAnimFrame mapFrame = mapFaceAnim.GetFrame(i);
        if(mapFrame != null)
          ma_MapFaceAnimFrameData[i] = new MapFaceAnimFrameData(mapFrame);
      }
    }
  }

  public MapFaceAnimFrameData[] ma_MapFaceAnimFrameData;
  public string m_Key = string.Empty;
}

public class MapFaceAnimFrameData
{
  // Constructor
  public MapFaceAnimFrameData()
  {
  }

  /// <summary>
  /// Copies the three frame fields one to one, the inverse of MapFaceAnimFrame.setVars.
  /// </summary>
  public MapFaceAnimFrameData(MapFaceAnimFrame mapFaceAnimFrame)
  {
    m_TextureId = mapFaceAnimFrame.m_TextureId;
    m_Duration = mapFaceAnimFrame.m_Duration;
    m_BlendToNextFrame = mapFaceAnimFrame.m_BlendToNextFrame;
  }

  public int m_TextureId;
  public float m_Duration;
  public float m_BlendToNextFrame;
}
