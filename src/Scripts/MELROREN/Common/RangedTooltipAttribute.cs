using UnityEngine;

namespace MELROREN
{
	/// <summary>Shows a float field in the inspector as a slider between min and max, with a tooltip.</summary>
	public class RangedTooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public readonly float min;
		public readonly float max;

		public RangedTooltipAttribute(string tooltip, float min, float max)
		{
			this.tooltip = tooltip;
			this.min = min;
			this.max = max;
		}
	}
}
