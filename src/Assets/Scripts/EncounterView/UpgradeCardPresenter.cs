/*
 * Shows a card at a given level for an upgrade. It sets the 3D card face and texture and the trait
 * icons, then writes the level and the attack and health for that level into the text fields. A
 * card-moved sound plays at once and again after the reveal time.
 */
using IXBERO.Localization;
using MELROREN.Audio;
using MELROREN.Battle;
using MELROREN.Controller;
using MELROREN.ExtensionMethods;
using MELROREN.Properties;
using TMPro;
using UnityEngine;

namespace MELROREN.UI
{
	public class UpgradeCardPresenter : MonoBehaviour
	{
		private const float RevealAnimationTime = 0.75f;

		[SerializeField]
		private Generic3DCardPresenter cardPresenter;
		[SerializeField]
		private TraitIconController traitIcons;
		[SerializeField]
		[Space(8)]
		private TextMeshProUGUI levelText;
		[SerializeField]
		private TextMeshProUGUI attackText;
		[SerializeField]
		private TextMeshProUGUI healthText;

		public void SetData(CardProperties properties, int level)
		{
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardMoved);
			
			cardPresenter.SetCard(properties, RootController.Instance.CardSpriteLoadingController.GetCardFullSprite(properties.SpriteIdentifier).texture);
			traitIcons.Initialize(properties, level, false, -1);
			TextLocalizer.SetOriginalText(levelText, Localization.Integer(level));
			// Attack and health are computed from the card's properties at the given level, not
			// taken from a player card.
			TextLocalizer.SetOriginalText(attackText, Localization.Integer(properties.GetAttackAtLevel(level)));
			TextLocalizer.SetOriginalText(healthText, Localization.Integer(properties.GetHealthAtLevel(level)));
			AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.CardMoved, RevealAnimationTime);
		}
	}
}
