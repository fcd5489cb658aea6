/*
 * Shows an uneven endurance tier's card-pack reward. Init runs the shared victory setup and greys
 * the pack image when the battle left no unused slot. It then sets the large sprite for the
 * controller's reward pack type. The pack root is shown with its animation root hidden until
 * AnimateRewards or a skip activates it.
 */
using MELROREN.CardPacks;
using MELROREN.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.EndOfBattle
{
	public class EnduranceVictoryScreenUnevenPresenter : EnduranceVictoryScreenBasePresenter
	{
		[SerializeField, Header("Card packs")] private Image cardPackImage;
		[SerializeField] private GameObject cardPackAnimationRoot;
		[SerializeField] private GameObject cardPackRoot;
		[SerializeField] private CardPackImages cardPackImages;
		[SerializeField] private Material grayscaleMaterial;
		[SerializeField] private Material normalMaterial;

		public void Init(EndOfBattlePresenter presenter, Battle.BattleResult result)
		{
			base.Init(presenter);

			cardPackImage.material = result.DidHaveUnusedSlot ? normalMaterial : grayscaleMaterial;
			SetCardPackReward(RootController.Instance.EnduranceController.UnevenPackTypeReward);
		}

		public void AnimateRewards()
		{
			cardPackAnimationRoot.SetActive(true);
		}

		public void OnSkipClicked()
		{
			animator.SetBool(SkipTrigger, true);
			AnimateRewards();
		}

		private void SetCardPackReward(CardPackType packType)
		{
			cardPackImage.sprite = cardPackImages.GetLargeSprite(packType);
			cardPackRoot.SetActive(true);
			cardPackAnimationRoot.SetActive(false);
		}
	}
}
