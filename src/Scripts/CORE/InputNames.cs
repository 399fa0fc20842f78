// Names the menu and the play mode give to InputManager's numbers (its c_* constants), which it takes as int.
public static class KeyBinding
{
	/// <summary>
	/// Up, Down, Left and Right hold the same numbers as InputManager's movement inputs, so passing
	/// Up to InputManager names the same input as c_Forward.
	/// </summary>
	public const int Up = InputManager.c_Forward;

	public const int Down = InputManager.c_Backward;

	public const int Left = InputManager.c_Left;

	public const int Right = InputManager.c_Right;

	/// <summary>
	/// Paging through a menu reuses the camera-left and camera-right inputs rather than inputs of
	/// its own.
	/// </summary>
	public const int MenuPrevious = InputManager.c_CameraLeft;

	public const int MenuNext = InputManager.c_CameraRight;
}

public static class InputControl
{
	public const int ACTION = InputManager.c_Action;

	public const int JUMP = InputManager.c_Jump;

	public const int CROUCH = InputManager.c_Crouch;

	/// <summary>
	/// STRAIGHT, STRAFE, PITCH and YAW equal Axis.UpDown, RightLeft, CamUpDown and CamRightLeft;
	/// each class reads InputManager on its own, so remapping one leaves the other unchanged.
	/// </summary>
	public const int STRAIGHT = InputManager.c_Axis_MoveForward;

	public const int STRAFE = InputManager.c_Axis_MoveLateral;

	public const int PITCH = InputManager.c_Axis_CameraVertical;

	public const int YAW = InputManager.c_Axis_CameraHorizontal;
}

public static class InputCommand
{
	public const int EscapeMenu = InputManager.c_PauseMenu;
}

public static class Setting
{
	public const int MouseSensivity = InputManager.c_Settings_Float_MouseSensitivity;

	public const int FOV = InputManager.c_Settings_Float_FOV;
}

public static class ToggleSetting
{
	public const int InvertYAxis = InputManager.c_Settings_Bool_CameraYInverted;

	public const int ShowCrosshair = InputManager.c_Settings_Bool_ShowCrosshair;
}

public static class Axis
{
	public const int UpDown = InputManager.c_Axis_MoveForward;

	public const int RightLeft = InputManager.c_Axis_MoveLateral;

	public const int CamUpDown = InputManager.c_Axis_CameraVertical;

	public const int CamRightLeft = InputManager.c_Axis_CameraHorizontal;
}
