/*
 * Looks up battle VFX prefabs for a card from BattleVFXPrefabs by trait, mirror flag or heal
 * direction and plays them through the inherited FxPlayer methods. Impact, heal, recurring and
 * death effects go through Play, while stun and poison also start a timed effect through
 * PlayForDuration. The stun instance is kept so StopStun can destroy it before its duration ends.
 */
using MELROREN.Effects;
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN.Battle.Card {
	public class BattleCardFx : FxPlayer {
		[SerializeField] private BattleVFXPrefabs vfxPrefabs;
		private GameObject _stunEffect;

		public void ReceiveImpactEffect(CardProperties.Trait trait, bool mirrored) {
			GameObject arc = vfxPrefabs.GetImpactEffect(trait, mirrored);
			// A missing impact prefab is logged as a warning and skipped.
			if (arc == null) {
				Debug.LogWarningFormat("No effect prefab defined for trait: {0}", trait);
				return;
			}
			Play(arc);
		}

		public void GiveHeal(CardProperties.Direction direction) {
			GameObject healEffect = vfxPrefabs.GetHealEffect(direction);
			if (healEffect == null) {
				Debug.LogWarningFormat("No heal effect prefab defined for direction {0}", direction);
				return;
			}
			Play(healEffect);
		}

		public void ReceiveStun(float duration, bool mirrored) {
			GameObject effectInstance = ReceiveContinuousEffect(CardProperties.Trait.Stun, duration, mirrored);
			// Only a non-null instance replaces the stored stun effect, so an empty result keeps
			// the previous reference.
			if (effectInstance != null) {
				_stunEffect = effectInstance;
			}
		}

		public void StopStun() {
			if (_stunEffect == null) {
				return;
			}
			DestroyFxInstance(_stunEffect);
		}

		public void ReceivePoison(float duration, bool mirrored) {
			// Poison shows a one-shot impact first, then the lasting effect for the given
			// duration.
			ReceiveImpactEffect(CardProperties.Trait.Poison, mirrored);
			ReceiveContinuousEffect(CardProperties.Trait.Poison, duration, mirrored);
		}

		public void ReceiveRecurringEffect(CardProperties.Trait trait, bool mirrored) {
			var effect = vfxPrefabs.GetRecurringEffect(trait, mirrored);
			// A trait with no recurring prefab is skipped without a warning, unlike impact and
			// heal.
			if (effect == null) {
				return;
			}
			Play(effect);
		}

		public void Kill() {
			Play(vfxPrefabs.deathEffectPrefab, true);
		}

		private GameObject ReceiveContinuousEffect(CardProperties.Trait trait, float duration, bool mirrored) {
			GameObject effectPrefab = vfxPrefabs.GetContinuousEffect(trait, mirrored);
			return PlayForDuration(effectPrefab, duration);
		}
	}
}
