// Part of the engine stand-in: Rect, a screen or GUI rectangle (x, y is its minimum corner).
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
	/// <summary>A 2D rectangle given by position and size.</summary>
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
		public Rect(Vector2 position, Vector2 size) { m_XMin = position.x; m_YMin = position.y; m_Width = size.x; m_Height = size.y; }

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		[IgnoreDataMember] public Vector2 position { get { return new Vector2(m_XMin, m_YMin); } set { m_XMin = value.x; m_YMin = value.y; } }
		[IgnoreDataMember] public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
		[IgnoreDataMember]
		public Vector2 center
		{
			get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
			set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
		}
		[IgnoreDataMember] public float xMin { get { return m_XMin; } set { float oldXMax = xMax; m_XMin = value; m_Width = oldXMax - m_XMin; } }
		[IgnoreDataMember] public float yMin { get { return m_YMin; } set { float oldYMax = yMax; m_YMin = value; m_Height = oldYMax - m_YMin; } }
		[IgnoreDataMember] public float xMax { get { return m_Width + m_XMin; } set { m_Width = value - m_XMin; } }
		[IgnoreDataMember] public float yMax { get { return m_Height + m_YMin; } set { m_Height = value - m_YMin; } }

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}
		public bool Contains(Vector3 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs.m_XMin == rhs.m_XMin && lhs.m_YMin == rhs.m_YMin && lhs.m_Width == rhs.m_Width && lhs.m_Height == rhs.m_Height;
		}
		public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

		public bool Equals(Rect other) { return m_XMin.Equals(other.m_XMin) && m_YMin.Equals(other.m_YMin) && m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height); }
		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode() { return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }

		public override string ToString()
		{
			return "(x:" + Mathf.Format(m_XMin, "F2") + ", y:" + Mathf.Format(m_YMin, "F2") + ", width:" + Mathf.Format(m_Width, "F2") + ", height:" + Mathf.Format(m_Height, "F2") + ")";
		}
	}
}
