/*
 * Runs a physics-driven sphere enemy that hops off the floor, drifts toward the player and
 * squashes its generated geodesic mesh on each hop. FighterAwake builds the mesh, a matching
 * SphereCollider and a moving rigidbody at rest. OnCollisionEnter spots floor contacts and calls
 * Bounce, which sets an upward speed scaled by remaining HP, notifies every registered bouncer
 * through a static list shared by all instances, and starts the mesh squash. FixedUpdate follows
 * the game's pause state: it freezes the rigidbody as kinematic and holds its velocities, then
 * hands them back on unpause. Player saves store these velocities and AfterLoading reapplies them,
 * while a kinematic NPC can be bound to a pivot and follows it each Update.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Manifest/LO Component/Gameplay/BouncyNPC")]
[RequireComponent(typeof(LevelObject))]
public class BouncyNPC : Fighter
{
	// designer settings
	public float m_MaxJumpHeight = 20.0f;
	/// <summary>
	/// Names the atlas applied to the generated sphere; GetDependencies reports it and AfterLoading
	/// rewrites it, so a change to how the key is stored must go through both.
	/// </summary>
	public string m_TextureAtlasKey = "TA.GEO";
	public int m_TextureId = 0;

	/// <summary>
	/// One size drives the mesh, the SphereCollider, the forbidden radius and the vulnerability
	/// radius (radius plus 1.5); it also sets how far below the centre a contact must be to count
	/// as floor.
	/// </summary>
	public float m_Radius = 3.0f;

	/// <summary>
	/// Contacts count as floor only when their world y is within 0.5 of this value, so it has to
	/// match the level's ground height.
	/// </summary>
	public float m_BounceCollisionY = 2.0f;

	// geo
	private LevelObject m_BouncyLO;
	private MapRenderer m_BouncyMR;
	/// <summary>
	/// Compression calls and UpdateGeometryNow work through this map, and they are skipped while it
	/// is null.
	/// </summary>
	private Map m_BouncyMap;

	/// <summary>
	/// Set by common loads; FixedUpdate rebuilds the mesh once and then clears the flag.
	/// </summary>
	public bool m_UpdateGeometryNow = false;

	// bouncers (to say we had a bounce)
	private static List<GameObject> ma_Bouncers = new List<GameObject>();

	/// <summary>
	/// Filled only by BeforeSave for player saves and read back by AfterLoading; live motion is
	/// held on the rigidbody.
	/// </summary>
	private Vector3 m_Velocity = new Vector3();
	private Vector3 m_AngularVelocity = new Vector3();

	/// <summary>
	/// Motion held while the rigidbody is frozen for a pause; UnpausePhysics hands it back, and
	/// DisablePhysics and ResetPhysics zero it.
	/// </summary>
	private Vector3 m_PauseVelocity = Vector3.zero;
	private Vector3 m_PauseAngularVelocity = Vector3.zero;

	private float m_LastBounceHeight = 0;

	/// <summary>
	/// Last pause state applied by UpdatePause, so the pause and unpause work runs only when the
	/// state changes.
	/// </summary>
	private bool mb_IsPaused = false;
	private bool mb_PhysicsEnabled = true;

	// triggers
	public Trigger m_OnBounceTrigger;
	
	public Trigger m_AfterDefeatTrigger;
	public float m_AfterDefeatTriggerDelay = 3.0f;
	public State m_AfterDefeatTriggerParams;
	/// <summary>
	/// Counts down in Update after OnDefeat; it is player-saved, so a pending after-defeat trigger
	/// resumes after loading.
	/// </summary>
	public float m_CurAfterDefeatTimer = 0.0f;

	// binding
	public LevelObject m_Binding_LO;
	
	/// <summary>
	/// Pose relative to the pivot, recorded by Message_Bind and reapplied each Update by
	/// Binding_Update.
	/// </summary>
	public Vector3 m_Binding_LocalOffset = Vector3.zero;
	public Quaternion m_Binding_RefOrientation = Quaternion.identity;

	/// <summary>
	/// These strings must match the field names exactly; they list the designer settings stored
	/// with the level.
	/// </summary>
	public override string[] EnemyDataSaveMembers()
	{
		return new string[] { "m_TextureAtlasKey", "m_TextureId", "m_Radius", "m_BounceCollisionY", "m_AfterDefeatTriggerDelay", "m_AfterDefeatTrigger", "m_AfterDefeatTriggerParams", "m_OnBounceTrigger" };
	}

	public override string[] EnemyPlayerSaveMembers()
	{
		return new string[] { "m_Velocity", "m_AngularVelocity", "mb_PhysicsEnabled", "m_CurAfterDefeatTimer" };
	}

	public override List<string> GetDependencies()
	{
		List<string> list = new List<string>();
		list.Add(m_TextureAtlasKey);
		
		return list;
	}

	public override void BeforeSave(SaveType saveType)
	{
		if (saveType == SaveType.Player)
		{
			// While paused the body is kinematic, so the held velocities are saved instead of the
			// live ones.
			m_Velocity = mb_IsPaused ? m_PauseVelocity : gameObject.rigidbody.velocity;
			m_AngularVelocity = mb_IsPaused ? m_PauseAngularVelocity : gameObject.rigidbody.angularVelocity;
		}
	}

	public override void AfterLoading(SaveType saveType)
	{
		m_TextureAtlasKey = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.TextureAtlas, m_TextureAtlasKey);

		if (saveType == SaveType.Player)
		{
			// mb_IsPaused is not in the save list, so the instance's current pause flag decides
			// whether the saved motion is restored frozen or live.
			if (mb_PhysicsEnabled)
			{
				if (mb_IsPaused)
				{
					EnablePausedPhysics(m_Velocity, m_AngularVelocity);
				}
				else
				{
					EnablePhysics(m_Velocity, m_AngularVelocity);
				}
			}
			else
			{
				DisablePhysics();
			}
		}
		else if (saveType == SaveType.Common)
		{
			m_UpdateGeometryNow = true;
		}		
	}

	/// <summary>
	/// Null objects and objects already in the list are ignored, so each listener gets one message
	/// per bounce.
	/// </summary>
	public static void RegisterBouncer(GameObject gao)
	{
		if (gao != null)
		{
			if (ma_Bouncers.IndexOf(gao) == -1)
			{
				ma_Bouncers.Add(gao);
			}
		}
	}

	public static void UnregisterBouncer(GameObject gao)
	{
		if (gao != null)
		{
			ma_Bouncers.Remove(gao);
		}
	}

	public override void FighterAwake()
	{
		m_BouncyLO = GetComponent<LevelObject>();

		// Mesh and collider take the radius as it is at wake time; a later radius change reaches
		// the mesh only through UpdateGeometryNow.
		m_BouncyMR = MapRenderer.Factory_Procedural_CreateGeodesicSphere(m_BouncyLO, m_Radius, m_TextureAtlasKey, m_TextureId);
		m_BouncyMap = m_BouncyMR.getMap();

		SphereCollider coll = gameObject.AddComponent<SphereCollider>();
		coll.radius = m_Radius;

		// Starts as a moving body at rest, so it falls under gravity until it meets the floor.
		EnablePhysics(Vector3.zero, Vector3.zero);

		if (m_BouncyLO == null)
		{
			Debug.LogError("Bouncy NPC doesn't find its own LO");
		}

		m_HP = GetMaxHP();
	}

	public override bool	Massage_VulnerabilityGet()
	{
		return true;
	}

	public override float	Massage_VulnerabilityRadiusGet()
	{
		// With the default radius of 3 this gives 4.5.
		return m_Radius + 1.5f;
	}

	public override float GetMaxHP()
	{ 
		return 7;
	}

	public override float ForbiddenRadiusGet()
	{
		return m_Radius;
	}

	public void Message_EnablePhysics(bool enable)
	{
		Debug.Log("Message_EnablePhysics " + enable + " received !");
		
		if (enable)
		{
			EnablePhysics(Vector3.zero, Vector3.zero);
		}
		else
		{
			DisablePhysics();
		}
	}

	public void Message_SetPos(LevelObject targetPos)
	{
		Debug.Log("Message_SetPos received !");
		
		if (targetPos)
		{
			transform.position = targetPos.transform.position;
			transform.rotation = targetPos.transform.rotation;
		}
		else
		{
			Debug.LogWarning("Message_SetPos received by BouncyNPC but param LevelObject targetPos is null !");
		}		
	}

	public void Message_Unbind()
	{
		// Binding changes require a kinematic or missing rigidbody, because Binding_Update moves
		// the transform only in that state.
		if(IsKinematic())
		{
			m_Binding_LO = null;
			m_Binding_LocalOffset = Vector3.zero;
			m_Binding_RefOrientation = Quaternion.identity;
		}
		else
		{
			Debug.LogWarning("Non Kinematic BouncyNPC tries to unbind itself from pivot. This is not permitted");
		}
	}

	public void Message_Bind(LevelObject pivot)
	{
		if(IsKinematic())
		{
			if(pivot)
			{
				Debug.Log("Calling Message Bind with an arg");
				m_Binding_LO = pivot;
				
				Vector3 offsetVector = transform.position - m_Binding_LO.transform.position;
				// The offset is kept in the pivot's local axes so it turns with the pivot: after
				// the pivot turns 90 degrees about y, a stored (1,0,0) maps to world (0,0,-1).
				m_Binding_LocalOffset = pivot.transform.InverseTransformDirection(offsetVector);
				// This is chosen so that the pivot's rotation times this value gives back the
				// NPC's current rotation.
				m_Binding_RefOrientation = Quaternion.Inverse(pivot.transform.rotation) * transform.rotation;
			}
			else
			{
				Debug.LogError("Not supposed to end up here since a message with a null param where there should be one will explode");
			}
		}
		else
		{
			Debug.LogWarning("Non Kinematic BouncyNPC tries to bind itself to pivot. This is not permitted");
		}
	}

	public void Binding_Update()
	{
		if ( IsKinematic() && m_Binding_LO )
		{
			// position
			transform.position = m_Binding_LO.transform.position + m_Binding_LO.transform.TransformDirection( m_Binding_LocalOffset );
			transform.rotation = m_Binding_LO.transform.rotation * m_Binding_RefOrientation;
		}
	}

	public void EnablePhysics(Vector3 velocity, Vector3 angularVelocity)
	{
		mb_PhysicsEnabled = true;

		// Every enable path creates the rigidbody on demand.
		if (gameObject.rigidbody == null)
		{
			gameObject.AddComponent<Rigidbody>();
		}

		gameObject.rigidbody.useGravity = true;
		gameObject.rigidbody.isKinematic = false;
		gameObject.rigidbody.velocity = velocity;
		gameObject.rigidbody.angularVelocity = angularVelocity;
	}

	public void EnablePausedPhysics(Vector3 velocity, Vector3 angularVelocity)
	{
		mb_PhysicsEnabled = true;

		if (gameObject.rigidbody == null)
		{
			gameObject.AddComponent<Rigidbody>();
		}

		m_PauseVelocity = velocity;
		m_PauseAngularVelocity = angularVelocity;

		gameObject.rigidbody.useGravity = false;
		gameObject.rigidbody.isKinematic = true;
	}
	
	public void DisablePhysics()
	{
		mb_PhysicsEnabled = false;

		if (gameObject.rigidbody != null)
		{
			// Clears the held motion so that a later unpause starts from rest.
			m_PauseVelocity = Vector3.zero;
			m_PauseAngularVelocity = Vector3.zero;

			gameObject.rigidbody.useGravity = false;
			gameObject.rigidbody.isKinematic = true;
		}
	}

	public void ResetPhysics()
	{
		m_PauseAngularVelocity = Vector3.zero;
		m_PauseVelocity = Vector3.zero;
		
		if (gameObject.rigidbody != null)
		{
			gameObject.rigidbody.velocity = Vector3.zero;
			gameObject.rigidbody.angularVelocity = Vector3.zero;
		}
	}

	public void PausePhysics()
	{
		if (gameObject.rigidbody != null)
		{
			// Velocity is captured only from a moving body, so pausing a body that is already
			// kinematic keeps the earlier held values.
			if (IsKinematic() == false)
			{
				m_PauseVelocity = rigidbody.velocity;
				m_PauseAngularVelocity = rigidbody.angularVelocity;		
			}

			gameObject.rigidbody.useGravity = false;
			gameObject.rigidbody.isKinematic = true;
		}
	}
	
	public void UnpausePhysics()
	{
		// Turns gravity back on, applies the held velocities and also marks physics as enabled.
		EnablePhysics(m_PauseVelocity, m_PauseAngularVelocity);
	}

	public bool IsKinematic()
	{
		// A missing rigidbody counts as kinematic, which lets binding work before physics exists.
		return gameObject.rigidbody == null || gameObject.rigidbody.isKinematic;
	}

	public override void OnDefeat()
	{
		Debug.Log("BouncyNPC OnDefeat");

		m_CurAfterDefeatTimer = m_AfterDefeatTriggerDelay;
	}

	public void Update()
	{
		if (Game.getInstance().IsPausedOrLoading() == false)
		{
			if (m_BouncyMap != null)
			{
				// World up expressed in the sphere's local frame, so the squash axis stays
				// vertical however the sphere rolls.
				Vector3 down = m_BouncyLO.gameObject.transform.InverseTransformDirection(Vector3.up);
				m_BouncyMap.extension_CompressionAxisUpdate(down);
			}
		}

		// afterdefeat
		if (m_CurAfterDefeatTimer > 0.0f)
		{
			// Counts down whether or not the game is paused.
			m_CurAfterDefeatTimer -= Time.deltaTime;

			// Fires once, because the timer stays at or below zero until the next OnDefeat.
			if (m_CurAfterDefeatTimer <= 0.0f)
			{
				if (m_AfterDefeatTrigger != null)
				{
					m_AfterDefeatTrigger.ValidateActions( new Stimulus(m_AfterDefeatTriggerParams) );
				}
			}
		}

		Binding_Update();
	}

	public float GetBounceHeight()
	{
		return m_LastBounceHeight;
	}

	public void Bounce()
	{
		// A defeated NPC neither hops nor notifies listeners.
		if (m_HP > 0.0f)
		{
			if (m_OnBounceTrigger)
			{
				m_OnBounceTrigger.ValidateActions(new Stimulus());
			}

			// health 
			float maxHp = GetMaxHP();
			// HP is floored at maxHp/1.75 = 4: HP 7 gives a factor of 1, so a speed of 20 with the
			// default jump height, while HP 2 gives 4/7, about 11.43.
			float hpPercenMoveAmount = Mathf.Max(m_HP, maxHp / 1.75f) / maxHp;
			
			float moveAmount = m_MaxJumpHeight * hpPercenMoveAmount;
			
			Vector3 velocity = rigidbody.velocity;
			// Only the vertical speed is replaced, so the horizontal drift carries on.
			velocity.y = moveAmount;
			rigidbody.velocity = velocity;
			m_LastBounceHeight = moveAmount;

			foreach (GameObject gao in ma_Bouncers)
			{
				gao.SendMessage("Bouncer_OnBounce", this, SendMessageOptions.DontRequireReceiver);
			}

			if (m_BouncyMR != null)
			{
				// The squash factor is 0.5, or 0.75 once HP drops below 3.5.
				float compressionScale = 0.5f;

				if (m_HP < maxHp / 2.0f)
				{
					compressionScale = 0.75f;
				}

				m_BouncyMap.extension_StartCompression(Vector3.up, compressionScale, 2.0f);
			}
		}
	}

	public void UpdateGeometryNow()
	{
		// delete occurence
		m_BouncyMap.clear();
		
		//create occurence
		MapOccurence mapOccurence = m_BouncyMR.getMapOccurence();
		
		// Refills the cleared map with the current radius, then attaches the atlas to the
		// occurrence that was fetched before the refill.
		ProceduralMapMaker.createGeodesicSphere(m_BouncyMap, m_Radius);
		
		// configure occurence
		m_BouncyMap.editOccurence(mapOccurence, string.Empty, m_TextureAtlasKey, true);
	}

	public void UpdatePause(bool pause)
	{
		if (mb_IsPaused != pause)
		{
			mb_IsPaused = pause;

			if (pause == true)
			{
				PausePhysics();
			}
			else
			{
				UnpausePhysics();
			}
		}
	}

	public void FixedUpdate()
	{
		if (m_UpdateGeometryNow && m_BouncyMap != null)
		{
			UpdateGeometryNow();
			m_UpdateGeometryNow = false;
		}

		if (mb_PhysicsEnabled == true)
		{	
			// Pause follows the game only while physics is enabled; a disabled body stays
			// kinematic.
			bool isPausedOrLoading = Game.getInstance().IsPausedOrLoading();
			UpdatePause(isPausedOrLoading);
		}
		
		if (mb_PhysicsEnabled && mb_IsPaused == false)
		{
			GameMode_PigKilla gm = (GameMode_PigKilla)Game.getInstance().getMode(typeof(GameMode_PigKilla));
			if (m_HP > 0.0f && gm != null)
			{
				Player player = gm.GetPlayer();
				if (player != null)
				{
					Vector3 playerPos = player.getPosition();
					
					Vector3 force;
					// Steering is horizontal only, so y stays zero.
					force = new Vector3();
					force.x = playerPos.x - transform.position.x;
					force.z = playerPos.z - transform.position.z;
										
					// For a player 10 units east this gives (2,0,0).
					force = Vector3.ClampMagnitude(force, 2.0f);

					Vector3 velocity = rigidbody.velocity;
					// The lerp factor is the fixed step, so a step of 0.02 closes 2% of the gap on
					// each axis per tick.
					velocity.x = Mathf.Lerp(velocity.x, force.x, Time.fixedDeltaTime);
					velocity.z = Mathf.Lerp(velocity.z, force.z, Time.fixedDeltaTime);

					rigidbody.velocity = velocity;
				}
			}
		}
	}

	public override void Eject(Vector3 direction, float strength)
	{
		if (mb_PhysicsEnabled == true)
		{
			Vector3 velocity = rigidbody.velocity;
			
			// An axis whose direction is zero keeps its current speed: direction (0,1,0) with
			// strength 5 sets y to 5 and keeps the horizontal drift.
			if (direction.x != 0 || direction.z != 0)
			{
				velocity.x = direction.x * strength;
				velocity.z = direction.z * strength;
			}
			
			if (direction.y != 0)
			{
				velocity.y = direction.y * strength;
			}
			
			rigidbody.velocity = velocity;
		}
	}

	public void OnCollisionEnter(Collision collision)
	{
		if (mb_PhysicsEnabled == true)
		{
			if (m_HP > 0.0f)
			{
				foreach (ContactPoint contactPoint in collision.contacts)
				{
					if (Utils.FloatEqualToler(contactPoint.point.y, m_BounceCollisionY, 0.5f))
					{
						// The contact must also lie more than 45% of the radius below the centre
						// (1.35 for radius 3), so side hits are ignored.
						if (contactPoint.point.y < (gameObject.transform.position.y - (m_Radius * 0.45)))
						{
							Bounce();
							// At most one bounce per collision.
							break;
						}
					}
				}
			}
		}
	}

	public void OnCollisionExit(Collision collision)
	{
		if (mb_PhysicsEnabled == true)
		{
			// Keeps the rigidbody awake after contact ends so it goes on simulating.
			rigidbody.WakeUp();
		}
	}
}
