/*
 * Sweeps the highlight's local position from startPos to endPos, holds it at endPos for
 * pauseDurationSeconds, then restarts from startPos. During this it gives a per-instance copy of
 * the material the mask texture and toMask's rectangle in its parent's coordinates. OnEnable
 * creates the copy and pushes the first properties. Update later re-pushes them only when that
 * rectangle changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MELROREN.Effects
{
	public class MaskedHighlight : UIBehaviour
	{
		[SerializeField] private Texture2D mask;
		[SerializeField] private Material material;

		[SerializeField] private Graphic graphic;
		[SerializeField] private RectTransform toMask;

		[SerializeField, Space(8)] private float highlightSpeed;
		[SerializeField] private float pauseDurationSeconds;

		[SerializeField] private Vector2 startPos;
		[SerializeField] private Vector2 endPos;

		private Rect _viewSpaceRect;
		private bool _pausing;
		private float _animationF;
		private float _pauseStartTime;
		private Material _material;

		protected override void OnEnable()
		{
			base.OnEnable();
			// The copy is made once per component, so re-enabling reuses it, and property changes
			// never touch the shared asset.
			if (_material == null)
			{
				graphic.material = _material = new Material(material);
			}
			SetMaterialProperties();
		}

		protected void OnDrawGizmosSelected()
		{
			// startPos and endPos are local positions, so they go through the parent's transform
			// before the gizmos are drawn. The sphere size follows the smallest world-scale axis.
			var startWorldPos = transform.parent != null ? transform.parent.TransformPoint(startPos) : (Vector3)startPos;
			var endWorldPos = transform.parent != null ? transform.parent.TransformPoint(endPos) : (Vector3)endPos;
			Gizmos.color = Color.green;
			var s = transform.lossyScale;
			var minScale = Mathf.Min(s.x, s.y, s.z);
			Gizmos.DrawSphere(startWorldPos, 10f * minScale);
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(endWorldPos, 10f * minScale);
		}

		protected void Update()
		{
			if (_pausing)
			{
				if (Time.time >= _pauseStartTime + pauseDurationSeconds)
				{
					StartAnimating();
				}
			}
			else
			{
				// With highlightSpeed 0.5 the sweep reaches endPos after two seconds. Lerp clamps,
				// so overshooting 1 on the last frame still lands exactly on endPos.
				_animationF += Time.deltaTime * highlightSpeed;

				transform.localPosition = Vector3.Lerp(startPos, endPos, _animationF);

				if (_animationF >= 1)
				{
					StartPausing();
				}
			}

			SetMaterialProperties();
		}

		private void SetMaterialProperties()
		{
			// rect is relative to toMask's pivot, so adding localPosition moves it into parent
			// space. For example, a 100x50 rect centred on the pivot at localPosition (20,0) gives
			// min (-30,-25) and max (70,25).
			var viewSpaceRect = new Rect
			{
				min = toMask.rect.min + (Vector2)toMask.localPosition,
				max = toMask.rect.max + (Vector2)toMask.localPosition,
			};

			// Unchanged rects are skipped so the material is not rewritten every frame. The
			// texture is set on the same path.
			if (viewSpaceRect != _viewSpaceRect)
			{
				_viewSpaceRect = viewSpaceRect;
				_material.SetVector("_MaskRect", new Vector4(viewSpaceRect.x, viewSpaceRect.y, viewSpaceRect.width, viewSpaceRect.height));
				_material.SetTexture("_Mask", mask);
			}
		}

		private void StartPausing()
		{
			_pausing = true;
			_pauseStartTime = Time.time;
		}

		private void StartAnimating()
		{
			_pausing = false;
			_animationF = 0;
		}
	}
}
