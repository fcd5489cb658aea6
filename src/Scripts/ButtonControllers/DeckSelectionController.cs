/*
 * Lets the player pick one of three decks with buttons, and keeps the player model and the button
 * colors in step with that choice. Awake copies the serialized buttons and images into
 * index-ordered arrays. It then assigns the player's active deck to CurrentlySelectedIndex. Each
 * click handler assigns a fixed index to that same property, so every change goes through one
 * setter. The setter calls SelectDeck on the player and recolors all buttons.
 */
using MELROREN.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class DeckSelectionController : MonoBehaviour
    {
#pragma warning disable 0649 // Disabled as warning because linter can't tell that things get assigned to this in the editor
        [SerializeField, Header("Deck buttons")]
        Button DeckAButton;
        [SerializeField]
        Button DeckBButton;
        [SerializeField]
        Button DeckCButton;

        [SerializeField, Header("Button colors")]
        Color checkedColor;
        [SerializeField]
        Color uncheckedColor;

        [SerializeField, Header("Deck images")]
        Image DeckAImage;
        [SerializeField]
        Image DeckBImage;
        [SerializeField]
        Image DeckCImage;

#pragma warning restore 0649 // Disabled as warning because linter can't tell that things get assigned to this in the editor

        Button[] _indexToButton = new Button[Constants.DeckCount];
        Image[] _indexToImage = new Image[Constants.DeckCount];
        /// <summary>
        /// Starts at -1, so the assignment in Awake differs from it and runs the setter's work,
        /// unless the active deck index is itself -1.
        /// </summary>
        int _currentlySelectedIndex = -1;
        public int CurrentlySelectedIndex
        {
            get
            {
                return _currentlySelectedIndex;
            }
            set
            {
                // Assigning the index that is already selected does nothing: there is no
                // SelectDeck call and no recolor.
                if (_currentlySelectedIndex != value)
                {
                    _currentlySelectedIndex = value;
                    RootController.Instance.Player.SelectDeck(value);
                    SetCheckedButton();
                }
            }
        }

        void Awake()
        {
            // Slot order must match the indices the click handlers assign: A is 0, B is 1 and C is
            // 2.
            _indexToButton[0] = DeckAButton;
            _indexToButton[1] = DeckBButton;
            _indexToButton[2] = DeckCButton;

            _indexToImage[0] = DeckAImage;
            _indexToImage[1] = DeckBImage;
            _indexToImage[2] = DeckCImage;
            // Must come after both arrays are filled, because the setter's SetCheckedButton reads
            // them by index.
            CurrentlySelectedIndex = RootController.Instance.Player.ActiveDeckIndex;
        }

        public void OnButtonAClicked()
        {
            CurrentlySelectedIndex = 0;
        }
        public void OnButtonBClicked()
        {
            CurrentlySelectedIndex = 1;
        }
        public void OnButtonCClicked()
        {
            CurrentlySelectedIndex = 2;
        }

        public void SetButtonsEnabled(bool enabled)
        {
            foreach (Button button in _indexToButton)
            {
                button.interactable = enabled;
            }
        }

        void SetCheckedButton()
        {
            for (int i = 0; i < Constants.DeckCount; i++)
            {
                // Only the selected slot gets checkedColor. For example, with index 1 selected, B
                // is checked and A and C are unchecked.
                Color indexColor = i == CurrentlySelectedIndex ? checkedColor : uncheckedColor;
                _indexToImage[i].color = indexColor;
                // ColorBlock is a struct, so it is copied, edited, and assigned back; editing the
                // copy alone would not change the button.
                ColorBlock indexColors = _indexToButton[i].colors;
                indexColors.normalColor = indexColor;
                _indexToButton[i].colors = indexColors;
            }
        }
    }
}
