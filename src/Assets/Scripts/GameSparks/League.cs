/*
 * Builds a league's trophy threshold and reward list from GameSparks JSON, and writes it to or
 * restores it from a plain dictionary. The JSON path goes through the GSData constructor and
 * GSDataToRewards. The storage path uses Serialize and Deserialize with their own key names, which
 * also carry Index. The diamond, coin and pack values are computed from Rewards on each read, so
 * Rewards must be set first; the parameterless constructor leaves it null until Deserialize runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GameSparks.Core;
using MELROREN.Properties;
using MELROREN.Model;
using IXBERO.Storage;
using StorageHelpers;
using MELROREN.CardPacks;
using MELROREN.ExtensionMethods;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.GameSparks {
	public class League : IDictionaryStored {
		/// <summary>
		/// Keys read from the GameSparks JSON; the Key* constants below are the names used in local
		/// storage instead.
		/// </summary>
		private const string MinimumTrophiesJsonKey = "MinTrophies";
		private const string RewardsJsonKey = "Rewards";
		private const string DiamondsJsonKey = "Diamonds";
		private const string CoinsJsonKey = "Coins";
		private const string PackJsonKey = "Pack";
		private const string CardsJsonKey = "Cards";

		const string KeyIndex = "Index";
		const string KeyMinimumTrophies = "MinimumTrophies";
		const string KeyRewards = "Rewards";

		public League(GSData data) {
			if(data == null)
				throw new System.ArgumentException("Received 'null'.", "data");

			int? minimumTrophies = data.GetInt(MinimumTrophiesJsonKey);
			GSData rewardData = data.GetGSData("Rewards");

			if(!minimumTrophies.HasValue)
				Debug.LogErrorFormat("Can't find field '{0}' for type {1}.\nJSON:\n{2}", MinimumTrophiesJsonKey, typeof(League), data.JSON);

			if(rewardData == null)
				Debug.LogErrorFormat("Can't find field '{0}' for type {1}.\nJSON:\n{2}", "Rewards", typeof(League), data.JSON);

			// Missing fields are logged, not thrown: the league falls back to 0 trophies and an
			// empty reward list.
			MinimumTrophies = minimumTrophies.HasValue ? minimumTrophies.Value : 0;
			Rewards = rewardData != null ? GSDataToRewards(rewardData) : new List<Reward>();
		}

		public League()
		{
		}

		/// <summary>
		/// Not set from JSON; it stays 0 until SetIndex or Deserialize assigns it.
		/// </summary>
		public int Index { get; private set; }
		/// <summary>
		/// Trophies required to reach this league
		/// </summary>
		public int MinimumTrophies { get; private set; }
		/// <summary>
		/// What rewards will you receive for beating a battle at this league
		/// </summary>
		public List<Reward> Rewards { get; private set; }

		public int DiamondReward {
			get {
				// Sums Amount over diamond entries starting from 0, so diamond rewards of 5 and 3
				// give 8, and none gives 0.
				return Rewards.FoldIf(0, (Reward x, int sum) => sum + (x as DiamondReward).Amount, x => x is DiamondReward);
			}
		}

		public int CoinReward {
			get {
				return Rewards.FoldIf(0, (Reward x, int sum) => sum + (x as CoinReward).Amount, x => x is CoinReward);
			}
		}

		public List<CardPackReward> CardPackRewards {
			get {
				return Rewards.MapIf(x => x as CardPackReward, x => x is CardPackReward);
			}
		}

		internal static System.Collections.Generic.List<MELROREN.Model.Reward> GSDataToRewards(GSData rewardData)
		{
			var result = new List<Reward>();

			int? diamondsReward = rewardData.GetInt(DiamondsJsonKey);
			int? coinsReward = rewardData.GetInt(CoinsJsonKey);
			string packReward = rewardData.GetString(PackJsonKey);
			GSData cardsReward = rewardData.GetGSData(CardsJsonKey);

			// Diamonds
			if(diamondsReward.HasValue)
				result.Add(new DiamondReward(diamondsReward.Value));

			// Coins
			if(coinsReward.HasValue)
				result.Add(new CoinReward(coinsReward.Value));

			// Pack
			if(!string.IsNullOrEmpty(packReward))
			{
				CardPackType cardPack;
				// A pack name that doesn't parse as a CardPackType is dropped without logging.
				bool success = Parser.EnumParse(packReward, out cardPack);
				if(success)
					result.Add(new CardPackReward(cardPack, CardFoundSource.Tournament));
			}

			// Cards
			if(cardsReward != null)
			{
				// Each key under Cards is a card name and its value the count, so {"X": 2} yields
				// a CardReward of 2 for X if X is a known card name; other entries are skipped.
				foreach(KeyValuePair<string, object> kvp in cardsReward.BaseData)
				{
					List<string> allCardNames = CardProperties.AllCardNames;
					string cardName = kvp.Key;
					int? amount = cardsReward.GetInt(cardName);
					if(amount.HasValue && allCardNames.Contains(cardName))
						result.Add(new CardReward(cardName, CardFoundSource.Tournament, amount.Value));
				}
			}

			return result;
		}

		public void Deserialize(Dictionary<string, object> storage)
		{
			Index = DictionaryField.Get(storage, 0, KeyIndex);
			MinimumTrophies = DictionaryField.Get(storage, 0, KeyMinimumTrophies);
			Rewards = Model.Reward.DeserializeRewardsList(storage, "Rewards");
		}

		public Dictionary<string, object> Serialize()
		{
			var storage = new Dictionary<string, object>();

			DictionaryField.Set(storage, KeyIndex, Index);
			DictionaryField.Set(storage, KeyMinimumTrophies, MinimumTrophies);
			DictionaryField.Set(storage, KeyRewards, Model.Reward.SerializeRewardsList(Rewards));

			return storage;
		}

		public void SetIndex(int index)
		{
			Index = index;
		}
	}
}
