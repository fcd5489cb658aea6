// Stands in for Unity's UnityEngine.Transform and RectTransform: a parent/child tree with stored positions, rotations, scales and sizes.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here rather than
			// Unity's own exception.
			return children[index];
		}

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.children.Find(c => c.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			m_Parent?.children.Remove(this);
			m_Parent = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
			}
			if (wasActive != gameObject.activeInHierarchy)
			{
				EngineHost.ActivityChanged(gameObject, !wasActive);
			}
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetSiblingIndex(int index)
		{
			// For a root transform this does nothing here, while Unity reorders it among the
			// scene's root objects.
			if (m_Parent != null)
			{
				m_Parent.children.Remove(this);
				m_Parent.children.Insert(Mathf.Clamp(index, 0, m_Parent.children.Count), this);
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = localRotation * Vector3.Scale(localScale, point) + localPosition;
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
			Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			return InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		internal void Become(Transform replacement)
		{
			replacement.m_GameObject = m_GameObject;
			replacement.m_Parent = m_Parent;
			replacement.children = children;
			replacement.localPosition = localPosition;
			replacement.localRotation = localRotation;
			replacement.localScale = localScale;
			foreach (Transform child in children)
			{
				child.m_Parent = replacement;
			}
			if (m_Parent != null)
			{
				m_Parent.children[m_Parent.children.IndexOf(this)] = replacement;
			}
			m_GameObject.components[0] = replacement;
			destroyed = true;
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		Rect parentRect
		{
			get { return m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
		}

		Vector2 anchorReference
		{
			get
			{
				Rect r = parentRect;
				Vector2 anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
				return r.min + Vector2.Scale(r.size, anchor);
			}
		}

		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - anchorReference; }
			set { localPosition = new Vector3(value.x + anchorReference.x, value.y + anchorReference.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				Vector2 size = Vector2.Scale(parentRect.size, anchorMax - anchorMin) + sizeDelta;
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 delta = sizeDelta;
			delta[i] = size - parentRect.size[i] * (anchorMax[i] - anchorMin[i]);
			sizeDelta = delta;
		}
	}

	[System.Flags]
	public enum DrivenTransformProperties
	{
		AnchoredPosition = 6,
		AnchorMin = 0x300,
		AnchorMax = 0xC00,
		Anchors = AnchorMin | AnchorMax,
		SizeDelta = 0x3000,
		Pivot = 0xC000
	}

	public struct DrivenRectTransformTracker
	{
		/// <summary>
		/// Records nothing; in Unity the tracker marks the given properties as driven so the Editor
		/// locks them.
		/// </summary>
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
		{
		}

		public void Clear()
		{
		}
	}
}
