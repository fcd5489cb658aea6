using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameSparks;
using GameSparks.Core;
using IXBERO.Core.Utilities;
using MELROREN.Controller;
using MELROREN.Properties;
using MELROREN.ExtensionMethods;

namespace MELROREN.GameSparks
{
	/// <summary>
	/// Coin range and per-rarity card chances from GameSparks data. Chances act as relative
	/// weights, so they need not add up to 100.
	/// </summary>
	public class BattleRewardProperties
	{
		private const string ChancesJsonKey = "Chances";
		private const string MinCoinsJsonKey = "MinimumCoinReward";
		private const string MaxCoinsJsonKey = "MaximumCoinReward";

		public BattleRewardProperties(GSData data)
		{
			if (data == null)
				throw new ArgumentException("Received null when constructing RewardProperties object", "data");

			// Parse the values
			int? minCoins = data.GetInt(MinCoinsJsonKey);
			int? maxCoins = data.GetInt(MaxCoinsJsonKey);
			GSData chanceData = data.GetGSData(ChancesJsonKey);

			// Missing coin bounds or chances throw. A bad single chance below is only logged.
			if (!minCoins.HasValue || !maxCoins.HasValue || chanceData == null)
			{
				throw new GameSparksControllerBase.InvalidJsonException(data.JSON, 
					string.Format("Missing fields {1}, {2} and/or {3} while parsing {0}", 
					typeof(BattleRewardProperties), MinCoinsJsonKey, MaxCoinsJsonKey, ChancesJsonKey));
			}

			MinimumCoinReward = minCoins.Value;
			MaximumCoinReward = maxCoins.Value;

			Chances = new Dictionary<CardProperties.CardRarity, float>();

			foreach (CardProperties.CardRarity rarity in Enum.GetValues(typeof(CardProperties.CardRarity)))
			{
				string key = rarity.ToString();
				if (chanceData.ContainsKey(key))
				{
					float? chance = chanceData.GetFloat(key);

					// Non-numeric or negative chances are skipped. A zero chance is kept but later
					// left out of the draw.
					if (!chance.HasValue || chance.Value < 0f)
					{
						Debug.LogWarning(string.Format("Chance on {0} card is not a number, or is negative: {1}", rarity, chanceData.GetString(key)));
						continue;
					}

					Chances[rarity] = chance.Value;
				}
			}

			if (Chances.Count == 0)
			{
				// With no usable chance, every card reward is common.
				Chances[CardProperties.CardRarity.Common] = 100;
				Debug.LogWarning("No valid percentages are defined for any rarity");
			}
		}

		public int MinimumCoinReward { get; set; }
		public int MaximumCoinReward { get; set; }

		public Dictionary<CardProperties.CardRarity, float> Chances { get; set; }

		/*
		 * Gets a random amount of cards, based on the win probability for each card's rarity
		 * This method does not care about a card being already unlocked, because that is taken
		 * Care of on the Campaign.UnlockNextCard() method, which skips cards already unlocked
		 */
		public List<CardProperties> GetRandomCardRewards(int count)
		{
			if (Chances.Count == 0)
				return new List<CardProperties>();

			// The province towards which the player's progress is tracked
			// Since the player can play the same campaign multiple times,
			// There is no way of telling where he is, so we have to assume he's
			// At the first not completed level at his highest unlocked
			int highestUnlocked = RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Number;

			// All the cards that belong to your progress:
			List<CardProperties> possibleTossCards = CardProperties.AllCardProperties.Where(card => card.UnlockTerritory <= highestUnlocked).ToList();

			// List of rarities ordered by their appearance probability,
			// Once a rarity is picked, we remove all allowed cards with that rarity
			// The more common they are, the further into the list they should appear.
			// The actual order doesn't matter though, because as long as there are cards for it, it has a chance to getting picked
			List<CardProperties.CardRarity> rarityOrder = new List<CardProperties.CardRarity>();

			// Amount of cards for each card rarity
			Dictionary<CardProperties.CardRarity, List<CardProperties>> cardCountPerRarity = new Dictionary<CardProperties.CardRarity, List<CardProperties>>();

			// Only rarities with a chance entry and at least one card from an unlocked territory
			// take part.
			foreach (CardProperties.CardRarity rarity in Chances.Keys)
			{
				List<CardProperties> cardsForRarity = possibleTossCards.Where(card => card.Rarity == rarity && card.UnlockTerritory <= highestUnlocked).ToList();
				if (cardsForRarity.Count > 0)
				{
					rarityOrder.Add(rarity);
					cardCountPerRarity[rarity] = cardsForRarity;
				}
			}

			float winProbabilitySum = 0;
			List<KeyValuePair<CardProperties.CardRarity, float>> winProbabilityPrefixSums = new List<KeyValuePair<CardProperties.CardRarity, float>>();

			foreach (CardProperties.CardRarity rarity in rarityOrder)
			{
				// Don't add the rarity to the probability if it won't appear
				if (Chances[rarity] <= 0)
					continue;

				winProbabilitySum += Chances[rarity];
				winProbabilityPrefixSums.Add(new KeyValuePair<CardProperties.CardRarity, float>(rarity, winProbabilitySum));
			}

			if (winProbabilitySum <= 0)
			{
				Debug.LogErrorFormat("Sum of card rarity win probabilities is {0}. Raw probabilities are: {1}", winProbabilitySum, Chances.ToFormattedString());
			}

			// List of cards to return
			List<CardProperties> result = new List<CardProperties>();

			// Weighted draw, made once for all count cards. Example: weights 70 and 30 give prefix
			// sums 70 and 100, and a roll of 75 picks the second rarity.
			float choice = UnityEngine.Random.Range(0, winProbabilitySum);

			// If no sum qualifies, Find returns a default pair whose key is the enum's default
			// value.
			CardProperties.CardRarity rarityChoice = winProbabilityPrefixSums.Find(kvp => kvp.Value >= choice).Key;

			// The loop stops when no card remains down to Common, so fewer than count cards can
			// come back.
			for (int i = 0; i < count; i++)
			{
				if (!cardCountPerRarity.ContainsKey(rarityChoice) || cardCountPerRarity[rarityChoice].Count <= 0)
					break;

				CardProperties card = cardCountPerRarity[rarityChoice].PickRandom();

				// Remove to avoid adding duplicates
				cardCountPerRarity[rarityChoice].Remove(card);

				result.Add(card);

				// If there are no more cards of this rarity, jump to the next one. If it's common, stop
				while ((!cardCountPerRarity.ContainsKey(rarityChoice) || cardCountPerRarity[rarityChoice].Count <= 0) && rarityChoice > CardProperties.CardRarity.Common)
				{
					rarityOrder.Remove(rarityChoice);
					rarityChoice = rarityChoice - 1;
				}
			}

			return result;
		}

		public int GetRandomCoinsReward()
		{
			// The int Range excludes the upper bound, hence +1. Example: min 10, max 20 gives 10
			// through 20.
			return UnityEngine.Random.Range(MinimumCoinReward, MaximumCoinReward + 1);
		}
	}
}
