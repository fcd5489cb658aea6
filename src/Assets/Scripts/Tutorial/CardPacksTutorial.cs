/*
 * A step-by-step tutorial that walks the player through unlocking a card pack, speeding it up with
 * diamonds and opening it, then points at the store and the card collection. OnTutorialStarted
 * picks a slot with FindUsedCardPackSlotNumber, subscribes to scene, view and card pack events,
 * and moves forward through GoToNextStep, which adds one to the Step value and runs the matching
 * case in GoToStep. A step that waits on the player either registers a click callback or sets a
 * flag that an event handler clears before it advances. OnTutorialEnded unsubscribes before it
 * clears the references, because the unsubscribe calls still use them.
 */
using IXBERO.AlertSystem;
using IXBERO.Localization;
using IXBERO.UI;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.ExtensionMethods;
using MELROREN.SceneLoading;
using MELROREN.Track;
using MELROREN.UI;
using UnityEngine;

namespace MELROREN.Tutorial
{
    public class CardPacksTutorial : TutorialBase
    {
        /// <summary>
        /// Member order is the tutorial order: GoToNextStep adds one to the current value, so
        /// inserting or reordering members changes the flow. TutorialEntry has no case in GoToStep
        /// and is only the starting value.
        /// </summary>
        private enum Step
        {
            TutorialEntry,
            ShowCardPackInSlot,
            ExplainOpeningCardPacksTakesTime,
            WaitForPlayerToStartUnlocking,
            TellPlayerToSpeedUpCardPack,
            OpenCardPack,
            TellDiamandsCanBeBoughtInTheShop,
            TellPlayerToViewNewCards,
            TutorialExit,
        }

        private NavigationController _navigationController;
        private CampaignViewController _campaignView;
        private CardPackRootController _cardPackController;
        private Step _step;

        /// <summary>
        /// Index of the slot the tutorial highlights. A value of -1 means no occupied slots were
        /// found, and -2 means no pack is affordable to speed up.
        /// </summary>
        private int _usedCardPackSlot;

        /// <summary>
        /// Reflects only the most recently shown view. OnHiddenCampaignView uses it to tell the
        /// intended move to the card pack screen apart from any other navigation.
        /// </summary>
        private bool _cardPackViewIsOpening;
        /// <summary>
        /// Each flag is one-shot: its handler clears it before advancing, so a repeated event
        /// advances only once.
        /// </summary>
        private bool _nextStepWhenStartUnlocking;
        private bool _nextStepWhenStartOpening;
        private bool _nextStepWhenDoneOpening;
        /// <summary>
        /// Remembered so that OnAlertHidden can show the same text again after OnAlertShowing
        /// removed it.
        /// </summary>
        private Localization.RawString _textHiddenByAlert;

        public CardPacksTutorial(TutorialController controller) : base(controller)
        {
        }

        public override void OnTutorialStarted()
        {
            base.OnTutorialStarted();
            SetVariables();
            RegisterEventHandlers();
            // Negative values come from FindUsedCardPackSlotNumber. The handlers are already
            // registered at this point, so the early exit relies on the normal end path to remove
            // them.
            if (_usedCardPackSlot < 0)
            {
                if (_usedCardPackSlot == -1)
                {
                    Debug.LogWarning(GetType().Name + " was started when all card pack slots are empty. Force quitting this tutorial.");
                }
                else if (_usedCardPackSlot == -2)
                {
                    Debug.Log(GetType().Name + " was started, but all card pack promises are too expensive to speed up. Force quitting this tutorial.");
                }
                else
                {
                    Debug.LogWarning(GetType().Name + " was started, but something went wrong. Force quitting this tutorial.");
                }
                EndTutorial(false);
                return;
            }

            Tracking.Instance.TrackEvent(EventIDs.TutorialCardpackStart);
            // Moves from TutorialEntry to ShowCardPackInSlot.
            GoToNextStep();
        }

        public override void OnTutorialEnded()
        {
            UnregisterEventHandlers();
            UnsetVariables();
            base.OnTutorialEnded();
        }

        void SetVariables()
        {
            _step = Step.TutorialEntry;
            _cardPackController = RootController.Instance.CardPackController;
            _navigationController = UIBehaviourSingleton<NavigationController>.Instance;
            _campaignView = _navigationController.GetViewOfType<CampaignViewController>();
            // Reset to -1 before SetUsedCardPackSlot, so a found slot of zero or more counts as a
            // change. If the search returns -1, nothing changes.
            _usedCardPackSlot = -1;
            _cardPackViewIsOpening = false;
            _nextStepWhenStartUnlocking = false;
            _nextStepWhenStartOpening = false;
            _nextStepWhenDoneOpening = false;
            // Must run after _cardPackController is assigned. It runs without pointAtNewSlot, so
            // nothing is focused until the ShowCardPackInSlot step.
            SetUsedCardPackSlot(FindUsedCardPackSlotNumber());
        }

        void UnsetVariables()
        {
            _campaignView = null;
            _cardPackController = null;
            _navigationController = null;
        }

        void RegisterEventHandlers()
        {
            Loader.UnloadingSceneEvent += OnUnloadingScene;
            _campaignView.OnHiddenEvent += OnHiddenCampaignView;
            _campaignView.OnShowingEvent += OnShowingCampaignView;
            _navigationController.ViewShowingEvent += OnShowingView;
            _cardPackController.CardPackStartedUnlockingEvent += OnStartUnlockingCardPack;
        }

        void UnregisterEventHandlers()
        {
            // The speed-up and alert handlers are removed here as well, because the tutorial can
            // end in the middle of the steps that added them, for example on scene unload.
            UnregisterCardPackSpeedUpEvent();
            UnregisterUnlockAlertEvents();
            _cardPackController.CardPackStartedUnlockingEvent -= OnStartUnlockingCardPack;
            _navigationController.ViewShowingEvent -= OnShowingView;
            _campaignView.OnShowingEvent -= OnShowingCampaignView;
            _campaignView.OnHiddenEvent -= OnHiddenCampaignView;
            Loader.UnloadingSceneEvent -= OnUnloadingScene;
        }

        void GoToNextStep()
        {
            GoToStep(_step+1);
        }

        void GoToStep(Step nextStep)
        {
            _step = nextStep;
            switch (_step)
            {
                case Step.ShowCardPackInSlot:
                    EnableScreenClick();
                    // Only this step passes the extra display flags. Later steps pass
                    // autoHideInkDrops by name only.
                    ShowCenterText(Localization.Key("tutorial_cardpack_slots"), false, true, true);
                    FocusOnSlot(_usedCardPackSlot);
                    RunOnClick(GoToNextStep);
                    break;
                case Step.ExplainOpeningCardPacksTakesTime:
                    ShowCenterText(Localization.Key("tutorial_cardpack_opening_time"), autoHideInkDrops: true);
                    RunOnClick(GoToNextStep);
                    break;
                case Step.WaitForPlayerToStartUnlocking:
                    _textHiddenByAlert = Localization.Key("tutorial_cardpack_start_opening");
                    ShowCenterText(_textHiddenByAlert, autoHideInkDrops: true);
                    DisableScreenClick();
                    RegisterUnlockAlertEvents();
                    // If a slot is already unlocking, this advances at once to
                    // TellPlayerToSpeedUpCardPack. Otherwise the step waits for
                    // OnStartUnlockingCardPack.
                    GoToNextStepWhenCardPackStartsUnlocking();
                    break;
                case Step.TellPlayerToSpeedUpCardPack:
                    // The cost is read from the slot the tutorial tracks. For example, a cost of
                    // 30 selects the plural form of n_diamonds for 30, and the result is placed
                    // inside the speed-up text.
                    var diamondsNeededToSpeedUp = _cardPackController.GetPromise(_usedCardPackSlot).UpSpeedCostDiamonds;
                    _textHiddenByAlert = Localization.Format(Localization.Key("tutorial_cardpack_speedup"),
                        Localization.Format(Localization.PluralKey("n_diamonds", diamondsNeededToSpeedUp), Localization.Integer(diamondsNeededToSpeedUp)));
                    ShowCenterText(_textHiddenByAlert, autoHideInkDrops: true);
                    RegisterCardPackSpeedUpEvent();
                    // Advances when the campaign view hides while the card pack view is the one
                    // being shown.
                    GoToNextStepWhenCardPackStartsOpening();
                    break;
                case Step.OpenCardPack:
                    // The tutorial is marked finished as soon as the pack is being opened, before
                    // the store and card collection hints.
                    Controller.MarkCurrentTutorialAsFinished();
                    UnregisterCardPackSpeedUpEvent();
                    UnregisterUnlockAlertEvents();
                    HidePointers();
                    HideTexts(false);
                    HideHighlights();
                    // The next step waits until the campaign view shows again, that is, after the
                    // player returns from the card pack screen.
                    GoToNextStepWhenCardPackIsDoneOpening();
                    break;
                case Step.TellDiamandsCanBeBoughtInTheShop:
                    ShowCenterText(Localization.Key("tutorial_cardpack_store"), autoHideInkDrops: true);
                    ShowStoreBadge();
                    EnableScreenClick();
                    RunOnClick(GoToNextStep);
                    break;
                case Step.TellPlayerToViewNewCards:
                    ShowCenterText(Localization.Key("tutorial_cardpack_deck_view"), autoHideInkDrops: true);
                    ShowCardCollectionBadge();
                    RunOnClick(GoToNextStep);
                    break;
                case Step.TutorialExit:
                    EndTutorial();
                    break;
            }
        }

        void OnUnloadingScene(string sceneName)
        {
            EndTutorial(false);
        }

        void OnShowingCampaignView(ViewController viewController)
        {
            // Only the OpenCardPack step sets this flag, so earlier returns to the campaign view
            // do nothing here.
            if (_nextStepWhenDoneOpening)
            {
                _nextStepWhenDoneOpening = false;
                GoToNextStep();
            }
        }

        void OnHiddenCampaignView(ViewController viewController)
        {
            // Something has caused the player to navigate away from the Campaign screen
            // and the card pack screen is not opening either. It is save to assume that the player
            // tapped outside of the card pack alert while inspecting it. In this tutorial the player
            // should always be able to go to the card pack screen. That is what this entire tutorial
            // is all about. If the player accidentally navigated away, the tutorial shouldn't interfere
            // with it and instead close the tutorial and the player will have ended up where they should will
            // they have navigated away from the intended tutorial path.
            if (_cardPackViewIsOpening == false)
            {
                // Any navigation away that is not toward the card pack view ends the tutorial
                // instead of forcing the player back.
                EndTutorial(false, false);
                return;
            }

            // Set during TellPlayerToSpeedUpCardPack. Leaving for the card pack view moves the
            // tutorial on to OpenCardPack.
            if (_nextStepWhenStartOpening)
            {
                _nextStepWhenStartOpening = false;
                GoToNextStep();
            }
        }

        void OnShowingView(ViewController viewController)
        {
            _cardPackViewIsOpening = viewController is CardPackView;
        }

        void OnStartUnlockingCardPack(int slot, CardPackPromise promise)
        {
            // The player may start unlocking a different slot than the one highlighted. The
            // tutorial then follows that slot and refocuses on it.
            if (slot != _usedCardPackSlot)
            {
                SetUsedCardPackSlot(slot, pointAtNewSlot: true);
            }

            if (_nextStepWhenStartUnlocking)
            {
                _nextStepWhenStartUnlocking = false;
                GoToNextStep();
            }
        }

        /// <summary>
        /// Unsubscribing here makes the speed-up tracking event fire at most once per registration.
        /// </summary>
        void OnSpeedUpCardPack(int slot, CardPackPromise promise)
        {
            Tracking.Instance.TrackEvent(EventIDs.TutorialCardpackSpeedup);
            UnregisterCardPackSpeedUpEvent();
        }

        void OnAlertHidden(Alert alert)
        {
            // Restores the pointer, highlight and text that OnAlertShowing removed.
            FocusOnSlot(_usedCardPackSlot);
            ShowCenterText(_textHiddenByAlert);
        }

        void OnAlertShowing(Alert alert)
        {
            HidePointers();
            HideTexts(false);
        }

        void OnAlertShown(Alert alert)
        {
            // The alert's world rect is converted to presenter-local space so the highlight covers
            // the alert.
            var rect = Presenter.GetLocalRect(alert.GetAlertWorldRect());
            Presenter.HighlightRect(new TutorialPresenter.HighlighRect { rect = rect});
        }

        void GoToNextStepWhenCardPackStartsUnlocking()
        {
            if (_cardPackController.IsUnlockingSomeSlot)
            {
                GoToNextStep();
            }
            else
            {
                _nextStepWhenStartUnlocking = true;
            }
        }

        void GoToNextStepWhenCardPackStartsOpening()
        {
            _nextStepWhenStartOpening = true;

        }

        void GoToNextStepWhenCardPackIsDoneOpening()
        {
            _nextStepWhenDoneOpening = true;
        }

        void RegisterCardPackSpeedUpEvent()
        {
            _cardPackController.CardPackSpedUpEvent += OnSpeedUpCardPack;

        }
        void UnregisterCardPackSpeedUpEvent()
        {
            _cardPackController.CardPackSpedUpEvent -= OnSpeedUpCardPack;
        }

        void RegisterUnlockAlertEvents()
        {
            _campaignView.CardPackController.UnlockAlertShownEvent += OnAlertShown;
            _campaignView.CardPackController.UnlockAlertShowingEvent += OnAlertShowing;
            _campaignView.CardPackController.UnlockAlertHiddenEvent += OnAlertHidden;
        }

        void UnregisterUnlockAlertEvents()
        {
            _campaignView.CardPackController.UnlockAlertShownEvent -= OnAlertShown;
            _campaignView.CardPackController.UnlockAlertShowingEvent -= OnAlertShowing;
            _campaignView.CardPackController.UnlockAlertHiddenEvent -= OnAlertHidden;
        }

        void ShowStoreBadge()
        {
            base.Controller.SetStoreBadgeShown();
            // The badge and pointer names are fixed strings that must match the presenter's
            // elements.
            Presenter.ShowBadge("storeButtonBadge", show: true);
            PointAt("storeButtonPointer");
        }

        void ShowCardCollectionBadge()
        {
            base.Controller.SetCardCollectionBadgeShown();
            Presenter.ShowBadge("cardCollectionButtonBadge", show: true);
            PointAt("cardCollectionButtonPointer");

        }

        void FocusOnSlot(int slotIndex = 0)
        {
            // The pointer name is built from the index; for example, slot 2 gives "cardPackSlot2".
            PointAt("cardPackSlot" + slotIndex);

            var pres = _campaignView.CardPackController.GetSlotPresenter(slotIndex);
            // Assumes the slot presenter's transform is a RectTransform. The world rect is
            // converted to presenter-local space before highlighting.
            var rect = (pres.transform as RectTransform).GetWorldRect();
            Presenter.HighlightRect(new TutorialPresenter.HighlighRect { rect = Presenter.GetLocalRect(rect) });
        }

        /// <summary>
        /// Preference order: the currently unlocking pack if it is affordable, then the first
        /// affordable Tutorial2 pack, then the last affordable occupied slot. For example, with 30
        /// diamonds, no pack unlocking, and packs A (Tutorial2, 50), B (10) and C (20), A is
        /// skipped and the reverse scan returns C's slot index.
        /// </summary>
        int FindUsedCardPackSlotNumber()
        {
            if (_cardPackController.IsUnlockingSomeSlot)
            {
                var current = _cardPackController.CurrentlyUnlockingSlot;
                if (CanSpeedUp(current))
                {
                    return current.OccupiedSlotIndex;
                }
            }

            var slots = _cardPackController.GetOccupiedSlots();
            // A null list returns -1. An empty list skips both loops and returns -2.
            if (slots == null)
            {
                // player inventory is empty.
                return -1;
            }

            for (int i = 0, iEnd = slots.Count; i < iEnd; i++)
            {
                if (slots[i].Type == CardPackType.Tutorial2)
                {
                    if (CanSpeedUp(slots[i]))
                    {
                        return slots[i].OccupiedSlotIndex;
                    }
                }
            }

            // Scans from the end, so the later of several affordable slots is chosen.
            for (int i = slots.Count - 1; i >= 0; i--)
            {
                if (CanSpeedUp(slots[i]))
                {
                    return slots[i].OccupiedSlotIndex;
                }
            }

            // None of the card pack promises are open-able, because the player doesn't have enough diamonds to do so.
            return -2;
        }

        bool CanSpeedUp(CardPackPromise promise)
        {
            // A cost exactly equal to the player's diamonds counts as affordable.
            return promise.UpSpeedCostDiamonds <= RootController.Instance.Player.Diamonds;
        }

        void SetUsedCardPackSlot(int newSlot, bool pointAtNewSlot = false)
        {
            // Repeating the same slot does nothing. A change hides existing pointers and
            // highlights even when the new value is negative, but refocuses only on a real slot.
            if (newSlot != _usedCardPackSlot)
            {
                _usedCardPackSlot = newSlot;
                HidePointers();
                HideHighlights();

                if (pointAtNewSlot && _usedCardPackSlot >= 0)
                {
                    FocusOnSlot(_usedCardPackSlot);
                }
            }
        }
    }
}
