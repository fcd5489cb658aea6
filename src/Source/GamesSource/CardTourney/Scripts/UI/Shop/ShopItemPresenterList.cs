/*
 * Keeps a pool of tiles that only grows. SetData instantiates tiles until there are as many as
 * items, then shows and fills the first items.Length tiles through the subclass's SetItem and
 * hides the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELROREN.UI.Shop
{
    /// <summary>
    /// A section of the shop: one tile for each item, made from the tile prefab as needed.
    /// </summary>
    public abstract class ShopItemPresenterList<T> : MonoBehaviour where T : ShopItem
    {
        [SerializeField] private ShopItemPresenter itemPrefab;
        [SerializeField] private Transform itemRoot;

        private readonly List<ShopItemPresenter> _presenters = new List<ShopItemPresenter>();

        public void SetData(T[] items, Action<ShopItem> onClick)
        {
            while (_presenters.Count < items.Length)
            {
                // Tiles are never destroyed, so going from 5 items to 3 leaves tiles 3 and 4
                // inactive for later reuse.
                var presenter = Instantiate(itemPrefab);
                presenter.transform.SetParent(itemRoot, false);
                _presenters.Add(presenter);
            }

            for (int i = 0; i < _presenters.Count; i++)
            {
                _presenters[i].gameObject.SetActive(i < items.Length);
                if (i < items.Length)
                {
                    SetItem(_presenters[i], items[i], onClick);
                }
            }
        }

        protected abstract void SetItem(ShopItemPresenter presenter, T item, Action<ShopItem> onClick);
    }
}
