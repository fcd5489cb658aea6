/*
 * Sets up the screen before a checkpoint battle and starts that battle. SetData must run first. It
 * stores the checkpoint and opponent, looks up the territory's signature card, and then fills the
 * titles, the opponent's sorted cards, the rewards, the background and the navigation buttons.
 * StartBattle and OnRewardedCardClicked later read the stored checkpoint and opponent. Previous
 * and next clicks are only raised as events for other code to handle.
 */
using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using IXBERO.Localization;
using MELROREN.Audio;
using MELROREN.Controller;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.SceneLoading;
using MELROREN.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Local = IXBERO.Localization.Localization;

namespace MELROREN.UI
{
    /// <summary>
    /// Allows the player to start a checkpoint battle.
    /// </summary>
    public class CheckpointAlert : Alert
    {
        [SerializeField] private TextMeshProUGUI territoryTitle = null;
        [SerializeField] private TextMeshProUGUI checkpointTitle = null;
        [SerializeField] private TextMeshProUGUI coinsAmount = null;
        [SerializeField] private TextMeshProUGUI victoryPointsAmount = null;

        [SerializeField] private SimpleCardPresenter cardPrefab = null;
        [SerializeField] private Transform cardsParent = null;

        [SerializeField] private GameObject goodyRoot = null;

        [SerializeField] private Button previousButton = null;
        [SerializeField] private Button nextButton = null;

        [SerializeField] private GameObject regularReward = null;
        [SerializeField] private TextMeshProUGUI regularRewardAmount = null;

        [SerializeField] private GameObject bossReward = null;
        [SerializeField] private TextMeshProUGUI bossRewardAmout = null;

        [SerializeField] private GameObject bossReplayReward = null;
        [SerializeField] private TextMeshProUGUI bossReplayRewardAmount = null;

        [SerializeField] private Image backgroundImage = null;
        [SerializeField] private Sprite regularBackgroundSprite = null;
        [SerializeField] private Sprite bossBackgroundSprite = null;

        private BattlePlayer _opponent = null;
        private CheckpointData _checkpointData;
        /// <summary>
        /// Name of the territory's signature card, used both to sort that card first and to flag
        /// its presenter.
        /// </summary>
        private string _signatureCard;

        /// <summary>
        /// Reused across SetData calls: extra presenters are destroyed and missing ones are
        /// created.
        /// </summary>
        private readonly List<SimpleCardPresenter> _cardPresenters = new List<SimpleCardPresenter>();

        #region Events
        public event Action PreviousClickedEvent;
        public void FirePreviousClickedEvent()
        {
            EventTools.Fire(PreviousClickedEvent);
        }

        public event Action NextClickedEvent;
        public void FireNextClickedEvent()
        {
            EventTools.Fire(NextClickedEvent);
        }
        #endregion

        public void SetData(CheckpointData data, BattlePlayer opponent, Local.RawString territoryName)
        {
            _checkpointData = data;
            _signatureCard = new CampaignProperties().GetSignatureCardInTerritory(_checkpointData.TerritoryIndex);

            _opponent = opponent;

            // CheckpointIndex is zero-based, so index 0 is shown as arena 1.
            checkpointTitle.SetOriginalText(Local.Format(Local.Key("arena_n"), Local.Integer(data.CheckpointIndex + 1)));
            territoryTitle.SetOriginalText(territoryName);

            // Must come after _signatureCard is set, because sorting and flagging read it.
            SetOpponentCards(opponent);

            SetRewards(data);

            SetBackground(data);

            SetButtonsAndLabels(data.TerritoryIndex);
        }

        #region Click Handlers
        public void OnBattleClicked()
        {
            AudioPlayer.PlayIfAvailable(AudioPlayer.Clip.ClickedBattleButton);

            StartBattle();
        }
        #endregion

        /// <summary>
        /// Starts the battle
        /// </summary>
        public void StartBattle()
        {
            // A fresh battle player is built from the current player each time a battle starts.
            BattlePlayer player = BattlePlayer.CreatePlayerBattlePlayer(RootController.Instance.Player);
            BattleSceneData data = new BattleSceneData(player, _opponent, _checkpointData);

            // The scene name must match the battle scene, and data carries both sides plus the
            // checkpoint.
            RegularLoader.LoadScene("BattleView", data);
        }

        #region OnClick Handlers
        public void OnRewardedCardClicked()
        {
            CardProperties card = new CardProperties(_checkpointData.Properties.FirstVictoryRewardCard);
            // The level shown is the level of the player's own copy of the reward card, looked up
            // by its base key.
            int level = RootController.Instance.Player.GetCardByName(card.BaseKey).Level;

            // Init runs in the callback handed to Show, so it receives the shown alert instance.
            AlertController.Instance.Show<CardInfoAlert>(
                (CardInfoAlert alert) =>
                {
                    alert.Init(card, level);
                });
        }
        #endregion


        #region Setup Battle Screen
        private void SetOpponentCards(BattlePlayer opponent)
        {
            // Make a copy so we don't change the BattlePlayer's stack
            var stack = new List<PlayerCard>(opponent.Stack);
            // Sorts the copy with SortOpponentCards, so the signature card comes first.
            stack.Sort(SortOpponentCards);

            // Remove unused card presenters
            for (int i = _cardPresenters.Count-1; i >= stack.Count; --i)
            {
                Destroy(_cardPresenters[i].gameObject);
                _cardPresenters.RemoveAt(i);
            }

            for (int i = 0; i < stack.Count; ++i)
            {
                // Create new card presenter if needed
                if (i >= _cardPresenters.Count)
                {
                    var presenter = Instantiate(cardPrefab);
                    presenter.transform.SetParent(cardsParent, false);

                    _cardPresenters.Add(presenter);
                }

                PlayerCard card = stack[i];

                // The second argument is true only for the signature card.
                _cardPresenters[i].SetCard(card, card.Name == _signatureCard);
            }
        }

        private int SortOpponentCards(PlayerCard lhs, PlayerCard rhs)
        {
            int result;

            // Show signature card first
            result = (lhs.Name == _signatureCard ? -1 : 0) + (rhs.Name == _signatureCard ? 1 : 0);

            // Sort by level
            if (result == 0)
            {
                // Negating gives descending order, so a level 5 card comes before a level 3 card.
                result = lhs.Level.CompareTo(rhs.Level) * -1;
            }

            // Sort by rarity
            if (result == 0)
            {
                // Descending by the rarity enum's numeric value.
                result = ((int)lhs.Rarity).CompareTo((int)rhs.Rarity) * -1;
            }

            // Finally by name for determinism
            if (result == 0)
            {
                // Ascending by name using string.CompareTo, which is culture-sensitive, to break
                // remaining ties.
                result = lhs.Name.CompareTo(rhs.Name);
            }

            return result;
        }

        private void SetRewards(CheckpointData data)
        {
            // Default coin reward; only an unbeaten boss with a first-victory reward replaces it
            // below.
            int coins = data.Properties.CoinRewardAmount;

            // Disable all reward containers
            regularReward.SetActive(false);
            bossReward.SetActive(false);
            bossReplayReward.SetActive(false);

            // Enable the right reward container
            if (data.IsBossCheckpoint())
            {
                // The first-victory card shows only when the boss has never been won and a reward
                // is configured; otherwise the replay container is used.
                if (data.TimesWon == 0 && data.Properties.HasFirstVictoryReward)
                {
                    bossReward.SetActive(true);

                    // Passing true includes inactive children in the search.
                    var presenter = bossReward.GetComponentInChildren<WorldmapCardPresenter>(true);
                    var title = bossReward.GetComponentInChildren<TextMeshProUGUI>(true);

                    var cardProperties = new CardProperties(data.Properties.FirstVictoryRewardCard);

                    presenter.SetCard(cardProperties);
                    title.SetOriginalText(CalrofenLocalizations.GetCardName(cardProperties));

                    // Replaces the regular coin amount with the first-victory amount.
                    coins = data.Properties.FirstVictoryRewardCoins;

                    bossRewardAmout.SetOriginalText(Local.Format(Local.Key("amount"), Local.Integer(1)));
                }
                else
                {
                    bossReplayReward.SetActive(true);

                    bossReplayRewardAmount.SetOriginalText(Local.Format(Local.Key("amount"), Local.Integer(1)));
                }
            }
            else
            {
                regularReward.SetActive(true);

                regularRewardAmount.SetOriginalText(Local.Format(Local.Key("amount"), Local.Integer(1)));
            }

            // Uses coins after the boss branch may have changed it.
            SetRewardCoins(coins, data.HasGoody);
            SetRewardVictoryPoints(data.Properties.VictoryPoints);
        }

        /// <summary>
        /// Sets the coin reward text to the given amount
        /// </summary>
        /// <param name="coins">The framed coins</param>
        /// <param name="hasGoody">If true show goody indicator. Otherwise hide it.</param>
        private void SetRewardCoins(int coins, bool hasGoody)
        {
            // The goody indicator follows data.HasGoody on every call.
            goodyRoot.SetActive(hasGoody);

            coinsAmount.SetOriginalText(Local.Format(Local.Key("plus"), Local.Integer(coins)));
        }

        /// <summary>
        /// Sets the victory point reward text to the given amount
        /// </summary>
        /// <param name="points">The framed victory points</param>
        private void SetRewardVictoryPoints(int points)
        {
            victoryPointsAmount.SetOriginalText(Local.Format(Local.Key("plus"), Local.Integer(points)));
        }

        private void SetBackground(CheckpointData data)
        {
            // Boss checkpoints get the boss sprite; every other checkpoint gets the regular one.
            backgroundImage.sprite = data.IsBossCheckpoint() ? bossBackgroundSprite : regularBackgroundSprite;
        }

        private void SetButtonsAndLabels(int currentIndex)
        {
            // Next is disabled on the highest unlocked territory and Previous on territory index
            // 0, so navigation stays within the unlocked range.
            nextButton.interactable = currentIndex != RootController.Instance.CampaignController.GetHighestUnlockedTerritory().Index;
            previousButton.interactable = currentIndex != 0;
        }
        #endregion
    }
}
