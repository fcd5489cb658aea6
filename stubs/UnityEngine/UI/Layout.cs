// Stands in for Unity's UnityEngine.UI layout (LayoutGroup, LayoutElement, LayoutUtility, AspectRatioFitter, CanvasScaler): preferred sizes come from LayoutElements; a layout group places its children when its layout methods are called.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public float preferredWidth { get; set; } = -1f;

		public float preferredHeight { get; set; } = -1f;
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			// Always 0 here; Unity asks the rect's layout components for their minimum size.
			return 0f;
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			LayoutElement e = rect.GetComponent<LayoutElement>();
			return e == null ? 0f : Mathf.Max(0f, axis == 0 ? e.preferredWidth : e.preferredHeight);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			return 0f;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
		Vector2 m_TotalMin;
		Vector2 m_TotalPreferred;
		Vector2 m_TotalFlexible;

		public RectOffset padding { get; set; } = new RectOffset();

		protected RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}

		protected List<RectTransform> rectChildren
		{
			get { return m_RectChildren; }
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i) is RectTransform child && child.gameObject.activeInHierarchy)
				{
					m_RectChildren.Add(child);
				}
			}
		}

		public abstract void CalculateLayoutInputVertical();

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		protected float GetTotalPreferredSize(int axis)
		{
			return m_TotalPreferred[axis];
		}

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			m_TotalMin[axis] = totalMin;
			m_TotalPreferred[axis] = totalPreferred;
			m_TotalFlexible[axis] = totalFlexible;
		}

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			// Only padding here; Unity also shifts the start by the child alignment when there is
			// space to spare.
			return axis == 0 ? padding.left : padding.top;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			rect.anchorMin = new Vector2(0f, 1f);
			rect.anchorMax = new Vector2(0f, 1f);
			Vector2 sizeDelta = rect.sizeDelta;
			sizeDelta[axis] = size;
			rect.sizeDelta = sizeDelta;
			Vector2 position = rect.anchoredPosition;
			position[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
			rect.anchoredPosition = position;
		}

		protected void SetProperty<T>(ref T currentValue, T newValue)
		{
			// Unity also marks the layout for rebuild when the value changes; this stub only
			// assigns.
			currentValue = newValue;
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode
		{
			None,
			WidthControlsHeight
		}

		public AspectMode aspectMode { get; set; }

		public float aspectRatio { get; set; } = 1f;
	}

	public class CanvasScaler : UIBehaviour
	{
	}
}
