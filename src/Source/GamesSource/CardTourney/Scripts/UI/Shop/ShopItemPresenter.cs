using System;
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// A tile of the shop: a picture, what it sells and its price; a click on it asks to buy it.
    /// </summary>
    public class ShopItemPresenter : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image image;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI priceText;

        public ShopItem Item { get; private set; }

        public void SetData(ShopItem item, Sprite sprite, Localization.RawString title, Localization.RawString price, Action<ShopItem> onClick)
        {
            Item = item;
            image.sprite = sprite;
            titleText.SetOriginalText(title);
            priceText.SetOriginalText(price);

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onClick(item));
        }
    }
}
