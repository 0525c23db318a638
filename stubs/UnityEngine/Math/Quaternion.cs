// Part of the engine stand-in: Quaternion, a rotation (Euler angles in degrees, applied z, then x, then y).
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
	/// <summary>A rotation with the engine's conventions.</summary>
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public const float kEpsilon = 1E-06f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>The rotation as Euler angles in degrees, each in 0..360.</summary>
		[IgnoreDataMember]
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalize(this);
				double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
				double m12 = 2.0 * (qy * qz - qw * qx);
				double ex, ey, ez;
				if (Math.Abs(m12) < 0.999999)
				{
					ex = Math.Asin(-m12);
					ey = Math.Atan2(2.0 * (qx * qz + qw * qy), 1.0 - 2.0 * (qx * qx + qy * qy));
					ez = Math.Atan2(2.0 * (qx * qy + qw * qz), 1.0 - 2.0 * (qx * qx + qz * qz));
				}
				else
				{
					ex = m12 < 0 ? Math.PI * 0.5 : -Math.PI * 0.5;
					ey = Math.Atan2(-2.0 * (qx * qz - qw * qy), 1.0 - 2.0 * (qy * qy + qz * qz));
					ez = 0.0;
				}
				return new Vector3(Positive(ex), Positive(ey), Positive(ez));
			}
			set { this = Euler(value); }
		}

		static float Positive(double radians)
		{
			double d = radians * (180.0 / Math.PI) % 360.0;
			if (d < 0.0) d += 360.0;
			float f = (float)d;
			return f >= 360f || f == 0f ? 0f : f;
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Mathf.Deg2Rad * 0.5, hy = y * Mathf.Deg2Rad * 0.5, hz = z * Mathf.Deg2Rad * 0.5;
			double sx = Math.Sin(hx), cx = Math.Cos(hx), sy = Math.Sin(hy), cy = Math.Cos(hy), sz = Math.Sin(hz), cz = Math.Cos(hz);
			// y * x * z
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float mag = axis.magnitude;
			if (mag < Vector3.kEpsilon) return identity;
			double half = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half) / mag;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			// A zero forward gives identity here without any message; Unity also returns identity
			// but logs that the look rotation viewing vector is zero.
			if (f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.magnitude < Vector3.kEpsilon) return FromToRotation(Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			double m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			double trace = m00 + m11 + m22, s;
			Quaternion q;
			if (trace > 0.0)
			{
				s = Math.Sqrt(trace + 1.0) * 2.0;
				q = new Quaternion((float)((m21 - m12) / s), (float)((m02 - m20) / s), (float)((m10 - m01) / s), (float)(0.25 * s));
			}
			else if (m00 > m11 && m00 > m22)
			{
				s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				q = new Quaternion((float)(0.25 * s), (float)((m01 + m10) / s), (float)((m02 + m20) / s), (float)((m21 - m12) / s));
			}
			else if (m11 > m22)
			{
				s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				q = new Quaternion((float)((m01 + m10) / s), (float)(0.25 * s), (float)((m12 + m21) / s), (float)((m02 - m20) / s));
			}
			else
			{
				s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				q = new Quaternion((float)((m02 + m20) / s), (float)((m12 + m21) / s), (float)(0.25 * s), (float)((m10 - m01) / s));
			}
			return Normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 a = fromDirection.normalized, b = toDirection.normalized;
			if (a == Vector3.zero || b == Vector3.zero) return identity;
			Vector3 axis = Vector3.Cross(a, b);
			float dot = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
			if (axis.magnitude < Vector3.kEpsilon)
			{
				if (dot > 0f) return identity;
				axis = Vector3.Cross(a, Vector3.right);
				if (axis.magnitude < Vector3.kEpsilon) axis = Vector3.Cross(a, Vector3.up);
				return AngleAxis(180f, axis);
			}
			return AngleAxis((float)Math.Acos(dot) * Mathf.Rad2Deg, axis);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float sqr = Dot(rotation, rotation);
			if (sqr < float.Epsilon) return identity;
			return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
		}

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		/// <summary>Angle in degrees between two rotations.</summary>
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return dot > 1f - kEpsilon ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float sign = Dot(a, b) < 0f ? -1f : 1f;
			return Normalize(new Quaternion(
				a.x + t * (sign * b.x - a.x), a.y + t * (sign * b.y - a.y),
				a.z + t * (sign * b.z - a.z), a.w + t * (sign * b.w - a.w)));
		}

		static Quaternion Normalize(Quaternion q)
		{
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon) return identity;
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
			float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
			float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
			float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - kEpsilon; }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
		public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return "(" + Mathf.Format(x, "F1") + ", " + Mathf.Format(y, "F1") + ", " + Mathf.Format(z, "F1") + ", " + Mathf.Format(w, "F1") + ")";
		}
	}
}
