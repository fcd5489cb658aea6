/*
 * Binds the slot presenters to the root card pack controller. Each frame it pushes each slot's
 * promise into its presenter. A click either opens an available pack or shows an OpenPackAlert,
 * and the alert's showing, shown and hidden moments are relayed through the three events.
 */
using System;
using System.Collections.Generic;
using IXBERO.AlertSystem;
using MELROREN.CardPacks;
using MELROREN.Controller;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// The bar of card pack slots on the campaign screen. A click on an unlocked pack opens it; on another pack it shows
    /// the OpenPackAlert (start unlocking, speed up), whose showing, shown and hidden are reported.
    /// </summary>
    public class CardPackController : MonoBehaviour
    {
        public event Action<Alert> UnlockAlertShowingEvent;
        public event Action<Alert> UnlockAlertShownEvent;
        public event Action<Alert> UnlockAlertHiddenEvent;

        [SerializeField] List<CardPackSlotPresenter> slotPresenters;

        void Awake()
        {
            for (int i = 0; i < slotPresenters.Count; i++)
            {
                // Copy the index so each lambda keeps its own slot; capturing i would leave every
                // callback with the loop's final value.
                int slot = i;
                slotPresenters[i].Init(() => OnSlotClicked(slot));
            }
        }

        void Update()
        {
            CardPackRootController controller = RootController.Instance.CardPackController;
            for (int i = 0; i < slotPresenters.Count; i++)
            {
                // Polling each frame keeps the slots' timers and states current.
                slotPresenters[i].SetPromise(controller.GetPromise(i));
            }
        }

        public CardPackSlotPresenter GetSlotPresenter(int slotIndex)
        {
            return slotPresenters[slotIndex];
        }

        public void OnSlotClicked(int slotIndex)
        {
            CardPackRootController controller = RootController.Instance.CardPackController;
            CardPackPromise promise = controller.GetPromise(slotIndex);
            // An empty slot ignores the click.
            if (promise == null)
            {
                return;
            }

            if (promise.IsAvailable)
            {
                controller.OpenPack(slotIndex);
                return;
            }

            // The first callback fills the alert, subscribes to its hiding and raises the showing
            // event; the second raises the shown event.
            AlertController.Instance.Show<OpenPackAlert>(alert =>
            {
                alert.SetData(promise);
                alert.AddOnHiddenEvent(hidden => UnlockAlertHiddenEvent.Fire(hidden));
                UnlockAlertShowingEvent.Fire(alert);
            }, alert => UnlockAlertShownEvent.Fire(alert));
        }
    }
}
