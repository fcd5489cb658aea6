// Stands in for Unity's UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Shadow): they hold what is set on them and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		public void Clear()
		{
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static readonly Material s_DefaultMaterial = new Material();
		Material m_Material;

		public virtual Color color { get; set; } = Color.white;

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : s_DefaultMaterial; }
			set { m_Material = value; }
		}

		public bool raycastTarget { get; set; } = true;

		/// <summary>
		/// Does nothing here; Unity fades the rendered alpha over the given time, leaving color
		/// unchanged.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Filled
		}

		public Sprite sprite { get; set; }

		public Type type { get; set; }

		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; }

		public TextAnchor alignment { get; set; }
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}
}
