/*
 * Exposes one card's balance data, found by its card key, as typed properties plus level-based
 * getters. Each getter that takes a level reads a per-level list and treats level as 1-based,
 * clamping levels above the list length to the last entry. Traits are not stored as a list:
 * HasTraitAtLevel derives FastAttacker from attack speed and tests each other trait against an
 * optional "<trait>UnlockLevel" key built by GetUnlockLevel, and GetTraitsAtLevel and the
 * direction getters build on that test. A static, lazily built list of card names taken from the
 * global properties manager backs AllCardProperties and AllCardsCount.
 */
using System;
using System.Collections.Generic;
using MELROREN.Controller;
using UnityEngine;

namespace MELROREN.Properties {
    /// <summary>
    /// The class is registered under both the card and tutorial_card types; the hidden keys are the
    /// per-trait unlock levels that GetUnlockLevel composes at run time.
    /// </summary>
    [BalancePropertyClass("card")]
    [BalancePropertyClass("tutorial_card")]
    [BalanceHiddenProperty("reviveUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("healUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("rampageUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("strikeBackUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("shieldUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("poisonUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("stunUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("energizeUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("drainUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("ambushUnlockLevel", typeof(int), RequiredKey = false)]
    [BalanceHiddenProperty("multipleAttackUnlockLevel", typeof(int), RequiredKey = false)]
    public class CardProperties : BaseProperties {

        /// <summary>
        /// Shared read-only lists handed back by the direction getters, so callers can't change the
        /// defaults for every card.
        /// </summary>
        readonly static IList<Direction> MiddleOnly = new List<Direction>() { Direction.Middle }.AsReadOnly();
        readonly static IList<Direction> NoDirections = new List<Direction>().AsReadOnly();

        public CardProperties(string cardKey) : base(cardKey) { }

        /// <summary>
        /// Cache for AllCardNames, filled on first use and reused for every later call.
        /// </summary>
        private static List<string> _allCardNames = null;
        /// <summary>
        /// Builds a new CardProperties for every cached name on each read, so each access returns a
        /// fresh list of fresh objects.
        /// </summary>
        public static IList<CardProperties> AllCardProperties {
            get {
                return AllCardNames.ConvertAll(delegate(string name) {
                    return new CardProperties(name);
                });
            }
        }

        public enum CardRarity {
            Common,
            Rare,
			Epic,
			Legendary,
        }

        public enum Trait {
            None = 0,
            StrikeBack = 2,
            Shield,
            Ambush,
            FastAttacker,
            MultipleAttackDirections,
            Heal,
            Rampage,
            Revive,
            Energize,
            Drain,
            Stun,
            Poison
        };
        /// <summary>
        /// Left and Right sit on either side of Middle at 0.
        /// </summary>
        public enum Direction {
            Left = -1,
            Middle = 0,
            Right = 1
        };

        private const string MaxLevelKey = "maxlevel";
        [BalanceProperty("maxlevel", RequiredKey = true)]
        public int MaxLevel {
            get {
                // Falls back to -1; the level getters below do not read this value when clamping.
                return GetProperty(MaxLevelKey, -1);
            }
        }

        private const string UnlockTerritoryKey = "unlockTerritory";
        [BalanceProperty("unlockTerritory", RequiredKey = true)]
        public int UnlockTerritory {
            get {
                return GetProperty(UnlockTerritoryKey, -1);
            }
        }

        private const string EnergyCostKey = "energyCost";
        [BalanceProperty("energyCost", RequiredKey = true)]
        public int EnergyCost {
            get {
                return GetProperty(EnergyCostKey, -1);
            }
        }

        private const string AttackSpeedSecondsKey = "attackSpeedSeconds";
        [BalanceProperty("attackSpeedSeconds", RequiredKey = true)]
        public float AttackSpeedInSeconds {
            get {
                return GetProperty(AttackSpeedSecondsKey, 0f);
            }
        }

        private const string AttackAnimationSecondsKey = "attackAnimationSeconds";
        [BalanceProperty("attackAnimationSeconds", RequiredKey = true)]
        public float AttackDurationInSeconds {
            get {
                return GetProperty(AttackAnimationSecondsKey, 0f);
            }
        }

        private const string RarityKey = "rarity";
        [BalanceProperty("rarity", RequiredKey = true, ParseType = typeof(string))]
        public CardRarity Rarity {
            get {
                // The stored value is a string, as ParseType shows, and is turned into the enum by
                // RarityFromPropertyString.
                return RarityFromPropertyString(GetProperty(RarityKey, string.Empty));
            }
        }

        private const string DeployTimeSecondsKey = "deployTimeSeconds";
        [BalanceProperty("deployTimeSeconds", RequiredKey = true)]
        public float DeployTimeSeconds {
            get {
                return GetProperty(DeployTimeSecondsKey, 0f);
            }
        }

        /// <summary>
        /// A card whose Ambush trait is unlocked at this level uses AmbushTimeSeconds instead of
        /// its normal deploy time.
        /// </summary>
        public float GetDeployTimeAtLevel(int level) {
            if (HasTraitAtLevel(Trait.Ambush, level)) {
                return AmbushTimeSeconds;
            }
            return DeployTimeSeconds;
        }

        /// <summary>
        /// Delegates to the direction getters, so the answer depends on whether the matching trait
        /// is unlocked at this level.
        /// </summary>
        public bool CanAttackDirectionAtLevel(Direction direction, int level) {
            return GetAttackDirectionsAtLevel(level).Contains(direction);
        }

        public bool CanHealDirectionAtLevel(Direction direction, int level) {
            return GetHealDirectionsAtLevel(level).Contains(direction);
        }

        private const string AttackKey = "attack";
        [BalanceProperty(AttackKey)]
        public List<int> Attack {
            get {
                return GetProperty(AttackKey, new List<int>());
            }
        }

        /// <summary>
        /// Callers pass levels from 1; only the upper end is clamped. Example: with the list [10,
        /// 20, 30], level 5 is clamped to 3 and returns 30.
        /// </summary>
        public int GetAttackAtLevel(int level) {
            List<int> values = Attack;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get attack of {1} at level {0}: there are no attack levels defined.", level, BaseKey);
                // An empty or missing attack list logs an error and returns -1 instead of
                // indexing.
                return -1;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            return values[level - 1];
        }

        /// <summary>
        /// Uses the same clamping as GetAttackAtLevel but returns 0 on an empty list.
        /// </summary>
        public float GetDamagePerSecondAtLevel(int level) {
            List<int> values = Attack;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get attack of {1} at level {0}: there are no attack levels defined.", level, BaseKey);
                return 0;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            int attack = values[level - 1];
            // Attack per level divided by the attack interval: an attack of 120 with an interval
            // of 2 seconds gives 60.
            return attack / AttackSpeedInSeconds;
        }

        private const string HealthKey = "health";
        [BalanceProperty("health", RequiredKey = true)]
        public List<int> Health {
            get {
                return GetProperty(HealthKey, new List<int>());
            }
        }

        /// <summary>
        /// Same lookup as GetAttackAtLevel, over the health list, with -1 for an empty list.
        /// </summary>
        public int GetHealthAtLevel(int level) {
            List<int> values = Health;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get health of {1} at level {0}: there are no health levels defined.", level, BaseKey);
                return -1;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            return values[level - 1];
        }

        private const string DrainAmountKey = "drainAmount";
        [BalanceProperty("drainAmount", RequiredKey = false)]
        public int DrainAmount {
            get {
                // Read through GetOptionalProperty with a fallback of 0; unlike the revive, heal
                // and poison amounts it is a single value, not a per-level list.
                return GetOptionalProperty(DrainAmountKey, 0);
            }
        }

        private const string AmbushTimeSecondsKey = "ambushTimeSeconds";
        [BalanceProperty("ambushTimeSeconds", RequiredKey = false)]
        public float AmbushTimeSeconds {
            get {
                // Read with GetProperty rather than GetOptionalProperty, with a fallback of 0.2
                // seconds.
                return GetProperty(AmbushTimeSecondsKey, 0.2f);
            }
        }

        private const string EnergizeDurationSecondsKey = "energizeDurationSeconds";
        [BalanceProperty("energizeDurationSeconds", RequiredKey = false)]
        public float EnergizeDurationInSeconds {
            get {
                return GetOptionalProperty(EnergizeDurationSecondsKey, 0f);
            }
        }

        private const string StunDurationSecondsKey = "stunDurationSeconds";
        [BalanceProperty("stunDurationSeconds", RequiredKey = false)]
        public float StunDurationInSeconds {
            get {
                return GetOptionalProperty(StunDurationSecondsKey, 0f);
            }
        }

        private const string PoisonTicksKey = "poisonTicks";
        [BalanceProperty("poisonTicks", RequiredKey = false)]
        public int PoisonTicks {
            get {
                return GetOptionalProperty(PoisonTicksKey, 0);
            }
        }

        private const string PoisonTickDurationSecondsKey = "poisonTickDurationSeconds";
        [BalanceProperty("poisonTickDurationSeconds", RequiredKey = false)]
        public float PoisonTickDurationInSeconds {
            get {
                // The tick length falls back to 1 second, while the tick count falls back to 0.
                return GetOptionalProperty(PoisonTickDurationSecondsKey, 1f);
            }
        }

        private const string SpriteIdentifierKey = "spriteIdentifier";
        [BalanceProperty("spriteIdentifier", RequiredKey = false)]
        public string SpriteIdentifier {
            get {
                // Falls back to the card's own key, so a card needs this entry only when its
                // sprite differs; LocalizationBaseKey below works the same way.
                return GetOptionalProperty(SpriteIdentifierKey, BaseKey);
            }
        }

        private const string LocalizationBaseKeyKey = "localizationBaseKey";
        [BalanceProperty("localizationBaseKey", RequiredKey = false)]
        public string LocalizationBaseKey {
            get {
                return GetOptionalProperty(LocalizationBaseKeyKey, BaseKey);
            }
        }

        private const string ReviveAmountKey = "reviveAmount";
        [BalanceProperty("reviveAmount", RequiredKey = false)]
        public List<int> ReviveAmount {
            get {
                // The revive, poison and heal lists are optional and fall back to empty lists,
                // which their level getters report as errors.
                return GetOptionalProperty(ReviveAmountKey, new List<int>());
            }
        }

        private const string PoisonDamageKey = "poisonDamage";
        [BalanceProperty("poisonDamage", RequiredKey = false)]
        public List<int> PoisonDamage {
            get {
                return GetOptionalProperty(PoisonDamageKey, new List<int>());
            }
        }

        private const string HealAmountKey = "healAmount";
        [BalanceProperty("healAmount", RequiredKey = false)]
        public List<int> HealAmount {
            get {
                return GetOptionalProperty(HealAmountKey, new List<int>());
            }
        }

        private const string MultipleAttackDirectionsKey = "multipleAttackDirections";
        [BalanceProperty("multipleAttackDirections", RequiredKey = false)]
        public string AttackDirectionString {
            get {
                // A letter code read by GetDirectionListFromPropertyString; the fallback "M"
                // yields Middle only.
                return GetOptionalProperty(MultipleAttackDirectionsKey, "M");
            }
        }

        private const string HealDirectionKey = "healDirection";
        [BalanceProperty("healDirection", RequiredKey = false)]
        public string HealDirectionString {
            get {
                // Falls back to an empty string, which yields no heal directions even when the
                // Heal trait is unlocked.
                return GetOptionalProperty(HealDirectionKey, string.Empty);
            }
        }

        private const string CardsNeededKey = "cardsNeeded";
        [BalanceProperty("cardsNeeded", RequiredKey = true)]
        public List<int> CardsNeeded {
            get {
                return GetProperty(CardsNeededKey, new List<int>());
            }
        }

        /// <summary>
        /// Same clamped 1-based lookup as the other level getters; an empty list logs and returns
        /// -1. GetCoinsNeededForLevel and GetXPGainAtLevel below follow the same pattern.
        /// </summary>
        public int GetCardsNeededForLevel(int level) {
            List<int> values = CardsNeeded;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get cardsNeeded of {1} at level {0}: there are no cardsNeeded levels defined.", level, BaseKey);
                return -1;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            return values[level - 1];
        }

        private const string CoinsKey = "coins";
        [BalanceProperty("coins", RequiredKey = true)]
        public List<int> CoinsNeeded {
            get {
                return GetProperty(CoinsKey, new List<int>());
            }
        }

        public int GetCoinsNeededForLevel(int level) {
            List<int> values = CoinsNeeded;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get coinsNeeded of {1} at level {0}: there are no coinsNeeded levels defined.", level, BaseKey);
                return -1;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            return values[level - 1];
        }

        private const string XpGainKey = "xpGain";
        [BalanceProperty("xpGain", RequiredKey = true)]
        public List<int> XpGain {
            get {
                return GetProperty(XpGainKey, new List<int>());
            }
        }

        public int GetXPGainAtLevel(int level) {
            List<int> values = XpGain;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get xpGain of {1} at level {0}: there are no xpGain levels defined.", level, BaseKey);
                return -1;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            return values[level - 1];
        }

        /// <summary>
        /// Same clamped lookup over the optional revive list; -1 when it is empty.
        /// </summary>
        public int GetReviveAmountAtLevel(int level) {
            List<int> values = ReviveAmount;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get reviveAmount of {1} at level {0}: there are no reviveAmount levels defined.", level, BaseKey);
                return -1;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            return values[level - 1];
        }

        /// <summary>
        /// Unlike the neighbouring getters, an empty list here returns 0 rather than -1.
        /// </summary>
        public int GetPoisonDamageAtLevel(int level) {
            List<int> values = PoisonDamage;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get poisonDamage of {1} at level {0}: there are no poisonDamage levels defined.", level, BaseKey);
                return 0;
            }

            if (level > values.Count) {
                level = values.Count;
            }
            return values[level - 1];
        }

        /// <summary>
        /// Same clamped lookup over the optional heal list; -1 when it is empty.
        /// </summary>
        public int GetHealAmountAtLevel(int level) {
            List<int> values = HealAmount;
            if (values.Count == 0) {
                Debug.LogErrorFormat("Can't get healAmount of {1} at level {0}: there are no healAmount levels defined.", level, BaseKey);
                return -1;
            }

            if (level > values.Count) {
                level = HealAmount.Count;
            }
            return values[level - 1];
        }

        /// <summary>
        /// Without the MultipleAttackDirections trait at this level the card attacks straight ahead
        /// only.
        /// </summary>
        public IList<Direction> GetAttackDirectionsAtLevel(int level) {
            if (HasTraitAtLevel(Trait.MultipleAttackDirections, level)) {
                // Parses the string on every call and returns a new mutable list.
                return GetDirectionListFromPropertyString(AttackDirectionString);
            }
            return MiddleOnly;
        }

        /// <summary>
        /// Without the Heal trait at this level the shared empty list is returned.
        /// </summary>
        public IList<Direction> GetHealDirectionsAtLevel(int level) {
            if (HasTraitAtLevel(Trait.Heal, level)) {
                return GetDirectionListFromPropertyString(HealDirectionString);
            }
            return NoDirections;
        }

        private const string TraitReviveKey = "revive";
        private const string TraitHealKey = "heal";
        private const string TraitMultipleAttackKey = "multipleAttack";
        private const string TraitStrikeBackKey = "strikeBack";
        private const string TraitShieldKey = "shield";
        private const string TraitRampageKey = "rampage";
        private const string TraitEnergizeKey = "energize";
        private const string TraitDrainKey = "drain";
        private const string TraitAmbushKey = "ambush";
        private const string TraitStunKey = "stun";
        private const string TraitPoisonKey = "poison";

        /// <summary>
        /// Appended to a trait key to form the balance key, for example "poison" becomes
        /// "poisonUnlockLevel".
        /// </summary>
        private const string UnlocklevelKey = "UnlockLevel";

        /// <summary>
        /// Tests every Trait member, None included, in enum order, so the result lists unlocked
        /// traits in declaration order.
        /// </summary>
        public List<Trait> GetTraitsAtLevel(int level) {
            List<Trait> result = new List<Trait>();
            foreach (Trait trait in Enum.GetValues(typeof(Trait))) {
                if (HasTraitAtLevel(trait, level)) {
                    result.Add(trait);
                }
            }
            return result;
        }

        /// <summary>
        /// Passing int.MaxValue counts every trait that has any unlock level, giving all the traits
        /// the card can reach.
        /// </summary>
        public List<Trait> Traits {
            get {
                return GetTraitsAtLevel(int.MaxValue);
            }
        }

        /// <summary>
        /// Returns whether a trait is active at the given level; each trait uses one of the three
        /// rules in the switch.
        /// </summary>
        public bool HasTraitAtLevel(Trait trait, int level) {
            switch (trait) {
                case Trait.FastAttacker:
                    // FastAttacker ignores the level and is true for any card whose attack
                    // interval is below 3 seconds.
                    return AttackSpeedInSeconds < 3;
                case Trait.MultipleAttackDirections:
                case Trait.Heal:
                case Trait.Revive:
                case Trait.StrikeBack:
                case Trait.Shield:
                case Trait.Rampage:
                case Trait.Energize:
                case Trait.Drain:
                case Trait.Ambush:
                case Trait.Stun:
                case Trait.Poison:
                    int unlockLevel = GetUnlockLevel(trait);
                    // -1 means no unlock level is set. Example: with poisonUnlockLevel 3, level 2
                    // gives false and levels 3 and above give true.
                    return (unlockLevel > -1 && unlockLevel <= level);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps a trait to its key prefix and reads the optional unlock level; traits without a
        /// key, such as None and FastAttacker, give -1.
        /// </summary>
        public int GetUnlockLevel(Trait trait) {
            string traitKey = null;
            switch (trait) {
                case Trait.MultipleAttackDirections:
                    traitKey = TraitMultipleAttackKey;
                    break;
                case Trait.Heal:
                    traitKey = TraitHealKey;
                    break;
                case Trait.Revive:
                    traitKey = TraitReviveKey;
                    break;
                case Trait.StrikeBack:
                    traitKey = TraitStrikeBackKey;
                    break;
                case Trait.Shield:
                    traitKey = TraitShieldKey;
                    break;
                case Trait.Rampage:
                    traitKey = TraitRampageKey;
                    break;
                case Trait.Energize:
                    traitKey = TraitEnergizeKey;
                    break;
                case Trait.Drain:
                    traitKey = TraitDrainKey;
                    break;
                case Trait.Ambush:
                    traitKey = TraitAmbushKey;
                    break;
                case Trait.Stun:
                    traitKey = TraitStunKey;
                    break;
                case Trait.Poison:
                    traitKey = TraitPoisonKey;
                    break;
                default:
                    return -1;
            }
            return GetOptionalProperty(traitKey + UnlocklevelKey, -1);
        }

        /// <summary>
        /// A card counts as existing only if it has a type entry whose value is card or
        /// tutorial_card.
        /// </summary>
        public bool Exists {
            get {
                if (!HasProperty("type")) {
                    return false;
                }
                string type = GetProperty("type", "none");
                return type == "card" || type == "tutorial_card";
            }
        }

        /// <summary>
        /// Scans every property key once for entries ending in ".type" and keeps the names whose
        /// type is card.
        /// </summary>
        public static List<string> AllCardNames {
            get {
                if (_allCardNames == null) {
                    IPropertiesManager properties = RootController.Instance.PropertiesManager;
                    if (properties == null) {
                        Debug.LogError("No IPropertiesManager was registered with the service locator.");
                        // The empty list returned here is not cached, so a later call tries again.
                        return new List<string>();
                    }
                    _allCardNames = new List<string>();
                    foreach (string key in properties.Keys) {
                        if (key.EndsWith(".type")) {
                            string type = properties.GetProperty(key, string.Empty);
                            // Only the card type is collected, so tutorial cards are left out even
                            // though Exists accepts them.
                            if (type == "card") {
                                // Removing ".type" leaves the card key: "goblin.type" becomes
                                // "goblin".
                                _allCardNames.Add(key.Replace(".type", string.Empty));
                            }
                        }
                    }
                }
                return _allCardNames;
            }
        }

        public static int AllCardsCount {
            get {
                return AllCardNames.Count;
            }
        }


        /// <summary>
        /// Matches the exact lower-case strings only; any other value, such as "Rare" or an empty
        /// string, is logged and treated as Common.
        /// </summary>
        private CardRarity RarityFromPropertyString(string rarityProperty) {
            if (rarityProperty == "common") {
                return CardRarity.Common;
            }
            if (rarityProperty == "rare") {
                return CardRarity.Rare;
            }
			if (rarityProperty == "epic") {
				return CardRarity.Epic;
			}
			if (rarityProperty == "legendary") {
				return CardRarity.Legendary;
			}
            Debug.LogErrorFormat("Can't parse '{0}' to a CardRarity for card {1}. Returning CardRarity.Common by default.", rarityProperty, BaseKey);
            return CardRarity.Common;
        }

        /// <summary>
        /// Checks each letter's presence and adds matches in the fixed order Left, Right, Middle,
        /// whatever order the string uses: "MRL" gives Left, Right, Middle.
        /// </summary>
        private List<Direction> GetDirectionListFromPropertyString(string directionString) {
            List<Direction> result = new List<Direction>();
            if (directionString.Contains("L")) {
                result.Add(Direction.Left);
            }
            if (directionString.Contains("R")) {
                result.Add(Direction.Right);
            }
            if (directionString.Contains("M")) {
                result.Add(Direction.Middle);
            }
            return result;
        }
    }
}
