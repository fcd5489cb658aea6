/*
 * Maps traits and heal directions to effect prefabs set in the inspector. The three trait getters
 * share Get, each over its own list, while heal effects are looked up by direction alone; a lookup
 * with no entry gives null, so callers must handle a missing effect.
 */
using System;
using System.Collections.Generic;
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN.Battle.Card
{
	/// <summary>
	/// The effect prefabs a battle card plays: on death, on impact of a trait, while a trait lasts, on each tick of a trait, and when it heals in a direction.
	/// </summary>
	[CreateAssetMenu(menuName = "ScriptableObjects/BattleVFXPrefabs")]
	public class BattleVFXPrefabs : ScriptableObject
	{
		[Serializable]
		public class TraitEffect
		{
			public CardProperties.Trait trait;
			public GameObject prefab;
			public GameObject mirroredPrefab;
		}

		[Serializable]
		public class HealEffect
		{
			public CardProperties.Direction direction;
			public GameObject prefab;
		}

		public GameObject deathEffectPrefab;

		[SerializeField] private List<TraitEffect> impactEffects = new List<TraitEffect>();
		[SerializeField] private List<TraitEffect> continuousEffects = new List<TraitEffect>();
		[SerializeField] private List<TraitEffect> recurringEffects = new List<TraitEffect>();
		[SerializeField] private List<HealEffect> healEffects = new List<HealEffect>();

		public GameObject GetImpactEffect(CardProperties.Trait trait, bool mirrored)
		{
			return Get(impactEffects, trait, mirrored);
		}

		public GameObject GetContinuousEffect(CardProperties.Trait trait, bool mirrored)
		{
			return Get(continuousEffects, trait, mirrored);
		}

		public GameObject GetRecurringEffect(CardProperties.Trait trait, bool mirrored)
		{
			return Get(recurringEffects, trait, mirrored);
		}

		public GameObject GetHealEffect(CardProperties.Direction direction)
		{
			var effect = healEffects.Find(x => x.direction == direction);
			return effect == null ? null : effect.prefab;
		}

		private static GameObject Get(List<TraitEffect> effects, CardProperties.Trait trait, bool mirrored)
		{
			// Find takes the first entry for the trait, so a later duplicate in the same list is
			// never used.
			var effect = effects.Find(x => x.trait == trait);
			if (effect == null)
				return null;
			// A mirrored request falls back to the plain prefab when no mirrored one is set, e.g.
			// mirrored true with mirroredPrefab null returns prefab.
			return mirrored && effect.mirroredPrefab != null ? effect.mirroredPrefab : effect.prefab;
		}
	}
}
