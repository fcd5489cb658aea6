/*
 * Builds a message alert whose buttons are cloned from a prefab. Each button may hide the alert
 * and then run its own action. A close button hides the alert and runs a stored close action.
 * Configure resets the message, buttons, cancellability and close button before new buttons are
 * added, so a setup never keeps buttons from an earlier one.
 */
using System;
using System.Collections.Generic;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RawString = IXBERO.Localization.Localization.RawString;

namespace IXBERO.AlertSystem
{
    /// <summary>
    /// An alert that shows a message with one or more buttons, and optionally a close button.
    /// </summary>
    public class GenericAlert : Alert
    {
        public enum ButtonType
        {
            Default
        }

        public class ButtonInfo
        {
            public ButtonType Type { get; private set; }
            public Sprite Icon { get; private set; }
            public RawString Title { get; private set; }
            public Action Action { get; private set; }
            public bool HidesAlert { get; private set; }

            public ButtonInfo(ButtonType type, Sprite icon, RawString title, Action action, bool hidesAlert)
            {
                Type = type;
                Icon = icon;
                Title = title;
                Action = action;
                HidesAlert = hidesAlert;
            }
        }

        [SerializeField, Header("Generic Alert")]
        private TextMeshProUGUI message;

        [SerializeField]
        private Button buttonPrefab;

        [SerializeField]
        private Transform buttonContainer;

        [SerializeField]
        private Button closeButton;

        private readonly List<Button> _buttons = new List<Button>();
        private bool _cancellable = true;
        private Action _closeAction;

        public override bool Cancellable
        {
            get { return _cancellable; }
            set { _cancellable = value; }
        }

        public bool CloseButtonEnabled
        {
            // Reads activeSelf, which is the button's own flag, not whether it is visible in the
            // hierarchy.
            get { return closeButton.gameObject.activeSelf; }
            set { closeButton.gameObject.SetActive(value); }
        }

        protected override void Awake()
        {
            base.Awake();
            // The listener is added once. The close action is read from _closeAction at click
            // time, so each Configure can replace it without adding another listener.
            closeButton.onClick.AddListener(OnCloseButtonClicked);
        }

        public void LookLikeOkAlert(RawString text, Action okAction = null)
        {
            ConfigureAsSingleButtonAlert(text, "ok".Key(), okAction);
        }

        public void LookLikeYesNoAlert(RawString text, Action yesAction, Action noAction = null)
        {
            // The yes/no form passes no close action, and Configure leaves the close button
            // hidden.
            ConfigureAsDoubleButtonAlert(text, "yes".Key(), "no".Key(), yesAction, noAction, null);
        }

        public void ConfigureAsSingleButtonAlert(RawString text, RawString buttonTitle, Action buttonAction, Action closeAction = null)
        {
            Configure(text, closeAction);
            AddButton(new ButtonInfo(ButtonType.Default, null, buttonTitle, buttonAction, true));
        }

        public void ConfigureAsDoubleButtonAlert(RawString text, RawString firstButtonTitle, RawString secondButtonTitle,
            Action firstButtonAction, Action secondButtonAction, Action closeAction)
        {
            Configure(text, closeAction);
            AddButton(new ButtonInfo(ButtonType.Default, null, firstButtonTitle, firstButtonAction, true));
            AddButton(new ButtonInfo(ButtonType.Default, null, secondButtonTitle, secondButtonAction, true));
        }

        public void RemoveAllButtons()
        {
            foreach (var button in _buttons)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old buttons remain
                // in the container during the frame in which new ones are added.
                Destroy(button.gameObject);
            }
            _buttons.Clear();
        }

        public void AddButton(ButtonInfo info)
        {
            var button = Instantiate(buttonPrefab);
            // With worldPositionStays set to false, the clone keeps the prefab's local layout
            // values under the container.
            button.transform.SetParent(buttonContainer, false);
            // The clone is activated explicitly, so a prefab stored inactive still yields visible
            // buttons.
            button.gameObject.SetActive(true);
            button.GetComponentInChildren<TextMeshProUGUI>().SetOriginalText(info.Title);
            if (info.Icon != null)
            {
                button.GetComponent<Image>().sprite = info.Icon;
            }

            // The lambda captures info, so each button keeps its own settings. Hide is called
            // before the action runs, so an action that shows or reconfigures an alert does so
            // after this one's Hide.
            button.onClick.AddListener(() =>
            {
                if (info.HidesAlert)
                {
                    Hide();
                }
                if (info.Action != null)
                {
                    info.Action();
                }
            });
            _buttons.Add(button);
        }

        private void Configure(RawString text, Action closeAction)
        {
            message.SetOriginalText(text);
            RemoveAllButtons();
            Cancellable = true;
            // Configure always hides the close button and sets cancellable back to true. Enable
            // the close button after configuring, because a later Configure resets it.
            CloseButtonEnabled = false;
            _closeAction = closeAction;
        }

        private void OnCloseButtonClicked()
        {
            Hide();
            if (_closeAction != null)
            {
                _closeAction();
            }
        }
    }
}
