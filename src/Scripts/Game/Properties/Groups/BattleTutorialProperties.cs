/*
 * Gathers the balance settings of one scripted tutorial battle. A numbered index forms its base
 * key, and the constructor derives from that key the keys of three sub-groups: one for each side's
 * cards and health, and one for the AI's timing.
 */
namespace MELROREN.Properties
{
    using System.Collections.Generic;

    /// <summary>A scripted tutorial battle: the groups <c>battleTutorial_{n}_player</c>, <c>_opponent</c> and <c>_ai</c>.</summary>
    [BalancePropertyClass("battleTutorial", false)]
    public class BattleTutorialProperties : BaseProperties
    {
        /// <summary>
        /// For index 3 the base key is "battleTutorial_3", so the sub-groups read
        /// "battleTutorial_3_player", "battleTutorial_3_opponent" and "battleTutorial_3_ai".
        /// </summary>
        public BattleTutorialProperties(int index) : base("battleTutorial_" + index)
        {
            // BaseKey is set by the base constructor, which has already run at this point, so each
            // suffix is appended to the full indexed key.
            PlayerProperties = new TutorialPlayerProperties(BaseKey + "_player");
            OpponentProperties = new TutorialPlayerProperties(BaseKey + "_opponent");
            AIProperties = new AIProperties(BaseKey + "_ai");
        }

        public TutorialPlayerProperties PlayerProperties { get; private set; }

        public TutorialPlayerProperties OpponentProperties { get; private set; }

        public AIProperties AIProperties { get; private set; }
    }

    [BalancePropertyClass("tutorialPlayer", false)]
    public class TutorialPlayerProperties : BaseProperties
    {
        private const string CardsKey = "cards";
        private const string CardsLevelsKey = "cardsLevels";
        private const string HealthKey = "health";

        public TutorialPlayerProperties(string baseKey) : base(baseKey)
        {
        }

        [BalanceProperty("cards")]
        public List<string> Cards
        {
            // A fresh empty list is the fallback on every read when the key is absent, so callers
            // never get null.
            get { return GetProperty(CardsKey, new List<string>()); }
        }

        [BalanceProperty("cardsLevels")]
        public List<int> CardsLevels
        {
            get { return GetProperty(CardsLevelsKey, new List<int>()); }
        }

        [BalanceProperty("health")]
        public float Health
        {
            get { return GetProperty(HealthKey, 0f); }
        }
    }
}
