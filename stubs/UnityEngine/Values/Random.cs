// Stand-in for the Unity engine (UnityEngine.Random): the engine's shared random generator
// (int Range excludes max, float Range includes both ends).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Rng = new System.Random();

		/// A float in [0, 1], both ends included.
		public static float value { get { return (float)(s_Rng.Next(0, 0x1000001) / (double)0x1000000); } }

		public static int Range(int min, int max)
		{
			if (min >= max) return min;
			return s_Rng.Next(min, max);
		}

		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// A uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * Math.PI * 2.0, u3 = s_Rng.NextDouble() * Math.PI * 2.0;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
