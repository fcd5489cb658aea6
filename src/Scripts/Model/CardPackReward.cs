/*
 * Grants one card pack of a stored type and source. The pack is built on first use and then
 * cached. Apply opens it through the pack controller, and ApplySilent applies it directly. Both
 * fields round-trip through a dictionary as integers.
 */
using System.Collections.Generic;
using MELROREN.CardPacks;
using MELROREN.Controller;

namespace MELROREN.Model
{
	public class CardPackReward : Reward
	{
		/// <summary>
		/// Leaves PackType and FoundIn at their enum defaults until Deserialize fills them.
		/// </summary>
		public CardPackReward()
		{
		}
		public CardPackReward(CardPackType type, CardFoundSource foundIn)
		{
			PackType = type;
			FoundIn = foundIn;

			Amount = 1;
		}

		#region Dictionary keys
		const string PackTypeKey = "PackType";
		const string FoundInKey = "FoundIn";
		#endregion
		public CardPackType PackType { get; private set; }
		public CardFoundSource FoundIn { get; private set; }

		public override MELROREN.Model.RewardType RewardType
		{
			get { return global::MELROREN.Model.RewardType.CardPack; }
		}

		CardPack _createdPack;
		/// <summary>
		/// Built on the first read and kept afterwards, so Apply and ApplySilent both act on the
		/// same pack instance.
		/// </summary>
		public CardPack CreatedPack { get { return _createdPack ?? (_createdPack = CreatePack()); } }

		public override void Apply()
		{
			RootController.Instance.CardPackController.OpenPackImmediately(CreatedPack);
		}

		public override void Deserialize(Dictionary<string, object> storage)
		{
			base.Deserialize(storage);
			// Both enums are stored as ints. A missing pack type falls back to 6 and a missing
			// source to 0.
			PackType = (CardPackType)StorageHelpers.DictionaryField.Get<int>(storage, 6, PackTypeKey);
			FoundIn = (CardFoundSource)StorageHelpers.DictionaryField.Get<int>(storage, 0, FoundInKey);
		}

		protected override void SerializeTo(Dictionary<string, object> storage)
		{
			base.SerializeTo(storage);
			StorageHelpers.DictionaryField.Set(storage, PackTypeKey, (int)PackType);
			StorageHelpers.DictionaryField.Set(storage, FoundInKey, (int)FoundIn);
		}

		public void ApplySilent()
		{
			// Bypasses OpenPackImmediately and applies the cached pack's contents straight away.
			CreatedPack.Apply();
		}

		public override string ToString()
		{
			return string.Format("{0} Pack", PackType);
		}

		CardPack CreatePack()
		{
			// The battleground index is derived from the pack type. The pack then draws from every
			// battleground up to that index.
			var battlegroundIndex = CardPack.DetermineFromBattleground(PackType, 2);

			return CardPackRootController.CreateCardPackFromAllBattlegroundsUpTill(PackType, battlegroundIndex, -1, FoundIn);
		}
	}
}
