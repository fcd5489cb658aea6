using UnityEngine;

namespace MELROREN.UI
{
	/// <summary>
	/// Holds by which stat the card collection is sorted.
	/// </summary>
	public class CardSortOrderController : MonoBehaviour
	{
		[SerializeField]
		SortCriterium currentSortOrder;

		public SortCriterium CurrentSortOrder
		{
			get { return currentSortOrder; }
		}
	}
}
