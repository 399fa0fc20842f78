/*
 * Routes each frame's keyboard, mouse and axis input to an EditModeSelection according to its
 * current EditionMode, and moves the camera that carries this component. In SelectFace and
 * EditMapRenderer modes the camera flies freely with mouse-look. In EditMesh mode it orbits the
 * selection gizmo at a distance set with the scroll wheel. Grid steps read from the axes are
 * rate-limited, scaled by the selection's shift multiplier and turned to the camera's nearest
 * quarter-turn facing before they move the selected column or map renderer. While a callback
 * registered through AskToValidate is pending, Update skips the mode's control step, but camera
 * look and movement still run.
 */
using UnityEngine;

public class EditModePlayer : Player {
	public Game game;
	public GameGUI gameGUI;
	public GameMode_Editor gameModeEditor;
	public EditModeSelection editModeSelection;

	public float speed = 6.0f;
	public bool holdButtonToLook;
	private Vector3 moveDirection = Vector3.zero;
	/// <summary>
	/// Holds the Time.time of the last accepted grid step for each axis (x for horizontal, y for
	/// vertical), so that a held key repeats at a fixed rate.
	/// </summary>
	public Vector2 lastAxisInputTime = new Vector2 (0, 0);

	//controls
    public bool controlsLocked;

	float rotationX;
	float rotationY;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	
	public string buttonName = "CamEdit";
	Quaternion originalRotation;
	
	Vector3 camTarget = Vector3.zero;
	float rotationAroundColumnAngle;
	float rotationAroundColumnHorizonAngle;
	/// <summary>
	/// Orbit distance from the smoothed gizmo target in EditMesh mode; the zoom code never lets it
	/// go below 0.
	/// </summary>
	float distanceToPointBox = 9f;
	
	public delegate void ValidationFunction();
	public ValidationFunction externValidationFunction = null;
	private bool validateExtern = false;
	
	/// <summary>
	/// While a callback is registered, Update skips the mode's control update until
	/// onTextFieldValidation runs it or ReleaseValidate clears it.
	/// </summary>
	public void AskToValidate(ValidationFunction _validateFunction) {
		validateExtern = true;
		externValidationFunction = _validateFunction;
	}
	public void ReleaseValidate() {
		validateExtern = false;
		externValidationFunction = null;
	}
	
	public void Start ()
	{
		game = Game.getInstance ();
		gameGUI = game.getGameGUI ();

		Transform parent = this.transform.parent;
		// Captured once at start; SelectModeLookUpdate builds every free-look rotation on top of
		// it.
		originalRotation = transform.localRotation;
		
		if (parent) {
						gameModeEditor = parent.GetComponent<GameMode_Editor> ();
				}
		
		
		
	}
	
	// Update is called once per frame
	public void Update ()
	{
		// While a menu is active, all input is ignored, including shortcuts and camera movement.
		bool menuActive = Game.getInstance ().MenuIsActive ();

		if (!menuActive) {
						
			switch (editModeSelection.getMode()) {
			case EditionMode .SelectFace:
					if(expectsValidation()==false) {
						SelectModeControlUpdate ();
					}
				
					SelectModeLookUpdate ();
					SelectModeMoveUpdate ();
						break;
			case EditionMode .EditMesh:
					if(expectsValidation()==false) {
						FaceCreationModeControlUpdate ();
						
					}
					FaceCreationModeLookAndMoveUpdate ();

						break;
			case EditionMode .EditMapRenderer:
					if(expectsValidation()==false) {
						EditMapRendererModeControlUpdate ();
					}
					SelectModeLookUpdate ();
					SelectModeMoveUpdate ();
						break;
			}

		
			// Shift plus the wheel changes the shift multiplier; in EditMesh mode the wheel zooms
			// only when Shift is not held, so the two uses never mix.
			bool shifted = Input.GetKey (KeyCode.LeftShift);
		
			if (shifted == true) {
						float wheelAxis = Input.GetAxis ("Mouse ScrollWheel");
			
						if (wheelAxis < 0) {
								editModeSelection.shiftMultiplierDecrement () ;
						} else if (wheelAxis > 0) {
								editModeSelection.shiftMultiplierIncrement () ;
						}
				}



				// Keys 1 to 4 select multiplier slots 0 to 3 in every mode, even while validation
				// is pending.
				WindowsShortcutUpdate ();


				}
		
	}
	//keysettings
	public void OSXShortcutUpdate ()
	{
		// If several of these keys are held, the first match in the chain wins.
		if (Input.GetKey (KeyCode.Ampersand)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (0);
				} else if (Input.GetKey (KeyCode.Alpha2)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (1);
		} else if (Input.GetKey (KeyCode.DoubleQuote)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (2);
		} else if (Input.GetKey (KeyCode.Quote)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (3);
		}
	}
	public void WindowsShortcutUpdate ()
	{
		if (Input.GetKey (KeyCode.Alpha1)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (0);
				} else if (Input.GetKey (KeyCode.Alpha2)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (1);
		} else if (Input.GetKey (KeyCode.Alpha3)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (2);
		} else if (Input.GetKey (KeyCode.Alpha4)) {
			editModeSelection.faceCreationOption_setGridShiftMultiplierSlot (3);
		}
	}

	/// <summary>
	/// Yaws around world up and then pitches around the camera's own right axis. It then places the
	/// camera distanceToPointBox behind a target that eases toward the gizmo. With no map selected
	/// it logs and leaves the camera where it is.
	/// </summary>
	public void FaceCreationModeLookAndMoveUpdate ()
	{
		
		
		MapRenderer mrenderer = editModeSelection.getSelectedMapRenderer ();
		
		
		if (!mrenderer) {
			Debug.Log ("No Map has been selected. Select a map before entering this mode.");
			return;
		}
		
		// rotates around point
		if (Input.GetButton ("CamEdit")) {
						rotationAroundColumnAngle += Input.GetAxis ("Mouse X") * sensitivityX;
						rotationAroundColumnHorizonAngle -= Input.GetAxis ("Mouse Y") * sensitivityY;

						rotationAroundColumnAngle = clampAngle (rotationAroundColumnAngle, minimumX, maximumX);
						rotationAroundColumnHorizonAngle = clampAngle (rotationAroundColumnHorizonAngle, minimumY, maximumY);

				}
		
		
		// distance to point
		float speedMultiplier = 1.0f;
				// Zoom slows near the target. Example: a wheel axis of 0.1 at distance 1.2 moves
				// the camera 0.1 × 10 × 0.1 = 0.1 closer, and at distance 5 it moves 1.0.
				if (distanceToPointBox < 1) {
					speedMultiplier = 0.05f;
				} else if (distanceToPointBox < 1.5) {
					speedMultiplier = 0.1f;
				}
				
				bool shifted = Input.GetKey (KeyCode.LeftShift);
				
				if (shifted == false) {
						distanceToPointBox -= (Input.GetAxis ("Mouse ScrollWheel") * 10f) * speedMultiplier;
				
						if (distanceToPointBox < 0) {
								distanceToPointBox = 0;
						}
				}
		
		
		
		
		Vector3 gizmoPos = editModeSelection.getGlobalGizmoPos ();
		
		Quaternion baseRotation = new Quaternion ();
		// The base looks along +Z with +Y up, so yaw 0 and pitch 0 face world forward.
		baseRotation.SetLookRotation (new Vector3 (0, 0, 1), new Vector3 (0, 1, 0));
		transform.rotation = Quaternion.AngleAxis (rotationAroundColumnAngle, Vector3.up) * baseRotation;
		// Pitch is applied about the already-yawed right axis, so tilting stays relative to the
		// current view.
		transform.rotation = Quaternion.AngleAxis (rotationAroundColumnHorizonAngle, transform.right) * transform.rotation;
		
		Vector3 posOfPoint = -transform.forward * distanceToPointBox;

		// The target moves a 3 × deltaTime fraction of the way each frame, so a jump of the gizmo
		// pans the camera smoothly.
		camTarget = Vector3.Lerp (camTarget, gizmoPos, 3f * Time.deltaTime);

		transform.position = camTarget + posOfPoint;
		
		
	}
	
	public void onTextFieldValidation ()
	{
		// Runs the callback once and clears the flag; the delegate reference stays until
		// ReleaseValidate.
		if (validateExtern) {
			externValidationFunction ();
			validateExtern = false;
		}
	}
		
	public bool  expectsValidation ()
	{
		return validateExtern;
	}

	/// <summary>
	/// Snaps a yaw to the nearest quarter turn after folding it into [0, 360], and rotates the
	/// move's X and Z to match. Example: yaw 90 turns (1,0,0) into (0,0,-1), and yaw 180 negates
	/// both. Yaws within 45 of 0 leave the move unchanged.
	/// </summary>
	public static Vector3 rotateInputAroundY(Vector3 v_Move, float f_Rotation){
		float x = v_Move.x;
		float z = v_Move.z;

		float tmp = 0;
		
		while (f_Rotation < 0) {
						f_Rotation += 360;
				}
				while (f_Rotation > 360) {
						f_Rotation -= 360;
				}
		
		if (f_Rotation > 45 && f_Rotation <= 315) {
						if (f_Rotation > 45 && f_Rotation <= 135) {
								//first segment
								tmp = x;
								x = z;
								z = -tmp;

						} else if (f_Rotation > 135 && f_Rotation <= 225) {
								//second segment
								z = -z;
								x = -x;

						} else if (f_Rotation > 225 && f_Rotation < 315) {
								//third segment
								tmp = x;
								x = -z;
								z = tmp;
								
						}
				}
		
		v_Move.x = x;
		v_Move.z = z;
		
		return v_Move;

	}

	/// <summary>
	/// Turns the editor axes into whole steps. An axis beyond the ±0.3 dead zone steps once and
	/// then repeats every 0.25 s while held. The "+" and "-" buttons step Y once per press. The
	/// result is then scaled and rotated.
	/// </summary>
	public Vector3 getMoveOnGrid ()
	{
		Vector3 move = Vector3.zero;
		
		float seuil = 0.3f;
		float InputH = Input.GetAxis ("Horizontal_Editor");
		float InputV = Input.GetAxis ("Vertical_Editor");
		
		bool noHInput = (InputH < seuil && InputH > -seuil) ;
		bool noVInput = (InputV < seuil && InputV > -seuil) ;

		float t = Time.time;
		
		if (noHInput) {
			// Resetting to -100 on release lets the next press pass the 0.25 s check at once.
			lastAxisInputTime.x = -100;	
		} 
		else if ((t - lastAxisInputTime.x) > 0.25f) { 
			if (InputH > seuil) {
				lastAxisInputTime.x = t;	
				move.x = 1;
			} else if (InputH < -seuil) {
				lastAxisInputTime.x = t;
				move.x = -1;
			}
		}
		
		if (noVInput) {
			lastAxisInputTime.y = -100;	
		} 
		else if ((t - lastAxisInputTime.y) > 0.25f) { 
			if (InputV > seuil) {
				lastAxisInputTime.y = t;
				move.z = 1;
			} else if (InputV < -seuil) {
				lastAxisInputTime.y = t;
				move.z = -1;
			}
			
		}
		
		if (Input.GetButtonDown ("+")) {
			move.y++;
		}
		if (Input.GetButtonDown ("-")) {
			move.y--;
		}



		//multiply by the move increment
		move = editModeSelection.faceCreationOption_multiplyMoveByShiftMultiplier (move);

		// Only yaw is used, so camera pitch never tilts grid moves.
		float camRotation = transform.eulerAngles.y;
		move = rotateInputAroundY (move, camRotation);

		return move;


	}
	
	
	/// <summary>
	/// Validate places a point at the column, Delete steps the current point id back, and grid
	/// steps move the column selection.
	/// </summary>
	public void FaceCreationModeControlUpdate ()
	{
		
		if (Input.GetButtonDown ("Validate")) {
			editModeSelection.columnSelectionPlacePointHere ();
		}
		
		if (Input.GetButtonDown ("Delete")) {
			
			editModeSelection.faceCreationDecrementCurrentPointId ();
			
		}
		
		Vector3 move = getMoveOnGrid ();



			
		if (move != Vector3.zero) {
			editModeSelection.moveColumnSelection (move);
		}
		
		
		
	}
	
	public void SelectModeMoveUpdate ()
	{
		
		// The camera flies only while CamEdit is held, along its local axes (pitch included), at
		// speed units per second.
		if (Input.GetButton ("CamEdit")) {
			moveDirection = new Vector3 (Input.GetAxis ("Horizontal_Editor"), 0, Input.GetAxis ("Vertical_Editor"));
			moveDirection = transform.TransformDirection (moveDirection);
			moveDirection *= speed;
			transform.position += moveDirection * Time.deltaTime;
		}
		
		
	}
	
	public void SelectModeLookUpdate ()
	{
		
		// When holdButtonToLook is false, the mouse always steers the view. The accumulated yaw
		// and pitch are rebuilt from originalRotation each time, not added to the current
		// rotation.
		if (holdButtonToLook == false || (Input.GetButton (buttonName))) {
			rotationX += Input.GetAxis ("Mouse X") * sensitivityX;
			rotationY += Input.GetAxis ("Mouse Y") * sensitivityY;
			
			rotationX = clampAngle (rotationX, minimumX, maximumX);
			rotationY = clampAngle (rotationY, minimumY, maximumY);
			
			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, (Vector3.left));
			
			transform.localRotation = originalRotation * xQuaternion * yQuaternion;
		}
		
		
	}
	
	
	
	
	public void EditMapRendererModeControlUpdate ()
	{
		
		// Grid moves apply only while CamEdit is released, because the same axes fly the camera
		// while it is held.
		if (!Input.GetButton ("CamEdit")) {
			Vector3 move = getMoveOnGrid ();
			
			if (move != Vector3.zero) {
				
				editModeSelection.moveSelectedMapRenderer (move);
					
				
			}	
		}
		
	}
	
	
	public void SelectModeControlUpdate ()
	{
		
		if (Input.GetButtonDown ("Delete")) {
			editModeSelection.faceSelectionDelete ();	
		}
		
		
		// A left click outside the GUI selects the face side under the cursor, found by a raycast
		// up to 50 units. Without left Ctrl the old selection is cleared first, so Ctrl-click adds
		// to the selection.
		if (Input.GetButtonDown ("Fire1")) {
			
			if (!gameGUI.GUIHasFocus()) {
				
				if (!Input.GetKey (KeyCode.LeftControl)) {
					editModeSelection.cleanSelection ();	
				}



				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			
				if (Physics.Raycast (ray.origin, ray.direction, out hit, 50f)) {
					// The hit triangle index identifies both the face and which of its sides was
					// clicked.
					int triangleId = hit.triangleIndex;
					GameObject go = hit.collider.gameObject; // get the game object out of what was hit
				
					MapRenderer mrenderer = go.GetComponent<MapRenderer> ();
				
					if (!mrenderer) {
						UnityEngine.Debug.Log (go.name + " :This item has no MapRenderer");
						return;	
					}
				
				

					Map map = mrenderer.getMap ();
				
					Face face = map.findFaceByTriangleId (triangleId);
					
				
					if (face != null) {
					
						int side = face.findSideByTriangleid (triangleId);

						// The hit renderer is selected before the face only when it differs from
						// the current one.
						if (editModeSelection.getSelectedMapRenderer () != mrenderer) {
							editModeSelection.select (mrenderer);
						}
					
						editModeSelection.select (face, side);
					
					
					}
				
				




				}
			}
		}
		
	}
	
	/// <summary>
	/// Wraps by at most one turn, and only beyond ±360, then clamps. Example: 370 in [-360, 360]
	/// becomes 10; -50 in [-60, 60] stays -50.
	/// </summary>
	public static float clampAngle (float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}
	
	
}
