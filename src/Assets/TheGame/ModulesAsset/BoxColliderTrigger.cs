/*
 * Adds no behaviour to ColliderTrigger beyond requiring a BoxCollider on the same object.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Trigger/Box Collider Trigger")]
[RequireComponent(typeof(BoxCollider))]

public class BoxColliderTrigger : ColliderTrigger
{
	public BoxColliderTrigger()
	{
	}
}
