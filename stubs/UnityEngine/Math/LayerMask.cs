// Part of the engine stand-in: LayerMask, a bit set of layers, and the layer names.
using System;

namespace UnityEngine
{
	/// <summary>A set of layers as bits of an int.</summary>
	[Serializable]
	public struct LayerMask
	{
		/// <summary>Layer names by number: the engine's built-in layers; the project's own are unset.</summary>
		internal static readonly string[] layerNames = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

		/// <summary>The number of the named layer, or -1.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(layerNames, layerName);
		}
	}
}
