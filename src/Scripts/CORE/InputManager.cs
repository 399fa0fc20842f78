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

	public const int c_BindingsCount = 12;

	public const int c_Axis_MoveForward = 0;

	public const int c_Axis_MoveLateral = 1;

	public const int c_Axis_CameraVertical = 2;

	public const int c_Axis_CameraHorizontal = 3;

	public const int c_Axis_Count = 6;

	public const int c_Settings_Bool_CameraYInverted = 0;

	public const int c_Settings_Bool_ShowCrosshair = 1;

	public const int c_Settings_Bool_Count = 2;

	public const int c_Settings_Float_MouseSensitivity = 0;

	public const int c_Settings_Float_FOV = 1;

	public const int c_Settings_Float_Count = 2;

	private const float c_JoystickToPseudoMouse = 50f;

	private const float c_DeadZone = 0.2f;

	private static int mActionButtonMuteFrame = -1;

	private static KeyCode[,] m_Bindings = null;

	private static int[] m_AxisBindings = null;

	private static bool[] mb_Settings = null;

	private static float[] mf_Settings = null;

	private static KeyCode[] ca_JoystickKeycode = new KeyCode[20]
	{
		(KeyCode)330,
		(KeyCode)331,
		(KeyCode)332,
		(KeyCode)333,
		(KeyCode)334,
		(KeyCode)335,
		(KeyCode)336,
		(KeyCode)337,
		(KeyCode)338,
		(KeyCode)339,
		(KeyCode)340,
		(KeyCode)341,
		(KeyCode)342,
		(KeyCode)343,
		(KeyCode)344,
		(KeyCode)345,
		(KeyCode)346,
		(KeyCode)347,
		(KeyCode)348,
		(KeyCode)349
	};

	private static string[] ca_AxisName = new string[6] { "Joy Axis 1", "Joy Axis 2", "Joy Axis 3", "Joy Axis 4", "Joy Axis 5", "Joy Axis 6" };

	private static bool[] ma_JoystickButtonDown = null;

	private static float[] ma_JoystickAxesLatest = null;

	private static float[] ma_ComputedAxes = null;

	private static float[] ma_ComputedAxesPrev = null;

	public static bool GetKeyDown(int inputName)
	{
		bool flag = false;
		if (m_Bindings[inputName, 0] != 0)
		{
			flag = Input.GetKeyDown(m_Bindings[inputName, 0]);
		}
		if (!flag && m_Bindings[inputName, 1] != 0)
		{
			flag = Input.GetKeyDown(m_Bindings[inputName, 1]);
		}
		return flag;
	}

	public static bool GetKey(int inputName)
	{
		bool flag = false;
		if (m_Bindings[inputName, 0] != 0)
		{
			flag = Input.GetKey(m_Bindings[inputName, 0]);
		}
		if (!flag && m_Bindings[inputName, 1] != 0)
		{
			flag = Input.GetKey(m_Bindings[inputName, 1]);
		}
		return flag;
	}

	public static float GetMouseXDelta()
	{
		return Input.GetAxis("Mouse X") * mf_Settings[0];
	}

	public static float GetMouseYDelta()
	{
		return Input.GetAxis("Mouse Y") * mf_Settings[0];
	}

	public static float GetAxis(int axisName)
	{
		float num = 0f;
		int num2 = -1;
		int num3 = -1;
		switch (axisName)
		{
		case 0:
			num2 = 0;
			num3 = 1;
			break;
		case 1:
			num2 = 3;
			num3 = 2;
			break;
		case 2:
			num2 = 7;
			num3 = 8;
			break;
		case 3:
			num2 = 10;
			num3 = 9;
			break;
		}
		if (num2 != -1 && GetKey(num2))
		{
			num = 1f;
		}
		else if (num3 != -1 && GetKey(num3))
		{
			num = -1f;
		}
		if (num < 0.001f && num > -0.001f)
		{
			num = Input.GetAxisRaw(ca_AxisName[m_AxisBindings[axisName]]);
			num = DeadZoneStrip(num);
			if (axisName == 0 || (axisName == 2 && !CameraYIsInverted()))
			{
				num = 0f - num;
			}
		}
		return num;
	}

	private static void OutputAllAxes()
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < 6; i++)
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

	private static KeyCode AnyKeyDown(KeyCode[] a_KeyCode)
	{
		KeyCode result = (KeyCode)0;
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

	public static void UpdateComputedAxisState()
	{
		for (int i = 0; i < ca_AxisName.Length; i++)
		{
			ma_ComputedAxesPrev[i] = ma_ComputedAxes[i];
			ma_ComputedAxes[i] = GetAxis(i);
		}
	}

	public static bool AxisJustPressed(int direction)
	{
		bool result = false;
		switch (direction)
		{
		case 0:
			result = ma_ComputedAxes[0] > 0f && ma_ComputedAxesPrev[0] <= 0f;
			break;
		case 1:
			result = ma_ComputedAxes[0] < 0f && ma_ComputedAxesPrev[0] >= 0f;
			break;
		case 2:
			result = ma_ComputedAxes[1] < 0f && ma_ComputedAxesPrev[1] >= 0f;
			break;
		case 3:
			result = ma_ComputedAxes[1] > 0f && ma_ComputedAxesPrev[1] <= 0f;
			break;
		case 7:
			result = ma_ComputedAxes[2] > 0f && ma_ComputedAxesPrev[2] <= 0f;
			break;
		case 8:
			result = ma_ComputedAxes[2] < 0f && ma_ComputedAxesPrev[2] >= 0f;
			break;
		case 9:
			result = ma_ComputedAxes[3] < 0f && ma_ComputedAxesPrev[3] >= 0f;
			break;
		case 10:
			result = ma_ComputedAxes[3] > 0f && ma_ComputedAxesPrev[3] <= 0f;
			break;
		}
		return result;
	}

	public static KeyCode GetJoystickLatestState_AnyKeyDown()
	{
		for (int i = 0; i < ca_JoystickKeycode.Length; i++)
		{
			if (ma_JoystickButtonDown[i])
			{
				return ca_JoystickKeycode[i];
			}
		}
		return (KeyCode)0;
	}

	public static void OnGameUpdate()
	{
		UpdateJoystickLatestState();
		UpdateComputedAxisState();
	}

	public static void Initialize(bool isAzerty)
	{
		ma_JoystickButtonDown = new bool[ca_JoystickKeycode.Length];
		ma_JoystickAxesLatest = new float[ca_AxisName.Length];
		ma_ComputedAxesPrev = new float[ca_AxisName.Length];
		ma_ComputedAxes = new float[ca_AxisName.Length];
		bool flag = PlayerPrefs.GetInt("SettingsInitialized", 0) != 0;
		Initialize_KeyBindings(isAzerty, flag);
		Initialize_Settings(flag);
		Initialize_AxisBindings(flag);
		if (!flag)
		{
			PlayerPrefs.SetInt("SettingsInitialized", 1);
			SaveSettings();
		}
	}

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

	public static void Initialize_AxisBindings(bool firstInitDone)
	{
		m_AxisBindings = new int[6];
		if (!firstInitDone)
		{
			m_AxisBindings[0] = 1;
			m_AxisBindings[1] = 0;
			m_AxisBindings[2] = 4;
			m_AxisBindings[3] = 3;
			return;
		}
		for (int i = 0; i < 6; i++)
		{
			m_AxisBindings[i] = PlayerPrefs.GetInt(GetAxisBindingPrefName(i));
		}
	}

	public static bool CameraYIsInverted()
	{
		return mb_Settings[0];
	}

	public static bool ShowCrosshair()
	{
		return mb_Settings[1];
	}

	public static void Initialize_Settings(bool firstInitDone)
	{
		mb_Settings = new bool[2];
		mf_Settings = new float[2];
		if (!firstInitDone)
		{
			mb_Settings[0] = false;
			mb_Settings[1] = false;
			mf_Settings[1] = 60f;
			mf_Settings[0] = 5f;
		}
		else
		{
			for (int i = 0; i < 2; i++)
			{
				mb_Settings[i] = PlayerPrefs.GetInt(GetSettingsPrefName_Bool(i)) != 0;
			}
			for (int j = 0; j < 2; j++)
			{
				mf_Settings[j] = PlayerPrefs.GetFloat(GetSettingsPrefName_Float(j));
			}
		}
		float mainFOV = mf_Settings[1];
		if (mainFOV > 0f)
		{
			Game.getInstance().SetMainFOV(mainFOV);
		}
	}

	public static void Initialize_KeyBindings(bool isAzerty, bool firstInitDone)
	{
		m_Bindings = new KeyCode[12, 2];
		for (int i = 0; i < 12; i++)
		{
			m_Bindings[i, 0] = (KeyCode)0;
			m_Bindings[i, 1] = (KeyCode)0;
		}
		if (!firstInitDone)
		{
			if (isAzerty)
			{
				m_Bindings[0, 0] = (KeyCode)122;
				m_Bindings[2, 0] = (KeyCode)113;
			}
			else
			{
				m_Bindings[0, 0] = (KeyCode)119;
				m_Bindings[2, 0] = (KeyCode)97;
			}
			m_Bindings[1, 0] = (KeyCode)115;
			m_Bindings[3, 0] = (KeyCode)100;
			m_Bindings[4, 0] = (KeyCode)323;
			m_Bindings[5, 0] = (KeyCode)32;
			m_Bindings[6, 0] = (KeyCode)99;
			m_Bindings[4, 1] = (KeyCode)330;
			m_Bindings[5, 1] = (KeyCode)335;
			m_Bindings[6, 1] = (KeyCode)332;
			m_Bindings[11, 1] = (KeyCode)337;
			return;
		}
		int num = 0;
		for (int j = 0; j < 12; j++)
		{
			for (int k = 0; k < 2; k++)
			{
				m_Bindings[j, k] = (KeyCode)PlayerPrefs.GetInt(GetBindingPrefName(j, k), num);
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
		case 0:
			text = "Settings_CameraYInverted";
			break;
		case 1:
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
		case 0:
			text = "Settings_MouseSensitivity";
			break;
		case 1:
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

	public static string GetBindingPrefName(int binding, int slot)
	{
		string text = string.Empty;
		switch (binding)
		{
		case 0:
			text = "Key_Forward";
			break;
		case 1:
			text = "Key_Backward";
			break;
		case 2:
			text = "Key_Left";
			break;
		case 3:
			text = "Key_Right";
			break;
		case 4:
			text = "Key_Action";
			break;
		case 6:
			text = "Key_Crouch";
			break;
		case 5:
			text = "Key_Jump";
			break;
		case 7:
			text = "Key_CameraUp";
			break;
		case 8:
			text = "Key_CameraDown";
			break;
		case 9:
			text = "Key_CameraLeft";
			break;
		case 10:
			text = "Key_CameraRight";
			break;
		case 11:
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

	public static void SetSetting_Float(int name, float fValue)
	{
		mf_Settings[name] = fValue;
		if (name == 1)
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
		if (m_Bindings != null && m_Bindings.Length == 24)
		{
			for (int i = 0; i < 12; i++)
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
		for (int i = 0; i < 6; i++)
		{
			PlayerPrefs.SetInt(GetAxisBindingPrefName(i), m_AxisBindings[i]);
		}
	}

	public static void StoreSettings()
	{
		for (int i = 0; i < 2; i++)
		{
			PlayerPrefs.SetInt(GetSettingsPrefName_Bool(i), mb_Settings[i] ? 1 : 0);
		}
		for (int j = 0; j < 2; j++)
		{
			PlayerPrefs.SetFloat(GetSettingsPrefName_Float(j), mf_Settings[j]);
		}
	}

	public static KeyCode MouseButtonGetKeycode(int button)
	{
		KeyCode result = (KeyCode)0;
		switch (button)
		{
		case 0:
			result = (KeyCode)323;
			break;
		case 1:
			result = (KeyCode)324;
			break;
		case 2:
			result = (KeyCode)325;
			break;
		case 3:
			result = (KeyCode)326;
			break;
		case 4:
			result = (KeyCode)327;
			break;
		case 5:
			result = (KeyCode)328;
			break;
		}
		return result;
	}

	public static bool GetActionButtonDown()
	{
		bool result = false;
		if (mActionButtonMuteFrame != Time.frameCount)
		{
			result = GetKeyDown(4);
		}
		return result;
	}

	public static void ConsumeActionButtonDown()
	{
		mActionButtonMuteFrame = Time.frameCount;
	}
}
