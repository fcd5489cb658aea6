/*
 * Asset holding two inspector-set price colours: one for normal prices, one for insufficient
 * funds.
 */
using UnityEngine;

namespace MELROREN
{ 	
	[CreateAssetMenu(menuName = "ScriptableObjects/PriceColors")]
	public class PriceColors : ScriptableObject 
	{
		[SerializeField] public Color normalPriceColor;
		[SerializeField] public Color insufficientFundsPriceColor;
	}
}
