/*
 * Shows one card used in an endurance run. SetCard stores the card and sets its head sprite and
 * rarity frame. After that, the Used and Revive triggers drive the animator, and the revive
 * particles play when asked.
 */
using MELROREN.Controller;
using MELROREN.Model;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
	public class EnduranceVictoryUsedCardPresenter : MonoBehaviour
	{
		/// <summary>
		/// These strings must match trigger parameters on the animator controller.
		/// </summary>
		private const string ReviveTrigger = "Revive";
		private const string UsedTrigger = "Used";

		[SerializeField]
		private Animator animator;
		[SerializeField]
		private ParticleSystem reviveParticles;
		[SerializeField]
		private CardFrameImages cardRarityImages;
		[SerializeField]
		private Image frontFrame;
		[SerializeField]
		private Image frontImage;

		public PlayerCard Card { get; private set; }

		public void SetCard(PlayerCard card)
		{
			Card = card;
			frontImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(Card.Properties.SpriteIdentifier);
			frontFrame.sprite = cardRarityImages.GetFrameImage2D(Card.Rarity);
		}

		public void SetUsed()
		{
			animator.SetTrigger(UsedTrigger);
		}

		public void Revive()
		{
			animator.SetTrigger(ReviveTrigger);
		}

		public void PlayReviveParticles()
		{
			// Passing true also plays any child particle systems.
			reviveParticles.Play(true);
		}
	}
}
