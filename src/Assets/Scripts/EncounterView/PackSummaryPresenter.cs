/*
 * Shows a summary of pack effects. It creates one card entry per effect under a parent, reorders
 * the entries by rarity from highest to lowest, and keeps the continue button disabled for a fixed
 * delay. HideSummary deactivates the summary and destroys the entries, so the next ShowSummary
 * starts with an empty parent.
 */
using System.Collections;
using System.Collections.Generic;
using MELROREN.CardPacks;
using MELROREN.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class PackSummaryPresenter : MonoBehaviour
	{
		/// <summary>
		/// Seconds the continue button stays non-interactable.
		/// </summary>
		private const float EnableContinueDelay = 1.5f;

		[SerializeField]
		private GameObject cardSummaryCardPrefab;
		[SerializeField]
		private Transform cardSummaryParent;
		[SerializeField]
		private Button continueButton;

		public void ShowSummary(List<CardPackEffect> effects)
		{
			gameObject.SetActive(true);

			foreach (var effect in effects)
			{
				GameObject instance = Instantiate(cardSummaryCardPrefab);
				// SetParent keeps the world position, so the scale is reset to one afterwards.
				instance.transform.SetParent(cardSummaryParent);
				instance.transform.localScale = Vector3.one;

				var cardSummaryPresenter = instance.GetComponent<PackCardSummaryPresenter>();
				cardSummaryPresenter.SetData(effect);
			}

			SortChildren();

			StartCoroutine(EnableContinueButton(EnableContinueDelay));
		}

		/// <summary>
		/// A selection sort over sibling order: for each position i, it finds the highest rarity
		/// among children i to the end and moves that child to i. Because the test is a strict
		/// &gt;, ties keep their first-found order. Example with rarities 0,2,1: pass 0 moves the 2
		/// forward, giving 2,0,1; pass 1 moves the 1 forward, giving 2,1,0.
		/// </summary>
		private void SortChildren()
		{
			int highestRarity = -1;
			for (int i = 0; i < cardSummaryParent.childCount; ++i)
			{
				int highestChildIndex = i;
				for (int j = i; j < cardSummaryParent.childCount; ++j)
				{
					var child = cardSummaryParent.GetChild(j);
					var cardSummaryPresenter = child.GetComponent<PackCardSummaryPresenter>();
					int rarity = (int)cardSummaryPresenter.Rarity;
					if (rarity > highestRarity)
					{
						highestRarity = rarity;
						highestChildIndex = j;
					}
				}
				cardSummaryParent.GetChild(highestChildIndex).SetSiblingIndex(i);
				// Reset before each pass, so every pass finds its own maximum among rarities whose
				// int value is 0 or more.
				highestRarity = -1;
			}
		}

		public void HideSummary()
		{
			gameObject.SetActive(false);
			cardSummaryParent.transform.DestroyChildren();
		}

		/// <summary>
		/// This coroutine stops if the object is deactivated before the delay ends, and the button
		/// then stays non-interactable.
		/// </summary>
		private IEnumerator EnableContinueButton(float delay)
		{
			continueButton.interactable = false;
			yield return new WaitForSeconds(delay);
			continueButton.interactable = true;
		}
	}
}
