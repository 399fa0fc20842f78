// Stand-in for the Unity engine: Ray, written from the calls in src/.
namespace UnityEngine
{
	// src assigns origin and direction directly, so they are fields.
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		// direction is normalized.
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 GetPoint(float distance)
		{
			return origin + direction * distance;
		}

		public override string ToString()
		{
			return "Origin: " + origin.ToString() + ", Dir: " + direction.ToString();
		}
	}
}
