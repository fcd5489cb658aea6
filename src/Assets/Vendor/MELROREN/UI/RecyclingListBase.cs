/*
 * Shows a long list in a ScrollRect while creating only a small pool of item instances from a
 * prefab: enough rows for the viewport plus a margin. As the view scrolls, those rows are moved
 * and refilled with other data. Fill stores the item count and the fill callback, works out the
 * columns with updateValuesByExpandMode, grows or shrinks the pool, then calls CalculateLayout.
 * The ScrollRect listener registered in Awake reruns CalculateLayout on every scroll change.
 * Pooled rows sit in a linked list ordered by the data row they show, and derived classes supply
 * the direction-specific geometry through the abstract methods.
 */
using System;
using System.Collections.Generic;

namespace MELROREN.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Each pooled row holds one item per column, so the number of live instances is pool rows
    /// times actualItemsPerRow, not the item count.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public abstract class RecyclingListBase : MonoBehaviour
    {
        /// <summary>
        /// Extra pooled rows beyond the viewport; CalculateLayout places half of them (integer
        /// division) before the first visible row.
        /// </summary>
        [SerializeField]
        protected int offScreenRows = 2;

        /// <summary>
        /// Requested column count, used as is only when updateValuesByExpandMode leaves
        /// actualItemsPerRow unchanged.
        /// </summary>
        [SerializeField]
        protected int itemsPerRow = 1;

        /// <summary>
        /// Added to getRowSize to get the row stride, and used as the base gap between items across
        /// a row.
        /// </summary>
        [SerializeField]
        protected float spacing;

        [SerializeField]
        protected RectOffset padding;

        [SerializeField]
        protected GameObject itemPrefab;

        [SerializeField]
        protected ExpandMode expandMode;

        [SerializeField]
        protected RectTransform contentParent;

        protected int rowCount;
        protected int entryCount;
        /// <summary>
        /// Copy of offScreenRows that Fill sets to zero when the pool already covers every data
        /// row, so the start row is not shifted back.
        /// </summary>
        protected int actualOffScreenRowCount;
        protected int actualItemsPerRow;
        /// <summary>
        /// Starts true so the first Fill rebuilds the pool; RefreshLayout sets it around its own
        /// Fill call.
        /// </summary>
        protected bool layoutDataChanged = true;
        /// <summary>
        /// Spacing across a row after updateValuesByExpandMode spreads any spare width.
        /// </summary>
        protected float actualBreadthwiseSpacing;

        protected RectTransform viewPortTransform;
        protected ScrollRect scrollRect;

        /// <summary>
        /// Setting any of these layout properties forces a full pool rebuild through RefreshLayout.
        /// </summary>
        public float Spacing
        {
            get
            {
                return this.spacing;
            }
            set
            {
                this.spacing = value;
                this.RefreshLayout();
            }
        }

        /// <summary>
        /// Returns 0 and logs when components are unresolved; setting it only stores the value and
        /// does not relayout in this class.
        /// </summary>
        public float ScrollPosition
        {
            get
            {
                if (!this.checkComponents())
                {
                    return 0;
                }

                return this.scrollPosition;
            }
            set
            {
                if (!this.checkComponents())
                {
                    return;
                }

                this.scrollPosition = value;
            }
        }

        public int RowCount
        {
            get
            {
                return this.rowCount;
            }
        }

        public int ItemCount
        {
            get
            {
                return this.entryCount;
            }
        }

        public int ItemsPerRow
        {
            get
            {
                return this.itemsPerRow;
            }
            set
            {
                this.itemsPerRow = value;
                this.RefreshLayout();
            }
        }

        public int OffscreenRows
        {
            get
            {
                return this.offScreenRows;
            }
            set
            {
                this.offScreenRows = value;
                this.RefreshLayout();
            }
        }

        /// <summary>
        /// Number of pooled row instances, which is usually far less than RowCount.
        /// </summary>
        public int RowInstanceCount
        {
            get
            {
                return this._rows.Count;
            }
        }

        public RectOffset Padding
        {
            get
            {
                return this.padding;
            }
            set
            {
                this.padding = value;
                this.RefreshLayout();
            }
        }

        public GameObject ItemPrefab
        {
            get
            {
                return this.itemPrefab;
            }
            set
            {
                this.itemPrefab = value;
                this.RefreshLayout();
            }
        }

        public ExpandMode ItemExpandMode
        {
            get
            {
                return expandMode;
            }
            set
            {
                expandMode = value;
                RefreshLayout();
            }
        }

        /// <summary>
        /// Called for each active item whenever its row is assigned a new data row index, with the
        /// flat item index.
        /// </summary>
        public delegate void FillCallback(int itemIndex, GameObject item);

        /// <summary>
        /// In this class only FillContainer, FillContainerFlexibleSpacing and FlexibleSpacing
        /// change the column count or spacing.
        /// </summary>
        public enum ExpandMode
        {
            None,
            ItemToContainer,
            FillContainer,
            FillContainerFlexibleSpacing,
            FlexibleSpacing
        }

        private FillCallback _fillCallback;

        /// <summary>
        /// Index is the data row shown; int.MinValue marks a row that must be refilled.
        /// </summary>
        private class Row
        {
            public int Index;
            public Item[] Items;
        }

        private class Item
        {
            public GameObject GameObject;
        }

        /// <summary>
        /// First holds the lowest data row index, and the following rows hold consecutive indices
        /// after CalculateLayout.
        /// </summary>
        private LinkedList<Row> _rows = new LinkedList<Row>();

        protected virtual float scrollPosition { get; set; }

        /// <summary>
        /// Fill uses this with offScreenRows to decide how many rows to pool.
        /// </summary>
        protected abstract uint getViewSizeInRows();

        protected abstract float getRowSize();

        protected abstract float getContainerWidth();

        protected abstract float getItemWidth();

        protected abstract float getScrollLength();

        protected abstract float getTotalLengthwisePadding();

        protected abstract float getTotalBreadthwisePadding();

        protected abstract Vector2 calculateContentParentSizeDelta();

        protected abstract Vector2 calculateItemPosition(int rowIndex, int itemIndex);

        protected abstract Vector2 getItemAnchorPosition();

        protected abstract Vector2 getItemPivot();

        protected abstract Vector2 getItemSizeDelta();

        /// <summary>
        /// The scroll listener is added only if all component references resolve.
        /// </summary>
        protected virtual void Awake()
        {
            if (this.InitComponentReferences())
            {
                this.scrollRect.onValueChanged.AddListener(onScrollValueChanged);
            }
        }

        /// <summary>
        /// Clear destroys every pooled instance along with the list.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (this.scrollRect != null)
            {
                this.scrollRect.onValueChanged.RemoveListener(onScrollValueChanged);
            }

            this.Clear();
        }

        /// <summary>
        /// Rejected without changes when inactive, unresolved or missing a prefab.
        /// </summary>
        public void Fill(int count, FillCallback entryInitializeCallback)
        {
            if (!this.gameObject.activeSelf)
            {
                Debug.LogError("I can't be filled while I'm inactive.");
                return;
            }

            if (!this.checkComponents())
            {
                Debug.LogError("Did you try to fill the list before Awake was called? " +
                               "This is not supported. Try calling InitComponentReferences() " +
                               "before you call Fill().");
                return;
            }

            if (this.itemPrefab == null)
            {
                Debug.LogError("itemPrefab is NULL. I have nothing to instantiate.", this);
                return;
            }

            // Must run before rowCount is derived, since the expand mode can change
            // actualItemsPerRow.
            this.updateValuesByExpandMode();

            this.entryCount = count;
            // For example 10 items at 3 per row give ceil(3.33) = 4 rows; 0 items give 0 rows.
            this.rowCount = Mathf.CeilToInt(count / (float) this.actualItemsPerRow);

            this.actualOffScreenRowCount = this.offScreenRows;

            this._fillCallback = entryInitializeCallback;

            // Viewport rows plus margin plus one for a partly visible row, capped at rowCount: 5
            // visible and 2 extra give 8, but a 4-row list pools only 4.
            var initializeRowCount = (int) Mathf.Max(0, Mathf.Min(this.rowCount, this.getViewSizeInRows() + this.offScreenRows + 1));

            if (initializeRowCount >= this.rowCount)
            {
                this.actualOffScreenRowCount = 0;
            }

            // A layout change can alter the prefab or column count, so existing rows cannot be
            // reused.
            if (this.layoutDataChanged)
            {
                foreach (var oldRow in this._rows)
                {
                    foreach (var oldItem in oldRow.Items)
                    {
                        UnityEngine.Object.Destroy(oldItem.GameObject);
                    }
                }

                this._rows.Clear();
            }

            // New rows are appended unassigned and get their data in CalculateLayout.
            if (this._rows.Count < initializeRowCount)
            {
                for (var i = this._rows.Count; i < initializeRowCount; i++)
                {
                    var row = new Row();
                    row.Items = new Item[this.actualItemsPerRow];
                    row.Index = int.MinValue;

                    this._rows.AddLast(row);

                    for (var j = 0; j < this.actualItemsPerRow; j++)
                    {
                        // Instances start inactive; CalculateLayout activates only those with a
                        // valid item index.
                        var obj = UnityEngine.Object.Instantiate(this.itemPrefab);
                        obj.transform.SetParent(this.contentParent, false);
                        obj.SetActive(false);

                        var trans = obj.transform as RectTransform;

                        // An instance without a RectTransform is destroyed and its slot in the row
                        // stays empty.
                        if (trans == null)
                        {
                            Debug.LogError("The item added has no RectTransform.", obj);
                            UnityEngine.Object.Destroy(obj);
                            continue;
                        }

                        trans.anchorMin = this.getItemAnchorPosition();
                        trans.anchorMax = this.getItemAnchorPosition();
                        trans.pivot = this.getItemPivot();
                        trans.sizeDelta = this.getItemSizeDelta();

                        row.Items[j] = new Item {GameObject = obj};
                    }
                }
            }
            else if (this._rows.Count > initializeRowCount)
            {
                // Surplus rows are destroyed from the front of the list.
                var removeCount = this._rows.Count - initializeRowCount;

                for (var i = 0; i < removeCount; i++)
                {
                    foreach (var item in this._rows.First.Value.Items)
                    {
                        UnityEngine.Object.Destroy(item.GameObject);
                    }

                    this._rows.RemoveFirst();
                }
            }

            // Every row is marked unassigned so CalculateLayout refills all of them with the new
            // count and callback.
            foreach (var row in this._rows)
            {
                row.Index = int.MinValue;
            }

            this.CalculateLayout();
        }

        /// <summary>
        /// Destroys all pooled instances and forgets the count and callback; serialized layout
        /// settings are kept.
        /// </summary>
        public void Clear()
        {
            foreach (var row in this._rows)
            {
                foreach (var item in row.Items)
                {
                    UnityEngine.Object.Destroy(item.GameObject);
                }
            }

            this._rows.Clear();

            this.entryCount = 0;
            this.rowCount = 0;

            this._fillCallback = null;
        }

        /// <summary>
        /// Rebuilds the pool with the last count and callback; the flag is cleared afterwards so
        /// later direct Fill calls reuse rows.
        /// </summary>
        public void RefreshLayout()
        {
            this.layoutDataChanged = true;

            this.Fill(this.entryCount, this._fillCallback);

            this.layoutDataChanged = false;
        }

        /// <summary>
        /// Assigns every setting before a single rebuild, instead of one rebuild per property
        /// setter.
        /// </summary>
        public void SetLayoutData(int offScreenRows, int itemsPerRow, float spacing, RectOffset padding, GameObject itemPrefab, ExpandMode itemExpandMode)
        {
            this.offScreenRows = offScreenRows;
            this.itemsPerRow = itemsPerRow;
            this.spacing = spacing;
            this.padding = padding;
            this.itemPrefab = itemPrefab;
            this.expandMode = itemExpandMode;

            this.RefreshLayout();
        }

        /// <summary>
        /// Matches pooled rows to the data rows around the scroll position and refills only rows
        /// whose index changes.
        /// </summary>
        public void CalculateLayout()
        {
            if (!this.checkComponents())
            {
                return;
            }

            this.contentParent.sizeDelta = this.calculateContentParentSizeDelta();

            // Row stride; a zero stride is guarded below so the division cannot fail.
            var rowSize = this.getRowSize() + this.spacing;

            // Number of row strides that fit in the scrollable length.
            var offScreenAboveCount = Mathf.Max(0, rowSize == 0 ? 0 : this.getScrollLength() / rowSize);

            // First visible data row: scroll length 500 and stride 100 give 5 strides, so
            // scrollPosition 0.4 with no padding gives row 2.
            var index = Mathf.FloorToInt(this.scrollPosition * offScreenAboveCount - this.getTotalLengthwisePadding() / rowSize);

            var row = this._rows.First;

            // Start row with half the margin before it: index 2 with 2 off-screen rows starts at
            // row 1, and never below 0.
            var i = Mathf.Max(0, index - this.actualOffScreenRowCount / 2);

            var indexDiff = 0;

            // Compares the pool's current first row with the wanted start to decide how far to
            // rotate the list.
            if (row != null)
            {
                indexDiff = row.Value.Index - i;
            }

            // The start moved back, so rows are moved from the end to the front; rows that keep
            // their data index are then skipped by the refill below.
            if (indexDiff > 0)
            {
                for (var j = 0; j < indexDiff && j < this._rows.Count; j++)
                {
                    var last = this._rows.Last;

                    this._rows.RemoveLast();

                    this._rows.AddFirst(last);
                }
            }
            else if (indexDiff < 0)
            {
                indexDiff *= -1;

                // The start moved forward, so rows move from the front to the end; both loops stop
                // after one full turn of the pool.
                for (var j = 0; j < indexDiff && j < this._rows.Count; j++)
                {
                    var first = this._rows.First;

                    this._rows.RemoveFirst();

                    this._rows.AddLast(first);
                }
            }

            row = this._rows.First;

            // Walks the pool giving consecutive data rows from i; rows past rowCount keep their
            // previous state.
            while (row != null)
            {
                if (row.Value.Index != i && i < this.rowCount && i >= 0)
                {
                    for (var j = 0; j < row.Value.Items.Length; j++)
                    {
                        var item = row.Value.Items[j];
                        var trans = item.GameObject.transform as RectTransform;

                        if (trans == null)
                        {
                            Debug.LogError("The instantiated item has no RectTransform.", item.GameObject);
                        }
                        else
                        {
                            // Flat data index: column 1 of row 3 with 4 per row is item 13; items
                            // past entryCount in the last row are hidden.
                            var itemIndex = j + i * this.actualItemsPerRow;
                            var active = itemIndex >= 0 && itemIndex < this.entryCount;

                            if (active)
                            {
                                trans.anchoredPosition = this.calculateItemPosition(i, j);

                                if (this._fillCallback != null)
                                    this._fillCallback.Invoke(itemIndex, item.GameObject);
                            }

                            item.GameObject.SetActive(active);
                        }
                    }

                    row.Value.Index = i;
                }

                row = row.Next;
                i++;
            }
        }

        /// <summary>
        /// Resolves the ScrollRect, its viewport and its content unless already assigned, and gives
        /// padding a default; returns false at the first missing piece.
        /// </summary>
        public bool InitComponentReferences()
        {
            if (this.padding == null)
            {
                this.padding = new RectOffset();
            }

            if (this.scrollRect == null)
            {
                this.scrollRect = GetComponent<ScrollRect>();

                if (this.scrollRect == null)
                {
                    Debug.LogError("I don't have a ScrollRect component.", this);
                    return false;
                }
            }

            if (this.viewPortTransform == null)
            {
                this.viewPortTransform = this.scrollRect.viewport;

                if (this.viewPortTransform == null)
                {
                    Debug.LogError("My ScrollRect doesn't have a viewport component.", this);
                    return false;
                }
            }

            if (this.contentParent == null)
            {
                this.contentParent = this.scrollRect.content;

                if (this.contentParent == null)
                {
                    Debug.LogError("My ScrollRect doesn't have a content component.", this);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Affects only pooled instances, including those CalculateLayout has hidden.
        /// </summary>
        public void ToggleAllItems(bool active)
        {
            foreach (var obj in this.AllItems)
            {
                obj.SetActive(active);
            }
        }

        /// <summary>
        /// Yields lazily, so changing the pool while iterating it will break the loop.
        /// </summary>
        public IEnumerable<GameObject> AllItems
        {
            get
            {
                foreach (var row in this._rows)
                {
                    foreach (var item in row.Items)
                    {
                        yield return item.GameObject;
                    }
                }
            }
        }

        /// <summary>
        /// Gaps between rows: 4 rows with spacing 10 give 30; no rows give 0.
        /// </summary>
        protected virtual float getTotalSpacing()
        {
            if (this.rowCount <= 0)
            {
                return 0;
            }

            return (this.rowCount - 1) * this.spacing;
        }

        /// <summary>
        /// Only checks the cached references and never resolves them, so InitComponentReferences
        /// must have run first.
        /// </summary>
        private bool checkComponents()
        {
            if (this.scrollRect == null)
            {
                Debug.LogError("I don't have a ScrollRect component.", this);
                return false;
            }

            if (this.viewPortTransform == null)
            {
                Debug.LogError("The ScrollRect doesn't have a viewport.", this);
                return false;
            }

            if (this.contentParent == null)
            {
                Debug.LogError("The ScrollRect doesn't have a content object.", this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The scroll delta is ignored; the layout is recomputed from scrollPosition.
        /// </summary>
        private void onScrollValueChanged(Vector2 position)
        {
            this.CalculateLayout();
        }

        /// <summary>
        /// Resets the derived column count and spacing from the serialized values, then adjusts
        /// them for the expand mode.
        /// </summary>
        private void updateValuesByExpandMode()
        {
            actualBreadthwiseSpacing = spacing;
            actualItemsPerRow = itemsPerRow;

            // Fits as many columns as the width allows, then spreads the spare width over the
            // gaps: width 330 per item 110 gives 3 columns, 320 used, 10 spare, so spacing becomes
            // 10 + 5 = 15.
            if (expandMode == ExpandMode.FillContainerFlexibleSpacing)
            {
                // total breadthwise length
                float totalBreadthwiseLength = getContainerWidth() - this.getTotalBreadthwisePadding();

                // breadthwise length per item (including spacing)
                float itemBreadthwiseWidth = getItemWidth() + spacing;

                // fractional amount of items (to determine breadthwise amount)
                float fractionalItemCount = totalBreadthwiseLength / itemBreadthwiseWidth;

                // determine total breadthwise item count
                actualItemsPerRow = Mathf.FloorToInt(fractionalItemCount);

                // With a single column there is no gap to take the spare width.
                if (actualItemsPerRow > 1)
                {
                    // calculated total breadthwise length of all items
                    float calculatedLength = actualItemsPerRow * itemBreadthwiseWidth - spacing;

                    // the excess we need to spread
                    float excessSpacingLength = totalBreadthwiseLength - calculatedLength;
                    float spaceBetweenItems = excessSpacingLength / (actualItemsPerRow - 1);

                    actualBreadthwiseSpacing = spacing + spaceBetweenItems;
                }
            }
            else if (expandMode == ExpandMode.FillContainer)
            {
                // Adding one spacing counts n items with n - 1 gaps: 320 + 10 = 330 divided by 110
                // gives 3 columns, and 3 × 100 + 2 × 10 = 320 fits.
                float totalBreadthwiseLength = getContainerWidth() - this.getTotalBreadthwisePadding() + spacing;

                // fractional amount of items (to determine breadthwise amount)
                actualItemsPerRow = (int)(totalBreadthwiseLength / (getItemWidth() + spacing));
            }
            else if (expandMode == ExpandMode.FlexibleSpacing && itemsPerRow > 1)
            {
                // total breadthwise length
                float totalBreadthwiseLength = getContainerWidth() - this.getTotalBreadthwisePadding();

                // breadthwise length per item (including spacing)
                float itemBreadthwiseLength = getItemWidth() + spacing;

                // actual breadthwise length (without padding)
                float calculatedLength = itemBreadthwiseLength * itemsPerRow - spacing;

                // the excess we need to spread
                float excessSpacingLength = totalBreadthwiseLength - calculatedLength;

                // Keeps itemsPerRow and stretches the gaps: width 460, 4 items of 100 with spacing
                // 10 use 430, and the spare 30 over 3 gaps gives spacing 20; too little width
                // gives a negative spare width and narrower gaps.
                float spaceBetweenItems = excessSpacingLength / (itemsPerRow - 1);

                actualBreadthwiseSpacing = spacing + spaceBetweenItems;
            }
        }
    }
}
