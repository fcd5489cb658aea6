// Stands in for Unity's UnityEngine.UI.ScrollRect: the normalized position is read from and written to the content's place in the viewport.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public RectTransform content { get; set; }

		public RectTransform viewport { get; set; }

		public bool horizontal { get; set; } = true;

		public bool vertical { get; set; } = true;

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		RectTransform viewRect
		{
			get { return viewport != null ? viewport : (RectTransform)transform; }
		}

		Rect ContentInView()
		{
			Rect r = content.rect;
			Vector2 min = viewRect.InverseTransformPoint(content.TransformPoint(r.min));
			Vector2 max = viewRect.InverseTransformPoint(content.TransformPoint(r.max));
			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}

		float GetPosition(int axis)
		{
			Rect view = viewRect.rect;
			Rect inView = ContentInView();
			float hidden = inView.size[axis] - view.size[axis];
			if (hidden <= 0f)
			{
				return view.min[axis] > inView.min[axis] ? 1f : 0f;
			}
			return (view.min[axis] - inView.min[axis]) / hidden;
		}

		void SetPosition(int axis, float value)
		{
			Rect view = viewRect.rect;
			Rect inView = ContentInView();
			float offset = view.min[axis] - value * (inView.size[axis] - view.size[axis]) - inView.min[axis];
			if (offset != 0f)
			{
				Vector3 position = content.localPosition;
				position[axis] += offset;
				content.localPosition = position;
				// Listeners run at once here, once per axis moved; Unity calls them from
				// LateUpdate, once per frame, when it sees the content has moved.
				onValueChanged.Invoke(normalizedPosition);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetPosition(0); }
			set { SetPosition(0, value); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetPosition(1); }
			set { SetPosition(1, value); }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				horizontalNormalizedPosition = value.x;
				verticalNormalizedPosition = value.y;
			}
		}
	}
}
