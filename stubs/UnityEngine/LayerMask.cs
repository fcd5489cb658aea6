// Stands in for Unity's UnityEngine.LayerMask: Unity's built-in layer names, and the project's own layers numbered from 8 as first asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		static readonly List<string> s_Project = new List<string>();

		public int value;

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int intVal)
		{
			return new LayerMask { value = intVal };
		}

		public static int NameToLayer(string layerName)
		{
			int builtin = Array.IndexOf(s_Builtin, layerName);
			if (builtin >= 0)
			{
				return builtin;
			}
			// An unknown name gets the next layer from 8 here. Unity returns -1 for a name that is
			// not defined.
			if (!s_Project.Contains(layerName))
			{
				s_Project.Add(layerName);
			}
			return 8 + s_Project.IndexOf(layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				mask |= 1 << NameToLayer(layerName);
			}
			return mask;
		}
	}
}
