/*
 * A mutable value type of two floats, with component-wise addition and subtraction and scaling by
 * a float.
 */
namespace SyneDor.Engine {
	public struct Vector2 {
		public float X;
		public float Y;

		public static Vector2 Zero => new Vector2(0f);
		public static Vector2 One => new Vector2(1f);
		public static Vector2 UnitX => new Vector2(1f, 0f);
		public static Vector2 UnitY => new Vector2(0f, 1f);

		public Vector2(float x, float y) {
			X = x;
			Y = y;
		}

		public Vector2(float v) : this(v, v) {
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) {
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b) {
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}

		/// <summary>
		/// Only vector times float is defined; 2f * v does not compile.
		/// </summary>
		public static Vector2 operator *(Vector2 a, float f) {
			return new Vector2(a.X * f, a.Y * f);
		}
	}
}
