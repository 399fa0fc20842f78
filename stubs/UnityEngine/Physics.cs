// Stand-in for the Unity engine: plain physics. Raycasts against enabled colliders, CharacterController.Move stopping
// at the first solid collider, trigger messages between character controllers and trigger colliders. Rigid bodies
// only fall and slide: a sphere body moves by its velocity and gravity, stops at the first solid collider below or
// ahead of its centre and gets OnCollisionEnter/Exit; no rotation, friction or restitution. Written from the calls
// in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Every query goes through Physics.Nearest, which asks each live collider's Intersect for a
	/// hit and shortens the search length to each hit it finds, so the last hit kept is the
	/// closest; Physics.Raycast, CharacterController.Move and Rigidbody.Slide each call it with
	/// their own filter. BodyStep and TriggerStep are the per-step entry points. Each body keeps
	/// its contacts from the last step to tell OnCollisionEnter from Exit. TriggerStep keeps the
	/// touching pairs in a static set between calls to tell Enter, Stay and Exit apart, and Reset
	/// clears that set along with both ignore tables.
	/// </summary>
	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public struct RaycastHit
	{
		public Vector3 point;

		public Vector3 normal;

		public float distance;

		public int triangleIndex;

		public Collider collider;

		public Transform transform
		{
			// Always the collider's transform in this stub, whereas Unity gives the transform of
			// the collider's attached Rigidbody when there is one.
			get { return collider == null ? null : collider.transform; }
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public ContactPoint[] contacts = new ContactPoint[0];

		public GameObject gameObject;
	}

	public class ControllerColliderHit
	{
		public CharacterController controller;

		public Collider collider;

		public Vector3 point;

		public Vector3 normal;

		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public bool isTrigger;

		internal bool IsLive
		{
			get { return enabled && !m_Destroyed && m_GameObject.activeInHierarchy; }
		}

		// The parameter t of the nearest hit along origin + t * direction, t in [0, maxT].
		internal virtual bool Intersect(Vector3 origin, Vector3 direction, float maxT, ref RaycastHit hit)
		{
			return false;
		}

		internal virtual void GetBounds(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
		}

		internal static void BoundsOf(Matrix4x4 m, Vector3 localMin, Vector3 localMax, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? localMin.x : localMax.x, (i & 2) == 0 ? localMin.y : localMax.y, (i & 4) == 0 ? localMin.z : localMax.z);
				Vector3 p = m.MultiplyPoint3x4(corner);
				min = Min(min, p);
				max = Max(max, p);
			}
		}

		internal static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
		}

		internal static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
		}

		internal static bool SphereHit(Vector3 center, float radius, Vector3 origin, Vector3 direction, float maxT, ref RaycastHit hit)
		{
			Vector3 toOrigin = origin - center;
			float a = Vector3.Dot(direction, direction);
			float b = Vector3.Dot(toOrigin, direction);
			float c = Vector3.Dot(toOrigin, toOrigin) - radius * radius;
			float disc = b * b - a * c;
			if (a <= 0f || disc < 0f)
			{
				return false;
			}
			float t = (-b - Mathf.Sqrt(disc)) / a;
			if (t < 0f || c <= 0f)
			{
				return false; // behind the origin, or the origin is inside: a ray leaving a collider does not hit it
			}
			if (t > maxT)
			{
				return false;
			}
			hit.point = origin + direction * t;
			hit.normal = (hit.point - center).normalized;
			hit.distance = t;
			return true;
		}

		internal float MaxScale()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			return Mathf.Max(m.MultiplyVector(Vector3.right).magnitude, Mathf.Max(m.MultiplyVector(Vector3.up).magnitude, m.MultiplyVector(Vector3.forward).magnitude));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;

		public Vector3 size = Vector3.one;

		internal override bool Intersect(Vector3 origin, Vector3 direction, float maxT, ref RaycastHit hit)
		{
			Matrix4x4 toLocal = transform.localToWorldMatrix.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(origin) - center;
			Vector3 d = toLocal.MultiplyVector(direction);
			Vector3 half = size * 0.5f;
			float tMin = 0f;
			float tMax = maxT;
			int axisHit = -1;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
				float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				float ha = axis == 0 ? half.x : axis == 1 ? half.y : half.z;
				if (Mathf.Abs(da) < 1e-8f)
				{
					if (oa < -ha || oa > ha)
					{
						return false;
					}
					continue;
				}
				float t1 = (-ha - oa) / da;
				float t2 = (ha - oa) / da;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axisHit = axis;
				}
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
				{
					return false;
				}
			}
			Vector3 localNormal = Vector3.zero;
			if (axisHit >= 0)
			{
				float sign = (axisHit == 0 ? d.x : axisHit == 1 ? d.y : d.z) > 0f ? -1f : 1f;
				localNormal = axisHit == 0 ? new Vector3(sign, 0f, 0f) : axisHit == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
			}
			hit.distance = tMin;
			hit.point = origin + direction * tMin;
			hit.normal = transform.TransformDirection(localNormal);
			return true;
		}

		internal override void GetBounds(out Vector3 min, out Vector3 max)
		{
			BoundsOf(transform.localToWorldMatrix, center - size * 0.5f, center + size * 0.5f, out min, out max);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;

		public float radius = 0.5f;

		internal override bool Intersect(Vector3 origin, Vector3 direction, float maxT, ref RaycastHit hit)
		{
			return SphereHit(transform.TransformPoint(center), radius * MaxScale(), origin, direction, maxT, ref hit);
		}

		internal override void GetBounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			float r = radius * MaxScale();
			min = c - Vector3.one * r;
			max = c + Vector3.one * r;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override bool Intersect(Vector3 origin, Vector3 direction, float maxT, ref RaycastHit hit)
		{
			if (sharedMesh == null)
			{
				return false;
			}
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3[] v = sharedMesh.vertices;
			int[] tris = sharedMesh.triangles;
			bool found = false;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = m.MultiplyPoint3x4(v[tris[i]]);
				Vector3 e1 = m.MultiplyPoint3x4(v[tris[i + 1]]) - a;
				Vector3 e2 = m.MultiplyPoint3x4(v[tris[i + 2]]) - a;
				Vector3 normal = Vector3.Cross(e1, e2);
				if (Vector3.Dot(normal, direction) >= 0f)
				{
					continue; // back faces are not hit
				}
				Vector3 p = Vector3.Cross(direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-12f)
				{
					continue;
				}
				Vector3 s = origin - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0f || u > 1f)
				{
					continue;
				}
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(direction, q) / det;
				if (w < 0f || u + w > 1f)
				{
					continue;
				}
				float t = Vector3.Dot(e2, q) / det;
				if (t < 0f || t > maxT)
				{
					continue;
				}
				maxT = t;
				found = true;
				hit.distance = t;
				hit.point = origin + direction * t;
				hit.normal = normal.normalized;
				hit.triangleIndex = i / 3;
			}
			return found;
		}

		internal override void GetBounds(out Vector3 min, out Vector3 max)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			min = max = transform.position;
			if (sharedMesh == null || sharedMesh.vertices.Length == 0)
			{
				return;
			}
			min = max = m.MultiplyPoint3x4(sharedMesh.vertices[0]);
			foreach (Vector3 v in sharedMesh.vertices)
			{
				Vector3 p = m.MultiplyPoint3x4(v);
				min = Min(min, p);
				max = Max(max, p);
			}
		}
	}

	public class CharacterController : Collider
	{
		const float c_Skin = 0.08f;

		public float height = 2f;

		public float radius = 0.5f;

		/// <summary>
		/// Never read in this stub, whereas Unity's controller uses it to refuse slopes steeper
		/// than this many degrees.
		/// </summary>
		public float slopeLimit = 45f;

		public Vector3 center = Vector3.zero;

		Vector3 Bottom
		{
			get { return transform.position + center - Vector3.up * (height * 0.5f); }
		}

		/// <summary>
		/// The capsule is replaced by spheres of the full radius spaced a quarter of the
		/// half-length apart along its axis, or by one sphere when height is at most twice the
		/// radius. A ray grazing the side between two spheres can therefore miss or land further
		/// on, whereas Unity hits the exact capsule.
		/// </summary>
		internal override bool Intersect(Vector3 origin, Vector3 direction, float maxT, ref RaycastHit hit)
		{
			Vector3 c = transform.position + center;
			float half = Mathf.Max(0f, height * 0.5f - radius);
			bool found = false;
			RaycastHit candidate = new RaycastHit();
			float step = half > 0f ? half / 4f : 1f;
			for (float h = -half; h <= half + 1e-4f; h += step)
			{
				if (SphereHit(c + Vector3.up * h, radius, origin, direction, maxT, ref candidate))
				{
					maxT = candidate.distance;
					hit = candidate;
					found = true;
				}
				if (half <= 0f)
				{
					break;
				}
			}
			return found;
		}

		internal override void GetBounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.position + center;
			Vector3 extent = new Vector3(radius, height * 0.5f, radius);
			min = c - extent;
			max = c + extent;
		}

		bool Blocks(Collider other)
		{
			return other != this && !other.isTrigger && other.IsLive && !Physics.Ignores(this, other);
		}

		bool Cast(Vector3 origin, Vector3 direction, float length, out RaycastHit nearest)
		{
			return Physics.Nearest(origin, direction, length, Blocks, out nearest);
		}

		public CollisionFlags Move(Vector3 motion)
		{
			CollisionFlags flags = CollisionFlags.None;
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 horizontal = new Vector3(motion.x, 0f, motion.z);
			for (int pass = 0; pass < 2 && horizontal.magnitude > 1e-6f; pass++)
			{
				Vector3 dir = horizontal.normalized;
				float length = horizontal.magnitude;
				float allowed = length;
				RaycastHit blocking = new RaycastHit();
				float low = Mathf.Min(height * 0.5f, 0.3f + c_Skin);
				foreach (float h in new float[] { low, height * 0.5f, height - c_Skin })
				{
					RaycastHit hit;
					if (Cast(Bottom + Vector3.up * h, dir, length + radius, out hit) && hit.distance - radius < allowed)
					{
						allowed = Mathf.Max(0f, hit.distance - radius);
						blocking = hit;
					}
				}
				transform.position += dir * allowed;
				if (blocking.collider == null)
				{
					break;
				}
				flags |= CollisionFlags.Sides;
				hits.Add(blocking);
				Vector3 rest = dir * (length - allowed);
				Vector3 wallNormal = new Vector3(blocking.normal.x, 0f, blocking.normal.z).normalized;
				horizontal = rest - wallNormal * Vector3.Dot(rest, wallNormal);
			}
			if (motion.y <= 0f)
			{
				// The capsule rests a skin width above the ground, as Unity's does.
				float length = -motion.y + 2f * c_Skin;
				float best = float.MaxValue;
				RaycastHit ground = new RaycastHit();
				float offset = radius * 0.7f;
				foreach (Vector3 side in new Vector3[] { Vector3.zero, new Vector3(offset, 0f, 0f), new Vector3(-offset, 0f, 0f), new Vector3(0f, 0f, offset), new Vector3(0f, 0f, -offset) })
				{
					RaycastHit hit;
					if (Cast(Bottom + side + Vector3.up * c_Skin, Vector3.down, length, out hit) && hit.distance < best)
					{
						best = hit.distance;
						ground = hit;
					}
				}
				if (ground.collider != null)
				{
					transform.position += Vector3.up * (2f * c_Skin - best);
					flags |= CollisionFlags.Below;
					hits.Add(ground);
				}
				else
				{
					transform.position += Vector3.up * motion.y;
				}
			}
			else
			{
				RaycastHit hit;
				Vector3 top = Bottom + Vector3.up * (height - c_Skin);
				if (Cast(top, Vector3.up, motion.y + c_Skin, out hit))
				{
					transform.position += Vector3.up * Mathf.Max(0f, hit.distance - c_Skin);
					flags |= CollisionFlags.Above;
					hits.Add(hit);
				}
				else
				{
					transform.position += Vector3.up * motion.y;
				}
			}
			foreach (RaycastHit hit in hits)
			{
				ControllerColliderHit report = new ControllerColliderHit();
				report.controller = this;
				report.collider = hit.collider;
				report.point = hit.point;
				report.normal = hit.normal;
				gameObject.SendMessage("OnControllerColliderHit", report, SendMessageOptions.DontRequireReceiver);
			}
			return flags;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public Vector3 angularVelocity;

		public bool isKinematic;

		public bool useGravity = true;

		internal Dictionary<Collider, ContactPoint> m_Contacts = new Dictionary<Collider, ContactPoint>();

		/// <summary>
		/// Empty, since bodies never sleep in this stub, whereas in Unity it forces a sleeping body
		/// awake.
		/// </summary>
		public void WakeUp()
		{
		}

		// One fixed step of a non-kinematic body: gravity, then the move, vertical and horizontal apart.
		internal void Step()
		{
			if (useGravity)
			{
				velocity += Physics.s_Gravity * Time.fixedDeltaTime;
			}
			// A body with no SphereCollider on its own object passes straight through every
			// collider and gets no collision messages here, whereas in Unity any collider of the
			// body collides.
			SphereCollider sphere = GetComponent<SphereCollider>();
			Vector3 motion = velocity * Time.fixedDeltaTime;
			if (sphere == null)
			{
				transform.position += motion;
				return;
			}
			Dictionary<Collider, ContactPoint> contacts = new Dictionary<Collider, ContactPoint>();
			Slide(sphere, new Vector3(0f, motion.y, 0f), contacts);
			Slide(sphere, new Vector3(motion.x, 0f, motion.z), contacts);
			foreach (KeyValuePair<Collider, ContactPoint> contact in contacts)
			{
				if (!m_Contacts.ContainsKey(contact.Key))
				{
					Collision collision = new Collision();
					collision.gameObject = contact.Key.gameObject;
					collision.contacts = new ContactPoint[] { contact.Value };
					gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach (KeyValuePair<Collider, ContactPoint> contact in m_Contacts)
			{
				if (!contacts.ContainsKey(contact.Key) && !m_Destroyed)
				{
					Collision collision = new Collision();
					collision.gameObject = contact.Key.gameObject;
					gameObject.SendMessage("OnCollisionExit", collision, SendMessageOptions.DontRequireReceiver);
				}
			}
			m_Contacts = contacts;
		}

		// Moves the sphere along motion up to the first solid collider its centre meets within its radius; a contact
		// takes away the velocity into that collider.
		void Slide(SphereCollider sphere, Vector3 motion, Dictionary<Collider, ContactPoint> contacts)
		{
			float length = motion.magnitude;
			if (length < 1e-7f)
			{
				return;
			}
			Vector3 dir = motion / length;
			float radius = sphere.radius * sphere.MaxScale();
			Vector3 center = transform.TransformPoint(sphere.center);
			RaycastHit nearest;
			if (!Physics.Nearest(center, dir, length + radius, other => other.gameObject != gameObject && !other.isTrigger && !Physics.Ignores(sphere, other), out nearest))
			{
				transform.position += motion;
				return;
			}
			transform.position += dir * Mathf.Max(0f, nearest.distance - radius);
			ContactPoint point = new ContactPoint();
			point.point = nearest.point;
			contacts[nearest.collider] = point;
			velocity -= dir * Mathf.Max(0f, Vector3.Dot(velocity, dir));
		}
	}

	public static class Physics
	{
		internal static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

		static bool[,] s_IgnoredLayers = new bool[32, 32];

		static List<KeyValuePair<Collider, Collider>> s_IgnoredPairs = new List<KeyValuePair<Collider, Collider>>();

		static HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			s_IgnoredLayers[layer1, layer2] = ignore;
			s_IgnoredLayers[layer2, layer1] = ignore;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			s_IgnoredPairs.RemoveAll(p => p.Key == collider1 && p.Value == collider2 || p.Key == collider2 && p.Value == collider1);
			if (ignore)
			{
				s_IgnoredPairs.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
			}
		}

		internal static bool Ignores(Collider a, Collider b)
		{
			if (s_IgnoredLayers[a.gameObject.layer, b.gameObject.layer])
			{
				return true;
			}
			foreach (KeyValuePair<Collider, Collider> p in s_IgnoredPairs)
			{
				if (p.Key == a && p.Value == b || p.Key == b && p.Value == a)
				{
					return true;
				}
			}
			return false;
		}

		internal static List<Collider> LiveColliders()
		{
			return Scene.ActiveComponents<Collider>().FindAll(c => c.IsLive);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(origin, direction, out hitInfo, distance, ~4);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Nearest(origin, direction.normalized, distance, col => (layerMask & (1 << col.gameObject.layer)) != 0, out hitInfo);
		}

		// The nearest hit along origin + t * direction, t up to length, among the live colliders that accepts lets through.
		internal static bool Nearest(Vector3 origin, Vector3 direction, float length, Predicate<Collider> accepts, out RaycastHit nearest)
		{
			nearest = new RaycastHit();
			bool found = false;
			foreach (Collider other in LiveColliders())
			{
				RaycastHit hit = new RaycastHit();
				if (accepts(other) && other.Intersect(origin, direction, length, ref hit))
				{
					hit.collider = other;
					length = hit.distance;
					nearest = hit;
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// Compares axis-aligned boxes around the two shapes, so a trigger fires wherever those
		/// boxes meet, such as past the corners of a rotated box or beside a sphere. Unity tests
		/// the real shapes instead.
		/// </summary>
		static bool Overlap(Collider a, Collider b)
		{
			Vector3 minA, maxA, minB, maxB;
			a.GetBounds(out minA, out maxA);
			b.GetBounds(out minB, out maxB);
			return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;
		}

		// Moves the rigid bodies that are neither kinematic nor inactive.
		internal static void BodyStep()
		{
			foreach (Rigidbody body in Scene.ActiveComponents<Rigidbody>())
			{
				if (!body.isKinematic && body.gameObject.activeInHierarchy)
				{
					body.Step();
				}
			}
		}

		// Trigger messages between each character controller and the trigger colliders it overlaps.
		internal static void TriggerStep()
		{
			List<Collider> live = LiveColliders();
			HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider mover in live)
			{
				if (!(mover is CharacterController))
				{
					continue;
				}
				foreach (Collider trigger in live)
				{
					if (trigger.isTrigger && trigger.gameObject != mover.gameObject && !Ignores(mover, trigger) && Overlap(mover, trigger))
					{
						touching.Add(new KeyValuePair<Collider, Collider>(mover, trigger));
					}
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in touching)
			{
				SendTrigger(pair, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			}
			foreach (KeyValuePair<Collider, Collider> pair in s_Touching)
			{
				if (!touching.Contains(pair) && pair.Key.IsLive && pair.Value.IsLive)
				{
					SendTrigger(pair, "OnTriggerExit");
				}
			}
			s_Touching = touching;
		}

		static void SendTrigger(KeyValuePair<Collider, Collider> pair, string message)
		{
			pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
			if (pair.Key.IsLive && pair.Value.IsLive)
			{
				pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Reset()
		{
			s_IgnoredLayers = new bool[32, 32];
			s_IgnoredPairs.Clear();
			s_Touching.Clear();
		}
	}
}
