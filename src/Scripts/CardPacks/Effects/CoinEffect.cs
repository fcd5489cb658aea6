/*
 * A reward that adds its Amount to the batch's coins. Its storage uses only the base type and
 * amount fields.
 */
using MELROREN.Model;

namespace MELROREN.CardPacks
{
	public class CoinEffect : CardPackEffect
	{
		public CoinEffect() { }

		public CoinEffect( int amount )
		{
			this.Amount = amount;
		}

		public override EffectTypes Type { get { return EffectTypes.Coins; } }

		public override void Apply( Player.ResourceBatch batch )
		{
			batch.Coins += this.Amount;
		}
	}
}
