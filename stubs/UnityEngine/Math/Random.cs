// Stand-in for UnityEngine.Random (Unity engine): random numbers, from one shared System.Random.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();

		// A float in min..max, both ends included.
		public static float Range(float min, float max)
		{
			float t = (float)(s_Random.Next() / (double)(int.MaxValue - 1));
			return min + (max - min) * t;
		}

		// An int in min..max-1 (max excluded); min when they are equal; in max+1..min when max is below min.
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + (long)(s_Random.NextDouble() * ((long)max - min)));
			}
			if (min > max)
			{
				return (int)(min - (long)(s_Random.NextDouble() * ((long)min - max)));
			}
			return min;
		}

		[Obsolete("Use Random.Range instead")]
		public static float RandomRange(float min, float max)
		{
			return Range(min, max);
		}
	}
}
