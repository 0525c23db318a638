// Part of the engine stand-in: Vector4, four floats (lightmap scale and offset, colours as vectors).
using System;

namespace UnityEngine
{
	/// <summary>A 4D vector.</summary>
	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public const float kEpsilon = 1E-05f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }

		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
		public static Vector4 operator *(Vector4 a, float d) { return new Vector4(a.x * d, a.y * d, a.z * d, a.w * d); }
		public static bool operator ==(Vector4 lhs, Vector4 rhs)
		{
			Vector4 d = lhs - rhs;
			return d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w < kEpsilon * kEpsilon;
		}
		public static bool operator !=(Vector4 lhs, Vector4 rhs) { return !(lhs == rhs); }
		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }

		public bool Equals(Vector4 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
		public override bool Equals(object other) { return other is Vector4 && Equals((Vector4)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return "(" + Mathf.Format(x, "F1") + ", " + Mathf.Format(y, "F1") + ", " + Mathf.Format(z, "F1") + ", " + Mathf.Format(w, "F1") + ")";
		}
	}
}
