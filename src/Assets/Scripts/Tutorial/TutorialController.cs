using System.Collections.Generic;
using MELROREN.Controller;

namespace MELROREN.Tutorial
{
    /// <summary>
    /// Keeps which tutorials the player has finished (by name: the tutorial's class name), the one that is running, and the
    /// tutorial rewards and badges already given. The tutorials report to it when they start and end.
    /// </summary>
    public class TutorialController : IController
    {
        private const string FinishedTutorialsKey = "FinishedTutorials";
        private const string TutorialCardPack2GivenKey = "TutorialCardPack2Given";
        private const string StoreBadgeShownKey = "StoreBadgeShown";
        private const string CardCollectionBadgeShownKey = "CardCollectionBadgeShown";

        private List<string> _finishedTutorials;

        public TutorialController(Dictionary<string, object> storage)
        {
            Deserialize(storage);
            AbilitiesTutorial = new AbilitiesTutorial(this);
        }

        /// <summary>Explains the traits of the opponent's cards within the tutorial that is running.</summary>
        public AbilitiesTutorial AbilitiesTutorial { get; private set; }

        /// <summary>The name of the tutorial that is running, or null.</summary>
        public string CurrentTutorial { get; private set; }

        public bool IsTutorialCardPack2Given { get; set; }

        public bool StoreBadgeShown { get; private set; }

        public bool CardCollectionBadgeShown { get; private set; }

        /// <summary>Whether a new player still has the welcome tutorial's battle to play.</summary>
        public bool ShouldStartBattleTutorial()
        {
            return !HasFinishedTutorial(typeof(BattleTutorial_03).Name);
        }

        public bool HasFinishedTutorial(string tutorialName)
        {
            return _finishedTutorials.Contains(tutorialName);
        }

        public void StartTutorial(string tutorialName)
        {
            CurrentTutorial = tutorialName;
        }

        public void EndCurrentTutorial(bool markAsFinished)
        {
            if (markAsFinished)
            {
                MarkCurrentTutorialAsFinished();
            }
            CurrentTutorial = null;
        }

        public void MarkCurrentTutorialAsFinished()
        {
            if (CurrentTutorial != null && !_finishedTutorials.Contains(CurrentTutorial))
            {
                _finishedTutorials.Add(CurrentTutorial);
            }
        }

        /// <summary>
        /// The tutorials of the campaign screen, once the tutorial card pack has been won: the card packs, then the pack
        /// discounts. Says whether one runs.
        /// </summary>
        public bool StartCampaignTutorials()
        {
            if (!IsTutorialCardPack2Given)
            {
                return false;
            }
            if (!HasFinishedTutorial(typeof(CardPacksTutorial).Name))
            {
                return StartIfNotFinished(new CardPacksTutorial(this));
            }
            return StartIfNotFinished(new CardPackDiscountTutorial(this));
        }

        /// <summary>
        /// The tutorial of a new battleground, when the map shows a territory after the first.
        /// </summary>
        public void StartTerritoryTutorial(int territoryIndex)
        {
            if (territoryIndex > 0)
            {
                StartIfNotFinished(new BattlegroundTutorial(this));
            }
        }

        /// <summary>
        /// Starts the tutorial unless one is running or the player has finished it. Says whether it runs.
        /// </summary>
        private bool StartIfNotFinished(TutorialBase tutorial)
        {
            if (CurrentTutorial != null || HasFinishedTutorial(tutorial.GetType().Name))
            {
                return false;
            }
            tutorial.StartTutorial();
            return CurrentTutorial != null;
        }

        public void SetStoreBadgeShown()
        {
            StoreBadgeShown = true;
        }

        public void SetCardCollectionBadgeShown()
        {
            CardCollectionBadgeShown = true;
        }

        public void Delete() { }

        private void Deserialize(Dictionary<string, object> storage)
        {
            _finishedTutorials = StorageHelpers.SubList<string>.DeserializeOrCreateList(storage, FinishedTutorialsKey);
            IsTutorialCardPack2Given = StorageHelpers.DictionaryField.Get(storage, false, TutorialCardPack2GivenKey);
            StoreBadgeShown = StorageHelpers.DictionaryField.Get(storage, false, StoreBadgeShownKey);
            CardCollectionBadgeShown = StorageHelpers.DictionaryField.Get(storage, false, CardCollectionBadgeShownKey);
        }

        public Dictionary<string, object> Serialize()
        {
            var storage = new Dictionary<string, object>();
            StorageHelpers.DictionaryField.Set(storage, FinishedTutorialsKey, StorageHelpers.SubList<string>.ToStorage(_finishedTutorials));
            StorageHelpers.DictionaryField.Set(storage, TutorialCardPack2GivenKey, IsTutorialCardPack2Given);
            StorageHelpers.DictionaryField.Set(storage, StoreBadgeShownKey, StoreBadgeShown);
            StorageHelpers.DictionaryField.Set(storage, CardCollectionBadgeShownKey, CardCollectionBadgeShown);
            return storage;
        }
    }
}
