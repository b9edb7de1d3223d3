/*
 * Float helpers over System.Math, plus one shared Random. Round uses Math.Round's default of
 * rounding halves to even, so Round(2.5f) is 2.
 */
using System;

namespace SyneDor.Engine {
	public static class Calc {
		public static readonly Random Random = new Random();

		public static T Choose<T>(this Random random, params T[] items) {
			return items[random.Next(items.Length)];
		}

		public static float Abs(float x) {
			return Math.Abs(x);
		}

		public static float Sign(float x) {
			return Math.Sign(x);
		}

		public static int Floor(float x) {
			return (int)Math.Floor(x);
		}

		public static int Round(float x) {
			return (int)Math.Round(x);
		}

		/// <summary>
		/// Where x lies from a (0) to b (1).
		/// </summary>
		public static float Between(float x, float a, float b) {
			// Between(15, 10, 20) is 0.5. When a equals b, the result is infinity or NaN.
			return (x - a) / (b - a);
		}
	}
}
