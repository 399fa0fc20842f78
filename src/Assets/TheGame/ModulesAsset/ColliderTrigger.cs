/*
 * Fires its trigger actions when the main player's solid collider enters, stays in or leaves this
 * object's collider volume. The shape of the volume is saved by copying sphere and box collider
 * settings into fields. On common loads those colliders are rebuilt and marked as triggers.
 * m_ValidationEvent filters the three Unity callbacks, and the player's own condition check has
 * the final say before ValidateActions runs.
 */
using UnityEngine;

[RequireComponent(typeof(LevelObject))]
public class ColliderTrigger : Trigger
{
	/// <summary>
	/// None lets enter, stay and exit all through; any other value lets only its own event through.
	/// </summary>
	public ColliderTriggerEvent m_ValidationEvent;
	public ColliderTriggerCondition m_ValidationCondition;
	
	/// <summary>
	/// BeforeSave fills these flags and shapes from the colliders, and AfterLoading uses them to
	/// rebuild the colliders.
	/// </summary>
	public bool m_HasSphereCollider = false;
	public Vector3 m_SphereCollider_Center;
	public float m_SphereCollider_Radius;
	
	public bool m_HasBoxCollider = false;
	public Vector3 m_BoxCollider_Center;
	public Vector3 m_BoxCollider_Size;
	
	public ColliderTrigger()
	{
	}

	public override string[] TriggerDataSaveMembers() { return new string[] { 
		"m_ValidationEvent", 
		"m_ValidationCondition",
		"m_HasSphereCollider",
		"m_SphereCollider_Center",
		"m_SphereCollider_Radius",
		"m_HasBoxCollider",
		"m_BoxCollider_Center",
		"m_BoxCollider_Size"
	}; }

	public override void BeforeSave(SaveType saveType)
	{
		// Runs for every save type and records each collider that is present; a missing collider
		// leaves its fields unchanged.
		SphereCollider sphereCollider = GetComponent<SphereCollider>();
		if (sphereCollider != null)
		{
			m_HasSphereCollider = true;
			m_SphereCollider_Center = sphereCollider.center;
			m_SphereCollider_Radius = sphereCollider.radius;
		}
		
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			m_HasBoxCollider = true;
			m_BoxCollider_Center = boxCollider.center;
			m_BoxCollider_Size = boxCollider.size;
		}
	}

	public override void AfterLoading(SaveType saveType)
	{
		if (saveType == SaveType.Common)
		{
			if (m_HasSphereCollider)
			{
				SphereCollider sphereCollider = GetComponent<SphereCollider>();
				if (sphereCollider == null)
				{
					// Reuses an existing collider or adds one, then forces isTrigger so that Unity
					// sends the OnTrigger callbacks instead of treating it as solid.
					sphereCollider = gameObject.AddComponent<SphereCollider>();
				}
				sphereCollider.center = m_SphereCollider_Center;
				sphereCollider.radius = m_SphereCollider_Radius;
				sphereCollider.isTrigger = true;
			}
			
			if (m_HasBoxCollider)
			{
				BoxCollider boxCollider = GetComponent<BoxCollider>();
				if (boxCollider == null)
				{
					boxCollider = gameObject.AddComponent<BoxCollider>();
				}
				boxCollider.center = m_BoxCollider_Center;
				boxCollider.size = m_BoxCollider_Size;
				boxCollider.isTrigger = true;
			}
		}
	}

	public ColliderTriggerCondition GetValidationCondition()
	{
		return m_ValidationCondition;
	}
	
	public void OnTriggerEnter(Collider other)
	{
		// Conditions.
		if ((m_ValidationEvent == ColliderTriggerEvent.None) || (m_ValidationEvent == ColliderTriggerEvent.OnEnter))
		{
			OnTriggerEvent(other, ColliderTriggerEvent.OnEnter);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		// Conditions.
		if ((m_ValidationEvent == ColliderTriggerEvent.None) || (m_ValidationEvent == ColliderTriggerEvent.OnExit))
		{
			OnTriggerEvent(other, ColliderTriggerEvent.OnExit);
		}
	}

	public void OnTriggerStay(Collider other)
	{
		// Conditions.
		if ((m_ValidationEvent == ColliderTriggerEvent.None) || (m_ValidationEvent == ColliderTriggerEvent.OnStay))
		{
			OnTriggerEvent(other, ColliderTriggerEvent.OnStay);
		}
	}

	public void Update() {}

	public void OnTriggerEvent(Collider other, ColliderTriggerEvent colliderTriggerEvent)
	{
		// Other.
		if (other.isTrigger == false)
		{
			// Player.
			PlayerRef playerRef = other.gameObject.GetComponent<PlayerRef>();
			// Reacts only to objects carrying a PlayerRef whose IsMainPlayerRef is true; colliders
			// that are triggers themselves are already excluded above.
			if (playerRef)
			{
				InteractionPlayer player = playerRef.GetPlayer();
				if (player)
				{
					if (playerRef.IsMainPlayerRef())
					{
						OnTriggerEvent_Player(player, colliderTriggerEvent);
					}
				}
			}
		}
	}

	public void OnTriggerEvent_Player(InteractionPlayer player, ColliderTriggerEvent colliderTriggerEvent)
	{
		// The actions run only when the player accepts this trigger, event and stimulus.
		if (player.Trigger_ValidateCondition(this, colliderTriggerEvent, new Stimulus()))
		{
			Debug.Log(player.gameObject.name + " " + colliderTriggerEvent + " attempts validation of " + gameObject.name);

			ValidateActions(new Stimulus());
		}
	}
}
