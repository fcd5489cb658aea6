/*
 * Diamond reward: holds a diamond amount, credits it to the player reached through
 * RootController.Instance when applied, and reports RewardType Diamonds for storage round trips.
 */
using MELROREN.Controller;

namespace MELROREN.Model
{
	public class DiamondReward : Reward
	{
		public DiamondReward()
		{

		}

		public DiamondReward(int amount)
		{
			Amount = amount;
		}

		public override MELROREN.Model.RewardType RewardType
		{
			get { return global::MELROREN.Model.RewardType.Diamonds; }
		}

		public override void Apply()
		{
			RootController.Instance.Player.AddDiamonds(Amount);
		}

		public override string ToString()
		{
			return string.Format("Diamonds ({0})", Amount);
		}
	}
}
