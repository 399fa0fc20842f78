/*
 * Drives a first-person player whose body is two stacked CharacterControllers, feet and head, that
 * move separately while the root transform follows whichever one is the main controller. Update
 * runs once per frame: it latches input presses into flags, turns the camera and picks the arms
 * animation. FixedUpdate copies those flags into the per-step inputs, then NewControlUpdate runs
 * either ground movement or the climbing state machine, followed by animation, the sync of the
 * root to the main controller, and the raycast that looks for a climbable face. Ground movement
 * reads speed from acceleration and deceleration envelopes, adds gravity and jumps, and derives
 * crouch and slide states from how far apart the two controllers ended up. OnInit must run before
 * any update because it builds the controllers, animations and curves that every later step reads.
 */
using System;
using UnityEngine;

public class PigKillaModePlayer : InteractionPlayer
{
	private const float m_PlayerHeight = 1.8f;

	/// <summary>
	/// OnInit sets each controller's height to twice this radius, so both capsules are spheres of
	/// this size.
	/// </summary>
	private const float m_PlayerRadius = 0.55f;

	/// <summary>
	/// These animation keys are resolved once in OnInit through DataTree.getAnim into the matching
	/// m_Anim_* fields.
	/// </summary>
	private const string m_Anim_Stand_Key = "ANIM.Heron.Stand.0";

	private const string m_Anim_Run_Key = "ANIM.Heron.Run.2";

	private const string m_Anim_Jump_Key = "ANIM.Heron.Jump.1";

	private const string m_Anim_CrouchIdle_Key = "ANIM.Heron.CrouchIdle.0";

	private const string m_Anim_CrouchMove_Key = "ANIM.Heron.CrouchMove.0";

	private const string m_Anim_Sliding_Key = "ANIM.Heron.Sliding.0";

	private const string m_Anim_SlidingLow_Key = "ANIM.Heron.Sliding.Low.0";

	private const string m_Anim_ClimbIdle_Key = "ANIM.Heron.Climb.Idle.0";

	private const string m_Anim_ClimbIdleHigh_Key = "ANIM.Heron.Climb.Idle.High.0";

	private const string m_Anim_ClimbVerticalMove_Key = "ANIM.Heron.Climb.VerticalMove.0";

	private const string m_Anim_ClimbHorizontalMoveLeft_Key = "ANIM.Heron.Climb.HorizontalMove.Left.0";

	private const string m_Anim_ClimbHorizontalMoveRight_Key = "ANIM.Heron.Climb.HorizontalMove.Right.0";

	private const string m_Anim_PutOilOnSponge_Key = "ANIM.Heron.PutOilOnSponge.1";

	private const string m_Anim_SpongeRub_Key = "ANIM.Heron.SpongeRub.0";

	private const string m_Anim_SpongeStand_Key = "ANIM.Heron.SpongeStand.0";

	/// <summary>
	/// Extra clearance that GetCtrlFeetBottomPos subtracts below the feet sphere when it reports
	/// the player's ground position.
	/// </summary>
	public const float c_SkinWidth = 0.08f;

	/// <summary>
	/// The four values below are the per-physics-step inputs, copied from the *Flag fields in
	/// InputUpdate.
	/// </summary>
	private bool m_Input_Action;

	private bool m_Input_ActionHeld;

	private bool m_Input_Jump;

	private bool m_Input_Crouch;

	/// <summary>
	/// The *Flag fields are only ever set to true in Update_CheckInputFlags and only cleared in
	/// InputUpdate, so a press seen in any frame survives until the next fixed step reads it.
	/// </summary>
	private bool m_Input_ActionFlag;

	private bool m_Input_ActionHeldFlag;

	private bool m_Input_JumpFlag;

	private bool m_Input_CrouchFlag;

	public GameObject m_HeadCamera;

	/// <summary>
	/// Downward acceleration in units per second squared, subtracted from m_GravityAcc in every
	/// grounded-movement step.
	/// </summary>
	private float m_Gravity = 30f;

	/// <summary>
	/// World-space horizontal velocity that MoveUpdate passes to the feet helper;
	/// MoveDirectionUpdate, jump pads and ejections write it.
	/// </summary>
	private Vector3 m_MoveDirection = Vector3.zero;

	/// <summary>
	/// Vertical velocity vector, despite its name: Jump sets it upward, GravityUpdate lowers it by
	/// gravity each step, and cancelJump clears it.
	/// </summary>
	private Vector3 m_GravityAcc = Vector3.zero;

	/// <summary>
	/// The controller arrays are indexed by c_FeetControllerId (0) and c_HeadControllerId (1), and
	/// by Ctrl values cast to int in the GetCtrl* accessors.
	/// </summary>
	private GameObject[] ma_CharacterControllerGao = new GameObject[2];

	private CharacterController[] ma_CharacterController = new CharacterController[2];

	/// <summary>
	/// Lateral efficiency ratio of each controller's last move, as reported by its helper;
	/// EvaluateCharacterControllerStatus compares the two values.
	/// </summary>
	private float[] ma_CharacterControllerEfficiency = new float[2];

	private CharacterControllerHelper[] ma_CharacterControllerHelper = new CharacterControllerHelper[2];

	private PowerDevice m_PowerDevice;

	/// <summary>
	/// The current up axis eases toward the target in BlendUpAxis; climbing changes the target and
	/// OnClimbEnd resets it to world up.
	/// </summary>
	private Vector3 m_CharacterControllerCurrentUpAxis = Vector3.up;

	private Vector3 m_CharacterControllerTargetUpAxis = Vector3.up;

	/// <summary>
	/// Chooses which controller the root transform follows in MoveToMainCharacterController;
	/// SlideStart and the ToClimbPos state switch it to the head, and the end of a slide or blend
	/// switches it back to the feet.
	/// </summary>
	private Ctrl m_MainCtrl;

	private int c_FeetControllerId;

	private int c_HeadControllerId = 1;

	/// <summary>
	/// Outcome of EvaluateCharacterControllerStatus; it gates crouch input, slide start and, as
	/// HeadLateralLimited, zeroes the next horizontal move.
	/// </summary>
	private CharacterControllerStatus m_CharacterControllerStatus;

	private bool m_Crouching;

	private bool m_Sliding;

	private bool m_SlidingLow;

	/// <summary>
	/// Time.time when the slide began; a slide ends once it is older than c_SlidingMaxTime (0.5 s).
	/// </summary>
	private float m_SlidingStartTime;

	private float c_SlidingMaxTime = 0.5f;

	/// <summary>
	/// Reset in OnEnable so that ColliderIgnoreFilterUpdate applies the feet/head ignore rule again
	/// on the next fixed step.
	/// </summary>
	private bool m_PhysicsIgnoreFilterSetup;

	/// <summary>
	/// The speeds below are divided by c_RunSpeed in OnInit to find curve X caps; for example
	/// walking gives 4 / 8 = 0.5 as a speed fraction.
	/// </summary>
	private float c_RunSpeed = 8f;

	private float c_RunStrafeSpeed = 6f;

	private float c_WalkSpeed = 4f;

	private float c_CrouchingSpeed = 4f;

	private float c_SlideMaxSpeed = 8f;

	private float c_SlideMinSpeed = 4f;

	public Vector3 m_Move_FloorNormal = Vector3.up;

	/// <summary>
	/// Length of the acceleration curve in seconds; X advances by fixedDeltaTime / length, so 0.5
	/// means 2 curve units per second. It stays at -1 until OnInit sets it.
	/// </summary>
	private float m_Move_AccelerationCurve_MultiplierLength = -1f;

	/// <summary>
	/// Deceleration counterpart; with 0.25 the curve X advances 4 units per second.
	/// </summary>
	private float m_Move_DecelerationCurve_MultiplierLength = -1f;

	public Game m_Game;

	private CollisionFlags m_CollisionFlags;

	private Quaternion m_MovingColliders_ActiveLocalPlatformRotation;

	private Quaternion m_MovingColliders_ActiveGlobalPlatformRotation;

	public bool m_Bounce_Received;

	public float m_Bounce_Height;

	/// <summary>
	/// The four caps are the X values at which the acceleration curve first reaches the matching
	/// speed fraction; MoveDirectionUpdate_CurveXUpdate clamps m_Move_CurrentCurveX to them.
	/// </summary>
	public float m_Move_XMaxWhenWalking;

	public float m_Move_XMaxWhenCrouching;

	public float m_Move_XMaxForSlideMaxSpeed;

	public float m_Move_XMaxForSlideMinSpeed;

	/// <summary>
	/// Local forward and strafe speeds from the last MoveDirectionUpdate; AnimUpdate uses them for
	/// playback pitch and HeronLocalRotationUpdate uses them for lean.
	/// </summary>
	public float m_Move_ForwardSpeed;

	public float m_Move_StrafeSpeed;

	/// <summary>
	/// Forward and strafe inputs after quantisation to -1 or 1 (values within ±0.2 are kept as
	/// read).
	/// </summary>
	public float m_Input_LastValidForward;

	public float m_Input_LastValidStrafe;

	public Enveloppe m_Move_AccelerationCurve;

	public Enveloppe m_Move_DecelerationCurve;

	/// <summary>
	/// True while the acceleration envelope drives speed, false while the deceleration envelope
	/// does; swapCurrentAccelerationCurve flips it.
	/// </summary>
	public bool m_Move_IsAccelerating;

	/// <summary>
	/// Position on the active curve; Y is the resulting speed fraction, multiplied by c_RunSpeed to
	/// get forward speed.
	/// </summary>
	public float m_Move_CurrentCurveX;

	public float m_Move_CurrentCurveY;

	/// <summary>
	/// While set, forward input does not count as moving forward; MoveDirectionUpdate clears it
	/// once deceleration has run past X 0.99.
	/// </summary>
	public bool m_Move_ForwardSpeedIsMuted;

	public Character m_Heron;

	public float m_JumpPad_LastTime = -1000f;

	/// <summary>
	/// Set by OnWalkOnJumpPad and consumed by the next GravityUpdate, which launches the player
	/// along m_JumpPad_Direction.
	/// </summary>
	public bool m_JumpPad_IsAvailable;

	public Vector3 m_JumpPad_Direction;

	/// <summary>
	/// Set by Jump, ForceEject and EjectOrDie; GravityUpdate clears it on the first step that
	/// touches the floor again.
	/// </summary>
	public bool m_Move_IsJumping;

	/// <summary>
	/// A jump is still accepted this many seconds after walking off a ledge (not after jumping), as
	/// checked in TouchFloorBuffered.
	/// </summary>
	private float c_TouchFloorBufferingDelay = 0.16f;

	public bool m_TouchesFloor;

	public bool m_TouchesWall;

	public bool m_TouchesCeiling;

	/// <summary>
	/// fixedTime at which the floor was lost by walking off; it is -100 while grounded or after a
	/// jump, so the buffer cannot apply then.
	/// </summary>
	public float m_TouchesFloorEndTime;

	/// <summary>
	/// While m_EjectionTimer is positive, MoveDirectionUpdate ignores input and fades
	/// m_MoveDirection from this vector toward zero; NewControlUpdate counts the timer down.
	/// </summary>
	private Vector3 m_EjectionVector = default(Vector3);

	private float m_EjectionTimer;

	private float m_EjectionTotalTime;

	/// <summary>
	/// With ±360 the yaw clamp has no effect once ClampAngle has wrapped the value into ±180; pitch
	/// stays limited to ±85 degrees.
	/// </summary>
	private float m_Look_MinimumX = -360f;

	private float m_Look_MaximumX = 360f;

	private float m_Look_MinimumY = -85f;

	private float m_Look_MaximumY = 85f;

	public float m_Look_RotationX;

	public float m_Look_RotationY;

	/// <summary>
	/// Local rotation captured in OnInit; the yaw on the root and the pitch on the camera are both
	/// composed onto it.
	/// </summary>
	private Quaternion m_Look_OriginalRotation;

	private bool m_Look_RotationXEnabled = true;

	private bool m_Look_RotationYEnabled = true;

	private Anim m_Anim_Stand;

	private Anim m_Anim_Run;

	private Anim m_Anim_Jump;

	private Anim m_Anim_CrouchIdle;

	private Anim m_Anim_CrouchMove;

	private Anim m_Anim_Sliding;

	private Anim m_Anim_SlidingLow;

	private Anim m_Anim_ClimbIdle;

	private Anim m_Anim_ClimbIdleHigh;

	private Anim m_Anim_ClimbVerticalMove;

	private Anim m_Anim_ClimbHorizontalMoveLeft;

	private Anim m_Anim_ClimbHorizontalMoveRight;

	private Anim m_Anim_PutOilOnSponge;

	private Anim m_Anim_SpongeRub;

	private Anim m_Anim_SpongeStand;

	/// <summary>
	/// Set by ClimbStartCheck each step; OnGUI shows the climb prompt while it is true and no climb
	/// is active.
	/// </summary>
	private bool m_ClimbableFaceFound;

	private static float c_StandingUpCameraHeight = 1.6f;

	private static float c_CrouchingCameraHeight = 0.8f;

	/// <summary>
	/// Works out to about 0.9, the camera height used while hanging on a face.
	/// </summary>
	private float c_ClimbingCameraHeight = PigKillaModePlayer.c_StandingUpCameraHeight - 0.6999999f;

	/// <summary>
	/// The current height and forward offset move toward their targets each frame in
	/// CameraUpdate_FPS; some transitions write both values to snap instantly.
	/// </summary>
	private float m_CurrentCameraHeight = PigKillaModePlayer.c_StandingUpCameraHeight;

	private float m_TargetCameraHeight = PigKillaModePlayer.c_StandingUpCameraHeight;

	private static float c_NormalCameraForwardOffset = 0.15f;

	private static float c_ClimbingCameraForwardOffset = 0.1f;

	private float m_TargetCameraForwardOffset = PigKillaModePlayer.c_NormalCameraForwardOffset;

	private float m_CurrentCameraForwardOffset = PigKillaModePlayer.c_NormalCameraForwardOffset;

	private float m_LastCheckpointSetTime;

	private CheckpointType m_LastCheckpointType;

	private GUIStyle m_GUIStyle = new GUIStyle();

	/// <summary>
	/// Cleared at the start of NewControlUpdate and set by MassageUpdate when a vulnerable fighter
	/// is in range; OnGUI then draws a red X instead of the crosshair.
	/// </summary>
	private bool m_FighterTargeted_Flag;

	/// <summary>
	/// Set by every Update; InputUpdate refreshes the held inputs only when a frame has run since
	/// the previous fixed step.
	/// </summary>
	private bool m_InputToProcess;

	private bool mb_MassageAccessoriesEquipped;

	private LevelObject m_SpongeLO;

	private LevelObject m_MassageOilBottleLO;

	/// <summary>
	/// False only during a third-person cutscene; it switches head-tilt compensation on the arms
	/// layer.
	/// </summary>
	private bool m_IsInFirstPerson = true;

	/// <summary>
	/// When true, AnimUpdate, the arms layer update and camera rotation are skipped.
	/// </summary>
	private bool m_DebugAnimMode;

	/// <summary>
	/// Saved player data (play time and equipment flag), created in OnInit and exchanged through
	/// GetContent and SetContent.
	/// </summary>
	private PigKillaPlayerContent m_PlayerContent;

	/// <summary>
	/// Climbing state; changes go through SetClimbState so that the enter and exit hooks run.
	/// </summary>
	private ClimbState m_Climb_State;

	private MapRenderer m_Climb_MapRenderer;

	private Map m_Climb_Map;

	private Face m_Climb_Face;

	/// <summary>
	/// Side index of the climbed face, passed to Face.getNormal and testFaceFlag.
	/// </summary>
	private int m_Climb_Side;

	/// <summary>
	/// Rotation that looks into the climbed face (forward is the negated face normal) with up along
	/// the climbing up axis; the climbing camera is built on it.
	/// </summary>
	private Quaternion m_Climb_BaseRotation;

	private Vector3 m_Climb_FaceWorldNormal;

	private Vector3 m_Climb_RightAxis = Vector3.right;

	/// <summary>
	/// Snapshot taken by ClimbStartBlend; Climb_BlendUpdate slerps from these rotations toward
	/// m_Climb_BaseRotation.
	/// </summary>
	private Quaternion m_Climb_BeforeBlendCameraRot;

	private Quaternion m_Climb_BeforeBlendRot;

	private Vector3 m_Climb_BeforeBlendPos;

	private Vector3[] ma_Climb_CtrlBeforeBlendPos = new Vector3[2];

	private Quaternion m_Climb_TargetRot;

	private Vector3 m_Climb_TargetPos;

	/// <summary>
	/// Seconds the blend must last before it may finish, even when the position is already reached.
	/// </summary>
	private float m_Climb_BlendMinTime;

	private float m_Climb_BlendMinTimer;

	private float m_Climb_RotationBlendTime;

	private float m_Climb_BlendDistance;

	private bool m_Climb_BlendActive;

	/// <summary>
	/// While true, scripted rotation (blend or exit) owns the camera and
	/// CameraRotationUpdate_ClimbingFPS does nothing.
	/// </summary>
	private bool m_Climb_CameraRotationUpdateForbidden = true;

	/// <summary>
	/// Time.time when climbing movement first fell below c_Climb_LowEfficiencyThreshold; -1 while
	/// movement is unobstructed.
	/// </summary>
	private float m_Climb_LowEfficiencyStartTime = -1f;

	private Vector3 m_Climb_Move = Vector3.zero;

	private float m_Climb_HorizontalInput;

	private float m_Climb_VerticalInput;

	/// <summary>
	/// Distance kept between the player and the climbed face along its normal; it is also passed to
	/// Map.pathMove.
	/// </summary>
	private static float c_Climb_Distance = 0.7f;

	/// <summary>
	/// Units per second used to move onto the face during the blend; at 50 steps per second that is
	/// 0.16 units per step.
	/// </summary>
	private static float c_ClimbBlendMoveSpeed = 8f;

	private static float c_Climb_MoveSpeed = 1f;

	private static float c_Climb_LowEfficiencyThreshold = 0.5f;

	/// <summary>
	/// Transit state moves between faces in two straight legs, start to intermediate and
	/// intermediate to target, while rotating from start to target rotation.
	/// </summary>
	private Vector3 m_Transit_StartPos;

	private Quaternion m_Transit_StartRotation;

	private Vector3 m_Transit_IntermediatePos;

	private Vector3 m_Transit_TargetPos;

	private Quaternion m_Transit_TargetRotation;

	private Face m_Transit_TargetFace;

	private int m_Transit_TargetSide;

	private float m_Transit_TotalTime;

	private float m_Transit_Timer;

	/// <summary>
	/// Degrees per second that bound transit duration; a 90 degree turn takes at least one second.
	/// </summary>
	private float c_Transit_MaxAngularSpeed = 90f;

	/// <summary>
	/// Climb exit slerps both the root and the camera from their start rotations to one upright end
	/// rotation.
	/// </summary>
	private Quaternion m_ClimbExit_StartCameraRotation;

	private Quaternion m_ClimbExit_StartRotation;

	private Quaternion m_ClimbExit_EndRotation;

	private float m_ClimbExit_TotalTime;

	private float m_ClimbExit_Timer;

	/// <summary>
	/// A 90 degree exit turn therefore takes 0.5 s.
	/// </summary>
	private float c_ClimbExit_MaxAngularSpeed = 180f;

	/// <summary>
	/// Attack and reload timers cycle in MassageUpdate; AttackAck limits each attack to a single
	/// hit.
	/// </summary>
	private float m_Massage_AttackTimer;

	private float m_Massage_ReloadTimer;

	private bool m_Massage_AttackAck;

	/// <summary>
	/// m_PlayerContent only exists after OnInit, hence the null check.
	/// </summary>
	public override void OnResetCurrentGameData()
	{
		if (m_PlayerContent != null)
		{
			m_PlayerContent.ResetCurrentGameData();
		}
	}

	public void Start()
	{
		m_Game = Game.getInstance();
	}

	/// <summary>
	/// Aligns the character object and this root transform: true snaps the character onto the root,
	/// false moves the root to wherever the character ended up (as after a cutscene). The character
	/// is then parented under the root again.
	/// </summary>
	public void CharacterGaoPosReset(bool b_CharacterIsTheOneWhoComes)
	{
		GameObject gameObject = m_Heron.gameObject;
		gameObject.transform.parent = null;
		if (b_CharacterIsTheOneWhoComes)
		{
			gameObject.transform.position = base.transform.position;
			gameObject.transform.rotation = base.transform.rotation;
		}
		else
		{
			base.transform.position = gameObject.transform.position;
			base.transform.rotation = gameObject.transform.rotation;
		}
		gameObject.transform.parent = base.transform;
	}

	/// <summary>
	/// Reports the bottom of the feet controller when the character exists, otherwise the root
	/// position.
	/// </summary>
	public override Vector3 getPosition()
	{
		Vector3 result = Vector3.zero;
		if (m_Heron && m_Heron.gameObject)
		{
			result = GetCtrlFeetBottomPos();
		}
		else
		{
			result = base.transform.position;
		}
		return result;
	}

	public override Vector3 getSight()
	{
		Vector3 result = Vector3.zero;
		if (m_Heron && m_Heron.gameObject)
		{
			result = m_Heron.gameObject.transform.forward;
		}
		else
		{
			result = base.transform.forward;
		}
		return result;
	}

	public float GetLookRotationX()
	{
		return m_Look_RotationX;
	}

	public float GetLookRotationY()
	{
		return m_Look_RotationY;
	}

	/// <summary>
	/// Adds a 30-unit trigger sphere plus a power emitter excluded from saving; OnInit attaches it
	/// to the feet controller so it travels with the player.
	/// </summary>
	public PowerDevice AddPowerDeviceTo(GameObject gao)
	{
		SphereCollider sphereCollider = gao.AddComponent<SphereCollider>();
		sphereCollider.radius = 30f;
		sphereCollider.isTrigger = true;
		m_PowerDevice = gao.AddComponent<PowerDevice>();
		m_PowerDevice.SetSaveEnabled(false);
		m_PowerDevice.isEmitter = true;
		m_PowerDevice.nativePower = 100f;
		m_PowerDevice.emitterRange = 30f;
		m_PowerDevice.emitterFullPowerRangeRatio = 0.8f;
		return m_PowerDevice;
	}

	public void Awake()
	{
	}

	/// <summary>
	/// Builds the character, the two controllers, animations and speed curves; every update method
	/// depends on these objects.
	/// </summary>
	public override void OnInit()
	{
		GameObject gameObject = new GameObject("Heron");
		LevelObject levelObject = gameObject.AddComponent<LevelObject>();
		levelObject.SetSaveEnabled(false);
		m_Heron = gameObject.AddComponent<Character>();
		m_Heron.Setup("UPDG:Skeleton:Heron", "UPDG:SkeletonAnimBank:Heron", "UPDG:SkeletonPatch:Heron", "CHAR.Heron", "UPDG:Anim:ANIM.Heron.Stand.0");
		m_Heron.destroyMRColmaps();
		SoundManager.PushLoadingRequest("UPDG:Audio:FootStep_1.wav", "FOOTSTEP.1", false, false);
		SoundManager.PushLoadingRequest("UPDG:Audio:JumpStart.wav", "JUMP.START", false, false);
		SoundManager.PushLoadingRequest("UPDG:Audio:JumpEnd.wav", "JUMP.END", false, false);
		SoundManager.PushLoadingRequest("UPDG:Audio:Pickup.ogg", "PICKUP", false, false);
		// Sets the head-to-camera offset so the camera sits at c_StandingUpCameraHeight; e.g. a
		// head bone 1.45 above the character origin gives 1.6 - 1.45 = 0.15.
		Bone bone = m_Heron.getSkeleton().getBone(new BoneId(BoneRole.Head, 0));
		if (bone != null)
		{
			Vector3 headOffset = bone.GetGao().transform.position - m_Heron.gameObject.transform.position;
			float headToCameraOffset = c_StandingUpCameraHeight - headOffset.magnitude;
			m_Heron.getSkeleton().setBodyAwareHeadBoneToCameraOffset(new Vector3(0f, headToCameraOffset, 0f));
		}
		ShowHead(false);
		// Controllers live on the player layer, which stops colliding with the no-player-collision
		// layer.
		Physics.IgnoreLayerCollision(Game.c_PlayerLayer, Game.c_NoPlayerCollisionLayer);
		ma_CharacterControllerGao[0] = new GameObject("PigKillaPlayer Feet Controller");
		ma_CharacterControllerGao[1] = new GameObject("PigKillaPlayer Head Controller");
		// Index 0 becomes the feet controller and index 1 the head controller, matching
		// c_FeetControllerId and c_HeadControllerId.
		for (int i = 0; i < 2; i++)
		{
			ma_CharacterControllerGao[i].layer = Game.c_PlayerLayer;
			levelObject = ma_CharacterControllerGao[i].AddComponent<LevelObject>();
			levelObject.SetSaveEnabled(false);
			ma_CharacterController[i] = ma_CharacterControllerGao[i].AddComponent<CharacterController>();
			ma_CharacterController[i].radius = m_PlayerRadius;
			ma_CharacterController[i].height = ma_CharacterController[i].radius * 2f;
			ma_CharacterController[i].slopeLimit = 45f;
			// Controllers are parented to the root's parent rather than to the root, so they move
			// on their own and the root follows them in MoveToMainCharacterController.
			ma_CharacterController[i].transform.parent = base.transform.parent;
			ma_CharacterControllerHelper[i] = new CharacterControllerHelper(ma_CharacterController[i]);
			PlayerRef playerRef = ma_CharacterControllerGao[i].AddComponent<PlayerRef>();
			bool isHead = i == c_HeadControllerId;
			playerRef.SetPlayer(this, isHead);
			playerRef.SetCharacterControllerHelper(ma_CharacterControllerHelper[i]);
		}
		AddPowerDeviceTo(ma_CharacterControllerGao[0]);
		CharacterGaoPosReset(true);
		DataTree dataTree = Game.getDataTree();
		m_Anim_Stand = dataTree.getAnim(m_Anim_Stand_Key);
		m_Anim_Run = dataTree.getAnim(m_Anim_Run_Key);
		m_Anim_Jump = dataTree.getAnim(m_Anim_Jump_Key);
		m_Anim_CrouchIdle = dataTree.getAnim(m_Anim_CrouchIdle_Key);
		m_Anim_CrouchMove = dataTree.getAnim(m_Anim_CrouchMove_Key);
		m_Anim_Sliding = dataTree.getAnim(m_Anim_Sliding_Key);
		m_Anim_SlidingLow = dataTree.getAnim(m_Anim_SlidingLow_Key);
		m_Anim_ClimbIdle = dataTree.getAnim(m_Anim_ClimbIdle_Key);
		m_Anim_ClimbIdleHigh = dataTree.getAnim(m_Anim_ClimbIdleHigh_Key);
		m_Anim_ClimbVerticalMove = dataTree.getAnim(m_Anim_ClimbVerticalMove_Key);
		m_Anim_ClimbHorizontalMoveRight = dataTree.getAnim(m_Anim_ClimbHorizontalMoveRight_Key);
		m_Anim_ClimbHorizontalMoveLeft = dataTree.getAnim(m_Anim_ClimbHorizontalMoveLeft_Key);
		m_Anim_PutOilOnSponge = dataTree.getAnim(m_Anim_PutOilOnSponge_Key);
		m_Anim_SpongeRub = dataTree.getAnim(m_Anim_SpongeRub_Key);
		m_Anim_SpongeStand = dataTree.getAnim(m_Anim_SpongeStand_Key);
		// Both envelopes are given three value pairs; the caps below use getFirstX as the inverse
		// of getY to find where the acceleration curve first reaches a speed fraction.
		m_Move_AccelerationCurve_MultiplierLength = 0.5f;
		m_Move_AccelerationCurve = new Enveloppe(0f, 3);
		m_Move_AccelerationCurve.setValuePair(0, 0.75f, 0.25f);
		m_Move_AccelerationCurve.setValuePair(1, 0.8f, 0.25f);
		m_Move_AccelerationCurve.setValuePair(2, 1f, 0.5f);
		m_Move_DecelerationCurve_MultiplierLength = 0.25f;
		m_Move_DecelerationCurve = new Enveloppe(1f, 3);
		m_Move_DecelerationCurve.setValuePair(0, 0.25f, 0.25f);
		m_Move_DecelerationCurve.setValuePair(1, 0.2f, 0.25f);
		m_Move_DecelerationCurve.setValuePair(2, 0f, 0.5f);
		// Walking and crouching cap at fraction 0.5 (4 / 8), a fresh slide at 1.0 (8 / 8), and a
		// finished slide at 0.5.
		m_Move_XMaxWhenWalking = m_Move_AccelerationCurve.getFirstX(c_WalkSpeed / c_RunSpeed);
		m_Move_XMaxWhenCrouching = m_Move_AccelerationCurve.getFirstX(c_CrouchingSpeed / c_RunSpeed);
		m_Move_XMaxForSlideMaxSpeed = m_Move_AccelerationCurve.getFirstX(c_SlideMaxSpeed / c_RunSpeed);
		m_Move_XMaxForSlideMinSpeed = m_Move_AccelerationCurve.getFirstX(c_SlideMinSpeed / c_RunSpeed);
		m_Look_OriginalRotation = base.transform.localRotation;
		m_PlayerContent = new PigKillaPlayerContent(this);
		Game.getInstance().SetPigKillaPlayer_TmpUntilThereIsABoardGameOrSomething(this);
		BouncyNPC.RegisterBouncer(base.gameObject);
	}

	/// <summary>
	/// Makes both controllers ignore the given collider; slots still empty before OnInit are
	/// skipped.
	/// </summary>
	public void CharContIgnoreCollider(Collider otherCollider)
	{
		for (int i = 0; i < 2; i++)
		{
			CharacterController characterController = ma_CharacterController[i];
			if (characterController != null)
			{
				Physics.IgnoreCollision(characterController, otherCollider, true);
			}
		}
	}

	public bool HasEquippedMassageAccessories()
	{
		return mb_MassageAccessoriesEquipped;
	}

	/// <summary>
	/// Does nothing until the character exists. Equipping creates only the missing props, so
	/// repeated calls do not duplicate them; unequipping destroys both props and stops the arms
	/// layer. The flag is mirrored into m_PlayerContent for saving.
	/// </summary>
	public void EquipMassageAccessories(bool b_Equip)
	{
		if (m_Heron != null)
		{
			if (b_Equip)
			{
				if (m_SpongeLO == null)
				{
					m_SpongeLO = LevelObject.Factory_CreateLO("Heron's wild sponge", null, false);
					MapRenderer.Factory_FromMap(m_SpongeLO, "UPDG:Map:Sponge", false, false);
					m_Heron.equip(m_SpongeLO.gameObject, new BoneId(BoneRole.Hand, 0), new Vector3(0.1f, -0.16f, 0.135f), new Vector3(2f, 280f, 270f));
				}
				if (m_MassageOilBottleLO == null)
				{
					m_MassageOilBottleLO = LevelObject.Factory_CreateLO("Heron's awesome sauce", null, false);
					MapRenderer.Factory_FromMap(m_MassageOilBottleLO, "UPDG:Map:MassageOilBottle", false, false);
					m_Heron.equip(m_MassageOilBottleLO.gameObject, new BoneId(BoneRole.Hand, 1), new Vector3(0.19f, -0.15f, 0.13f), new Vector3(270f, 90f, 0f));
				}
			}
			else
			{
				if (m_SpongeLO != null)
				{
					UnityEngine.Object.Destroy(m_SpongeLO.gameObject);
					m_SpongeLO = null;
				}
				if (m_MassageOilBottleLO != null)
				{
					UnityEngine.Object.Destroy(m_MassageOilBottleLO.gameObject);
					m_MassageOilBottleLO = null;
				}
				m_Heron.AnimStop(AnimLayer.Arms, true);
			}
			mb_MassageAccessoriesEquipped = b_Equip;
			m_PlayerContent.mb_MassageAccessoriesEquipped = b_Equip;
		}
	}

	public void OnDestroy()
	{
		BouncyNPC.UnregisterBouncer(base.gameObject);
	}

	/// <summary>
	/// Clearing the flag makes the next FixedUpdate reapply the feet/head collision ignore.
	/// </summary>
	public void OnEnable()
	{
		Screen.lockCursor = true;
		m_PhysicsIgnoreFilterSetup = false;
	}

	/// <summary>
	/// Releases the cursor and sets fog density to zero.
	/// </summary>
	public void OnDisable()
	{
		Screen.lockCursor = false;
		RenderSettings.fogDensity = 0f;
	}

	public override GameObject GetCamera()
	{
		return m_HeadCamera;
	}

	/// <summary>
	/// Forces the stand animation at normal pitch; in a third-person cutscene the head mesh is
	/// shown so it is visible from outside.
	/// </summary>
	public override void OnCutsceneStart(bool firstPersonCutscene)
	{
		m_IsInFirstPerson = firstPersonCutscene;
		if (m_Heron != null && m_Anim_Stand != null)
		{
			m_Heron.AnimPlay(m_Anim_Stand, AnimFlag.StopAtEnd | AnimFlag.ForceRestart);
			m_Heron.AnimPitchSet(1f);
		}
		if (!firstPersonCutscene)
		{
			ShowHead(true);
		}
	}

	/// <summary>
	/// Order matters: in first person the camera's yaw and pitch are absorbed into the look angles
	/// before the root moves; the root then takes the character's pose, third-person cutscenes
	/// rebuild yaw from that pose, and the controllers are placed around it. A crouching player
	/// gets the head collapsed back onto the feet.
	/// </summary>
	public override void OnCutsceneEnd(bool firstPersonCutscene)
	{
		m_IsInFirstPerson = true;
		if (firstPersonCutscene)
		{
			AcknowledgeCameraOrientation();
		}
		CharacterGaoPosReset(false);
		if (!firstPersonCutscene)
		{
			AcknowledgePlayerOrientation();
		}
		ResetCharacterControllersPos();
		if (m_Crouching)
		{
			MoveHeadCtrlToFeetCtrl();
		}
		if (!firstPersonCutscene)
		{
			ShowHead(false);
		}
		if (m_Heron)
		{
			Game.mapOccurenceAnimStop("UPDG:Map:Char_Heron_Head:OCCURENCE:Player", "UPDG:Map:Char_Heron_Head:SLOT:Face");
		}
	}

	/// <summary>
	/// Leaves any climb before unloading, which also clears references to the climbed map renderer.
	/// </summary>
	public override void OnBeforeUnload()
	{
		ClimbOff();
	}

	public override void OnAfterLevelLoading(AfterLevelLoadingCallback callbackType)
	{
	}

	/// <summary>
	/// Toggles the renderer of the head bone object; OnInit hides it for the first-person view.
	/// </summary>
	public void ShowHead(bool b_Show)
	{
		if (m_Heron)
		{
			GameObject head = m_Heron.getGameObjectByBoneId(new BoneId(BoneRole.Head, 0));
			if (head)
			{
				head.renderer.enabled = b_Show;
			}
		}
	}

	/// <summary>
	/// Runs once per frame while the player is alive and no cutscene plays; it only raises flags,
	/// so a press between physics steps is not lost.
	/// </summary>
	public void Update_CheckInputFlags()
	{
		m_InputToProcess = true;
		if (InputManager.GetKeyDown(InputControl.JUMP))
		{
			m_Input_JumpFlag = true;
		}
		if (InputManager.GetActionButtonDown())
		{
			m_Input_ActionFlag = true;
		}
		if (InputManager.GetKey(InputControl.ACTION))
		{
			m_Input_ActionHeldFlag = true;
		}
		if (InputManager.GetKey(InputControl.CROUCH))
		{
			m_Input_CrouchFlag = true;
		}
	}

	/// <summary>
	/// Clears the latched action for the rest of this step and asks InputManager to consume the
	/// press.
	/// </summary>
	public void ConsumeActionInput()
	{
		m_Input_Action = false;
		InputManager.ConsumeActionButtonDown();
	}

	/// <summary>
	/// Nothing runs while a menu is open, including play-time counting.
	/// </summary>
	public void Update()
	{
		if (!Game.getInstance().MenuIsActive())
		{
			InteractionPlayerUpdate();
			if (!m_CutsceneIsPlaying && m_IsAlive)
			{
				Update_CheckInputFlags();
				CameraUpdate();
			}
			if (m_Heron != null && !m_DebugAnimMode)
			{
				AnimUpdate_ArmsLayer(m_IsInFirstPerson);
			}
			m_PlayerContent.m_PlayTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// The collision-ignore setup runs even while a menu is open; the rest waits for the menu to
	/// close.
	/// </summary>
	public void FixedUpdate()
	{
		ColliderIgnoreFilterUpdate();
		if (!Game.getInstance().MenuIsActive())
		{
			InputUpdate();
			if (!m_CutsceneIsPlaying)
			{
				NewControlUpdate();
				if (m_IsAlive)
				{
					InteractionPlayerFixedUpdate();
				}
			}
		}
	}

	/// <summary>
	/// Feet and head controllers overlap whenever the head is collapsed onto the feet, so collision
	/// between them is disabled once per enable.
	/// </summary>
	public void ColliderIgnoreFilterUpdate()
	{
		if (!m_PhysicsIgnoreFilterSetup)
		{
			Physics.IgnoreCollision(ma_CharacterController[0], ma_CharacterController[1], true);
			m_PhysicsIgnoreFilterSetup = true;
		}
	}

	/// <summary>
	/// Jump and action are one-shot: each fixed step takes the latched press and clears it. Crouch
	/// and held action refresh only after a frame has run, so when two fixed steps share one frame
	/// the second keeps the previous held values instead of reading false.
	/// </summary>
	public void InputUpdate()
	{
		m_Input_Jump = m_Input_JumpFlag;
		m_Input_Action = m_Input_ActionFlag;
		m_Input_JumpFlag = false;
		m_Input_ActionFlag = false;
		InteractionPlayerSetActionInput(m_Input_Action);
		if (m_InputToProcess)
		{
			m_InputToProcess = false;
			m_Input_Crouch = m_Input_CrouchFlag;
			m_Input_ActionHeld = m_Input_ActionHeldFlag;
			m_Input_CrouchFlag = false;
			m_Input_ActionHeldFlag = false;
		}
	}

	/// <summary>
	/// True when every component lies strictly inside ±_toler; e.g. (0.05, 0, 0) passes with 0.1,
	/// while (0.1, 0, 0) fails.
	/// </summary>
	public bool vectorNullToler(Vector3 _vector, float _toler)
	{
		if (_vector.x > -_toler && _vector.x < _toler && _vector.y > -_toler && _vector.y < _toler && _vector.z > -_toler && _vector.z < _toler)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps the speed continuous across a switch: the current Y is mapped to the X on the other
	/// curve that first gives the same speed.
	/// </summary>
	public void swapCurrentAccelerationCurve()
	{
		if (m_Move_IsAccelerating)
		{
			m_Move_CurrentCurveX = m_Move_DecelerationCurve.getFirstX(m_Move_CurrentCurveY);
			m_Move_IsAccelerating = false;
		}
		else
		{
			m_Move_CurrentCurveX = m_Move_AccelerationCurve.getFirstX(m_Move_CurrentCurveY);
			m_Move_IsAccelerating = true;
		}
	}

	/// <summary>
	/// No advance on a jump frame. Afterwards X is capped: walking or backing up, then crouching,
	/// then sliding, in that priority. A slide cap moves from the max-speed X to the min-speed X as
	/// the slide ages; at 0.25 s of 0.5 s it is halfway, and Mathf.Lerp keeps it at the min-speed X
	/// after that.
	/// </summary>
	public void MoveDirectionUpdate_CurveXUpdate(bool willJumpThisFrame, bool walking, bool goingBackward)
	{
		if (willJumpThisFrame)
		{
			return;
		}
		if (m_Move_IsAccelerating)
		{
			m_Move_CurrentCurveX += Time.fixedDeltaTime * (1f / m_Move_AccelerationCurve_MultiplierLength);
		}
		else
		{
			m_Move_CurrentCurveX += Time.fixedDeltaTime * (1f / m_Move_DecelerationCurve_MultiplierLength);
		}
		float maxCurveX = 1f;
		if (walking || goingBackward)
		{
			maxCurveX = m_Move_XMaxWhenWalking;
		}
		else if (m_Crouching)
		{
			maxCurveX = m_Move_XMaxWhenCrouching;
		}
		else if (m_Sliding)
		{
			float slideRatio = GetSlideRatio();
			maxCurveX = Mathf.Lerp(m_Move_XMaxForSlideMaxSpeed, m_Move_XMaxForSlideMinSpeed, slideRatio);
		}
		if (m_Move_CurrentCurveX > maxCurveX)
		{
			m_Move_CurrentCurveX = maxCurveX;
		}
	}

	/// <summary>
	/// Reads the speed fraction off whichever curve is active at the current X.
	/// </summary>
	public void MoveDirectionUpdate_CurveYUpdate()
	{
		if (m_Move_IsAccelerating)
		{
			m_Move_CurrentCurveY = m_Move_AccelerationCurve.getY(m_Move_CurrentCurveX);
		}
		else
		{
			m_Move_CurrentCurveY = m_Move_DecelerationCurve.getY(m_Move_CurrentCurveX);
		}
	}

	/// <summary>
	/// Accepts a latched jump press when grounded or within the coyote window of
	/// TouchFloorBuffered.
	/// </summary>
	public bool ValidJumpInput()
	{
		bool result = false;
		if (m_Input_Jump && (m_TouchesFloor || TouchFloorBuffered()))
		{
			result = true;
		}
		return result;
	}

	public float GetMoveYInput()
	{
		return InputManager.GetAxis(InputControl.STRAIGHT);
	}

	public float GetMoveXInput()
	{
		return InputManager.GetAxis(InputControl.STRAFE);
	}

	public float GetCameraYInput()
	{
		return InputManager.GetAxis(InputControl.PITCH);
	}

	public float GetCameraXInput()
	{
		return InputManager.GetAxis(InputControl.YAW);
	}

	/// <summary>
	/// Converts input into m_MoveDirection unless an ejection is running.
	/// </summary>
	public void MoveDirectionUpdate()
	{
		if (m_EjectionTimer <= 0f)
		{
			float forwardInput = GetMoveYInput();
			float strafeInput = GetMoveXInput();
			// A slide pushes forward regardless of stick input.
			if (m_Sliding)
			{
				forwardInput = 1f;
			}
			bool walking = false;
			bool willJumpThisFrame = ValidJumpInput();
			// Shift or a light stick push between 0.2 and 0.5 means walking, which caps speed at
			// the walking X.
			if (UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift) || (forwardInput > 0.2 && forwardInput < 0.5f))
			{
				walking = true;
			}
			// Inputs beyond ±0.2 snap to ±1; smaller values pass through unchanged and still count
			// as moving in movingForward.
			if (forwardInput > 0.2)
			{
				forwardInput = 1f;
			}
			else if (forwardInput < -0.2)
			{
				forwardInput = -1f;
			}
			if (strafeInput > 0.2)
			{
				strafeInput = 1f;
			}
			else if (strafeInput < -0.2)
			{
				strafeInput = -1f;
			}
			bool movingForward = forwardInput != 0f && !m_Move_ForwardSpeedIsMuted;
			// The curve only swaps while grounded, so the speed curve keeps running unchanged in
			// the air.
			if (m_Move_IsAccelerating != movingForward && m_TouchesFloor)
			{
				swapCurrentAccelerationCurve();
			}
			// Backward input (-1) uses the walking cap as well.
			MoveDirectionUpdate_CurveXUpdate(willJumpThisFrame, walking, forwardInput == -1f);
			MoveDirectionUpdate_CurveYUpdate();
			m_Input_LastValidForward = forwardInput;
			m_Input_LastValidStrafe = strafeInput;
			float forwardSpeed = m_Move_CurrentCurveY * c_RunSpeed * m_Input_LastValidForward;
			float strafeSpeed = c_RunStrafeSpeed * m_Input_LastValidStrafe;
			// On the ground the velocity is set directly; in the air or while sliding it eases
			// toward the input by 2 × fixedDeltaTime per step (4% at 50 Hz), and the reported
			// speeds are read back from the blended vector.
			if (m_TouchesFloor && !m_Sliding)
			{
				m_MoveDirection = new Vector3(strafeSpeed, 0f, forwardSpeed);
				m_MoveDirection = base.transform.TransformDirection(m_MoveDirection);
			}
			else
			{
				Vector3 targetDirection = base.transform.TransformDirection(new Vector3(strafeSpeed, 0f, forwardSpeed));
				m_MoveDirection = Vector3.Lerp(m_MoveDirection, targetDirection, Time.fixedDeltaTime * 2f);
				Vector3 localDirection = base.transform.InverseTransformDirection(m_MoveDirection);
				forwardSpeed = localDirection.z;
				strafeSpeed = localDirection.x;
			}
			m_Move_ForwardSpeed = forwardSpeed;
			m_Move_StrafeSpeed = strafeSpeed;
			// Once muted forward speed has decelerated almost to the end of its curve, forward
			// input counts again.
			if (m_Move_ForwardSpeedIsMuted && !m_Move_IsAccelerating && m_Move_CurrentCurveX > 0.99)
			{
				m_Move_ForwardSpeedIsMuted = false;
			}
		}
		else if (m_EjectionTotalTime > 0f)
		{
			float t = m_EjectionTimer / m_EjectionTotalTime;
			UnityEngine.Debug.Log("ejectionRatio: " + t);
			m_MoveDirection = Vector3.Lerp(Vector3.zero, m_EjectionVector, t);
		}
	}

	/// <summary>
	/// Center of the feet sphere minus half its height plus the skin width; with height 1.1 that is
	/// 0.63 below the center.
	/// </summary>
	public Vector3 GetCtrlFeetBottomPos()
	{
		Vector3 position = GetCtrlGao(Ctrl.Feet).transform.position;
		return position - Vector3.up * (GetCtrl(Ctrl.Feet).height / 2f + c_SkinWidth);
	}

	public CharacterController GetCtrl(Ctrl ctrlId)
	{
		return ma_CharacterController[(int)ctrlId];
	}

	public CharacterControllerHelper GetCtrlHelper(Ctrl ctrlId)
	{
		return ma_CharacterControllerHelper[(int)ctrlId];
	}

	public GameObject GetCtrlGao(Ctrl ctrlId)
	{
		return ma_CharacterControllerGao[(int)ctrlId];
	}

	public Vector3 GetCtrlCurrentUpAxis()
	{
		return m_CharacterControllerCurrentUpAxis;
	}

	public Vector3 GetCtrlTargetUpAxis()
	{
		return m_CharacterControllerTargetUpAxis;
	}

	public void SetCtrlHelperEfficiency(Ctrl ctrlId, float efficiency)
	{
		ma_CharacterControllerEfficiency[(int)ctrlId] = efficiency;
	}

	public float GetCtrlHelperEfficiency(Ctrl ctrlId)
	{
		return ma_CharacterControllerEfficiency[(int)ctrlId];
	}

	/// <summary>
	/// The floor counts as touched when the feet helper reports floor or controlled floor, or when
	/// Unity's move reported Below; OnTouchFloorChange fires only when the state changes.
	/// </summary>
	public void PostMoveFlagUpdate(CollisionFlags colFlags)
	{
		CharacterControllerHelper ctrlHelper = GetCtrlHelper(Ctrl.Feet);
		bool nowTouching = (ctrlHelper.HasCol(EColFlag.CEF_Floor) || ctrlHelper.HasCol(EColFlag.CEF_ControlledFloor) || (colFlags & CollisionFlags.Below) == CollisionFlags.Below);
		m_TouchesWall = ctrlHelper.HasCol(EColFlag.CEF_Side);
		m_TouchesCeiling = ctrlHelper.HasCol(EColFlag.CEF_Ceiling);
		if (nowTouching != m_TouchesFloor)
		{
			m_TouchesFloor = nowTouching;
			OnTouchFloorChange(nowTouching);
		}
	}

	/// <summary>
	/// Compares the feet-to-head offset with the expected 0.7 (±0.1) and compares the two
	/// controllers' efficiencies (±0.5). A head below 0.6 either cancels a jump (HeadUpwardLimited)
	/// or forces a crouch. A blocked or overshooting head forces a crouch on the ground, and
	/// otherwise freezes horizontal movement (HeadLateralLimited). Blocked feet while the head went
	/// through give SlideRule.
	/// </summary>
	public void EvaluateCharacterControllerStatus()
	{
		float expectedOffset = GetExpectedOffsetBetweenCharacterControllers();
		float currentOffset = GetCurrentVerticalOffset();
		bool touchesFloor = m_TouchesFloor;
		bool climbing = ClimbIsActive();
		float feetEfficiency = GetCtrlHelperEfficiency(Ctrl.Feet);
		float headEfficiency = GetCtrlHelperEfficiency(Ctrl.Head);
		float efficiencyTolerance = 0.5f;
		bool headBlocked = headEfficiency < feetEfficiency - efficiencyTolerance;
		bool feetBlocked = feetEfficiency < headEfficiency - efficiencyTolerance;
		CharacterControllerStatus status = CharacterControllerStatus.Normal;
		float offsetTolerance = 0.1f;
		bool headTooLow = currentOffset < expectedOffset - offsetTolerance;
		if (headTooLow)
		{
			if (m_Move_IsJumping)
			{
				status = CharacterControllerStatus.HeadUpwardLimited;
				cancelJump();
			}
			else
			{
				status = CharacterControllerStatus.CrouchRule;
			}
		}
		else if (headBlocked || currentOffset > expectedOffset + offsetTolerance)
		{
			if (touchesFloor && !climbing)
			{
				status = CharacterControllerStatus.CrouchRule;
			}
			else
			{
				status = CharacterControllerStatus.HeadLateralLimited;
			}
		}
		else if (feetBlocked && !climbing)
		{
			status = CharacterControllerStatus.SlideRule;
		}
		m_CharacterControllerStatus = status;
		// A forced crouch cannot start mid-slide; a crouch ends only when the status is Normal and
		// crouch is not held.
		if (!m_Crouching)
		{
			if (status == CharacterControllerStatus.CrouchRule && !m_Sliding)
			{
				CrouchStart();
			}
		}
		else if (status == CharacterControllerStatus.Normal && !m_Input_Crouch)
		{
			CrouchEnd();
		}
		// A slide ends early once the head is back at or above its normal height over the feet.
		if (m_Sliding && currentOffset >= expectedOffset)
		{
			SlideEnd_StandingUp();
		}
	}

	/// <summary>
	/// Moves the feet without gravity along m_Climb_Move and records how much of the lateral move
	/// happened.
	/// </summary>
	public void ClimbMoveUpdate()
	{
		CharacterControllerHelper ctrlHelper = GetCtrlHelper(Ctrl.Feet);
		m_CollisionFlags = ctrlHelper.GravityFreeMove(m_Climb_Move);
		SetCtrlHelperEfficiency(Ctrl.Feet, ctrlHelper.GetPreviousLateralEfficientyRatio());
	}

	/// <summary>
	/// Feet move first with velocity and gravity; the head then chases a target derived from the
	/// feet. Normally the target is where the feet meant to go, at the feet's height, raised by 0.7
	/// along the up axis. So when a low obstacle stops the feet, the head moves on and
	/// EvaluateCharacterControllerStatus sees blocked feet.
	/// </summary>
	public void MoveUpdate()
	{
		float headUpOffset = GetDefaultCharacterControllerUpOffset(Ctrl.Head);
		float feetUpOffset = GetDefaultCharacterControllerUpOffset(Ctrl.Feet);
		CharacterControllerHelper feetCtrlHelper = GetCtrlHelper(Ctrl.Feet);
		Vector3 move = m_MoveDirection;
		// A head blocked sideways in the air stops horizontal movement for this step, though
		// gravity still applies.
		if (m_CharacterControllerStatus == CharacterControllerStatus.HeadLateralLimited)
		{
			move = Vector3.zero;
		}
		m_CollisionFlags = feetCtrlHelper.Move(move, m_GravityAcc, Time.fixedDeltaTime);
		SetCtrlHelperEfficiency(Ctrl.Feet, feetCtrlHelper.GetPreviousLateralEfficientyRatio());
		Vector3 upAxis = GetCtrlTargetUpAxis();
		Vector3 previousExpectedPos = feetCtrlHelper.GetPreviousExpectedPos();
		Vector3 position = GetCtrlGao(Ctrl.Feet).transform.position;
		GameObject headCtrlGao = GetCtrlGao(Ctrl.Head);
		CharacterControllerHelper headCtrlHelper = GetCtrlHelper(Ctrl.Head);
		Vector3 headTargetPos = Vector3.zero;
		// While sliding, the head target is the feet position lifted to the head's current height,
		// so the head only follows sideways.
		if (m_Sliding)
		{
			headTargetPos = Utils.LineIntersectionWithPlaneGet(headCtrlGao.transform.position, upAxis, position, upAxis).mVector3;
		}
		else
		{
			Vector3 expectedPosAtFeetLevel = Utils.LineIntersectionWithPlaneGet(position, upAxis, previousExpectedPos, upAxis).mVector3;
			float headToFeetOffset = headUpOffset - feetUpOffset;
			headTargetPos = expectedPosAtFeetLevel + upAxis * headToFeetOffset;
		}
		Vector3 headMove = headTargetPos - headCtrlGao.transform.position;
		headCtrlHelper.GravityFreeMove(headMove);
		SetCtrlHelperEfficiency(Ctrl.Head, headCtrlHelper.GetPreviousLateralEfficientyRatio());
		// Floor flags are updated from the feet move only, after both controllers have moved.
		PostMoveFlagUpdate(m_CollisionFlags);
	}

	public float GetDefaultCharacterControllerUpOffset(Ctrl ctrlId)
	{
		return GetDefaultCharacterControllerUpOffset((int)ctrlId);
	}

	/// <summary>
	/// Default height of each controller's center above the root: 0.55 for the feet, so the
	/// sphere's bottom sits at the root, and 1.25 for the head. Any other id gives 0.
	/// </summary>
	public float GetDefaultCharacterControllerUpOffset(int ctrlId)
	{
		float offset = 0f;
		if (ctrlId == c_FeetControllerId)
		{
			offset = 0.55f;
		}
		else if (ctrlId == c_HeadControllerId)
		{
			offset = 1.25f;
		}
		return offset;
	}

	public float GetExpectedOffsetBetweenCharacterControllers()
	{
		return GetDefaultCharacterControllerUpOffset(c_HeadControllerId) - GetDefaultCharacterControllerUpOffset(c_FeetControllerId);
	}

	/// <summary>
	/// Unsigned distance along the root's up axis between the feet center and the head's projection
	/// onto that axis.
	/// </summary>
	public float GetCurrentVerticalOffset()
	{
		Vector3 up = base.transform.up;
		Vector3 position = ma_CharacterControllerGao[c_FeetControllerId].transform.position;
		Vector3 point = ma_CharacterControllerGao[c_HeadControllerId].transform.position;
		Vector3 headPosOnAxis = Utils.OrthoProjectPointOnLine(point, position, position + up);
		float result = Vector3.Distance(position, headPosOnAxis);
		return result;
	}

	/// <summary>
	/// Distance between the feet center and the head projected onto the plane through the feet
	/// perpendicular to up.
	/// </summary>
	public float GetCurrentLateralOffset()
	{
		Vector3 up = base.transform.up;
		Vector3 position = ma_CharacterControllerGao[c_FeetControllerId].transform.position;
		Vector3 position2 = ma_CharacterControllerGao[c_HeadControllerId].transform.position;
		BoolVector boolVector = Utils.LineIntersectionWithPlaneGet(position, up, position2, -up);
		float result = Vector3.Distance(position, boolVector.mVector3);
		return result;
	}

	/// <summary>
	/// Places the root, rebuilds both controllers around it and derives the look yaw from the new
	/// rotation.
	/// </summary>
	public override void teleport(Vector3 position, Quaternion rotation)
	{
		base.transform.position = position;
		base.transform.rotation = rotation;
		ResetCharacterControllersPos();
		AcknowledgePlayerOrientation();
	}

	/// <summary>
	/// The look angles are applied immediately through CameraRotationUpdate_StandardFPS, which also
	/// reads this frame's look input.
	/// </summary>
	public void teleport(Vector3 position, float lookRotationX, float lookRotationY)
	{
		base.transform.position = position;
		ResetCharacterControllersPos();
		m_Look_RotationX = lookRotationX;
		m_Look_RotationY = lookRotationY;
		CameraRotationUpdate_StandardFPS();
	}

	public override ManifestSerializable GetContent()
	{
		return m_PlayerContent;
	}

	/// <summary>
	/// Only PigKillaPlayerContent data is accepted; any other type returns false and loads nothing.
	/// </summary>
	public override bool SetContent(ManifestData data)
	{
		if (data.GetSerializedType() == typeof(PigKillaPlayerContent))
		{
			CommonSerializer.MSLoadData(SaveType.Player, m_PlayerContent, data, Game.getInstance().getCurrentLevel().GetTaggedBehaviourDictionary());
			UnityEngine.Debug.Log("PigKillaPlayer : SetContent");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Saving or loading is refused during any transient movement state, a cutscene, or death.
	/// </summary>
	public override bool AvailableForSaveLoad()
	{
		return !ClimbIsActive() && !m_CutsceneIsPlaying && !m_Sliding && !m_Crouching && !m_Move_IsJumping && m_IsAlive;
	}

	public override void OnCheckpointSet(CheckpointType type)
	{
		m_LastCheckpointSetTime = Time.time;
		m_LastCheckpointType = type;
	}

	/// <summary>
	/// Feet center at 0.55 and head center at 1.25 above the root, along the root's up axis.
	/// </summary>
	public void ResetCharacterControllersPos()
	{
		Vector3 up = base.transform.up;
		ma_CharacterControllerGao[c_FeetControllerId].transform.position = base.transform.position + up * GetDefaultCharacterControllerUpOffset(c_FeetControllerId);
		ma_CharacterControllerGao[c_HeadControllerId].transform.position = base.transform.position + up * GetDefaultCharacterControllerUpOffset(c_HeadControllerId);
	}

	public void MoveHeadCtrlToFeetCtrl()
	{
		ma_CharacterControllerGao[c_HeadControllerId].transform.position = ma_CharacterControllerGao[c_FeetControllerId].transform.position;
	}

	public void MoveFeetCtrlToHeadCtrl()
	{
		ma_CharacterControllerGao[c_FeetControllerId].transform.position = ma_CharacterControllerGao[c_HeadControllerId].transform.position;
	}

	public void ResetSpeedToZero()
	{
		m_Move_CurrentCurveX = 0f;
		m_MoveDirection = Vector3.zero;
	}

	/// <summary>
	/// Re-syncs the curve X with the real velocity, e.g. after landing; a speed of 4 gives fraction
	/// 0.5, and anything above 8 is treated as 1.
	/// </summary>
	public void CorrectCurveValues()
	{
		float magnitude = m_MoveDirection.magnitude;
		float speedRatio = magnitude / c_RunSpeed;
		if (speedRatio > 1f)
		{
			speedRatio = 1f;
		}
		m_Move_CurrentCurveX = ((!m_Move_IsAccelerating) ? m_Move_DecelerationCurve.getFirstX(speedRatio) : m_Move_AccelerationCurve.getFirstX(speedRatio));
	}

	/// <summary>
	/// Landing or leaving by a jump disables the coyote buffer; walking off a ledge records the
	/// time that starts it.
	/// </summary>
	public void OnTouchFloorChange(bool nowTouching)
	{
		if (nowTouching)
		{
			m_TouchesFloorEndTime = -100f;
			CorrectCurveValues();
		}
		else if (m_Move_IsJumping)
		{
			m_TouchesFloorEndTime = -100f;
		}
		else
		{
			m_TouchesFloorEndTime = Time.fixedTime;
		}
	}

	/// <summary>
	/// E.g. after walking off at fixedTime 10.00, jumps are accepted until just before 10.16.
	/// </summary>
	public bool TouchFloorBuffered()
	{
		bool result = false;
		if (m_TouchesFloor)
		{
			result = true;
		}
		else
		{
			float timeSinceFloor = Time.fixedTime - m_TouchesFloorEndTime;
			if (timeSinceFloor < c_TouchFloorBufferingDelay)
			{
				result = true;
			}
		}
		return result;
	}

	public override void OnDeath()
	{
		Game.getInstance().FadeIn(0.5f, Color.black);
	}

	public override void OnRevive()
	{
		Game.getInstance().FadeOut(0.75f);
	}

	/// <summary>
	/// The vertical part of the push goes into m_GravityAcc and the horizontal part into
	/// m_MoveDirection; for time seconds MoveDirectionUpdate fades that horizontal push instead of
	/// reading input.
	/// </summary>
	public void ForceEject(Vector3 direction, float strength, float time)
	{
		m_Move_IsJumping = true;
		direction.Normalize();
		m_GravityAcc = Vector3.up * direction.y * strength;
		m_MoveDirection.x = direction.x * strength;
		m_MoveDirection.y = 0f;
		m_MoveDirection.z = direction.z * strength;
		m_EjectionTotalTime = time;
		m_EjectionTimer = m_EjectionTotalTime;
		m_EjectionVector = m_MoveDirection;
	}

	/// <summary>
	/// Being pushed downward while standing kills the player; otherwise the push is applied once,
	/// with no fading timer.
	/// </summary>
	public void EjectOrDie(Vector3 direction, float strength)
	{
		if (m_TouchesFloor && direction.y < 0f)
		{
			Die();
		}
		else
		{
			m_Move_IsJumping = true;
			direction.Normalize();
			m_GravityAcc = Vector3.up * direction.y * strength;
			m_MoveDirection = direction * strength;
		}
	}

	/// <summary>
	/// Upward speed is m_Gravity × strength; a normal jump (0.325) gives 9.75 units/s, about a 1.58
	/// unit apex under gravity 30.
	/// </summary>
	public void Jump(float strength)
	{
		m_GravityAcc = Vector3.up * m_Gravity * strength;
		m_Move_IsJumping = true;
		m_TouchesFloorEndTime = -100f;
		SoundManager.Play2D("UPDG.Audio.JUMP.START");
	}

	/// <summary>
	/// Only upward velocity is cleared, so a falling player keeps falling.
	/// </summary>
	public void cancelJump()
	{
		if (m_GravityAcc.y > 0f)
		{
			m_GravityAcc = Vector3.zero;
		}
	}

	public void OnJumpEnd()
	{
		AudioClip audioClip = Game.getDataTree().getAudioClip("UPDG.Audio.JUMP.END");
		if (audioClip != null)
		{
			Game.getInstance().PlayOneShot(audioClip, 0.5f);
		}
	}

	public override void OnPickUp(string item, int variant, int count)
	{
		base.OnPickUp(item, variant, count);
		SoundManager.Play2D("UPDG.Audio.PICKUP");
	}

	/// <summary>
	/// Order: end a jump on landing, apply gravity, then launch if needed.
	/// </summary>
	public void GravityUpdate()
	{
		if (m_Move_IsJumping && m_TouchesFloor)
		{
			m_Move_IsJumping = false;
			OnJumpEnd();
		}
		m_GravityAcc += Vector3.up * -m_Gravity * Time.fixedDeltaTime;
		// A normal jump wins over a bounce; the bounce height scales the jump by 0.05 per unit.
		if (ValidJumpInput())
		{
			Jump(0.325f);
		}
		else if (m_Bounce_Received && m_TouchesFloor)
		{
			Jump(0.05f * m_Bounce_Height);
		}
		// A jump pad launches at full strength (30 units/s upward) and replaces the horizontal
		// velocity with 12 × its direction.
		if (m_JumpPad_IsAvailable)
		{
			Jump(1f);
			m_MoveDirection = 12f * m_JumpPad_Direction;
			m_JumpPad_IsAvailable = false;
		}
		else if (m_TouchesFloor && m_GravityAcc.y <= 0f)
		{
			m_GravityAcc = -Vector3.up;
		}
	}

	/// <summary>
	/// Leans the character's yaw by 5 degrees per unit of strafe speed (full strafe 6 gives 30
	/// degrees), easing at 8 × fixedDeltaTime per step; small strafe speeds lean back to zero.
	/// </summary>
	public void HeronLocalRotationUpdate()
	{
		float targetYaw = 0f;
		if (Mathf.Abs(m_Move_StrafeSpeed) > 0.15)
		{
			targetYaw = 5f * m_Move_StrafeSpeed;
		}
		float y = m_Heron.transform.localEulerAngles.y;
		if (y != targetYaw)
		{
			Vector3 localEulerAngles = m_Heron.transform.localEulerAngles;
			localEulerAngles.y = Mathf.LerpAngle(y, targetYaw, Time.fixedDeltaTime * 8f);
			m_Heron.transform.localEulerAngles = localEulerAngles;
		}
	}

	/// <summary>
	/// Picks the arms-layer animation from the massage timers and, in first person with a weighted
	/// arms layer, tilts the head by look pitch scaled by the layer's weight ratio.
	/// </summary>
	public void AnimUpdate_ArmsLayer(bool isFirstPerson)
	{
		Anim currentAnim = m_Heron.AnimCurrentGet(AnimLayer.Arms);
		Anim wantedAnim = null;
		bool tiltCompensation = false;
		float layerMaxCoeff = m_Heron.GetLayerMaxCoeff(AnimLayer.Arms);
		float layerCoeff = m_Heron.GetLayerCoeff(AnimLayer.Arms);
		float layerRatio = 0f;
		if (layerMaxCoeff > 0f)
		{
			layerRatio = layerCoeff / layerMaxCoeff;
			tiltCompensation = (layerRatio > 0f && isFirstPerson);
		}
		// Attack, then reload, then idle sponge pose; without accessories no arms animation is
		// wanted and the layer is stopped.
		if (mb_MassageAccessoriesEquipped)
		{
			if (m_Massage_AttackTimer > 0f)
			{
				wantedAnim = m_Anim_SpongeRub;
			}
			else if (m_Massage_ReloadTimer > 0f)
			{
				wantedAnim = m_Anim_PutOilOnSponge;
			}
			else
			{
				wantedAnim = m_Anim_SpongeStand;
			}
		}
		if (wantedAnim != currentAnim && wantedAnim != null)
		{
			m_Heron.AnimPlay(AnimLayer.Arms, wantedAnim, AnimFlag.Loop);
		}
		else if (wantedAnim == null && currentAnim != null)
		{
			m_Heron.AnimStop(AnimLayer.Arms, true);
		}
		m_Heron.getSkeleton().activateBodyAwareHeadTiltCompensation(tiltCompensation);
		if (tiltCompensation)
		{
			m_Heron.getSkeleton().setBodyAwareHeadTilt(m_Look_RotationY * layerRatio);
		}
	}

	/// <summary>
	/// Chooses the full-body animation in priority order: climbing, sliding, crouching, jumping,
	/// running, standing.
	/// </summary>
	public void AnimUpdate()
	{
		if (m_Heron && !m_DebugAnimMode)
		{
			Anim anim = null;
			float pitch = 1f;
			Anim currentAnim = m_Heron.AnimCurrentGet();
			float magnitude = m_MoveDirection.magnitude;
			if (ClimbIsActive())
			{
				anim = ClimbAnimGet();
			}
			else if (m_Sliding)
			{
				if (m_SlidingLow)
				{
					anim = m_Anim_SlidingLow;
				}
				else
				{
					anim = m_Anim_Sliding;
				}
			}
			else if (m_Crouching)
			{
				if (magnitude > 0.25f)
				{
					anim = m_Anim_CrouchMove;
				}
				else
				{
					anim = m_Anim_CrouchIdle;
				}
			}
			else if (m_Move_IsJumping)
			{
				anim = m_Anim_Jump;
				if (anim == null)
				{
					UnityEngine.Debug.Log("Anim set jump null");
				}
			}
			else if (magnitude > 0.25f)
			{
				anim = m_Anim_Run;
				// Playback pitch is three times the speed fraction of the larger axis, floored at
				// 1; e.g. forward speed 4 gives 4 / 8 × 3 = 1.5.
				if (m_Move_ForwardSpeed > m_Move_StrafeSpeed)
				{
					pitch = m_Move_ForwardSpeed / c_RunSpeed * 3f;
				}
				else
				{
					pitch = m_Move_StrafeSpeed / c_RunStrafeSpeed * 3f;
				}
				if (pitch < 1f)
				{
					pitch = 1f;
				}
			}
			else
			{
				anim = m_Anim_Stand;
			}
			if (anim != currentAnim && anim != null)
			{
				m_Heron.AnimPlay(AnimLayer.Global, anim, AnimFlag.Loop);
			}
			if (m_Heron.AnimPitchGet(AnimLayer.Global) != pitch)
			{
				m_Heron.AnimPitchSet(AnimLayer.Global, pitch);
			}
			HeronLocalRotationUpdate();
		}
	}

	/// <summary>
	/// Records the bounce for this step; GravityUpdate turns it into a jump if grounded, and
	/// NewControlUpdate clears it afterwards.
	/// </summary>
	public void Bouncer_OnBounce(BouncyNPC misterBouncy)
	{
		if (misterBouncy != null)
		{
			m_Bounce_Received = true;
			m_Bounce_Height = misterBouncy.GetBounceHeight();
		}
	}

	public void Heron_EquipMassageAccessories(bool b_Equip)
	{
		EquipMassageAccessories(b_Equip);
	}

	/// <summary>
	/// While moving onto the face, the root follows the head controller.
	/// </summary>
	public void OnClimbStateEnter(ClimbState state)
	{
		switch (state)
		{
		case ClimbState.ToClimbPos:
			m_MainCtrl = Ctrl.Head;
			break;
		case ClimbState.Exit:
			break;
		}
	}

	/// <summary>
	/// Leaving ToClimbPos ends the blend, starts the idle climb pose, returns control to the feet
	/// and snaps the camera to climbing height.
	/// </summary>
	public void OnClimbStateExit(ClimbState state)
	{
		if (state != ClimbState.ToClimbPos)
		{
			return;
		}
		m_Climb_BlendActive = false;
		m_Heron.AnimPlay(m_Anim_ClimbIdle, AnimFlag.StopAtEnd | AnimFlag.ForceRestart);
		m_MainCtrl = Ctrl.Feet;
		m_TargetCameraHeight = c_ClimbingCameraHeight;
		m_CurrentCameraHeight = c_ClimbingCameraHeight;
	}

	/// <summary>
	/// Exit and enter hooks run only for a real change; setting the same state does nothing.
	/// </summary>
	public void SetClimbState(ClimbState state)
	{
		if (m_Climb_State != state)
		{
			OnClimbStateExit(m_Climb_State);
			m_Climb_State = state;
			OnClimbStateEnter(m_Climb_State);
		}
	}

	/// <summary>
	/// Records the starting pose and works out blend times. Move time is distance / 8 with a 0.15 s
	/// floor, rotation time is angle / 90, and both blend times use the smaller value. E.g. a
	/// distance of 1.6 gives 0.2 s and a 45 degree turn gives 0.5 s, so 0.2 s is used.
	/// </summary>
	public void ClimbStartBlend(Vector3 toPos, Quaternion toRot, float time)
	{
		m_Climb_BeforeBlendPos = base.transform.position;
		m_Climb_BeforeBlendRot = base.transform.rotation;
		m_Climb_BeforeBlendCameraRot = m_HeadCamera.transform.rotation;
		ma_Climb_CtrlBeforeBlendPos[0] = GetCtrlGao(Ctrl.Feet).transform.position;
		ma_Climb_CtrlBeforeBlendPos[1] = GetCtrlGao(Ctrl.Head).transform.position;
		m_Climb_TargetPos = toPos;
		m_Climb_TargetRot = toRot;
		m_Climb_BlendDistance = Vector3.Distance(m_Climb_BeforeBlendPos, toPos);
		float moveTime = m_Climb_BlendDistance / c_ClimbBlendMoveSpeed;
		if (moveTime < 0.15f)
		{
			moveTime = 0.15f;
		}
		float angle = Quaternion.Angle(m_Climb_BeforeBlendCameraRot, m_Climb_TargetRot);
		float rotationTime = angle / 90f;
		m_Climb_RotationBlendTime = Mathf.Min(moveTime, rotationTime);
		m_Climb_BlendMinTime = m_Climb_RotationBlendTime;
		m_Climb_BlendActive = true;
		m_Climb_LowEfficiencyStartTime = -1f;
		m_Climb_BlendMinTimer = 0f;
		// The look angles restart at zero because the climbing camera is rebuilt relative to
		// m_Climb_BaseRotation.
		m_Look_RotationX = 0f;
		m_Look_RotationY = 0f;
		m_Climb_CameraRotationUpdateForbidden = true;
	}

	/// <summary>
	/// The path axis is converted into the base rotation's local space, and the target rotation
	/// turns about it by pathAngle - 180 (e.g. 90 gives a -90 degree turn). Duration is the larger
	/// of path length at 1 unit/s and angle at 90 degrees/s, e.g. max(0.6, 1) = 1 s.
	/// </summary>
	public void ClimbStartTransit(Face targetFace, int targetSide, float pathAngle, Vector3 pathAxis, Vector3 intermediatePos, Vector3 targetPos)
	{
		m_Transit_StartPos = GetCtrlGao(Ctrl.Feet).transform.position;
		m_Transit_StartRotation = m_Climb_BaseRotation;
		m_Transit_IntermediatePos = intermediatePos;
		m_Transit_TargetFace = targetFace;
		m_Transit_TargetSide = targetSide;
		Matrix4x4 matrix4x = Matrix4x4.TRS(Vector3.zero, m_Climb_BaseRotation, Vector3.one);
		Vector3 axis = matrix4x.inverse.MultiplyVector(pathAxis);
		m_Transit_TargetRotation = m_Climb_BaseRotation * Quaternion.AngleAxis(pathAngle - 180f, axis);
		m_Transit_TargetPos = targetPos;
		float pathLength = Vector3.Distance(m_Transit_StartPos, intermediatePos) + Vector3.Distance(intermediatePos, targetPos);
		float angle = Quaternion.Angle(m_Transit_StartRotation, m_Transit_TargetRotation);
		m_Transit_TotalTime = Mathf.Max(pathLength / c_Climb_MoveSpeed, angle / c_Transit_MaxAngularSpeed);
		m_Transit_Timer = 0f;
		SetClimbState(ClimbState.Transit);
	}

	/// <summary>
	/// For unit vectors, true when they are parallel or opposite within the helper's tolerance.
	/// </summary>
	public bool NormalVectorAligned(Vector3 normal_0, Vector3 normal_1)
	{
		return Utils.FloatEqualToler(Mathf.Abs(Vector3.Dot(normal_0, normal_1)), 1f);
	}

	/// <summary>
	/// Chooses an upright end orientation from the camera's forward, falling back to the body's
	/// forward and then its up when a candidate is vertical, projected onto the horizontal plane. A
	/// zero-degree turn gives zero duration, so the first exit update finishes at once.
	/// </summary>
	public void ClimbExit()
	{
		m_ClimbExit_StartCameraRotation = m_HeadCamera.transform.rotation;
		m_ClimbExit_StartRotation = base.transform.rotation;
		Vector3 up = Vector3.up;
		Vector3 direction = m_HeadCamera.transform.forward;
		if (NormalVectorAligned(direction, up))
		{
			direction = base.transform.forward;
			if (NormalVectorAligned(direction, up))
			{
				direction = base.transform.up;
			}
		}
		Vector3 flatDirection = Utils.LineIntersectionWithPlaneGet(Vector3.zero, up, direction, up).mVector3;
		flatDirection.Normalize();
		m_ClimbExit_EndRotation = Quaternion.LookRotation(flatDirection, up);
		float angle = Quaternion.Angle(m_ClimbExit_StartCameraRotation, m_ClimbExit_EndRotation);
		m_ClimbExit_TotalTime = angle / c_ClimbExit_MaxAngularSpeed;
		m_ClimbExit_Timer = 0f;
		m_Climb_CameraRotationUpdateForbidden = true;
		SetClimbState(ClimbState.Exit);
	}

	/// <summary>
	/// Sets up the climbing frame for the first face. When the up axis is parallel to the face
	/// normal (floor- or ceiling-like faces), forward or backward serves as the up reference
	/// instead. That reference and the player are projected onto the face plane, their difference
	/// becomes the climbing up axis, and right is normal × up.
	/// </summary>
	public void ClimbSetFirstFace(Face face, int side)
	{
		m_Climb_Face = face;
		m_Climb_Side = side;
		m_Climb_FaceWorldNormal = m_Climb_MapRenderer.transform.TransformDirection(face.getNormal(side));
		m_Climb_FaceWorldNormal.Normalize();
		Vector3 faceCenter = m_Climb_MapRenderer.transform.TransformPoint(face.getCenter());
		Vector3 position = GetCtrlGao(Ctrl.Feet).transform.position;
		Vector3 upTarget = Vector3.zero;
		Vector3 upAxis = m_CharacterControllerTargetUpAxis;
		float dot = Vector3.Dot(upAxis, m_Climb_FaceWorldNormal);
		if (Utils.FloatEqualToler(dot, 1f))
		{
			upTarget = position + base.transform.forward;
		}
		else if (Utils.FloatEqualToler(dot, -1f))
		{
			upTarget = position - base.transform.forward;
		}
		else
		{
			upTarget = position + upAxis;
		}
		Vector3 posOnFace = Utils.LineIntersectionWithPlaneGet(faceCenter, m_Climb_FaceWorldNormal, position, m_Climb_FaceWorldNormal).mVector3;
		Vector3 upTargetOnFace = Utils.LineIntersectionWithPlaneGet(faceCenter, m_Climb_FaceWorldNormal, upTarget, m_Climb_FaceWorldNormal).mVector3;
		Vector3 upDir = upTargetOnFace - posOnFace;
		// A zero up direction leaves the previous up and right axes in place.
		if (upDir == Vector3.zero)
		{
			UnityEngine.Debug.LogError("Error climb change face: upDir is null vector");
		}
		else
		{
			upDir.Normalize();
			m_CharacterControllerTargetUpAxis = upDir;
			m_Climb_RightAxis = Vector3.Cross(m_Climb_FaceWorldNormal, upDir);
		}
		m_Climb_BaseRotation.SetLookRotation(-m_Climb_FaceWorldNormal, m_CharacterControllerTargetUpAxis);
	}

	/// <summary>
	/// The first and second columns of the rotation matrix are its right and up axes.
	/// </summary>
	public void SetClimbBaseRotation(Quaternion rotation)
	{
		m_Climb_BaseRotation = rotation;
		Matrix4x4 matrix4x = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		m_Climb_RightAxis = matrix4x.GetColumn(0);
		m_CharacterControllerTargetUpAxis = matrix4x.GetColumn(1);
	}

	/// <summary>
	/// Turns the base rotation about the crossed edge (converted into base-local space) by
	/// pathAngle - 180, then reads right and up from the result.
	/// </summary>
	public void ClimbChangeFace(Face face, int side, float pathAngle, Vector3 edgeAxis)
	{
		m_Climb_Face = face;
		m_Climb_Side = side;
		m_Climb_FaceWorldNormal = m_Climb_MapRenderer.transform.TransformDirection(face.getNormal(side));
		m_Climb_FaceWorldNormal.Normalize();
		Matrix4x4 matrix4x = Matrix4x4.TRS(Vector3.zero, m_Climb_BaseRotation, Vector3.one);
		edgeAxis = matrix4x.inverse.MultiplyVector(edgeAxis);
		m_Climb_BaseRotation *= Quaternion.AngleAxis(pathAngle - 180f, edgeAxis);
		matrix4x = Matrix4x4.TRS(Vector3.zero, m_Climb_BaseRotation, Vector3.one);
		m_Climb_RightAxis = matrix4x.GetColumn(0);
		m_CharacterControllerTargetUpAxis = matrix4x.GetColumn(1);
	}

	public void ClimbChangeFace(Face face, int side, Quaternion newBaseRotation)
	{
		m_Climb_Face = face;
		m_Climb_Side = side;
		m_Climb_FaceWorldNormal = m_Climb_MapRenderer.transform.TransformDirection(face.getNormal(side));
		m_Climb_FaceWorldNormal.Normalize();
		SetClimbBaseRotation(newBaseRotation);
	}

	/// <summary>
	/// Crouching ends first, and the feet move up to the head so that both controllers start the
	/// climb at the head position.
	/// </summary>
	public void OnClimbStart()
	{
		if (m_Crouching)
		{
			CrouchEnd();
		}
		MoveFeetCtrlToHeadCtrl();
		m_TargetCameraForwardOffset = c_ClimbingCameraForwardOffset;
		m_Move_StrafeSpeed = 0f;
		m_Move_ForwardSpeed = 0f;
	}

	/// <summary>
	/// Restores world up and the standing camera, collapses the head onto the feet and zeroes the
	/// speed curve.
	/// </summary>
	public void OnClimbEnd()
	{
		m_CharacterControllerTargetUpAxis = Vector3.up;
		m_Climb_Face = null;
		m_Climb_MapRenderer = null;
		m_TargetCameraHeight = c_StandingUpCameraHeight;
		m_TargetCameraForwardOffset = c_NormalCameraForwardOffset;
		MoveHeadCtrlToFeetCtrl();
		ResetSpeedToZero();
	}

	/// <summary>
	/// Order matters: the map renderer must be set before ClimbSetFirstFace, which uses its
	/// transform, and the blend target sits c_Climb_Distance off the hit point along the face
	/// normal. Velocities are cleared so no ground motion carries over.
	/// </summary>
	public void Climb(MapRenderer mapRenderer, Map map, Face face, int side, Vector3 posOnFace)
	{
		OnClimbStart();
		SetClimbState(ClimbState.ToClimbPos);
		m_Climb_MapRenderer = mapRenderer;
		m_Climb_Map = map;
		ClimbSetFirstFace(face, side);
		Vector3 climbPosition = posOnFace + m_Climb_FaceWorldNormal * c_Climb_Distance;
		ClimbStartBlend(climbPosition, m_Climb_BaseRotation, 0.25f);
		m_MoveDirection = Vector3.zero;
		m_GravityAcc = Vector3.zero;
		m_Climb_Map.cookPath();
	}

	/// <summary>
	/// Switching to None first runs the exit hook of the previous state, then the ground setup is
	/// restored.
	/// </summary>
	public void ClimbOff()
	{
		SetClimbState(ClimbState.None);
		OnClimbEnd();
	}

	/// <summary>
	/// Returns the feet helper's efficiency ratio for a non-zero move, or 0 without moving; it also
	/// records when efficiency first dropped below 0.5 and resets that time once movement is free
	/// again.
	/// </summary>
	public float ClimbMove(Vector3 move)
	{
		float efficiency = 0f;
		float magnitude = move.magnitude;
		if (magnitude > 0f)
		{
			m_Climb_Move = move;
			ClimbMoveUpdate();
			efficiency = GetCtrlHelper(Ctrl.Feet).GetPreviousEfficiencyRatio();
			if (efficiency < c_Climb_LowEfficiencyThreshold)
			{
				if (m_Climb_LowEfficiencyStartTime < 0f)
				{
					m_Climb_LowEfficiencyStartTime = Time.time;
				}
			}
			else
			{
				m_Climb_LowEfficiencyStartTime = -1f;
			}
		}
		return efficiency;
	}

	/// <summary>
	/// Moves the feet toward the target by at most 8 × fixedDeltaTime per step, keeps the head on
	/// the feet, and drops off the wall when movement gets blocked before the target is reached.
	/// The state switches only when the target is reached and the minimum time has passed.
	/// </summary>
	public void Climb_BlendUpdate(ClimbState successfulState)
	{
		if (m_Climb_BlendActive)
		{
			bool targetReached = false;
			Vector3 position = GetCtrlGao(Ctrl.Feet).transform.position;
			Vector3 toTarget = m_Climb_TargetPos - position;
			m_Climb_BlendMinTimer += Time.fixedDeltaTime;
			bool minTimeElapsed = m_Climb_BlendMinTimer >= m_Climb_BlendMinTime;
			if (toTarget != Vector3.zero)
			{
				float magnitude = toTarget.magnitude;
				float step = Time.fixedDeltaTime * c_ClimbBlendMoveSpeed;
				if (step >= magnitude)
				{
					step = magnitude;
					targetReached = true;
				}
				toTarget.Normalize();
				toTarget *= step;
				ClimbMove(toTarget);
				MoveHeadCtrlToFeetCtrl();
				if (m_Climb_LowEfficiencyStartTime > 0f && !targetReached)
				{
					UnityEngine.Debug.Log("Climb blend, dropping off because of blocking collision, still had " + magnitude + " to go");
					ClimbExit();
				}
			}
			else
			{
				targetReached = true;
			}
			// Until the rotation time has passed, the root and the camera are slerped toward the
			// base rotation by elapsed / rotation time.
			if (m_Climb_CameraRotationUpdateForbidden)
			{
				float rotationRatio = 1f;
				if (m_Climb_BlendMinTimer >= m_Climb_RotationBlendTime)
				{
					m_Climb_CameraRotationUpdateForbidden = false;
				}
				else
				{
					rotationRatio = m_Climb_BlendMinTimer / m_Climb_RotationBlendTime;
				}
				Quaternion cameraRotation = Quaternion.Slerp(m_Climb_BeforeBlendCameraRot, m_Climb_BaseRotation, rotationRatio);
				Quaternion rotation = Quaternion.Slerp(m_Climb_BeforeBlendRot, m_Climb_BaseRotation, rotationRatio);
				base.transform.rotation = rotation;
				m_HeadCamera.transform.rotation = cameraRotation;
			}
			if (targetReached && minTimeElapsed)
			{
				SetClimbState(successfulState);
			}
		}
	}

	/// <summary>
	/// Ratio below 0.5 covers the first leg, ratio above it the second leg; e.g. 0.75 is halfway
	/// between intermediate and target. Rotation lerps over the whole ratio. The timer advances
	/// after use, so the first call starts exactly at the start pose.
	/// </summary>
	public void Climb_TransitUpdate()
	{
		float halfRatio = 0f;
		float ratio = m_Transit_Timer / m_Transit_TotalTime;
		Vector3 targetPos = Vector3.zero;
		Quaternion rotation = Quaternion.identity;
		if (ratio >= 1f)
		{
			targetPos = m_Transit_TargetPos;
			rotation = m_Transit_TargetRotation;
		}
		else
		{
			if (ratio >= 0.5f)
			{
				halfRatio = (ratio - 0.5f) / 0.5f;
				targetPos = Vector3.Lerp(m_Transit_IntermediatePos, m_Transit_TargetPos, halfRatio);
			}
			else
			{
				halfRatio = ratio / 0.5f;
				targetPos = Vector3.Lerp(m_Transit_StartPos, m_Transit_IntermediatePos, halfRatio);
			}
			rotation = Quaternion.Lerp(m_Transit_StartRotation, m_Transit_TargetRotation, ratio);
		}
		Vector3 position = GetCtrlGao(Ctrl.Feet).transform.position;
		Vector3 move = targetPos - position;
		base.transform.rotation = rotation;
		ClimbMove(move);
		Debug.DrawRay(position, m_Transit_TargetPos - position, Color.yellow);
		SetClimbBaseRotation(rotation);
		MoveHeadCtrlToFeetCtrl();
		if (m_Climb_LowEfficiencyStartTime > 0f)
		{
			float lowEfficiencyTime = Time.time - m_Climb_LowEfficiencyStartTime;
			UnityEngine.Debug.Log("Transit has significant blocking collision, cancel ?... " + lowEfficiencyTime);
		}
		// On arrival the target face is adopted only if its texture is climbable; otherwise the
		// player lets go.
		if (ratio >= 1f)
		{
			bool climbable = m_Climb_MapRenderer.testFaceFlag(m_Transit_TargetFace, m_Transit_TargetSide, TextureFlag.Climbable);
			if (climbable)
			{
				ClimbChangeFace(m_Transit_TargetFace, m_Transit_TargetSide, m_Transit_TargetRotation);
				SetClimbState(ClimbState.Climbing);
			}
			else
			{
				ClimbExit();
			}
		}
		m_Transit_Timer += Time.fixedDeltaTime;
	}

	public void Climb_ToClimbPosUpdate()
	{
		Climb_BlendUpdate(ClimbState.Climbing);
	}

	/// <summary>
	/// The action button lets go. Otherwise input moves the player along the up and right axes at 1
	/// unit/s, projected into the face plane. Map.pathMove then works in the map renderer's local
	/// space and either reports an edge crossing, which starts a transit, or a target on the same
	/// face.
	/// </summary>
	public void Climb_ClimbingUpdate()
	{
		Debug.DrawRay(GetCtrlGao(Ctrl.Feet).transform.position, m_Climb_RightAxis, Color.magenta);
		Debug.DrawRay(GetCtrlGao(Ctrl.Feet).transform.position, m_CharacterControllerTargetUpAxis, Color.blue);
		if (!m_Input_Action)
		{
			m_Climb_VerticalInput = GetMoveYInput();
			m_Climb_HorizontalInput = GetMoveXInput();
			Vector3 move = m_CharacterControllerTargetUpAxis * m_Climb_VerticalInput * Time.fixedDeltaTime * c_Climb_MoveSpeed + m_Climb_RightAxis * m_Climb_HorizontalInput * Time.fixedDeltaTime * c_Climb_MoveSpeed;
			if (m_Climb_Map == null)
			{
				UnityEngine.Debug.LogError("m_Climb_Map is null");
				return;
			}
			if (m_Climb_VerticalInput != 0f || m_Climb_HorizontalInput != 0f)
			{
				m_Climb_Map.setDebugMapRenderer(m_Climb_MapRenderer);
				Vector3 moveInPlane = Utils.ReorientDirectionInPlane(move, m_Climb_FaceWorldNormal);
				Vector3 dir = m_Climb_MapRenderer.transform.InverseTransformDirection(moveInPlane);
				Vector3 position = GetCtrlGao(Ctrl.Feet).transform.position;
				Vector3 posLocal = m_Climb_MapRenderer.transform.InverseTransformPoint(position);
				bool useTargetPosRefine = true;
				PathMoveResult pathMoveResult = m_Climb_Map.pathMove(m_Climb_Face, m_Climb_Side, posLocal, dir, c_Climb_Distance, m_Climb_MapRenderer, TextureFlag.Climbable, useTargetPosRefine);
				Face face = null;
				int side = 0;
				Vector3 targetPos = Vector3.zero;
				Vector3 targetPosInSameFace = Vector3.zero;
				if (pathMoveResult.canCrossEdge())
				{
					face = pathMoveResult.getEdgeCrossedPathFace();
					side = pathMoveResult.getEdgeCrossedPathSide();
					float edgeCrossedPathAngle = pathMoveResult.getEdgeCrossedPathAngle();
					targetPosInSameFace = pathMoveResult.getEdgeCrossedDistantPosDistantFace();
					targetPos = m_Climb_MapRenderer.transform.TransformPoint(targetPosInSameFace);
					Vector3 crossedPosInFace = m_Climb_MapRenderer.transform.TransformPoint(pathMoveResult.getEdgeCrossedPosInFace());
					Vector3 distantPos = m_Climb_MapRenderer.transform.TransformPoint(pathMoveResult.getEdgeCrossedDistantPos());
					Vector3 intermediatePos = m_Climb_MapRenderer.transform.TransformPoint(pathMoveResult.getEdgeCrossedIntermediateDistantPos());
					Debug.DrawRay(distantPos, crossedPosInFace - distantPos, Color.white);
					Debug.DrawRay(targetPos, crossedPosInFace - targetPos, Color.magenta);
					Debug.DrawRay(distantPos, intermediatePos - distantPos, Color.green, 1f);
					Debug.DrawRay(intermediatePos, targetPos - intermediatePos, Color.cyan, 1f);
					Vector3 pathAxis = m_Climb_MapRenderer.transform.TransformDirection(pathMoveResult.getEdgeCrossedAxis());
					ClimbStartTransit(face, side, edgeCrossedPathAngle, pathAxis, intermediatePos, targetPos);
				}
				else if (pathMoveResult.hasTargetPosInSameFace())
				{
					targetPosInSameFace = pathMoveResult.getTargetDistantPosInSameFace();
					targetPos = m_Climb_MapRenderer.transform.TransformPoint(targetPosInSameFace);
					ClimbMove(targetPos - position);
				}
			}
		}
		else
		{
			ClimbExit();
			ConsumeActionInput();
			UnityEngine.Debug.Log("Action while climbing : climb off");
		}
	}

	public void Climb_ExitUpdate()
	{
		m_ClimbExit_Timer += Time.fixedDeltaTime;
		float ratio = m_ClimbExit_Timer / m_ClimbExit_TotalTime;
		if (ratio > 1f)
		{
			ratio = 1f;
		}
		base.transform.rotation = Quaternion.Slerp(m_ClimbExit_StartRotation, m_ClimbExit_EndRotation, ratio);
		m_HeadCamera.transform.rotation = Quaternion.Slerp(m_ClimbExit_StartCameraRotation, m_ClimbExit_EndRotation, ratio);
		if (ratio >= 1f)
		{
			m_Look_RotationY = 0f;
			m_Look_RotationX = base.transform.rotation.eulerAngles.y;
			m_Climb_CameraRotationUpdateForbidden = false;
			ClimbOff();
		}
	}

	/// <summary>
	/// Vertical input wins over horizontal; transit reuses the vertical climb animation and any
	/// other state falls back to idle.
	/// </summary>
	public Anim ClimbAnimGet()
	{
		Anim result = null;
		switch (m_Climb_State)
		{
		case ClimbState.ToClimbPos:
			result = m_Anim_ClimbIdleHigh;
			break;
		case ClimbState.Climbing:
			if (m_Climb_VerticalInput != 0f)
			{
				result = m_Anim_ClimbVerticalMove;
			}
			else if (m_Climb_HorizontalInput != 0f)
			{
				if (m_Climb_HorizontalInput > 0f)
				{
					result = m_Anim_ClimbHorizontalMoveRight;
				}
				else
				{
					result = m_Anim_ClimbHorizontalMoveLeft;
				}
			}
			else
			{
				result = m_Anim_ClimbIdle;
			}
			break;
		case ClimbState.Transit:
			result = m_Anim_ClimbVerticalMove;
			break;
		default:
			result = m_Anim_ClimbIdle;
			break;
		}
		return result;
	}

	public void ClimbUpdate_CleanVars()
	{
		m_Climb_VerticalInput = 0f;
		m_Climb_HorizontalInput = 0f;
	}

	/// <summary>
	/// Inputs are zeroed every step so that ClimbAnimGet sees movement only when
	/// Climb_ClimbingUpdate read input this step.
	/// </summary>
	public void ClimbUpdate()
	{
		ClimbUpdate_CleanVars();
		switch (m_Climb_State)
		{
		case ClimbState.ToClimbPos:
			Climb_ToClimbPosUpdate();
			break;
		case ClimbState.Climbing:
			Climb_ClimbingUpdate();
			break;
		case ClimbState.Transit:
			Climb_TransitUpdate();
			break;
		case ClimbState.Exit:
			Climb_ExitUpdate();
			break;
		case ClimbState.None:
			break;
		}
	}

	public bool ClimbIsActive()
	{
		return m_Climb_State != ClimbState.None;
	}

	/// <summary>
	/// Casts 2 units from the head controller along the camera's forward and maps the hit triangle
	/// to a map face; a climbable face shows the prompt, and a latched action press then starts
	/// climbing.
	/// </summary>
	public void ClimbStartCheck()
	{
		Ray ray = new Ray();
		ray.origin = GetCtrlGao(Ctrl.Head).transform.position;
		ray.direction = m_HeadCamera.transform.forward;
		m_ClimbableFaceFound = false;
		RaycastHit hitInfo;
		if (Physics.Raycast(ray.origin, ray.direction, out hitInfo, 2f))
		{
			int triangleIndex = hitInfo.triangleIndex;
			GameObject gameObject = hitInfo.transform.gameObject;
			MapRenderer mapRenderer = gameObject.GetComponent<MapRenderer>();
			if (!mapRenderer)
			{
				return;
			}
			Map map = mapRenderer.getMap();
			Face face = map.findFaceByTriangleId(triangleIndex);
			if (face != null)
			{
				int side = face.findSideByTriangleid(triangleIndex);
				bool climbable = mapRenderer.testFaceFlag(face, side, TextureFlag.Climbable);
				m_ClimbableFaceFound = climbable;
				if (m_Input_Action && m_ClimbableFaceFound && !ClimbIsActive())
				{
					ConsumeActionInput();
					Climb(mapRenderer, map, face, side, hitInfo.point);
				}
			}
		}
	}

	/// <summary>
	/// Wraps once into ±180 and then clamps; e.g. 200 becomes -160, and a pitch of 100 is clamped
	/// to 85.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -180f)
		{
			angle += 360f;
		}
		if (angle > 180f)
		{
			angle -= 360f;
		}
		angle = Mathf.Clamp(angle, min, max);
		return angle;
	}

	public void CameraUpdate()
	{
		CameraUpdate_FPS();
	}

	/// <summary>
	/// Folds the camera's local yaw into the look yaw and takes the pitch from its negated local x
	/// angle, for example x 10 gives -10.
	/// </summary>
	public void AcknowledgeCameraOrientation()
	{
		UnityEngine.Debug.Log("Player acks a X rotation of " + m_HeadCamera.transform.localRotation.y);
		m_Look_RotationX += m_HeadCamera.transform.localEulerAngles.y;
		m_Look_RotationY = (0f - m_HeadCamera.transform.localEulerAngles.x);
	}

	/// <summary>
	/// Yaw of the root relative to the rotation captured in OnInit.
	/// </summary>
	public void AcknowledgePlayerOrientation()
	{
		m_Look_RotationX = (Quaternion.Inverse(m_Look_OriginalRotation) * base.transform.rotation).eulerAngles.y;
	}

	/// <summary>
	/// Mouse movement takes priority; otherwise the stick turns at up to 180 degrees per second.
	/// </summary>
	public void UpdateCameraRotationX()
	{
		float mouseXDelta = InputManager.GetMouseXDelta();
		if (Mathf.Abs(mouseXDelta) > 0.001f)
		{
			m_Look_RotationX += mouseXDelta;
			return;
		}
		float axis = InputManager.GetAxis(InputControl.YAW);
		m_Look_RotationX += 180f * Time.deltaTime * axis;
	}

	public void UpdateCameraRotationY()
	{
		float mouseYDelta = InputManager.GetMouseYDelta();
		if (Mathf.Abs(mouseYDelta) > 0.001f)
		{
			m_Look_RotationY += mouseYDelta;
			return;
		}
		float axis = InputManager.GetAxis(InputControl.PITCH);
		m_Look_RotationY += 180f * Time.deltaTime * axis;
	}

	/// <summary>
	/// Yaw turns the root, which carries the movement frame, while pitch turns only the camera;
	/// both are composed onto the captured original rotation.
	/// </summary>
	public void CameraRotationUpdate_StandardFPS()
	{
		if (m_Look_RotationXEnabled)
		{
			UpdateCameraRotationX();
			m_Look_RotationX = ClampAngle(m_Look_RotationX, m_Look_MinimumX, m_Look_MaximumX);
			Quaternion yaw = Quaternion.AngleAxis(m_Look_RotationX, Vector3.up);
			base.transform.localRotation = m_Look_OriginalRotation * yaw;
		}
		if (m_Look_RotationYEnabled)
		{
			UpdateCameraRotationY();
			m_Look_RotationY = ClampAngle(m_Look_RotationY, m_Look_MinimumY, m_Look_MaximumY);
			Quaternion pitch = Quaternion.AngleAxis(m_Look_RotationY, Vector3.left);
			m_HeadCamera.transform.localRotation = m_Look_OriginalRotation * pitch;
		}
	}

	/// <summary>
	/// While climbing, yaw is limited to ±150 degrees around the base rotation and only the camera
	/// turns; the root keeps the base rotation.
	/// </summary>
	public void CameraRotationUpdate_ClimbingFPS()
	{
		if (!m_Climb_CameraRotationUpdateForbidden)
		{
			float maxYaw = 150f;
			UpdateCameraRotationX();
			m_Look_RotationX = ClampAngle(m_Look_RotationX, -maxYaw, maxYaw);
			Quaternion yaw = Quaternion.AngleAxis(m_Look_RotationX, Vector3.up);
			m_HeadCamera.transform.rotation = m_Climb_BaseRotation * yaw;
			UpdateCameraRotationY();
			m_Look_RotationY = ClampAngle(m_Look_RotationY, m_Look_MinimumY, m_Look_MaximumY);
			Quaternion pitch = Quaternion.AngleAxis(m_Look_RotationY, Vector3.left);
			m_HeadCamera.transform.rotation *= pitch;
		}
	}

	public void CameraUpdate_FPS()
	{
		if (!m_DebugAnimMode)
		{
			if (ClimbIsActive())
			{
				CameraRotationUpdate_ClimbingFPS();
			}
			else
			{
				CameraRotationUpdate_StandardFPS();
			}
		}
		// Height eases at 8 × deltaTime and forward offset at 6 × deltaTime; the camera is placed
		// from the root's up and forward axes.
		if (m_TargetCameraHeight != m_CurrentCameraHeight)
		{
			m_CurrentCameraHeight = Mathf.Lerp(m_CurrentCameraHeight, m_TargetCameraHeight, Time.deltaTime * 8f);
		}
		if (m_TargetCameraForwardOffset != m_CurrentCameraForwardOffset)
		{
			m_CurrentCameraForwardOffset = Mathf.Lerp(m_CurrentCameraForwardOffset, m_TargetCameraForwardOffset, Time.deltaTime * 6f);
		}
		m_HeadCamera.transform.position = base.transform.position + base.transform.up * m_CurrentCameraHeight + base.transform.forward * m_CurrentCameraForwardOffset;
	}

	/// <summary>
	/// Places the root so that the main controller's center sits at its default height; e.g. feet
	/// at y 10.55 put the root at y 10.
	/// </summary>
	public void MoveToMainCharacterController()
	{
		GameObject ctrlGao = GetCtrlGao(m_MainCtrl);
		float defaultCharacterControllerUpOffset = GetDefaultCharacterControllerUpOffset(m_MainCtrl);
		base.transform.position = ctrlGao.transform.position - base.transform.up * defaultCharacterControllerUpOffset;
	}

	/// <summary>
	/// Voluntary crouch changes are honoured only while the controllers are in the Normal status.
	/// </summary>
	public void CheckCrouchInput()
	{
		if (m_CharacterControllerStatus == CharacterControllerStatus.Normal && m_Input_Crouch != m_Crouching)
		{
			if (m_Input_Crouch)
			{
				CrouchStart();
			}
			else
			{
				CrouchEnd();
			}
		}
	}

	/// <summary>
	/// A slide starts only from the SlideRule status with action held, and after 0.5 s it ends into
	/// the crouching variant.
	/// </summary>
	public void CheckSlideInput()
	{
		if (!m_Crouching && !m_Sliding && m_CharacterControllerStatus == CharacterControllerStatus.SlideRule && m_Input_ActionHeld)
		{
			SlideStart();
		}
		if (m_Sliding)
		{
			if (SlideTimeOut())
			{
				SlideEnd_Crouching();
			}
		}
	}

	/// <summary>
	/// Moves the up axis by a fraction of fixedDeltaTime per step, e.g. 2% at 50 Hz, so it
	/// approaches the target gradually.
	/// </summary>
	public void BlendUpAxis()
	{
		m_CharacterControllerCurrentUpAxis = Vector3.Lerp(m_CharacterControllerCurrentUpAxis, m_CharacterControllerTargetUpAxis, Time.fixedDeltaTime);
	}

	/// <summary>
	/// Ground steps run in a fixed order: velocity from input, gravity and jumps, the physical
	/// move, the status derived from the move, then crouch, slide and massage. The root then
	/// follows the main controller, and the climb raycast uses the new pose.
	/// </summary>
	public void NewControlUpdate()
	{
		m_FighterTargeted_Flag = false;
		if (m_IsAlive)
		{
			BlendUpAxis();
			if (!ClimbIsActive())
			{
				MoveDirectionUpdate();
				GravityUpdate();
				MoveUpdate();
				EvaluateCharacterControllerStatus();
				CheckCrouchInput();
				CheckSlideInput();
				MassageUpdate();
			}
			else
			{
				ClimbUpdate();
			}
			AnimUpdate();
			MoveToMainCharacterController();
			ClimbStartCheck();
		}
		// Bounce and ejection bookkeeping runs even when the player is dead.
		m_Bounce_Received = false;
		m_EjectionTimer -= Time.fixedDeltaTime;
	}

	/// <summary>
	/// The climb prompt and the crosshair are hidden during menus and cutscenes; the crosshair
	/// turns into a red X while a fighter is targeted.
	/// </summary>
	public void OnGUI()
	{
		if (!Game.getInstance().MenuIsActive())
		{
			if (!m_CutsceneIsPlaying)
			{
				InteractionPlayerOnGUI();
				if (!ClimbIsActive() && m_ClimbableFaceFound)
				{
					string text = Game.getDataTree().getText("TEXT.GAMESYSTEM.ActionToClimb");
					Game.GUI_GameInfoDisplay(text, 0);
				}
			}
			if (!m_CutsceneIsPlaying)
			{
				if (m_FighterTargeted_Flag)
				{
					m_GUIStyle.normal.textColor = Color.red;
					GUI.Label(new Rect(Screen.width / 2, Screen.height / 2, 20f, 20f), "X", m_GUIStyle);
					m_GUIStyle.normal.textColor = Color.white;
				}
				else if (InputManager.ShowCrosshair())
				{
					GUI.Label(new Rect(Screen.width / 2, Screen.height / 2, 20f, 20f), "+");
				}
			}
		}
	}

	/// <summary>
	/// Forwards the hit to both controller helpers, then lets the collision handler actor of a hit
	/// map renderer react to it.
	/// </summary>
	public void OnControllerColliderHit(ControllerColliderHit hit)
	{
		for (int i = 0; i < 2; i++)
		{
			if (ma_CharacterControllerHelper[i] != null)
			{
				ma_CharacterControllerHelper[i].OnControllerColliderHitCallback(hit);
			}
		}
		if (hit != null)
		{
			GameObject gameObject = hit.gameObject;
			MapRenderer mapRenderer = gameObject.GetComponent<MapRenderer>();
			if (mapRenderer)
			{
				Actor collisionHandlerActor = mapRenderer.getCollisionHandlerActor();
				if (collisionHandlerActor)
				{
					collisionHandlerActor.OnMapRendererCharacterControllerHit(mapRenderer, hit);
				}
			}
		}
	}

	public void OnWalkOnJumpPad(Vector3 direction)
	{
		m_JumpPad_IsAvailable = true;
		m_JumpPad_LastTime = Time.time;
		m_JumpPad_Direction = direction;
	}

	/// <summary>
	/// Collapses the head controller onto the feet and lowers the camera target.
	/// </summary>
	public void CrouchStart()
	{
		GameObject headCtrlGao = ma_CharacterControllerGao[c_HeadControllerId];
		GameObject feetCtrlGao = ma_CharacterControllerGao[c_FeetControllerId];
		headCtrlGao.transform.position = feetCtrlGao.transform.position;
		headCtrlGao.transform.rotation = feetCtrlGao.transform.rotation;
		m_TargetCameraHeight = c_CrouchingCameraHeight;
		m_Crouching = true;
	}

	public void CrouchEnd()
	{
		UnityEngine.Debug.Log("Crouch End !");
		m_TargetCameraHeight = c_StandingUpCameraHeight;
		m_Crouching = false;
	}

	/// <summary>
	/// A low slide lowers the camera; otherwise the feet are moved up to the head. The root follows
	/// the head for the rest of the slide.
	/// </summary>
	public void SlideStart()
	{
		m_Sliding = true;
		m_SlidingLow = (m_CharacterControllerStatus != CharacterControllerStatus.SlideRule);
		if (m_SlidingLow)
		{
			m_TargetCameraHeight = c_CrouchingCameraHeight;
		}
		else
		{
			MoveFeetCtrlToHeadCtrl();
		}
		m_SlidingStartTime = Time.time;
		m_MainCtrl = Ctrl.Head;
	}

	public void SlideEnd_StandingUp()
	{
		m_Sliding = false;
		SlideEnd_Common();
	}

	/// <summary>
	/// The camera snaps to crouch height and the low slide animation plays once.
	/// </summary>
	public void SlideEnd_Crouching()
	{
		m_Sliding = false;
		m_CurrentCameraHeight = c_CrouchingCameraHeight;
		m_Heron.AnimPlay(m_Anim_SlidingLow, AnimFlag.StopAtEnd | AnimFlag.ForceRestart);
		SlideEnd_Common();
	}

	/// <summary>
	/// A low slide raises the camera again unless the player is crouching. The curve is re-synced
	/// to the current speed and the feet take control again.
	/// </summary>
	public void SlideEnd_Common()
	{
		if (m_SlidingLow && !m_Crouching)
		{
			m_TargetCameraHeight = c_StandingUpCameraHeight;
		}
		CorrectCurveValues();
		m_MainCtrl = Ctrl.Feet;
	}

	/// <summary>
	/// E.g. 0.25 s into a slide gives 0.25 / 0.5 = 0.5; the value exceeds 1 after the slide time is
	/// up.
	/// </summary>
	public float GetSlideRatio()
	{
		return (Time.time - m_SlidingStartTime) / c_SlidingMaxTime;
	}

	public bool SlideTimeOut()
	{
		return Time.time - m_SlidingStartTime > c_SlidingMaxTime;
	}

	/// <summary>
	/// Runs attack, then reload, then ready: an action press starts an attack lasting the rub
	/// animation, followed by a reload lasting the oil animation. Each vulnerable fighter then is
	/// checked against the head controller's distance.
	/// </summary>
	public void MassageUpdate()
	{
		if (m_Massage_AttackTimer > 0f)
		{
			m_Massage_AttackTimer -= Time.fixedDeltaTime;
			if (m_Massage_AttackTimer <= 0f)
			{
				m_Massage_ReloadTimer = m_Anim_PutOilOnSponge.getDuration();
			}
		}
		else if (m_Massage_ReloadTimer > 0f)
		{
			m_Massage_ReloadTimer -= Time.fixedDeltaTime;
		}
		else if (m_Input_Action)
		{
			m_Massage_AttackTimer = m_Anim_SpongeRub.getDuration();
			m_Massage_AttackAck = false;
		}
		int fighterCount = Game.GetFighterCount();
		for (int i = 0; i < fighterCount; i++)
		{
			Fighter fighter = Game.GetFighter(i);
			if (fighter != null && fighter.Massage_VulnerabilityGet())
			{
				float vulnerabilityRadius = fighter.Massage_VulnerabilityRadiusGet();
				float forbiddenRadius = fighter.ForbiddenRadiusGet();
				GameObject ctrlGao = GetCtrlGao(Ctrl.Head);
				Vector3 toHead = ctrlGao.transform.position - fighter.gameObject.transform.position;
				float magnitude = toHead.magnitude;
				float hp = fighter.GetHP();
				// Fighters with a forbidden radius are made non-colliding; entering that radius
				// pushes a dead fighter away while ejecting the player for 0.5 s, and ejects or
				// kills the player when the fighter is alive.
				if (forbiddenRadius > 0f)
				{
					CharContIgnoreCollider(fighter.gameObject.collider);
					CharacterController fighterController = fighter.gameObject.GetComponent<CharacterController>();
					if (fighterController != null)
					{
						CharContIgnoreCollider(fighterController);
					}
					if (magnitude < forbiddenRadius)
					{
						if (hp <= 0f)
						{
							toHead.y = 0f;
							toHead.Normalize();
							fighter.Eject(toHead, -6f);
							ForceEject(toHead, 12f, 0.5f);
						}
						else
						{
							EjectOrDie(toHead.normalized, 12f);
						}
					}
				}
				// Inside the vulnerability radius the crosshair marks the target, and an attack
				// lands one hit of 1 per attack cycle.
				if (magnitude < vulnerabilityRadius)
				{
					m_FighterTargeted_Flag = true;
					if (m_Massage_AttackTimer > 0f && !m_Massage_AttackAck)
					{
						m_Massage_AttackAck = true;
						fighter.Hit(1f);
					}
				}
			}
		}
	}

	/// <summary>
	/// ToClimbPos blends onto the face, Climbing follows input, Transit crosses an edge, Exit turns
	/// upright before returning to None.
	/// </summary>
	public enum ClimbState
	{
		None,
		ToClimbPos,
		Climbing,
		Transit,
		Exit
	}
}
