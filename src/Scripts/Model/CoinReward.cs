/*
 * Coin reward: holds a coin amount, credits it to the player reached through
 * RootController.Instance when applied, and reports RewardType Coins so Reward.FromStorage can
 * rebuild it.
 */
using MELROREN.Controller;

namespace MELROREN.Model
{
	public class CoinReward : Reward
	{
		/// <summary>
		/// Used by Reward.InstanceOfReward, after which Deserialize fills Amount.
		/// </summary>
		public CoinReward()
		{

		}

		public CoinReward(int amount)
		{
			Amount = amount;
		}

		public override MELROREN.Model.RewardType RewardType
		{
			get { return global::MELROREN.Model.RewardType.Coins; }
		}

		public override void Apply()
		{
			RootController.Instance.Player.AddCoins(Amount);
		}

		public override string ToString()
		{
			return string.Format("Coins ({0})", Amount);
		}
	}
}
