/*
 * Shows the regular victory screen from a battle result. It shows the coins and victory points
 * from the checkpoint (0 when there is none), either a card pack image with a grayscale state or a
 * card frame and head for a custom reward, and the optional goody amount. Every Init sets all
 * three animator flags, for battleground unlock, goodies and skip, so a reused screen starts from
 * a known animation state. Continue hands control back to the end-of-battle presenter to leave the
 * scene.
 */
using MELROREN.Audio;
using MELROREN.Battle;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.Track;
using MELROREN.UI;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IXBERO.AlertSystem;

namespace MELROREN.EndOfBattle {
    public class VictoryScreenPresenter : MonoBehaviour {
        private static readonly int ReceivedGoodiesHash = Animator.StringToHash("ReceivedGoodies");
        private static readonly int UnlockedBattlegroundHash = Animator.StringToHash("DidUnlockNewBattleground");
        private static readonly int SkipAnimationHash = Animator.StringToHash("SkipAnimation");

        [SerializeField]
        private TextMeshProUGUI coinAmount;
        [SerializeField]
        private TextMeshProUGUI victoryPointsAmount;
        [SerializeField]
        private Image cardPackImage;
        [SerializeField]
        private Button cardPackInfoButton;

        [SerializeField, Space(8)]
        private Image cardFrameImage;
        [SerializeField]
        private Image cardFrontImage;
        [SerializeField]
        private CardPackImages cardPackImages;
        [SerializeField]
        private CardFrameImages cardRarityImages;

        [SerializeField, Space(8)]
        private Animator animator;

        [SerializeField, Header("Goodies")]
        private GameObject goodiesRoot;
        [SerializeField]
        private TextMeshProUGUI goodiesAmount;

        private EndOfBattlePresenter _endOfBattlePresenter;
        private GrayscaleShader _cardPackShader;

        public void Awake() {
            InitShader();
        }

        private void InitShader() {
            // Copies the material so grayscale changes affect only this image, not every user of
            // the shared material.
            cardPackImage.material = new Material(cardPackImage.material);
            _cardPackShader = new GrayscaleShader(cardPackImage.material);
        }

        public void Init(EndOfBattlePresenter presenter, BattleResult result) {
            // Awake does not run while the object is inactive, and Init activates it only further
            // down, so the shader is created here if it is missing.
            if (_cardPackShader == null) {
                InitShader();
            }

            _endOfBattlePresenter = presenter;

            int shownCoinReward = 0;
            if (result.Checkpoint != null) {
                shownCoinReward = result.Checkpoint.Properties.CoinRewardAmount;
            }
            coinAmount.SetOriginalText(Localization.Format(Localization.Key("plus"), Localization.Integer(shownCoinReward)), localizeOnSetter: true);

            int shownVictoryPoints = 0;
            if (result.Checkpoint != null) {
                shownVictoryPoints = result.Checkpoint.Properties.VictoryPoints;
            }
            victoryPointsAmount.SetOriginalText(Localization.Format(Localization.Key("plus"), Localization.Integer(shownVictoryPoints)), localizeOnSetter: true);

            // Any reward type other than Custom counts as a pack; the pack image and the card
            // frame are never shown together.
            bool isPack = result.RewardType != CardPackType.Custom;
            cardPackImage.gameObject.SetActive(isPack);
            cardFrameImage.gameObject.SetActive(!isPack);

            // Update images
            if (isPack) {
                cardPackImage.sprite = cardPackImages.GetLargeSprite(result.RewardType);
                // Progress is 1 when the player had an unused slot, and 0 otherwise.
                _cardPackShader.SetProgress(result.DidHaveUnusedSlot ? 1 : 0);
            }
            else {
                // A custom reward reads the checkpoint's first-victory card, so this branch
                // requires a checkpoint.
                CardProperties cp = new CardProperties(result.Checkpoint.Properties.FirstVictoryRewardCard);
                cardFrameImage.sprite = cardRarityImages.GetFrameImage2D(cp.Rarity);
                cardFrontImage.sprite = RootController.Instance.CardSpriteLoadingController.GetCardHeadSprite(cp.SpriteIdentifier);
            }

            gameObject.SetActive(true);


            CheckpointData cd = result.Checkpoint;
            // The flag is true only on the first win of a boss checkpoint (TimesWon 1); a second
            // win leaves it false.
            bool unlockedBattleground = cd != null && cd.IsBossCheckpoint() && cd.TimesWon == 1;
            bool receivedGoodies = result.GoodyCoins > 0;
            animator.SetBool(UnlockedBattlegroundHash, unlockedBattleground);
            animator.SetBool(ReceivedGoodiesHash, receivedGoodies);
            // Reset on each Init so that a skip from an earlier showing does not carry over.
            animator.SetBool(SkipAnimationHash, false);

            // The goody text is set only when goody coins exist; otherwise the old text stays, but
            // the flag is false.
            if (receivedGoodies) {
                goodiesAmount.SetOriginalText(Localization.Format(Localization.Key("plus"), Localization.Integer(result.GoodyCoins)), localizeOnSetter: true);
            }


            AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Victory);
        }

        public void OnSkipClicked() {
            animator.SetBool(SkipAnimationHash, true);
        }

        public void OnCardPackInfoButtonClicked() {
            Debug.Log("Clicketyclick", this);
        }

        public void OnContinueButtonClicked() {
            _endOfBattlePresenter.LeaveBattleScene();
        }
    }
}
