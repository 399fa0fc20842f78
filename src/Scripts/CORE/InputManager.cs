/*
 * Maps twelve logical inputs to two key slots each, maps joystick axes onto the movement and
 * camera axes, and holds a few user settings, all persisted in PlayerPrefs. Initialize must run
 * before any query, since the binding, setting and state arrays stay null until it allocates them.
 * OnGameUpdate samples joystick buttons and axes and recomputes the axes each frame. It keeps the
 * previous values so that AxisJustPressed can spot a sign change. ConsumeActionButtonDown can mute
 * the action press for the rest of a frame.
 */
using System.Text;
using UnityEngine;

public static class InputManager
{
	public const int c_Forward = 0;

	public const int c_Backward = 1;

	public const int c_Left = 2;

	public const int c_Right = 3;

	public const int c_Action = 4;

	public const int c_Jump = 5;

	public const int c_Crouch = 6;

	public const int c_CameraUp = 7;

	public const int c_CameraDown = 8;

	public const int c_CameraLeft = 9;

	public const int c_CameraRight = 10;

	public const int c_PauseMenu = 11;

	/// <summary>
	/// Number of rows in m_Bindings; each row holds a primary slot 0 and an alternate slot 1.
	/// </summary>
	public const int c_BindingsCount = 12;

	public const int c_Axis_MoveForward = 0;

	public const int c_Axis_MoveLateral = 1;

	public const int c_Axis_CameraVertical = 2;

	public const int c_Axis_CameraHorizontal = 3;

	/// <summary>
	/// Matches the six entries of ca_AxisName; only indexes 0 to 3 get key pairs in GetAxis.
	/// </summary>
	public const int c_Axis_Count = 6;

	public const int c_Settings_Bool_CameraYInverted = 0;

	public const int c_Settings_Bool_ShowCrosshair = 1;

	public const int c_Settings_Bool_Count = 2;

	public const int c_Settings_Float_MouseSensitivity = 0;

	public const int c_Settings_Float_FOV = 1;

	public const int c_Settings_Float_Count = 2;

	private const float c_JoystickToPseudoMouse = 50f;

	private const float c_DeadZone = 0.2f;

	/// <summary>
	/// Frame on which the action button was consumed; -1 matches no frame, so nothing is muted at
	/// start.
	/// </summary>
	private static int mActionButtonMuteFrame = -1;

	/// <summary>
	/// Indexed [input, slot]; KeyCode.None (0) marks an empty slot, which the key queries skip.
	/// </summary>
	private static KeyCode[,] m_Bindings = null;

	/// <summary>
	/// For each axis index, which entry of ca_AxisName GetAxis reads.
	/// </summary>
	private static int[] m_AxisBindings = null;

	private static bool[] mb_Settings = null;

	private static float[] mf_Settings = null;

	private static KeyCode[] ca_JoystickKeycode = new KeyCode[20]
	{
		KeyCode.JoystickButton0,
		KeyCode.JoystickButton1,
		KeyCode.JoystickButton2,
		KeyCode.JoystickButton3,
		KeyCode.JoystickButton4,
		KeyCode.JoystickButton5,
		KeyCode.JoystickButton6,
		KeyCode.JoystickButton7,
		KeyCode.JoystickButton8,
		KeyCode.JoystickButton9,
		KeyCode.JoystickButton10,
		KeyCode.JoystickButton11,
		KeyCode.JoystickButton12,
		KeyCode.JoystickButton13,
		KeyCode.JoystickButton14,
		KeyCode.JoystickButton15,
		KeyCode.JoystickButton16,
		KeyCode.JoystickButton17,
		KeyCode.JoystickButton18,
		KeyCode.JoystickButton19
	};

	private static string[] ca_AxisName = new string[6] { "Joy Axis 1", "Joy Axis 2", "Joy Axis 3", "Joy Axis 4", "Joy Axis 5", "Joy Axis 6" };

	/// <summary>
	/// Per-frame samples filled by OnGameUpdate; ma_ComputedAxesPrev holds the prior frame's values
	/// for edge detection.
	/// </summary>
	private static bool[] ma_JoystickButtonDown = null;

	private static float[] ma_JoystickAxesLatest = null;

	private static float[] ma_ComputedAxes = null;

	private static float[] ma_ComputedAxesPrev = null;

	/// <summary>
	/// True if either bound key went down this frame; slot 1 is checked only when slot 0 reported
	/// no press.
	/// </summary>
	public static bool GetKeyDown(int inputName)
	{
		bool pressed = false;
		if (m_Bindings[inputName, 0] != 0)
		{
			pressed = Input.GetKeyDown(m_Bindings[inputName, 0]);
		}
		if (!pressed && m_Bindings[inputName, 1] != 0)
		{
			pressed = Input.GetKeyDown(m_Bindings[inputName, 1]);
		}
		return pressed;
	}

	public static bool GetKey(int inputName)
	{
		bool pressed = false;
		if (m_Bindings[inputName, 0] != 0)
		{
			pressed = Input.GetKey(m_Bindings[inputName, 0]);
		}
		if (!pressed && m_Bindings[inputName, 1] != 0)
		{
			pressed = Input.GetKey(m_Bindings[inputName, 1]);
		}
		return pressed;
	}

	/// <summary>
	/// Raw mouse axis scaled by the sensitivity setting, e.g. 0.4 × the default 5 = 2.
	/// </summary>
	public static float GetMouseXDelta()
	{
		return Input.GetAxis("Mouse X") * mf_Settings[c_Settings_Float_MouseSensitivity];
	}

	public static float GetMouseYDelta()
	{
		return Input.GetAxis("Mouse Y") * mf_Settings[c_Settings_Float_MouseSensitivity];
	}

	/// <summary>
	/// The keyboard wins. A held positive key gives 1, otherwise a held negative key gives -1, so
	/// holding both gives 1. Only a zero keyboard result falls back to the joystick axis chosen by
	/// m_AxisBindings, which is dead-zone stripped and then negated for forward and for
	/// non-inverted camera vertical. Example: a forward raw value of -0.6 strips to -0.5 and
	/// returns 0.5. Indexes with no case here read only the joystick.
	/// </summary>
	public static float GetAxis(int axisName)
	{
		float value = 0f;
		int positiveBinding = -1;
		int negativeBinding = -1;
		switch (axisName)
		{
		case c_Axis_MoveForward:
			positiveBinding = c_Forward;
			negativeBinding = c_Backward;
			break;
		case c_Axis_MoveLateral:
			positiveBinding = c_Right;
			negativeBinding = c_Left;
			break;
		case c_Axis_CameraVertical:
			positiveBinding = c_CameraUp;
			negativeBinding = c_CameraDown;
			break;
		case c_Axis_CameraHorizontal:
			positiveBinding = c_CameraRight;
			negativeBinding = c_CameraLeft;
			break;
		}
		if (positiveBinding != -1 && GetKey(positiveBinding))
		{
			value = 1f;
		}
		else if (negativeBinding != -1 && GetKey(negativeBinding))
		{
			value = -1f;
		}
		if (value < 0.001f && value > -0.001f)
		{
			value = Input.GetAxisRaw(ca_AxisName[m_AxisBindings[axisName]]);
			value = DeadZoneStrip(value);
			if (axisName == c_Axis_MoveForward || (axisName == c_Axis_CameraVertical && !CameraYIsInverted()))
			{
				value = 0f - value;
			}
		}
		return value;
	}

	/// <summary>
	/// Logs the raw value of all six joystick axes, one per line.
	/// </summary>
	private static void OutputAllAxes()
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < c_Axis_Count; i++)
		{
			stringBuilder.Append(ca_AxisName[i]);
			stringBuilder.Append(" : ");
			stringBuilder.Append(Input.GetAxisRaw(ca_AxisName[i]));
			stringBuilder.Append("\n");
		}
		Debug.Log(stringBuilder.ToString());
	}

	private static bool InDeadZone(float axis)
	{
		return Mathf.Abs(axis) < 0.2f;
	}

	/// <summary>
	/// Maps magnitudes up to 0.2 to 0 and stretches 0.2 to 1 onto 0 to 1, keeping the sign: 0.6
	/// gives 0.5, -1 gives -1, and exactly 0.2 gives 0.
	/// </summary>
	private static float DeadZoneStrip(float axis)
	{
		if (axis < -0.2f)
		{
			axis = (axis + 0.2f) / 0.8f;
		}
		else if (axis > 0.2f)
		{
			axis = (axis - 0.2f) / 0.8f;
		}
		else
		{
			axis = 0f;
		}
		return axis;
	}

	/// <summary>
	/// Returns the first key in array order that went down this frame, or None for no key or a null
	/// array. The loop stops once result is no longer None (0).
	/// </summary>
	private static KeyCode AnyKeyDown(KeyCode[] a_KeyCode)
	{
		KeyCode result = KeyCode.None;
		if (a_KeyCode != null)
		{
			for (int i = 0; i < a_KeyCode.Length && result == 0; i++)
			{
				if (Input.GetKeyDown(a_KeyCode[i]))
				{
					result = a_KeyCode[i];
				}
			}
		}
		return result;
	}

	public static KeyCode GetAnyJoystickKeyDown()
	{
		return AnyKeyDown(ca_JoystickKeycode);
	}

	/// <summary>
	/// Lowest axis index whose last sampled value lies outside the dead zone, or -1 if there is
	/// none. It reads the cached sample, so it reflects the latest OnGameUpdate.
	/// </summary>
	public static int GetLatestAnyJoystickNonDeadAxis()
	{
		int result = -1;
		for (int i = 0; i < ca_AxisName.Length && result == -1; i++)
		{
			if (!InDeadZone(ma_JoystickAxesLatest[i]))
			{
				result = i;
			}
		}
		return result;
	}

	public static void UpdateJoystickLatestState()
	{
		for (int i = 0; i < ca_JoystickKeycode.Length; i++)
		{
			ma_JoystickButtonDown[i] = Input.GetKeyDown(ca_JoystickKeycode[i]);
		}
		for (int j = 0; j < ca_AxisName.Length; j++)
		{
			ma_JoystickAxesLatest[j] = Input.GetAxisRaw(ca_AxisName[j]);
		}
	}

	/// <summary>
	/// Prev must be copied before the new value overwrites it, or AxisJustPressed would compare a
	/// value with itself.
	/// </summary>
	public static void UpdateComputedAxisState()
	{
		for (int i = 0; i < ca_AxisName.Length; i++)
		{
			ma_ComputedAxesPrev[i] = ma_ComputedAxes[i];
			ma_ComputedAxes[i] = GetAxis(i);
		}
	}

	/// <summary>
	/// True only on the frame the direction's axis crosses zero toward it. Forward with prev 0 and
	/// now 0.5 is true, then false the next frame at 0.7; a move from -0.3 to 0.2 also counts.
	/// Inputs without an axis, such as Jump, give false.
	/// </summary>
	public static bool AxisJustPressed(int direction)
	{
		bool result = false;
		switch (direction)
		{
		case c_Forward:
			result = ma_ComputedAxes[c_Axis_MoveForward] > 0f && ma_ComputedAxesPrev[c_Axis_MoveForward] <= 0f;
			break;
		case c_Backward:
			result = ma_ComputedAxes[c_Axis_MoveForward] < 0f && ma_ComputedAxesPrev[c_Axis_MoveForward] >= 0f;
			break;
		case c_Left:
			result = ma_ComputedAxes[c_Axis_MoveLateral] < 0f && ma_ComputedAxesPrev[c_Axis_MoveLateral] >= 0f;
			break;
		case c_Right:
			result = ma_ComputedAxes[c_Axis_MoveLateral] > 0f && ma_ComputedAxesPrev[c_Axis_MoveLateral] <= 0f;
			break;
		case c_CameraUp:
			result = ma_ComputedAxes[c_Axis_CameraVertical] > 0f && ma_ComputedAxesPrev[c_Axis_CameraVertical] <= 0f;
			break;
		case c_CameraDown:
			result = ma_ComputedAxes[c_Axis_CameraVertical] < 0f && ma_ComputedAxesPrev[c_Axis_CameraVertical] >= 0f;
			break;
		case c_CameraLeft:
			result = ma_ComputedAxes[c_Axis_CameraHorizontal] < 0f && ma_ComputedAxesPrev[c_Axis_CameraHorizontal] >= 0f;
			break;
		case c_CameraRight:
			result = ma_ComputedAxes[c_Axis_CameraHorizontal] > 0f && ma_ComputedAxesPrev[c_Axis_CameraHorizontal] <= 0f;
			break;
		}
		return result;
	}

	/// <summary>
	/// Uses the cached button sample rather than polling Input, and returns the lowest-indexed
	/// button that was down when sampled.
	/// </summary>
	public static KeyCode GetJoystickLatestState_AnyKeyDown()
	{
		for (int i = 0; i < ca_JoystickKeycode.Length; i++)
		{
			if (ma_JoystickButtonDown[i])
			{
				return ca_JoystickKeycode[i];
			}
		}
		return KeyCode.None;
	}

	/// <summary>
	/// Call once per frame: a second call in the same frame makes prev equal current and hides
	/// every just-pressed edge.
	/// </summary>
	public static void OnGameUpdate()
	{
		UpdateJoystickLatestState();
		UpdateComputedAxisState();
	}

	/// <summary>
	/// Allocates the state arrays, then loads bindings and settings from PlayerPrefs. On the first
	/// run it writes defaults instead and saves them together with the SettingsInitialized flag, so
	/// later runs load them.
	/// </summary>
	public static void Initialize(bool isAzerty)
	{
		ma_JoystickButtonDown = new bool[ca_JoystickKeycode.Length];
		ma_JoystickAxesLatest = new float[ca_AxisName.Length];
		ma_ComputedAxesPrev = new float[ca_AxisName.Length];
		ma_ComputedAxes = new float[ca_AxisName.Length];
		bool firstInitDone = PlayerPrefs.GetInt("SettingsInitialized", 0) != 0;
		Initialize_KeyBindings(isAzerty, firstInitDone);
		Initialize_Settings(firstInitDone);
		Initialize_AxisBindings(firstInitDone);
		if (!firstInitDone)
		{
			PlayerPrefs.SetInt("SettingsInitialized", 1);
			SaveSettings();
		}
	}

	/// <summary>
	/// DeleteAll clears every PlayerPrefs key, including SettingsInitialized, so the following
	/// Initialize falls back to defaults and saves them.
	/// </summary>
	public static void ResetSettings(bool isAzerty)
	{
		DeleteSettings();
		Initialize(isAzerty);
	}

	public static void DeleteSettings()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	public static void SaveSettings()
	{
		StoreBindings();
		StoreAxisBindings();
		StoreSettings();
		PlayerPrefs.Save();
		Debug.Log("Player Prefs Were Saved");
	}

	public static bool KeyIsBoundTo(KeyCode code, int binding)
	{
		return m_Bindings[binding, 0] == code || m_Bindings[binding, 1] == code;
	}

	/// <summary>
	/// First-run defaults: forward reads ca_AxisName index 1, lateral 0, camera vertical 4 and
	/// camera horizontal 3; entries 4 and 5 stay 0. Later runs load every entry, with 0 for a
	/// missing key.
	/// </summary>
	public static void Initialize_AxisBindings(bool firstInitDone)
	{
		m_AxisBindings = new int[c_Axis_Count];
		if (!firstInitDone)
		{
			m_AxisBindings[c_Axis_MoveForward] = 1;
			m_AxisBindings[c_Axis_MoveLateral] = 0;
			m_AxisBindings[c_Axis_CameraVertical] = 4;
			m_AxisBindings[c_Axis_CameraHorizontal] = 3;
			return;
		}
		for (int i = 0; i < c_Axis_Count; i++)
		{
			m_AxisBindings[i] = PlayerPrefs.GetInt(GetAxisBindingPrefName(i));
		}
	}

	public static bool CameraYIsInverted()
	{
		return mb_Settings[c_Settings_Bool_CameraYInverted];
	}

	public static bool ShowCrosshair()
	{
		return mb_Settings[c_Settings_Bool_ShowCrosshair];
	}

	/// <summary>
	/// A loaded FOV of 0, as from a missing key, is not applied and leaves the game's FOV
	/// unchanged. Any positive value is pushed through Game.getInstance(), which must already
	/// exist.
	/// </summary>
	public static void Initialize_Settings(bool firstInitDone)
	{
		mb_Settings = new bool[c_Settings_Bool_Count];
		mf_Settings = new float[c_Settings_Float_Count];
		if (!firstInitDone)
		{
			mb_Settings[c_Settings_Bool_CameraYInverted] = false;
			mb_Settings[c_Settings_Bool_ShowCrosshair] = false;
			mf_Settings[c_Settings_Float_FOV] = 60f;
			mf_Settings[c_Settings_Float_MouseSensitivity] = 5f;
		}
		else
		{
			for (int i = 0; i < c_Settings_Bool_Count; i++)
			{
				mb_Settings[i] = PlayerPrefs.GetInt(GetSettingsPrefName_Bool(i)) != 0;
			}
			for (int j = 0; j < c_Settings_Float_Count; j++)
			{
				mf_Settings[j] = PlayerPrefs.GetFloat(GetSettingsPrefName_Float(j));
			}
		}
		float mainFOV = mf_Settings[c_Settings_Float_FOV];
		if (mainFOV > 0f)
		{
			Game.getInstance().SetMainFOV(mainFOV);
		}
	}

	/// <summary>
	/// All slots start as None. Defaults put the layout-dependent forward and left keys in slot 0
	/// (Z and Q on AZERTY, W and A otherwise) and joystick buttons in slot 1; the camera inputs get
	/// no keys. Saved values load as KeyCode numbers, with None for missing keys.
	/// </summary>
	public static void Initialize_KeyBindings(bool isAzerty, bool firstInitDone)
	{
		m_Bindings = new KeyCode[c_BindingsCount, 2];
		for (int i = 0; i < c_BindingsCount; i++)
		{
			m_Bindings[i, 0] = KeyCode.None;
			m_Bindings[i, 1] = KeyCode.None;
		}
		if (!firstInitDone)
		{
			if (isAzerty)
			{
				m_Bindings[c_Forward, 0] = KeyCode.Z;
				m_Bindings[c_Left, 0] = KeyCode.Q;
			}
			else
			{
				m_Bindings[c_Forward, 0] = KeyCode.W;
				m_Bindings[c_Left, 0] = KeyCode.A;
			}
			m_Bindings[c_Backward, 0] = KeyCode.S;
			m_Bindings[c_Right, 0] = KeyCode.D;
			m_Bindings[c_Action, 0] = KeyCode.Mouse0;
			m_Bindings[c_Jump, 0] = KeyCode.Space;
			m_Bindings[c_Crouch, 0] = KeyCode.C;
			m_Bindings[c_Action, 1] = KeyCode.JoystickButton0;
			m_Bindings[c_Jump, 1] = KeyCode.JoystickButton5;
			m_Bindings[c_Crouch, 1] = KeyCode.JoystickButton2;
			m_Bindings[c_PauseMenu, 1] = KeyCode.JoystickButton7;
			return;
		}
		for (int j = 0; j < c_BindingsCount; j++)
		{
			for (int k = 0; k < 2; k++)
			{
				m_Bindings[j, k] = (KeyCode)PlayerPrefs.GetInt(GetBindingPrefName(j, k), 0);
			}
		}
	}

	public static string GetAxisBindingPrefName(int axisName)
	{
		return "AxisBinding_" + axisName;
	}

	public static string GetSettingsPrefName_Bool(int settings)
	{
		string text = string.Empty;
		switch (settings)
		{
		case c_Settings_Bool_CameraYInverted:
			text = "Settings_CameraYInverted";
			break;
		case c_Settings_Bool_ShowCrosshair:
			text = "Settings_ShowCrosshair";
			break;
		}
		return text;
	}

	public static string GetSettingsPrefName_Float(int settings)
	{
		string text = string.Empty;
		switch (settings)
		{
		case c_Settings_Float_MouseSensitivity:
			text = "Settings_MouseSensitivity";
			break;
		case c_Settings_Float_FOV:
			text = "Settings_FOV";
			break;
		}
		return text;
	}

	public static string GetSettingsPrefName_GamePackLanguage()
	{
		return "Settings_GamePackLanguage";
	}

	public static string GetSettingsPrefName_ManifestLanguage()
	{
		return "Settings_ManifestLanguage";
	}

	/// <summary>
	/// Slot 1 names get an Alt prefix, e.g. Jump slot 1 is AltKey_Jump. An unknown binding gives an
	/// empty name, or just Alt for slot 1.
	/// </summary>
	public static string GetBindingPrefName(int binding, int slot)
	{
		string text = string.Empty;
		switch (binding)
		{
		case c_Forward:
			text = "Key_Forward";
			break;
		case c_Backward:
			text = "Key_Backward";
			break;
		case c_Left:
			text = "Key_Left";
			break;
		case c_Right:
			text = "Key_Right";
			break;
		case c_Action:
			text = "Key_Action";
			break;
		case c_Crouch:
			text = "Key_Crouch";
			break;
		case c_Jump:
			text = "Key_Jump";
			break;
		case c_CameraUp:
			text = "Key_CameraUp";
			break;
		case c_CameraDown:
			text = "Key_CameraDown";
			break;
		case c_CameraLeft:
			text = "Key_CameraLeft";
			break;
		case c_CameraRight:
			text = "Key_CameraRight";
			break;
		case c_PauseMenu:
			text = "Key_PauseMenu";
			break;
		}
		if (slot == 1)
		{
			text = "Alt" + text;
		}
		return text;
	}

	public static bool GetSetting_Bool(int name)
	{
		return mb_Settings[name];
	}

	public static float GetSetting_Float(int name)
	{
		return mf_Settings[name];
	}

	public static void SetSetting_Bool(int name, bool bValue)
	{
		mb_Settings[name] = bValue;
	}

	/// <summary>
	/// A FOV change is applied to the game at once. Nothing is written to PlayerPrefs until
	/// SaveSettings.
	/// </summary>
	public static void SetSetting_Float(int name, float fValue)
	{
		mf_Settings[name] = fValue;
		if (name == c_Settings_Float_FOV)
		{
			Game.getInstance().SetMainFOV(fValue);
		}
	}

	public static KeyCode GetBinding(int binding, int slot)
	{
		return m_Bindings[binding, slot];
	}

	public static void SetBinding(int binding, int slot, KeyCode keyCode)
	{
		m_Bindings[binding, slot] = keyCode;
	}

	public static void SetAxisBinding(int binding, int axis)
	{
		m_AxisBindings[binding] = axis;
	}

	public static int GetAxisBinding(int binding)
	{
		return m_AxisBindings[binding];
	}

	public static string GetAxisName(int axis)
	{
		return ca_AxisName[axis];
	}

	public static void StoreBindings()
	{
		// Length counts every element of the 2D array, 12 inputs × 2 slots = 24, so only a fully
		// sized table is written.
		if (m_Bindings != null && m_Bindings.Length == 24)
		{
			for (int i = 0; i < c_BindingsCount; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					PlayerPrefs.SetInt(GetBindingPrefName(i, j), (int)m_Bindings[i, j]);
				}
			}
		}
	}

	public static void StoreAxisBindings()
	{
		for (int i = 0; i < c_Axis_Count; i++)
		{
			PlayerPrefs.SetInt(GetAxisBindingPrefName(i), m_AxisBindings[i]);
		}
	}

	public static void StoreSettings()
	{
		for (int i = 0; i < c_Settings_Bool_Count; i++)
		{
			PlayerPrefs.SetInt(GetSettingsPrefName_Bool(i), mb_Settings[i] ? 1 : 0);
		}
		for (int j = 0; j < c_Settings_Float_Count; j++)
		{
			PlayerPrefs.SetFloat(GetSettingsPrefName_Float(j), mf_Settings[j]);
		}
	}

	/// <summary>
	/// Maps mouse button indexes 0 to 5 to Mouse0 to Mouse5; any other index gives None.
	/// </summary>
	public static KeyCode MouseButtonGetKeycode(int button)
	{
		KeyCode result = KeyCode.None;
		switch (button)
		{
		case 0:
			result = KeyCode.Mouse0;
			break;
		case 1:
			result = KeyCode.Mouse1;
			break;
		case 2:
			result = KeyCode.Mouse2;
			break;
		case 3:
			result = KeyCode.Mouse3;
			break;
		case 4:
			result = KeyCode.Mouse4;
			break;
		case 5:
			result = KeyCode.Mouse5;
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns false for the rest of the frame after ConsumeActionButtonDown, and the next frame
	/// reads the key normally. GetKeyDown(c_Action) itself is not muted.
	/// </summary>
	public static bool GetActionButtonDown()
	{
		bool result = false;
		if (mActionButtonMuteFrame != Time.frameCount)
		{
			result = GetKeyDown(c_Action);
		}
		return result;
	}

	public static void ConsumeActionButtonDown()
	{
		mActionButtonMuteFrame = Time.frameCount;
	}
}
