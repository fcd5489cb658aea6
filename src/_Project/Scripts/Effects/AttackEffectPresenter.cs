/*
 * Shows a one-shot attack effect: a swoosh is stretched and turned so it runs from the attacker to
 * the target, and a hit effect is placed at the target. Call Play once after spawning. Its
 * coroutine then destroys this GameObject after lifeTime seconds.
 */
using System.Collections;
using UnityEngine;

namespace MELROREN.Effects
{
	public class AttackEffectPresenter : MonoBehaviour
	{
		[SerializeField]
		private GameObject hitEffect;
		[SerializeField]
		private GameObject swooshEffect;
		[SerializeField]
		private SpriteRenderer swooshSprite;

		[SerializeField]
		[Tooltip("The length of the swoosh at scale 1.")]
		private float swooshDefaultLength;

		[SerializeField]
		private float lifeTime = 4;

		public void Play(Vector3 worldOrigin, Vector3 worldTarget, Color swooshColor)
		{
			var dir = worldTarget - worldOrigin;
			// This is the Y scale that makes the swoosh as long as the attack. For example, a
			// distance of 6 with a default length of 2 gives a scale of 3.
			float relativeScale = dir.magnitude / swooshDefaultLength;

			swooshEffect.transform.position = worldOrigin;
			swooshEffect.transform.localScale = new Vector3(swooshEffect.transform.localScale.x, relativeScale, swooshEffect.transform.localScale.z);
			// Turns local up onto the attack direction, so the stretched Y axis points at the
			// target.
			swooshEffect.transform.rotation = Quaternion.FromToRotation(Vector3.up, dir);
			swooshSprite.color = swooshColor;

			hitEffect.transform.position = worldTarget;

			// The lifetime counts from this call. Both effects are left in place until the object
			// is destroyed.
			StartCoroutine(DestroyAfterSeconds(lifeTime));
		}

		private IEnumerator DestroyAfterSeconds(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			Destroy(gameObject);
		}
	}
}
