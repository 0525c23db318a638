// Part of the engine stand-in: Random, the engine's static random numbers.
using System;

namespace UnityEngine
{
	/// <summary>Random numbers as the engine gives them.</summary>
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		/// <summary>A float in 0..1, both ends included.</summary>
		public static float value { get { return rng.Next(0, 0x800000) / 8388607f; } }

		/// <summary>A float in min..max, both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An int in min..max-1; min when max equals min; in max+1..min when max is below min.</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return (int)rng.NextInt64(min, max);
			if (min > max) return (int)(min - rng.NextInt64(0, (long)min - max));
			return min;
		}

		/// <summary>A point inside the sphere of radius 1, evenly spread.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(rng.Next(0, 0x800000) / 4194303.5f - 1f, rng.Next(0, 0x800000) / 4194303.5f - 1f, rng.Next(0, 0x800000) / 4194303.5f - 1f);
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
