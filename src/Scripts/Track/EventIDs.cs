/*
 * Holds a fixed set of analytics event descriptions, each a category with an action and a label
 * that may carry composite format placeholders such as {0}. The constructor is private, so the
 * static fields are the only instances; EventBuilder copies one and fills its placeholders before
 * it is sent.
 */
namespace MELROREN.Track
{
    /// <summary>
    /// The analytics events: a category, and the formats of the action and the label.
    /// </summary>
    public sealed class EventIDs
    {
        /// <summary>
        /// A "{0}" label takes one argument, so FormatLabel(7) on Levelup gives the label "7";
        /// CardLevelup's "{0}_{1}" takes two, so ("fire", 3) gives "fire_3". With too few
        /// arguments, string.Format throws a FormatException.
        /// </summary>
        public static readonly EventIDs Levelup = new EventIDs("player", "levelup", "{0}");
        public static readonly EventIDs ArenaVictory = new EventIDs("arena", "victory", "{0}");
        public static readonly EventIDs ArenaDefeat = new EventIDs("arena", "defeat", "{0}");
        public static readonly EventIDs ArenaGiveUp = new EventIDs("arena", "give_up", "{0}");
        public static readonly EventIDs ArenaRestart = new EventIDs("arena", "restart", "{0}");
        public static readonly EventIDs CardLevelup = new EventIDs("card", "levelup", "{0}_{1}");

        /// <summary>
        /// These have no label argument, so the label defaults to an empty string and needs no
        /// formatting.
        /// </summary>
        public static readonly EventIDs CardpackOpenedFree = new EventIDs("cardpack", "opened_free");
        public static readonly EventIDs CardpackOpenedVictories = new EventIDs("cardpack", "opened_victories");
        public static readonly EventIDs CardpackSlot = new EventIDs("cardpack", "slot", "{0}");
        public static readonly EventIDs CardpackUpspeed = new EventIDs("cardpack", "upspeed", "{0}");
        /// <summary>
        /// Here the placeholder sits in the action, so the caller fills it with FormatAction on an
        /// EventBuilder; formatting only the label leaves the action as it is.
        /// </summary>
        public static readonly EventIDs PackUpspeed = new EventIDs("cardpack", "upspeed_{0}");

        public static readonly EventIDs CardPurchase = new EventIDs("shop", "card", "{0}");
        /// <summary>
        /// The action and the label share {0}, so when both are formatted with 12 the action
        /// becomes "card_12" and the label "12".
        /// </summary>
        public static readonly EventIDs CardPurchase2 = new EventIDs("shop", "card_{0}", "{0}");
        public static readonly EventIDs CardpackPurchase = new EventIDs("shop", "cardpack", "{0}");
        public static readonly EventIDs CoinsPurchase = new EventIDs("shop", "coins", "{0}");
        public static readonly EventIDs DiamondsIapPurchased = new EventIDs("shop", "diamonds_iap", "{0}");

        /// <summary>
        /// These actions carry two placeholders for FormatAction, so (3, 5) turns "won_{0}_{1}"
        /// into "won_3_5".
        /// </summary>
        public static readonly EventIDs EnduranceBattleWon = new EventIDs("endurance", "won_{0}_{1}");
        public static readonly EventIDs EnduranceBattleLost = new EventIDs("endurance", "lost_{0}_{1}");
        public static readonly EventIDs EnduranceRewardRerolled = new EventIDs("endurance", "reward_rerolled_{0}_{1}");

        /// <summary>
        /// Both the action and the label are only the placeholder, so the caller supplies the whole
        /// text of each.
        /// </summary>
        public static readonly EventIDs GameSparksEvent = new EventIDs("gamesparks", "{0}", "{0}");

        public static readonly EventIDs FeedCardRequested = new EventIDs("feed", "card_requested_{0}", "{0}");
        public static readonly EventIDs FeedCardDonated = new EventIDs("feed", "card_donated_{0}", "{0}");

        public static readonly EventIDs TournamentEntered = new EventIDs("tournament", "entered");
        public static readonly EventIDs TournamentBattleWon = new EventIDs("tournament", "won_league_{0}");
        public static readonly EventIDs TournamentBattleLost = new EventIDs("tournament", "lost_league_{0}");
        public static readonly EventIDs TournamentBattleCardPackReward = new EventIDs("tournament", "reward_cardpack", "{0}");
        public static readonly EventIDs TournamentBattleCardReward = new EventIDs("tournament", "reward_card", "{0}");
        public static readonly EventIDs TournamentBattleCoinReward = new EventIDs("tournament", "reward_coins");
        public static readonly EventIDs TournamentBattleDiamondReward = new EventIDs("tournament", "reward_diamonds");
        public static readonly EventIDs TournamentBattleUnknownReward = new EventIDs("tournament", "reward_unknown");

        public static readonly EventIDs TutorialBattleStarted_03 = new EventIDs("tutorial", "battle_03_started");
        public static readonly EventIDs TutorialBossBattleStart = new EventIDs("tutorial", "boss_battle_started");
        public static readonly EventIDs TutorialCardpackStart = new EventIDs("tutorial", "cardpack_started");
        public static readonly EventIDs TutorialCardpackSpeedup = new EventIDs("tutorial", "cardpack_speedup");
        public static readonly EventIDs TutorialNewBattlegroundStart = new EventIDs("tutorial", "new_battleground_started");

        /// <summary>
        /// The label defaults to empty for events without one.
        /// </summary>
        private EventIDs(string category, string action, string label = "")
        {
            Category = category;
            Action = action;
            Label = label;
        }

        public string Category { get; private set; }
        public string Action { get; private set; }
        public string Label { get; private set; }
    }
}
