/*
 * On each timed update, refreshes pack discounts only after the discount controller is
 * initialized, then updates free timed-pack availability.
 */
using MELROREN.Controller;
using MELROREN.Utilities;

namespace MELROREN.CardPacks
{
	public class CardPackTimedHandler : TimedUpdate
	{
		protected override void OnTimedUpdate()
		{
			if( RootController.Instance.CardPackDiscountController.Initialized )
				RootController.Instance.CardPackDiscountController.UpdateTimedDiscounts();

			RootController.Instance.CardPackController.UpdateFreeTimedPackAvailability();
		}
	}
}
