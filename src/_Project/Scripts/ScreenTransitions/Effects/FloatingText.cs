/*
 * Shows a localized text label that drifts across its canvas and fades out. Start picks one
 * velocity from the serialized speed and direction settings. Update moves the RectTransform by
 * that velocity each frame until the lifetime passes, then fades the text and destroys the object.
 */
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.Effects
{
	public class FloatingText : MonoBehaviour
	{
		public enum DirectionType
		{
			Random,
			Fixed,
		}

		public enum SpeedType
		{
			Random,
			Fixed,
		}

		[SerializeField]
		private DirectionType directionType;

		[SerializeField]
		private SpeedType speedType;

		[SerializeField]
		private float minSpeed = 0.1f;

		[SerializeField]
		private float maxSpeed = 0.1f;

		[SerializeField]
		private Vector2 direction = Vector2.zero;

		[SerializeField]
		private float lifetime = 1f;

		[SerializeField]
		private TextMeshProUGUI textObject;

		private float _lifeStart;

		private Vector2 _floatingVelocity;

		public void SetText(Localization.RawString value)
		{
			IXBERO.Localization.TextLocalizer.SetOriginalText(textObject, value, true, true);
		}

		public void Start()
		{
			_lifeStart = Time.time;

			var speed = 0f;
			if (speedType == SpeedType.Random)
			{
				// With minSpeed 0.1, maxSpeed 0.5 and Random.value 0.5, the speed is 0.1 + 0.5 ×
				// 0.4 = 0.3.
				speed = minSpeed + Random.value * (maxSpeed - minSpeed);
			}
			else if (speedType == SpeedType.Fixed)
			{
				// Fixed speed uses minSpeed and ignores maxSpeed.
				speed = minSpeed;
			}

			if (directionType == DirectionType.Random)
			{
				_floatingVelocity = new Vector2(Mathf.Cos(Random.value * Mathf.PI * 2f), Mathf.Sin(Random.value * Mathf.PI * 2f)) * speed;
			}
			else if (directionType == DirectionType.Fixed)
			{
				// Direction is not normalized here, so its length scales the speed.
				_floatingVelocity = direction * speed;
			}
		}

		protected void OnEnable()
		{
			if (textObject == null)
			{
				textObject = GetComponent<TextMeshProUGUI>();
			}
		}

		public void Update()
		{
			if (Time.time - _lifeStart >= lifetime)
			{
				// The fade ignores time scale, but the lifetime check uses scaled Time.time. Both
				// the fade and the destroy delay take 0.3 s.
				textObject.CrossFadeAlpha(0, 0.3f, ignoreTimeScale: true);
				Destroy(gameObject, 0.3f);
			}

			RectTransform transform = this.transform as RectTransform;
			// Velocity is in anchored-position units per second, scaled by deltaTime.
			transform.anchoredPosition += _floatingVelocity * Time.deltaTime;
		}

		/// <summary>
		/// Moves the floating text to the specified position/parent.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="parent">Parent.</param>
		public void Place(Vector3 position, Transform parent = null)
		{
			// With worldPositionStays false, the local values stay as they are, and a null parent
			// moves the text to the scene root.
			transform.SetParent(parent, false);
			transform.localPosition = position;
		}
	}
}
