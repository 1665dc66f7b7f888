// Stand-in for UnityEngine.LayerMask (engine): a bit mask of layers, with the project's fixed layer table.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// Unity's built-in layers, then the game's own (found in src) from 8 upward.
		private static readonly string[] layerNames = new string[32];
		static LayerMask()
		{
			layerNames[0] = "Default";
			layerNames[1] = "TransparentFX";
			layerNames[2] = "Ignore Raycast";
			layerNames[4] = "Water";
			layerNames[5] = "UI";
			layerNames[8] = "Ground";
		}

		private int m_Mask;

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++) if (layerNames[i] != null && layerNames[i] == layerName) return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}

		public override string ToString() => m_Mask.ToString();
	}
}
