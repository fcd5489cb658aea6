/*
 * Builds card packs, rolls their contents at random and turns them into one resource grant for the
 * player. Each public constructor picks a kind of pack (campaign, tutorial, shop or custom),
 * records the highest unlocked battleground and then fills Effects: coin and diamond rolls
 * followed by card effects. Campaign packs spend a point budget on cards by rarity, within
 * per-card and unique-card limits, and retry when too much budget is left. Apply folds every
 * effect into one batch for the player, and Serialize/Deserialize store a pack's rolled effects so
 * a saved pack is restored rather than rolled again.
 */
#pragma warning disable 0168

namespace MELROREN.CardPacks
{
    using System;
    using System.Collections.Generic;
    using Controller;
    using Model;
    using static Model.Player;
    using Properties;
    using IXBERO.Core.Utilities;
    using static ExtensionMethods.ExtensionMethods;
    using static StorageHelpers.DictionaryField;
    using static StorageHelpers.SubList<System.Collections.Generic.Dictionary<string, object>>;
    using static Utilities.Collections;
    using UnityEngine;

    public class CardPack
    {
        /// <summary>
        /// The discount controller reads this list: enabling discounts marks every pack type listed
        /// here.
        /// </summary>
        public static readonly ICollection<CardPackType> BuyablePacks = new List<CardPackType>
        {
            CardPackType.Gold,
            CardPackType.Platinum,
            CardPackType.Titanium
        }.AsReadOnly();

        public static readonly ICollection<CardPackType> WinnablePacksRegular = new List<CardPackType>
        {
            CardPackType.Bronze,
            CardPackType.Silver,
            CardPackType.Gold
        }.AsReadOnly();

        public static readonly ICollection<CardPackType> WinnablePacksEndurance = new List<CardPackType>
        {
            CardPackType.CoinPack1,
            CardPackType.CoinPack2,
            CardPackType.CoinPack3,
            CardPackType.CoinPack4,
            CardPackType.CoinPack5,
            CardPackType.CoinPack6,
            CardPackType.CoinPack7,
            CardPackType.CoinPack8,
            CardPackType.CoinPack9,
            CardPackType.CoinPack10,
            CardPackType.CoinPack11,
            CardPackType.CoinPack12
        }.AsReadOnly();

        public static readonly ICollection<CardPackType> WinnablePacksBoss = new List<CardPackType>
        {
            CardPackType.Gold,
            CardPackType.Platinum
        }.AsReadOnly();

        public static readonly ICollection<CardPackType> TutorialPacks = new List<CardPackType>
        {
            CardPackType.Tutorial1,
            CardPackType.Tutorial2
        }.AsReadOnly();

        public static readonly ICollection<CardPackType> WinnablePacks =
            Union(WinnablePacksRegular, WinnablePacksBoss, WinnablePacksEndurance);

        private const string EffectsKey = "Effects";
        private const string TypeKey = "Type";
        private const string AssociatedBattlegroundNumberKey = "AssociatedBattlegroundNumber";
        private const string FoundInKey = "FoundIn";
        private const string HighestUnlockedBattlegroundKey = "HighestUnlockedBattleground";

        /// <summary>
        /// Used only by Deserialize: it keeps the stored effects and rolls nothing new. Properties
        /// is rebuilt from the type alone, so a restored tutorial or shop pack carries a plain
        /// CardPackProperties.
        /// </summary>
        private CardPack(CardPackEffect[] effects, CardPackType type, int battleground, int highestUnlockedBattleground,
            CardFoundSource foundIn)
        {
            Effects = effects;
            Properties = new CardPackProperties(type);
            AssociatedBattlegroundNumber = battleground;
            FoundIn = foundIn;
            // Must run before CreateEffects, because coin counts, point budgets and unique-card
            // caps are all read from HighestUnlockedBattlegroundNumber.
            SetHighestBattleground(highestUnlockedBattleground);
        }

        // A normal card pack that can be found in the campaign
        public CardPack(CardPackType type, int battleground, bool includePreviousBattlegrounds,
            int highestUnlockedBattleground, CardFoundSource foundIn)
        {
            Properties = new CardPackProperties(type);
            AssociatedBattlegroundNumber = battleground;
            FoundIn = foundIn;
            SetHighestBattleground(highestUnlockedBattleground);

            CreateEffects(battleground, includePreviousBattlegrounds);
        }

        // A pack containing the guaranteed card that is unlocked in the tutorial
        public CardPack(TutorialCardPackProperties properties)
        {
            Properties = properties;
            // -1 marks a pack that is not tied to any battleground.
            AssociatedBattlegroundNumber = -1;
            FoundIn = CardFoundSource.Campaign;
            // With no argument, the current highest unlocked territory is used.
            SetHighestBattleground();

            CreateEffectsTutorial();
        }

        // A pack for the shop
        public CardPack(
            FelineCardPackProperties properties,
            int highestUnlockedBattleground = -1)
        {
            Properties = properties;
            AssociatedBattlegroundNumber = -1;
            FoundIn = CardFoundSource.Shop;
            SetHighestBattleground(highestUnlockedBattleground);

            CreateEffectsFeline();
        }

        // A completely custom pack
        public CardPack(IList<CardPackEffect> effects, CardFoundSource foundIn)
        {
            Properties = new CardPackProperties(CardPackType.Custom);
            AssociatedBattlegroundNumber = -1;
            FoundIn = foundIn;
            SetHighestBattleground();

            Effects = effects.ToList().ToArray();
        }

        public CardPackEffect[] Effects { get; private set; }
        public CardPackProperties Properties { get; private set; }
        public int AssociatedBattlegroundNumber { get; private set; }

        public int HighestUnlockedBattlegroundNumber { get; private set; }

        public CardFoundSource FoundIn { get; private set; }

        /// <summary>
        /// Null entries in Effects are skipped. All the other effects add to one batch, and the
        /// player receives it in a single call tagged with FoundIn.
        /// </summary>
        public void Apply()
        {
            var batch = new ResourceBatch();
            foreach (var effect in Effects)
            {
                if (effect != null)
                {
                    effect.Apply(batch);
                }
            }

            RootController.Instance.Player.AddResourceBatch(batch, FoundIn);
        }

        /// <summary>
        /// Titanium packs are valued above the player's progress. With highest territory 4,
        /// increase 2 and 5 territories, the result is clamp(6, 0, 5) = 5. Every other type returns
        /// the highest unlocked territory number unchanged.
        /// </summary>
        public static int DetermineFromBattleground(CardPackType type, int highestUnlockedTerritoryIncrease = 2)
        {
            var campaign = RootController.Instance.CampaignController;

            if (type == CardPackType.Titanium)
            {
                return Mathf.Clamp(campaign.GetHighestUnlockedTerritory().Number + highestUnlockedTerritoryIncrease, 0,
                    campaign.Territories.Count);
            }
            else
            {
                return campaign.GetHighestUnlockedTerritory().Number;
            }
        }

        public static Dictionary<string, object> Serialize(CardPack pack)
        {
            var storage = new Dictionary<string, object>();

            // Each effect writes its own dictionary, and the list is stored under EffectsKey so
            // Deserialize can rebuild it with CardPackEffect.FromStorage.
            Set(storage, EffectsKey, StorageHelpers.SubList<Dictionary<string, object>>.ToStorage(
                pack.Effects.ToList().Map(x => x.Serialize())));
            Set(storage, TypeKey, (int) pack.Properties.PackType);
            Set(storage, AssociatedBattlegroundNumberKey, pack.AssociatedBattlegroundNumber);
            Set(storage, FoundInKey, (int) pack.FoundIn);
            Set(storage, HighestUnlockedBattlegroundKey, pack.HighestUnlockedBattlegroundNumber);

            return storage;
        }

        public static CardPack Deserialize(Dictionary<string, object> storage)
        {
            var effects =
                FromStorage(StorageHelpers.SubList<object>.DeserializeOrCreateList(storage, EffectsKey))
                    .Map(CardPackEffect.FromStorage);
            // Missing keys read as 0, so the type falls back to the enum's zero value and the
            // battleground numbers fall back to 0.
            var type = (CardPackType) Get<int>(storage, 0, TypeKey);
            var battleground = Get<int>(storage, 0, AssociatedBattlegroundNumberKey);
            var highestUnlockedBattleground = Get<int>(storage, 0, HighestUnlockedBattlegroundKey);
            var foundIn = (CardFoundSource) Get<int>(storage, 0, FoundInKey);

            // The stored highest battleground goes back through SetHighestBattleground, so it is
            // capped against the current campaign again.
            return new CardPack(effects.ToArray(), type, battleground, highestUnlockedBattleground, foundIn);
        }

        /// <summary>
        /// Compares lower-cased enum names, so "GOLD" and "gold" both give Gold. On null or no
        /// match, type is left as Bronze and false is returned.
        /// </summary>
        public static bool TryParseType(string value, out CardPackType type)
        {
            type = CardPackType.Bronze;

            if (value == null)
            {
                return false;
            }

            value = value.ToLowerInvariant();
            foreach (CardPackType foreachType in Enum.GetValues(typeof(CardPackType)))
            {
                if (foreachType.ToString().ToLowerInvariant() == value)
                {
                    type = foreachType;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each type is added to a pool RewardChance times, and one entry is drawn from it. With
        /// Gold at 3 and Platinum at 1, Gold comes up 3 times in 4. A type listed twice in the
        /// input counts twice, and a type with chance 0 can never be drawn.
        /// </summary>
        public static CardPackType GetWeightedRandomPackType(ICollection<CardPackType> possiblePackTypes)
        {
            List<CardPackType> types = new List<CardPackType>();
            foreach (var type in possiblePackTypes)
            {
                var properties = new CardPackProperties(type);
                for (int i = 0, iMax = properties.RewardChance; i < iMax; i++)
                {
                    types.Add(type);
                }
            }

            return types.PickRandom();
        }

        /// <summary>
        /// -1 means "use the current highest unlocked territory as is".
        /// </summary>
        private void SetHighestBattleground(int number = -1)
        {
            if (number == -1)
            {
                HighestUnlockedBattlegroundNumber = RootController.Instance.CampaignController
                    .GetHighestUnlockedTerritory()
                    .Number;
                return;
            }

            // An explicit number is capped at HighestTerritoryIndex() + 1: with an index of 9,
            // passing 12 stores 10, while passing 7 keeps 7.
            HighestUnlockedBattlegroundNumber = Math.Min(number, RootController.Instance.CampaignController
                .HighestTerritoryIndex() + 1);
        }

        private void CreateEffectsTutorial()
        {
            var tutorialProperties = (TutorialCardPackProperties) Properties;
            List<CardPackEffect> effectList = new List<CardPackEffect>();
            AddCoinsEffect(effectList);
            AddDiamondsEffect(effectList);
            foreach (var card in tutorialProperties.Content)
            {
                // Ownership is checked when the pack is built, before it is applied, so isNew
                // reflects the collection at roll time.
                bool isNew = !RootController.Instance.Player.OwnsCard(card);
                effectList.Add(new CardEffect(card, 1, isNew));
            }

            Effects = effectList.ToArray();
        }

        private void CreateEffectsFeline()
        {
            var felineProperties = (FelineCardPackProperties) Properties;
            var effectList = new List<CardPackEffect>();
            AddCoinsEffect(effectList);
            AddDiamondsEffect(effectList);

            foreach (var cardName in felineProperties.Contents)
            {
                // A shop pack's amount of each card depends on the battleground. Cards with an
                // amount of zero or less at this battleground are left out entirely.
                var cardAmountAtBattleground =
                    felineProperties.GetCardAmountAt(cardName, HighestUnlockedBattlegroundNumber);
                if (cardAmountAtBattleground <= 0)
                {
                    continue;
                }

                bool isNew = !RootController.Instance.Player.OwnsCard(cardName);
                effectList.Add(new CardEffect(cardName, cardAmountAtBattleground, isNew));
            }

            Effects = effectList.ToArray();
        }

        /// <summary>
        /// First picks the cards eligible for this battleground, then draws the pack's cards from
        /// them.
        /// </summary>
        private void CreateEffects(int battleground, bool includePreviousBattlegrounds)
        {
            var effectList = new List<CardPackEffect>();
            AddCoinsEffect(effectList);
            AddDiamondsEffect(effectList);

            var possibleCards = new List<CardProperties>();
            for (int i = 0; i < CardProperties.AllCardsCount; i++)
            {
                CardProperties properties = new CardProperties(CardProperties.AllCardNames[i]);
                // With previous battlegrounds included, every card unlocked at or before the
                // battleground qualifies. Otherwise only that battleground's cards and territory 1
                // cards qualify: for battleground 3 that gives territories 1 and 3, not 2.
                if ((includePreviousBattlegrounds) 
                    ? properties.UnlockTerritory <= battleground
                    : properties.UnlockTerritory == battleground || properties.UnlockTerritory == 1)
                {
                    possibleCards.Add(properties);
                }
            }

            Dictionary<string, int> pickedCards = null;
            bool validPick = false;
            // Up to five draws are made until one spends at least 90% of the point budget. If all
            // five fall short, the last draw is kept anyway. pickedCards is never null after the
            // loop, because at least one draw always runs.
            for (int i = 0; i < 5 && !validPick; ++i)
            {
                pickedCards = DetermineCardsInPack(possibleCards, out validPick);
            }

            foreach (var pickedCard in pickedCards)
            {
                bool isNew = !RootController.Instance.Player.OwnsCard(pickedCard.Key);
                effectList.Add(new CardEffect(pickedCard.Key, pickedCard.Value, isNew));
            }

            Effects = effectList.ToArray();
        }

        /// <summary>
        /// The number of coin rewards and their min/max range both depend on the highest unlocked
        /// battleground, so a pack can hold several separate coin effects.
        /// </summary>
        private void AddCoinsEffect(List<CardPackEffect> effects)
        {
            var coinRewardsInPack = Properties.GetCoinsRewardsInPack(HighestUnlockedBattlegroundNumber);
            for (int i = 0; i < coinRewardsInPack; i++)
            {
                var coinsMin = Properties.GetMinCoinsRewardAt(HighestUnlockedBattlegroundNumber);
                var coinsMax = Properties.GetMaxCoinsRewardAt(HighestUnlockedBattlegroundNumber);
                var coins = UnityEngine.Random.Range(coinsMin, coinsMax);
                // Rolls of zero or less add no effect, so a pack can end up with fewer coin
                // effects than the count.
                if (coins <= 0)
                {
                    continue;
                }

                effects.Add(new CoinEffect(coins));
            }
        }

        private void AddDiamondsEffect(List<CardPackEffect> effects)
        {
            // Only one diamond roll is made per pack. A roll of zero or less adds nothing.
            var diamonds = UnityEngine.Random.Range(Properties.MinDiamondsReward, Properties.MaxDiamondsReward);
            if (diamonds <= 0)
            {
                return;
            }

            effects.Add(new DiamondEffect(diamonds));
        }

        /// <summary>
        /// Spends the pack's point budget one card at a time. Each pass removes tiers that cost
        /// more than the points left, cards at their per-rarity maximum and, once the unique cap is
        /// hit, cards not yet picked. It then rolls a rarity tier, subtracts that tier's cost and
        /// picks a random card from the tier. The loop ends when no card can be taken. validResult
        /// is true when no more than 10% of the budget is left: with a budget of 100, 8 left is
        /// valid but 15 is not.
        /// </summary>
        private Dictionary<string, int> DetermineCardsInPack(List<CardProperties> cardproperties, out bool validResult)
        {
            var result = new Dictionary<string, int>();
            var totalPoints = Properties.GetPointsAt(HighestUnlockedBattlegroundNumber);
            var maximumUniqueCards = Properties.GetUniqueCardMaxAt(HighestUnlockedBattlegroundNumber);
            var currentPoints = totalPoints;

            List<CardProperties> possibleCards = new List<CardProperties>(cardproperties);
            List<CardProperties> commonPossible =
                new List<CardProperties>(cardproperties.Where(x => x.Rarity == CardProperties.CardRarity.Common));
            List<CardProperties> rarePossible =
                new List<CardProperties>(cardproperties.Where(x => x.Rarity == CardProperties.CardRarity.Rare));
            List<CardProperties> epicPossible =
                new List<CardProperties>(cardproperties.Where(x => x.Rarity == CardProperties.CardRarity.Epic));
            List<CardProperties> legendaryPossible =
                new List<CardProperties>(cardproperties.Where(x => x.Rarity == CardProperties.CardRarity.Legendary));

            List<CardProperties> chosenPossible = null;
            CardProperties chosenCard = null;

            while (possibleCards.Count != 0)
            {
                // A tier is dropped as soon as its cost exceeds the remaining points. Because a
                // tier is only rolled while its cost fits, currentPoints never drops below zero
                // unless it started there.
                if (legendaryPossible.Count != 0 && Properties.LegendaryCost > currentPoints)
                {
                    legendaryPossible.Clear();
                    possibleCards.RemoveAll(x => x.Rarity == CardProperties.CardRarity.Legendary);
                }

                if (epicPossible.Count != 0 && Properties.EpicCost > currentPoints)
                {
                    epicPossible.Clear();
                    possibleCards.RemoveAll(x => x.Rarity == CardProperties.CardRarity.Epic);
                }

                if (rarePossible.Count != 0 && Properties.RareCost > currentPoints)
                {
                    rarePossible.Clear();
                    possibleCards.RemoveAll(x => x.Rarity == CardProperties.CardRarity.Rare);
                }

                if (commonPossible.Count != 0 && Properties.CommonCost > currentPoints)
                {
                    commonPossible.Clear();
                    possibleCards.RemoveAll(x => x.Rarity == CardProperties.CardRarity.Common);
                }

                // The per-rarity pools have to be pruned along with possibleCards, because the
                // tier pools decide which cards can actually be drawn.
                possibleCards.RemoveAll(x => HasCardReachedMax(result, x));
                commonPossible.RemoveAll(x => HasCardReachedMax(result, x));
                rarePossible.RemoveAll(x => HasCardReachedMax(result, x));
                epicPossible.RemoveAll(x => HasCardReachedMax(result, x));
                legendaryPossible.RemoveAll(x => HasCardReachedMax(result, x));

                // Unique card cap has been reached
                if (result.Count == maximumUniqueCards)
                {
                    // Once the unique-card cap is reached, only cards already in the result stay
                    // eligible, so later picks only raise their counts.
                    possibleCards.RemoveAll(x => !result.ContainsKey(x.BaseKey));
                    commonPossible.RemoveAll(x => !result.ContainsKey(x.BaseKey));
                    rarePossible.RemoveAll(x => !result.ContainsKey(x.BaseKey));
                    epicPossible.RemoveAll(x => !result.ContainsKey(x.BaseKey));
                    legendaryPossible.RemoveAll(x => !result.ContainsKey(x.BaseKey));
                }

                // No card is affordable or below its limits, so the budget cannot be spent
                // further.
                if (possibleCards.Count == 0)
                {
                    break;
                }

                // The thresholds add up, and tiers with no cards left add nothing. With chances
                // Common 60, Rare 30, Epic 10 and an empty Legendary pool, the thresholds are 60,
                // 90, 100 and 100, so a roll of 75 selects Rare.
                var chanceCommon = (commonPossible.Count > 0) ? Properties.CommonChance : 0;
                var chanceRare = chanceCommon + ((rarePossible.Count > 0) ? Properties.RareChance : 0);
                var chanceEpic = chanceRare + ((epicPossible.Count > 0) ? Properties.EpicChance : 0);
                var chanceLegendary = chanceEpic + ((legendaryPossible.Count > 0) ? Properties.LegendaryChance : 0);

                var randomPick = UnityEngine.Random.Range(0, chanceLegendary);
                if (randomPick < chanceCommon)
                {
                    chosenPossible = commonPossible;
                    currentPoints -= Properties.CommonCost;
                }
                else if (randomPick < chanceRare)
                {
                    chosenPossible = rarePossible;
                    currentPoints -= Properties.RareCost;
                }
                else if (randomPick < chanceEpic)
                {
                    chosenPossible = epicPossible;
                    currentPoints -= Properties.EpicCost;
                }
                else if (randomPick < chanceLegendary)
                {
                    chosenPossible = legendaryPossible;
                    currentPoints -= Properties.LegendaryCost;
                }
                else
                {
                    // Reached only if the roll is not below the total, for example when every
                    // remaining tier has a chance of 0. The draw then stops with whatever has been
                    // picked so far.
                    Debug.LogErrorFormat(
                        "The random chance fell outside the range of possibilities. This should definitely not happen.");
                    break;
                }

                // Counts are keyed by BaseKey, so cards that share a base key add to the same
                // entry.
                chosenCard = chosenPossible.PickRandom();

                if (!result.ContainsKey(chosenCard.BaseKey))
                {
                    result[chosenCard.BaseKey] = 1;
                }
                else
                {
                    result[chosenCard.BaseKey]++;
                }
            }

            // try to add a minimum of 90% of the total amount of points
            validResult = (currentPoints <= totalPoints * 0.1f);

            return result;
        }

        /// <summary>
        /// Looks up the limit for the card's rarity on the pack's properties. A card that has not
        /// been picked counts as 0.
        /// </summary>
        private bool HasCardReachedMax(Dictionary<string, int> collection, CardProperties properties)
        {
            int amount = (collection.ContainsKey(properties.BaseKey)) ? collection[properties.BaseKey] : 0;
            if (properties.Rarity == CardProperties.CardRarity.Common)
            {
                return amount >= Properties.CommonMaxAmount;
            }

            if (properties.Rarity == CardProperties.CardRarity.Rare)
            {
                return amount >= Properties.RareMaxAmount;
            }

            if (properties.Rarity == CardProperties.CardRarity.Epic)
            {
                return amount >= Properties.EpicMaxAmount;
            }

            if (properties.Rarity == CardProperties.CardRarity.Legendary)
            {
                return amount >= Properties.LegendaryMaxAmount;
            }

            // An unknown rarity never counts as maxed, and an error is logged.
            Debug.LogErrorFormat("Encountered unknown rarity {0}.", properties.Rarity);
            return false;
        }
    }
}
