// Engine stand-in: the legacy GUI (GUITexture, GUIText, GUI, GUIUtility, TextMesh, Font). Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class GUIElement : Behaviour
	{
		/// <summary>Is the screen point inside the element's rect?</summary>
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(new Vector2(screenPosition.x, screenPosition.y)); }
		public bool HitTest(Vector3 screenPosition, Camera camera) { return HitTest(screenPosition); }
		public virtual Rect GetScreenRect() { return new Rect(transform.position.x * Screen.width, transform.position.y * Screen.height, 0f, 0f); }
		public Rect GetScreenRect(Camera camera) { return GetScreenRect(); }
	}

	public sealed class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture { get; set; }
		public Rect pixelInset { get; set; }
		public override Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			Rect i = pixelInset;
			return new Rect(p.x * Screen.width + i.x, p.y * Screen.height + i.y, i.width, i.height);
		}
	}

	public sealed class GUIText : GUIElement
	{
		string textValue = string.Empty;
		public string text { get { return textValue; } set { textValue = value ?? string.Empty; } }
		public Font font { get; set; }
		public Material material { get; set; }
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Vector2 pixelOffset { get; set; }
		public float tabSize { get; set; } = 4f;
		public bool richText { get; set; } = true;
	}

	public class TextMesh : Component
	{
		string textValue = string.Empty;
		public string text { get { return textValue; } set { textValue = value ?? string.Empty; } }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public float characterSize { get; set; } = 1f;
		public float tabSize { get; set; } = 4f;
		public bool richText { get; set; } = true;
	}

	public class Font : Object
	{
		public Material material { get; set; }
		public int fontSize { get { return 16; } }
	}


	/// <summary>Immediate-mode GUI: coordinates from the top left; a button is true when a release falls inside it that frame.</summary>
	public static class GUI
	{
		public static bool enabled { get; set; } = true;
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		/// <summary>What OnGUI drew in the last frame, for the start program's screen command.</summary>
		public static readonly List<string> Drawn = new List<string>();
		/// <summary>True during the OnGUI call for a press or release: buttons answer then, and draw in the repaint call.</summary>
		internal static bool eventPass;

		static bool released(Rect r)
		{
			if (!eventPass || !enabled || !Input.GetMouseButtonUp(0)) return false;
			Vector3 m = Input.mousePosition;
			return r.Contains(new Vector2(m.x, Screen.height - m.y));
		}
		public static bool Button(Rect position, string text) { if (!eventPass) Drawn.Add("button \"" + text + "\" " + position); return released(position); }
		public static void Label(Rect position, string text) { if (!eventPass) Drawn.Add("label \"" + text + "\" " + position); }
		public static void Box(Rect position, string text) { if (!eventPass) Drawn.Add("box \"" + text + "\" " + position); }
		/// <summary>A texture drawn under a turned GUI.matrix lists its turn in degrees (clockwise on screen).</summary>
		public static void DrawTexture(Rect position, Texture image)
		{
			if (eventPass) return;
			float turn = (float)System.Math.Atan2(matrix.m10, matrix.m00) * Mathf.Rad2Deg;
			Drawn.Add("texture \"" + (image == null ? "" : image.name) + "\" " + position + (System.Math.Abs(turn) < 0.5f ? "" : " turned " + System.Math.Round(turn)));
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Matrix4x4 m = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0f), Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0f), Quaternion.identity, Vector3.one);
			GUI.matrix = m * GUI.matrix;
		}
	}
}
