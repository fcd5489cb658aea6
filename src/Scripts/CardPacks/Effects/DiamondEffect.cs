/*
 * A reward that adds its Amount to the batch's diamonds. Its storage uses only the base type and
 * amount fields.
 */
using MELROREN.Model;

namespace MELROREN.CardPacks
{
	public class DiamondEffect : CardPackEffect
	{
		public DiamondEffect() { }

		public DiamondEffect( int amount )
		{
			this.Amount = amount;
		}

		public override EffectTypes Type { get { return EffectTypes.Diamonds; } }

		public override void Apply( Player.ResourceBatch batch )
		{
			batch.Diamonds += this.Amount;
		}
	}
}
