/*
 * Static helpers that turn game values into localization RawStrings or key strings. These values
 * are battleground numbers, card pack types, cards, rarities, sort stats, traits and card unlock
 * sources. Most lookups map an enum value to a key with a switch. When no key exists, they log an
 * error and fall back to a literal of the enum name. Battleground names come from a properties
 * text asset. It is loaded on first use and kept in a static field. Card names and descriptions
 * are built from each card's base key.
 */
using UnityEngine;
using UnityEngine.UI;

using IXBERO.Localization;

using MELROREN.Properties;
using MELROREN.Model;
using MELROREN.UI;
using MELROREN.CardPacks;

namespace MELROREN
{
	public static class CalrofenLocalizations
	{
		/// <summary>
		/// This is passed as the default for the property lookup, so getting it back means the
		/// territory key is missing. It is then used as a localization key of its own, formatted
		/// with the battleground number.
		/// </summary>
		public const string BattlegroundFallbackKey = "battleground_n";

		/// <summary>
		/// Format pattern for the property key. For example, battleground 3 gives
		/// "worldmap.territory_3_name".
		/// </summary>
		public const string TerritoryNameString = "worldmap.territory_{0}_name";

		private static MELROREN.Properties.CachedPropertiesManager _battlegroundProperties;

		/// <summary>
		/// Gets the properties manager for reading battleground names.
		/// </summary>
		public static MELROREN.Properties.CachedPropertiesManager BattlegroundProperties
		{
			get
			{
				// Loaded lazily on first access and reused afterwards. If the resource is missing,
				// Resources.Load returns null and reading its text throws.
				if (_battlegroundProperties == null)
				{
					var textAsset = Resources.Load<TextAsset>("Balancing/worldmap.properties");
					_battlegroundProperties = new MELROREN.Properties.CachedPropertiesManager(textAsset.text);
					// Load runs before the instance is stored, so every caller gets a manager that
					// is ready for GetProperty.
					_battlegroundProperties.Load();
				}

				return _battlegroundProperties;
			}
		}

		/// <summary>
		/// Gets the name for the battleground with the number specified by <paramref name="battlegroundNumber"/>.
		/// </summary>
		/// <param name="battlegroundNumber">The battleground number.</param>
		public static Localization.RawString GetBattlegroundName(int battlegroundNumber)
		{
			var battlegroundPropertyKey = string.Format(TerritoryNameString, battlegroundNumber);
			var battlegroundName = BattlegroundProperties.GetProperty<string>(battlegroundPropertyKey, CalrofenLocalizations.BattlegroundFallbackKey);
			if (battlegroundName == CalrofenLocalizations.BattlegroundFallbackKey)
			{
				Debug.LogErrorFormat("Cannot find a localization for battleground {0}", battlegroundNumber);
				// The fallback key is formatted with the number as an integer argument, so a
				// missing territory still shows some name.
				return Localization.Format(Localization.Key(CalrofenLocalizations.BattlegroundFallbackKey), new Localization.RawString[] { Localization.Integer(battlegroundNumber) });
			}
			else
			{
				// The property value is itself a localization key, not display text.
				return Localization.Key(battlegroundName);
			}
		}

		public static Localization.RawString GetCardPackName(CardPackType type)
		{
			var cardPackProperties = new CardPackProperties(type);
			var cardPackName = cardPackProperties.Name;

			// A null or empty pack name logs an error and shows the raw enum name as literal text.
			if (!string.IsNullOrEmpty(cardPackName))
			{
				// The key is the pack name with "_card_pack" appended.
				return Localization.Key(cardPackName + "_card_pack");
			}
			else
			{
				Debug.LogErrorFormat("Cannot find a localization for card pack type {0}", type.ToString());
				return Localization.Literal(type.ToString());
			}
		}

		public static Localization.RawString GetCardName(CardProperties card)
		{
			return Localization.Key(card.LocalizationBaseKey);
		}

		public static Localization.RawString GetCardDescription(CardProperties card)
		{
			// For example, a base key "k" gives "k_description".
			var descriptionKey = string.Format("{0}_description", card.LocalizationBaseKey);
			return Localization.Key(descriptionKey);
		}

		public static Localization.RawString GetRarity(CardProperties.CardRarity rarity)
		{
			var rarityKey = GetRarityKey(rarity);

			if (rarityKey != null)
			{
				return Localization.Key(rarityKey);
			}

			Debug.LogErrorFormat("Cannot find a localization for card rarity {0}", rarity.ToString());
			return Localization.Literal(rarity.ToString());
		}

		/// <summary>
		/// Returns null for any rarity other than the four listed, which makes GetRarity fall back
		/// to a literal.
		/// </summary>
		private static string GetRarityKey(CardProperties.CardRarity rarity)
		{
			switch (rarity)
			{
				case CardProperties.CardRarity.Common: return "rarity.common";
				case CardProperties.CardRarity.Rare: return "rarity.rare";
				case CardProperties.CardRarity.Epic: return "rarity.epic";
				case CardProperties.CardRarity.Legendary: return "rarity.legendary";
				default: return null;
			}
		}

		public static Localization.RawString GetCardStat(SortCriterium cardStat)
		{
			var statKey = GetCardStatKey(cardStat);

			if (statKey != null)
			{
				return Localization.Key(statKey);
			}

			Debug.LogErrorFormat("Cannot find a localization for card stat {0}", cardStat.ToString());
			return Localization.Literal(cardStat.ToString());
		}

		/// <summary>
		/// Only the six listed stats have keys. Damage maps to the army selection "attacking" key
		/// rather than a key named after the stat.
		/// </summary>
		private static string GetCardStatKey(SortCriterium cardStat)
		{
			switch (cardStat)
			{
				case SortCriterium.AttackTime: return "attack_time";
				case SortCriterium.Damage: return "army_selection.attacking";
				case SortCriterium.DamagePerSecond: return "damage_per_second";
				case SortCriterium.DeployTime: return "deploy_time";
				case SortCriterium.EnergyCost: return "energy_cost";
				case SortCriterium.Health: return "health";
			}

			return null;
		}

		/// <summary>
		/// Returns keys directly for twelve traits. For any other trait it logs an error and
		/// returns null rather than a literal, so callers get null.
		/// </summary>
		public static Localization.RawString GetTraitName(CardProperties.Trait trait)
		{
			switch (trait)
			{
				case CardProperties.Trait.StrikeBack: return IXBERO.Localization.Localization.Key("trait_strike_back");
				case CardProperties.Trait.Shield: return IXBERO.Localization.Localization.Key("trait_shield");
				case CardProperties.Trait.Ambush: return IXBERO.Localization.Localization.Key("trait_ambush");
				case CardProperties.Trait.FastAttacker: return IXBERO.Localization.Localization.Key("trait_fast_attacker");
				case CardProperties.Trait.MultipleAttackDirections: return IXBERO.Localization.Localization.Key("trait_multiple_attacks");
				case CardProperties.Trait.Heal: return IXBERO.Localization.Localization.Key("trait_heal");
				case CardProperties.Trait.Rampage: return IXBERO.Localization.Localization.Key("trait_rampage");
				case CardProperties.Trait.Revive: return IXBERO.Localization.Localization.Key("trait_revive");
				case CardProperties.Trait.Energize: return IXBERO.Localization.Localization.Key("trait_energize");
				case CardProperties.Trait.Drain: return IXBERO.Localization.Localization.Key("trait_drain");
				case CardProperties.Trait.Stun: return IXBERO.Localization.Localization.Key("trait_stun");
				case CardProperties.Trait.Poison: return IXBERO.Localization.Localization.Key("trait_poison");
				default:
					Debug.LogErrorFormat("Can't find localization key for trait {0}.", trait);
					return null;
			}
		}

		public static Localization.RawString GetTraitExplanation(CardProperties.Trait trait)
		{
			// The arguments are computed before the key is checked. Their count must match the
			// placeholders in the text for that key.
			var key = GetTraitExplanationKey(trait);
			var args = GetTraitExplanationArgs(trait);

			if (key != null)
			{
				return IXBERO.Localization.Localization.Format(IXBERO.Localization.Localization.Key(key), args);
			}

			Debug.LogErrorFormat("Cannot find a localized explanation of trait {0}", trait.ToString());
			return null;
		}

		private static string GetTraitExplanationKey(CardProperties.Trait trait)
		{
			switch (trait)
			{
				case CardProperties.Trait.StrikeBack: return "tutorial_ability_strike_back";
				case CardProperties.Trait.Shield: return "tutorial_ability_shield";
				// Ambush uses the deploy-speed explanation and FastAttacker uses the attack-speed
				// one. Rampage takes its key from SharedKeys.
				case CardProperties.Trait.Ambush: return "tutorial_ability_deploy_speed";
				case CardProperties.Trait.FastAttacker: return "tutorial_ability_attack_speed";
				case CardProperties.Trait.MultipleAttackDirections: return "tutorial_ability_multiple_attack";
				case CardProperties.Trait.Heal: return "tutorial_ability_heal";
				case CardProperties.Trait.Rampage: return SharedKeys.GetTutorialAbilityRampageKey();
				case CardProperties.Trait.Revive: return "tutorial_ability_revive";
				case CardProperties.Trait.Energize: return "tutorial_ability_energize";
				case CardProperties.Trait.Drain: return "tutorial_ability_drain";
				case CardProperties.Trait.Stun: return "tutorial_ability_stun";
				case CardProperties.Trait.Poison: return "tutorial_ability_poison";
			}

			return null;
		}

		/// <summary>
		/// Shield, Heal and Rampage get two arguments, creature type plural then singular. The
		/// other nine listed traits get the plural only. Any other trait gets null.
		/// </summary>
		private static IXBERO.Localization.Localization.RawString[] GetTraitExplanationArgs(CardProperties.Trait trait)
		{
			switch (trait)
			{
				case CardProperties.Trait.Shield:
				case CardProperties.Trait.Heal:
				case CardProperties.Trait.Rampage:
					return new Localization.RawString[] { SharedKeys.GetCreatureTypePlural(), SharedKeys.GetCreatureTypeSingular() };

				case CardProperties.Trait.StrikeBack:
				case CardProperties.Trait.Ambush:
				case CardProperties.Trait.FastAttacker:
				case CardProperties.Trait.MultipleAttackDirections:
				case CardProperties.Trait.Revive:
				case CardProperties.Trait.Energize:
				case CardProperties.Trait.Drain:
				case CardProperties.Trait.Stun:
				case CardProperties.Trait.Poison:
					return new Localization.RawString[] { SharedKeys.GetCreatureTypePlural() };

				default:
					return null;
			}
		}

		/// <summary>
		/// Returns a key string, not a RawString. An unlisted source logs a warning and falls back
		/// to the campaign key.
		/// </summary>
		public static string GetCardUnlockSourceKey(CardFoundSource source)
		{
			switch (source)
			{
				case CardFoundSource.Tournament: return "tournament_noun";
				case CardFoundSource.Campaign: return "single_player_campaign_noun";
				case CardFoundSource.Shop: return "store_section_in_the_game";
				case CardFoundSource.VideoCardPack: return "video_card_pack";
				case CardFoundSource.FreeCardPack: return "free_card_pack";
				default:
					Debug.LogWarningFormat("CardUnlockSourceKey was called for source '{0}', which shouldn't happen. " +
						"Returning a default value.", source);
					return "single_player_campaign_noun";
			}
		}
	}

	public class DeveloperConsole : MonoBehaviour
	{
	}
}
