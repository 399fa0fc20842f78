// Stand-in for the Unity engine: Random, written from the calls in src/.
namespace UnityEngine
{
	public sealed class Random
	{
		static readonly System.Random s_Random = new System.Random();

		private Random() { }

		// 0..1.
		public static float value
		{
			get { return (float)s_Random.NextDouble(); }
		}

		// Between min and max.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded; min when the range is empty.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Random.Next(min, max);
		}
	}
}
