/*
 * Adds no members; everything is inherited from ColliderTrigger, with a SphereCollider required.
 */
using UnityEngine;

[AddComponentMenu("Manifest/LO Component/Trigger/Sphere Collider Trigger")]
[RequireComponent(typeof(SphereCollider))]
public class SphereColliderTrigger : ColliderTrigger
{
}
