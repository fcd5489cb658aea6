/*
 * Summaries over a mixed reward list: it totals coin or diamond amounts, or picks out card pack
 * and card rewards.
 */
using System.Collections.Generic;
using MELROREN.ExtensionMethods;

namespace MELROREN.Model
{
	public static class RewardExtensionMethods
	{
		public static int TotalDiamondReward(this List<Reward> rewards)
		{
			// The predicate admits only DiamondReward items, so the as cast in the folder is never
			// null.
			return rewards.FoldIf(0, (x, sum) => sum + (x as DiamondReward).Amount, x => x is DiamondReward);
		}
		public static int TotalCoinReward(this List<Reward> rewards)
		{
			return rewards.FoldIf(0, (x, sum) => sum + (x as CoinReward).Amount, x => x is CoinReward);
		}
		public static List<CardPackReward> CardPackRewards(this List<Reward> rewards)
		{
			return rewards.MapIf(x => x as CardPackReward, x => x is CardPackReward);
		}
		public static List<CardReward> CardRewards(this List<Reward> rewards)
		{
			return rewards.MapIf(x => x as CardReward, x => x is CardReward);
		}
	}
}
