/*
 * Runs the tournament victory screen, where the player picks one of several possible rewards. Init
 * fills the names and the trophy counter, plays the victory clip, builds one card presenter per
 * reward slot and hides all buttons. AnimEvent_ShowCards then lets the cards enter one after
 * another, and a skip made before that is passed on to them. Clicking a card applies and tracks
 * its reward, opens that card and sends the others out, and fills the stat panel by reward type.
 * After continueButtonDelay seconds it shows either battle and stop or only continue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MELROREN.Effects;
using MELROREN.Audio;
using MELROREN.Battle;
using MELROREN.Controller;
using MELROREN.GameSparks;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Track;
using MELROREN.UI;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELROREN.EndOfBattle {
    public class TournamentVictoryScreenPresenter : MonoBehaviour {
        private static readonly int SkipAnimationHash = Animator.StringToHash("SkipAnimation");

        [SerializeField]
        private TextMeshProUGUI playerName;
        [SerializeField]
        private TextMeshProUGUI opponentName;
        [SerializeField]
        private NumberChangeAnimator trophyTextAnimator;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private GameObject backgroundParticles;
        [SerializeField]
        private GameObject trophyParticles;

        [SerializeField, Space(8)]
        private CanvasGroupFader overlayFader;
        [SerializeField]
        private CanvasGroupFader cardStatsFader;
        [SerializeField]
        private TextMeshProUGUI cardAmount;
        [SerializeField]
        private TextMeshProUGUI cardTitle;
        [SerializeField]
        private TextMeshProUGUI cardSubTitle;
        [SerializeField]
        private PackViewProgressBarAnimator cardProgress;
        [SerializeField]
        private TextMeshProUGUI cardLevel;
        [SerializeField]
        private TextMeshProUGUI cardUpgradeToLevel;

        [SerializeField, Space(8)]
        private Transform[] cardParents;
        [SerializeField]
        private VictoryScreenCardPresenter cardPrefab;
        [SerializeField]
        private Transform openTarget;
        /// <summary>
        /// Seconds between card entrances; card i starts after i times this value.
        /// </summary>
        [SerializeField]
        private float delayBetweenCards;

        [SerializeField, Space(8)]
        private GameObject battleButtonRoot;
        [SerializeField]
        private GameObject continueButtonRoot;
        [SerializeField]
        private GameObject stopButtonRoot;
        /// <summary>
        /// Seconds after a card is chosen before any button appears.
        /// </summary>
        [SerializeField]
        private float continueButtonDelay;

        private VictoryScreenCardPresenter[] _cardPresenters;
        private EndOfBattlePresenter _endOfBattlePresenter;
        private BattleResult _result;
        /// <summary>
        /// Guards AnimEvent_ShowCards so the cards enter only once per Init, even if the event
        /// fires again.
        /// </summary>
        private bool _showingCards;
        /// <summary>
        /// Set by OnSkipClicked and handed to each card as it enters; Init does not clear it.
        /// </summary>
        private bool _fastforwarded;

        public void Init(EndOfBattlePresenter presenter, BattleResult result) {
            _endOfBattlePresenter = presenter;
            _result = result;

            // Same trophy animation as on defeat, e.g. 100 before and 130 after counts up from 100
            // by 30.
            trophyTextAnimator.SetNumberChange((float) result.TrophiesAfter - result.TrophiesBefore, result.TrophiesBefore);

            playerName.text = result.OnlinePlayer.Name;
            opponentName.text = result.OnlineOpponent.Name;
            gameObject.SetActive(true);


            AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.Victory);


            // Cleared before the presenters are created, so the next ShowCards event starts the
            // entrances.
            _showingCards = false;
            InitializeCardPresenters(result);

            // All buttons stay hidden until a reward is picked; CoEnableContinueButton later
            // decides which ones appear.
            battleButtonRoot.SetActive(false);
            continueButtonRoot.SetActive(false);
            stopButtonRoot.SetActive(false);
        }

        public void OnSkipClicked() {
            // Recorded so that cards which have not entered yet receive fast mode when
            // AnimEvent_ShowCards runs.
            _fastforwarded = true;
            animator.SetBool(SkipAnimationHash, true);
        }

        public void OnContinueButtonClicked() {
            TournamentLoader.LoadScene("BattleView", OnlinePlayer.CreateFromPlayer(RootController.Instance.Player), RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament.League);
        }

        public void OnStopButtonClicked() {
            _endOfBattlePresenter.LeaveBattleScene();
        }

        /// <summary>
        /// Should be called as a first AnimationEvent of the VictoryScreen's animation.
        /// </summary>
        public void AnimEvent_ShowCards() {
            if (_showingCards) {
                return;
            }

            _showingCards = true;

            // For example, with three cards and delayBetweenCards 0.3, the cards start after 0,
            // 0.3 and 0.6 seconds.
            for (int i = 0, len = _cardPresenters.Length; i < len; ++i) {
                _cardPresenters[i].EnterAfterTime(i * delayBetweenCards, _fastforwarded);
            }
        }

        private void InitializeCardPresenters(BattleResult result) {
            var rewards = result.TournamentPossibleRewards;

            // A mismatch is only logged. The loop below uses the smaller count, so extra parents
            // stay empty and extra rewards get no card.
            if (cardParents.Length != rewards.Count) {
                Debug.LogErrorFormat("The number of victory screen card presenters ({0}) is not equal to the number of rewards ({1}).", cardParents.Length, rewards.Count);
            }

            int min = Mathf.Min(cardParents.Length, rewards.Count);
            _cardPresenters = new VictoryScreenCardPresenter[min];
            for (int i = 0; i < min; ++i) {
                // Passing false to SetParent makes the prefab keep its local layout under the slot
                // instead of its world position.
                var cardPresenter = _cardPresenters[i] = Object.Instantiate(cardPrefab);
                cardPresenter.transform.SetParent(cardParents[i], false);
                // Each card gets its own reward, the shared click handler and the common open
                // target.
                cardPresenter.SetData(result.TournamentPossibleRewards[i], OnCardClicked, openTarget);
            }
        }

        /// <summary>
        /// The reward is applied and tracked before any visual change. A null reward is only
        /// logged, and because the match below also needs a non-null reward, every card then exits,
        /// including the clicked one, with no stats or buttons.
        /// </summary>
        private void OnCardClicked(VictoryScreenCardPresenter cardPresenter) {
            var reward = cardPresenter.Reward;
            if (reward != null) {
                reward.Apply();
                TrackChosenReward(reward);
            }
            else {
                Debug.LogError("Can't give a null reward to the player.");
            }

            // Select chosen card
            for (int i = 0, len = _cardPresenters.Length; i < len; ++i) {
                var cp = _cardPresenters[i];
                var cpReward = cp.Reward;

                if (cp == cardPresenter && cpReward != null) {
                    cp.Open();
                    overlayFader.FadeIn();
                    cardStatsFader.FadeIn();

                    // Only card and coin rewards have a stat layout. Other types, such as card
                    // packs or diamonds, log an error and leave the panel text unchanged.
                    if (cpReward.RewardType == RewardType.Card) {
                        var cardReward = (CardReward) cpReward;
                        UpdateStats(cardReward);
                    }
                    else if (cpReward.RewardType == RewardType.Coins) {
                        var coinReward = (CoinReward) cpReward;
                        UpdateStats(coinReward);
                    }
                    else {
                        Debug.LogErrorFormat("Trying to show stats for unknown reward type '{0}'.", cpReward.RewardType);
                    }

                    // Only the single card matching the click reaches this line, so one delayed
                    // button reveal starts per successful pick.
                    StartCoroutine(CoEnableContinueButton(continueButtonDelay));

                    // Disable particles
                    backgroundParticles.SetActive(false);
                    trophyParticles.SetActive(false);
                }
                else {
                    cp.Exit();
                }
            }
        }

        /// <summary>
        /// Maps each reward type to its own tracking event, and each as-cast matches the type in
        /// its case label. Cards use rarity as the label and amount as the value, and packs use the
        /// pack type with value 1. Unknown types log a warning and still send a generic event with
        /// value 1, so the choice is recorded.
        /// </summary>
        private void TrackChosenReward(Reward reward) {
            EventBuilder eventBuilder = null;

            switch (reward.RewardType) {
                case RewardType.CardPack:
                    eventBuilder = new EventBuilder(EventIDs.TournamentBattleCardPackReward)
                        .FormatLabel((reward as CardPackReward).PackType)
                        .WithValue(1);
                    break;
                case RewardType.Card:
                    eventBuilder = new EventBuilder(EventIDs.TournamentBattleCardReward)
                        .FormatLabel((reward as CardReward).Card.Rarity)
                        .WithValue((reward as CardReward).Amount);
                    break;
                case RewardType.Coins:
                    eventBuilder = new EventBuilder(EventIDs.TournamentBattleCoinReward)
                        .WithValue((reward as CoinReward).Amount);
                    break;
                case RewardType.Diamonds:
                    eventBuilder = new EventBuilder(EventIDs.TournamentBattleDiamondReward)
                        .WithValue((reward as DiamondReward).Amount);
                    break;
                default:
                    Debug.LogWarningFormat("Trying to track an unknown reward type '{0}'.", reward.RewardType);
                    eventBuilder = new EventBuilder(EventIDs.TournamentBattleUnknownReward).WithValue(1);
                    break;
            }

            Tracking.Instance.TrackEvent(eventBuilder);
        }

        /// <summary>
        /// The title shows the amount times the card name and the subtitle shows the rarity in its
        /// colour. The level line comes from the player's copy of the card, looked up by the
        /// reward's name, and that copy must exist.
        /// </summary>
        private void UpdateStats(CardReward cardReward) {
            var cp = cardReward.Card;

            cardTitle.SetOriginalText(Localization.Format(Localization.Key("number_of_times_some_item"),
                                                         Localization.Integer(cardReward.Amount),
                                                         CalrofenLocalizations.GetCardName(cp)), localizeOnSetter: true);
            cardSubTitle.SetOriginalText(Localization.Colored(GlobalUIColors.GetRarityColor(cp.Rarity), CalrofenLocalizations.GetRarity(cp.Rarity)), localizeOnSetter: true);

            var playerCard = RootController.Instance.Player.GetCardByName(cardReward.Name);
            cardLevel.SetOriginalText(Localization.Format("{0} {1}", Localization.Key("level"), Localization.Integer(playerCard.Level)), localizeOnSetter: true);

            // The upgrade hint shows only when the card can level up, and it names the level
            // reachable now.
            if (playerCard.CanLevelUp()) {
                cardUpgradeToLevel.SetOriginalText(Localization.Format(Localization.Key("upgrade_to_level_x"),
                    Localization.Integer(playerCard.CanLevelUpTo())), localizeOnSetter: true);
                cardUpgradeToLevel.gameObject.SetActive(true);
            }
            else {
                cardUpgradeToLevel.gameObject.SetActive(false);
            }

            cardProgress.gameObject.SetActive(true);
            // Progress already includes the reward, so the amount is subtracted for the start
            // value, clamped at 0; e.g. progress 12 with amount 5 animates from 7 to 12.
            int beforeProgress = (int) playerCard.Progress - cardReward.Amount;
            beforeProgress = beforeProgress < 0 ? 0 : beforeProgress;
            int newProgress = (int) playerCard.Progress;
            // At max level there is no next threshold, so the total is the start value but at
            // least 1, e.g. start 7 gives total 7 and start 0 gives 1.
            int totalProgress = playerCard.ReachedMaxLevel ?
                // Looks weird if there is no progress at all
                Mathf.Max(1, beforeProgress) :
                playerCard.RequiredProgressForNextLevel;
            cardProgress.SetProgress(beforeProgress, newProgress, totalProgress, !playerCard.ReachedMaxLevel);

            cardProgress.gameObject.SetActive(true);
        }

        /// <summary>
        /// Coins have no progress bar; the title shows the coin label and the subtitle shows plus
        /// the amount.
        /// </summary>
        private void UpdateStats(CoinReward coinReward) {
            cardProgress.gameObject.SetActive(false);

            cardTitle.SetOriginalText(Localization.Key("Coins"), localizeOnSetter: true);
            cardSubTitle.SetOriginalText(Localization.Format(Localization.Key("plus"), Localization.Integer(coinReward.Amount)), localizeOnSetter: true);
        }

        /// <summary>
        /// Waits, then reads the tournament afresh. Battle and stop show only if the tournament
        /// exists, is entered, has not expired, and its league is not above the previous one; e.g.
        /// previous 2 and now 3 shows only continue.
        /// </summary>
        private IEnumerator CoEnableContinueButton(float afterSeconds) {
            yield return new WaitForSeconds(afterSeconds);

            var tournament = RootController.Instance.GameSparksControllerGame.TournamentController.CurrentTournament;
            bool canBattle = tournament != null
                && tournament.Entered
                && !tournament.Expired
                && !(tournament.League > _result.PreviousLeague);

            continueButtonRoot.SetActive(!canBattle);
            battleButtonRoot.SetActive(canBattle);
            stopButtonRoot.SetActive(canBattle);
        }
    }
}
