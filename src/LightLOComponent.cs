/*
 * Turns a Unity Light on or off on each physics step from the game's lights setting and an
 * optional daily activity window. It also eases the intensity toward zero or fullIntensity
 * depending on the power received from a PowerDevice. The Light's own properties are copied into
 * private fields by BeforeSave, saved through ComponentDataSaveMembers, and written back to the
 * Light by AfterLoading. While the debug flag is set, a template overwrites the activity window on
 * every step.
 */
using UnityEngine;

/// <summary>
/// Component used to handle lights
/// </summary>
[AddComponentMenu("Manifest/LO Component/Light")]
[RequireComponent(typeof(Light))]
[RequireComponent(typeof(LevelObject))]
public class LightLOComponent : LevelObjectComponent 
{
	public PowerDevice powerDevice;
	/// <summary>
	/// The received power must be greater than this value, not merely equal to it, for the light to
	/// move toward fullIntensity.
	/// </summary>
	public float minPower = 80f;
	public float fullIntensity = 1f;
	
	public bool isEditorLight = false;
	
	public bool useActivityTimeSlot = false;
	/// <summary>
	/// Hours on the world clock; a start later than the end means the window wraps past midnight.
	/// </summary>
	public float activityStartTime = 21f;
	public float activityEndTime = 6f;
	
	public bool m_Dbg_SetTemplate = false;
	public DbgTimeSlotTemplate m_Dbg_TimeSlotTemplate;
	
	/// <summary>
	/// These mirror the Light's settings; BeforeSave is the only method that fills them and
	/// AfterLoading the only one that applies them.
	/// </summary>
	private LightType type;
	private Color color;
	private float intensity;
	private LightShadows shadows;
	private float shadowStrength;
	private float shadowBias;
	private float shadowSoftness;
	private float shadowSoftnessFade;
	private float range;
	private float spotAngle;
	private LightRenderMode renderMode;	
	private int cullingMask;
	
	private Light m_Light;
		
	public override void BeforeSave(SaveType saveType)
	{
		base.BeforeSave(saveType);
		
		Light light = this.GetComponent<Light>();

		if(light)
		{
			this.type = light.type;
			this.color = light.color;
			this.intensity = light.intensity;
			this.shadows = light.shadows;
			this.shadowStrength = light.shadowStrength;
			this.shadowBias = light.shadowBias;
			this.shadowSoftness = light.shadowSoftness;
			this.shadowSoftnessFade = light.shadowSoftnessFade;
			this.range = light.range;
			this.spotAngle = light.spotAngle;
			this.renderMode = light.renderMode;
			this.cullingMask = light.cullingMask;
		}
	}
	
	public override void AfterLoading(SaveType saveType)
	{
		Light light = this.GetComponent<Light>();
		
		if(light)
		{
			light.type = this.type;
			light.color = this.color;
			light.intensity = this.intensity;
			light.shadows = this.shadows;
			light.shadowStrength = this.shadowStrength;
			light.shadowBias = this.shadowBias;
			light.shadowSoftness = this.shadowSoftness;
			light.shadowSoftnessFade = this.shadowSoftnessFade;
			light.range = this.range;
			light.spotAngle = this.spotAngle;
			light.renderMode = this.renderMode;
			light.cullingMask = this.cullingMask;
		}
	}
	
	override public string[] ComponentDataSaveMembers()
	{
		return new string[]{"type", "color", "intensity", "shadows", "shadowStrength", "shadowBias", "shadowSoftness", 
			"shadowSoftnessFade", "range", "spotAngle", "renderMode", "cullingMask", "powerDevice", "minPower", "fullIntensity", "isEditorLight", "useActivityTimeSlot", "activityStartTime", "activityEndTime"};
	}

	public void FixedUpdate()
	{		
		if(m_Light == null)
		{
			m_Light = this.GetComponent<Light>();
		}
		
		// While the flag is set, the chosen template overwrites the window on every step, so
		// inspector edits to the times do not last.
		if(m_Dbg_SetTemplate)
		{
			switch(m_Dbg_TimeSlotTemplate)
			{
			case DbgTimeSlotTemplate._22To6:
				useActivityTimeSlot = true;
				activityStartTime = 22f;
				activityEndTime = 6f;
				break;
			case DbgTimeSlotTemplate._6To22:
				useActivityTimeSlot = true;
				activityStartTime = 6f;
				activityEndTime = 22f;
				break;
			}
		}
		
		if(m_Light)
		{
			bool beforeEnabled = m_Light.enabled;
			bool newEnabled = ShouldBeEnabled();
			if(beforeEnabled != newEnabled)
				{
					m_Light.enabled = newEnabled;
				}

			// Intensity is adjusted only if the light was enabled at the start of this step.
			if(powerDevice != null && beforeEnabled)
			{
				float finalIntensity = 0f;
				float inputPower = powerDevice.getReceivedPower();
				if(inputPower > minPower)
				{
					finalIntensity = fullIntensity;
				}
				
				// Moves a fraction fixedDeltaTime of the gap on each step: with 0.02 s steps going
				// from 0 toward 1, the intensity becomes 0.02, then about 0.04, and keeps
				// approaching the target instead of jumping to it.
				m_Light.intensity = Mathf.Lerp(base.light.intensity, finalIntensity, Time.fixedDeltaTime);
			}
			
		}
	}
	bool IsInActivityTime()
	{
		bool result = false;
		if(useActivityTimeSlot)
		{
			float currentClock = Game.getInstance().GetWorldClock();
			
			// For a wrapping window with start 21 and end 6, a clock of 23 or 3 is active and a
			// clock of 12 is not.
			if(activityEndTime < activityStartTime)
			{
				result = (currentClock < activityEndTime || currentClock >= activityStartTime);
			}
			else
			{
				// The start is inclusive and the end exclusive, so equal start and end times give
				// a window that is never active.
				result = (currentClock >= activityStartTime && currentClock < activityEndTime);
			}
		}
		
		return result;
	}
	
	bool ShouldBeEnabled()
	{
		LightsSetting setting = Game.getInstance().GetLightsSetting();
		// Editor lights are on only under the Editor setting and other lights only under the Game
		// setting; any other setting turns both kinds off.
		bool result = (setting == LightsSetting.Editor && isEditorLight) || (!isEditorLight && setting == LightsSetting.Game);
		
		// The activity window can only switch off a game light that would otherwise be on; it
		// never affects an editor light.
		if(useActivityTimeSlot && result && !isEditorLight)
		{
			result = IsInActivityTime();
		}
		
		return result;
	}
	
	public bool IsEditorLight()
	{
		return isEditorLight;
	}
}
