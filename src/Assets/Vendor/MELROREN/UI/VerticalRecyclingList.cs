/*
 * Lays out a recycling list vertically, with rows of fixed height running from the top or the
 * bottom and each row filled from the left or the right. It answers the base class's layout
 * queries: row height, view size in rows, content height, scroll length, item width, and each
 * item's anchor, pivot, size and offset. Most getters recompute only while the base's
 * layoutDataChanged flag is set and otherwise return the cached value, so that flag must be set
 * before new layout inputs are picked up. scrollPosition remaps the vertical position so that 0 is
 * the start of the list whichever end it starts from.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace MELROREN.UI
{
    public class VerticalRecyclingList : RecyclingListBase
    {
        public enum Layout
        {
            TopToBottom,
            BottomToTop
        }
        public enum ParallelOrder
        {
            LeftToRight,
            RightToLeft
        }
        [SerializeField]
        private Layout layout;

        [SerializeField]
        private ParallelOrder parallelOrder;

        /// <summary>
        /// Caches that the getters below fill in while layoutDataChanged is set.
        /// </summary>
        private uint cachedViewSizeInRows;
        private float cachedRowSize;
        private float cachedContainerWidth;
        private float cachedItemWidth;
        private float cachedScrollLength;
        private float cachedTotalLengthwisepadding;
        private float cachedTotalBreadthwisepadding;

        private Vector2 cachedItemAnchorPosition = Vector2.zero;
        private Vector2 cachedItemPivot = Vector2.zero;
        private Vector2 cachedItemSizeDelta = Vector2.zero;
        private Vector2 cachedContentParentSizeDelta = Vector2.zero;

        /// <summary>
        /// Unity's vertical normalized position is 1 at the top, so TopToBottom inverts it. Getter
        /// and setter use the same mapping, so a value read back can be written unchanged.
        /// </summary>
        protected override float scrollPosition
        {
            get
            {
                switch (this.layout)
                {
                    case Layout.BottomToTop:
                        return scrollRect.verticalNormalizedPosition;
                    case Layout.TopToBottom:
                        return 1 - scrollRect.verticalNormalizedPosition;
                    default:
                        Debug.LogErrorFormat("Encountered unknown layout '{0}'.", this.layout);
                        return 0;
                }
            }
            set
            {
                switch (this.layout)
                {
                    case Layout.BottomToTop:
                        this.scrollRect.verticalNormalizedPosition = value;
                        break;
                    case Layout.TopToBottom:
                        this.scrollRect.verticalNormalizedPosition = 1 - value;
                        break;
                    default:
                        Debug.LogErrorFormat("Encountered unknown layout '{0}'.", this.layout);
                        return;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Forces vertical-only scrolling, whatever the ScrollRect was set to in the inspector.
            this.scrollRect.vertical = true;
            this.scrollRect.horizontal = false;
        }

        protected override Vector2 calculateContentParentSizeDelta()
        {
            if (this.layoutDataChanged)
            {
                // Keeps the current width and sets the height to the full length of the list.
                this.cachedContentParentSizeDelta = new Vector2(this.contentParent.sizeDelta.x, this.getContentParentSize());
            }

            return this.cachedContentParentSizeDelta;
        }

        protected override uint getViewSizeInRows()
        {
            if (this.layoutDataChanged)
            {
                var viewHeight = this.viewPortTransform.rect.height;
                // Rounded up so that a partly visible row counts: a viewport of 510, rows of 90
                // and spacing of 10 give ceil(5.1) = 6.
                this.cachedViewSizeInRows = (uint) Mathf.CeilToInt(viewHeight / (this.getRowSize() + this.spacing));
            }

            return this.cachedViewSizeInRows;
        }

        /// <summary>
        /// Recomputed on every call, unlike the other getters. The height comes from the prefab's
        /// LayoutElement preferred height, or from its rect height when it has none. An
        /// AspectRatioFitter that derives height from width overrides it: an item width of 200 with
        /// ratio 2 gives 100.
        /// </summary>
        protected override float getRowSize()
        {
            var layoutElement = this.itemPrefab.GetComponent<LayoutElement>();
            var rect = this.itemPrefab.transform as RectTransform;

            if (layoutElement == null)
            {
                this.cachedRowSize = rect.rect.height;
            }
            else
            {
                this.cachedRowSize = layoutElement.preferredHeight;
            }

            var aspectRatioFitter = this.itemPrefab.GetComponent<AspectRatioFitter>();

            if (aspectRatioFitter != null && aspectRatioFitter.aspectMode == AspectRatioFitter.AspectMode.WidthControlsHeight)
            {
                this.cachedRowSize = this.getItemWidth() / aspectRatioFitter.aspectRatio;
            }

            return this.cachedRowSize;
        }

        protected override float getContainerWidth()
        {
            if (this.layoutDataChanged)
            {
                this.cachedContainerWidth = this.contentParent.rect.width;
            }

            return this.cachedContainerWidth;
        }

        protected override float getItemWidth()
        {
            if (this.layoutDataChanged)
            {
                this.cachedItemWidth = this.getItemWidthInternal();
            }

            return this.cachedItemWidth;
        }

        protected override float getScrollLength()
        {
            if (this.layoutDataChanged)
            {
                // How far the content can travel, which is the content height minus the viewport
                // height.
                this.cachedScrollLength = this.getContentParentSize() - this.viewPortTransform.rect.height;
            }

            return cachedScrollLength;
        }

        protected override float getTotalLengthwisePadding()
        {
            if (this.layoutDataChanged)
            {
                this.cachedTotalLengthwisepadding = this.padding.top + this.padding.bottom;
            }

            return this.cachedTotalLengthwisepadding;
        }

        protected override float getTotalBreadthwisePadding()
        {
            if (this.layoutDataChanged)
            {
                this.cachedTotalBreadthwisepadding = this.padding.left + this.padding.right;
            }

            return this.cachedTotalBreadthwisepadding;
        }

        /// <summary>
        /// Returns the item's offset from its anchor corner. Rows step by row height plus spacing
        /// away from the starting edge, items step by item width plus breadthwise spacing, and each
        /// is shifted by that side's padding. TopToBottom with row 50, spacing 10, top padding 5
        /// and rowIndex 2 gives y = -(60 × 2) - 5 = -125. LeftToRight with width 100, spacing 4,
        /// left padding 8 and itemIndex 1 gives x = 104 + 8 = 112.
        /// </summary>
        protected override Vector2 calculateItemPosition(int rowIndex, int itemIndex)
        {
            var vector = Vector2.zero;

            if (this.layout == Layout.BottomToTop)
            {
                vector += Vector2.up * (this.getRowSize() + this.spacing) * rowIndex + Vector2.up * this.padding.bottom;
            }
            else if (this.layout == Layout.TopToBottom)
            {
                vector += Vector2.down * (this.getRowSize() + this.spacing) * rowIndex + Vector2.down * this.padding.top;
            }

            if (parallelOrder == ParallelOrder.LeftToRight)
            {
                vector += Vector2.right * (this.getItemWidthInternal() + this.actualBreadthwiseSpacing) * itemIndex + Vector2.right * this.padding.left;
            }
            else if(this.parallelOrder == ParallelOrder.RightToLeft)
            {
                vector += Vector2.left * (this.getItemWidthInternal() + this.actualBreadthwiseSpacing) * itemIndex + Vector2.left * this.padding.right;
            }

            return vector;
        }

        /// <summary>
        /// The anchor is the corner where the list starts: (0, 0) bottom-left by default, with y =
        /// 1 for TopToBottom and x = 1 for RightToLeft. This way the signed offsets from
        /// calculateItemPosition point inward.
        /// </summary>
        protected override Vector2 getItemAnchorPosition()
        {
            if (this.layoutDataChanged)
            {
                this.cachedItemAnchorPosition = Vector2.zero;

                if (this.layout == Layout.TopToBottom)
                {
                    this.cachedItemAnchorPosition += Vector2.up;
                }

                if (this.parallelOrder == ParallelOrder.RightToLeft)
                {
                    this.cachedItemAnchorPosition += Vector2.right;
                }
            }

            return this.cachedItemAnchorPosition;
        }

        /// <summary>
        /// The pivot uses the same corner as the anchor, so an item's corner, not its centre, sits
        /// at the computed offset.
        /// </summary>
        protected override Vector2 getItemPivot()
        {
            if (this.layoutDataChanged)
            {
                this.cachedItemPivot = Vector2.zero;

                if (this.layout == Layout.TopToBottom)
                {
                    this.cachedItemPivot += Vector2.up;
                }

                if (this.parallelOrder == ParallelOrder.RightToLeft)
                {
                    this.cachedItemPivot += Vector2.right;
                }
            }

            return this.cachedItemPivot;
        }

        protected override Vector2 getItemSizeDelta()
        {
            if (this.layoutDataChanged)
            {
                // The width is recomputed here instead of being taken from the getItemWidth cache.
                this.cachedItemSizeDelta = new Vector2(this.getItemWidthInternal(), this.getRowSize());
            }

            return this.cachedItemSizeDelta;
        }

        private float getContentParentSize()
        {
            // The full list length: every row's height, plus the base's total spacing, plus top
            // and bottom padding.
            return this.getRowSize() * this.rowCount + this.getTotalSpacing() + this.getTotalLengthwisePadding();
        }

        /// <summary>
        /// In ItemToContainer mode the container width is shared out so that a row fills it. A
        /// width of 400, padding of 10 on each side, spacing of 10 and three items per row give
        /// (400 - 20 - 20) / 3 = 120. In any other mode the prefab's preferred or rect width is
        /// used.
        /// </summary>
        private float getItemWidthInternal()
        {
            if (this.expandMode == ExpandMode.ItemToContainer)
            {
                return (this.contentParent.rect.width
                        - this.actualBreadthwiseSpacing * (this.actualItemsPerRow - 1)
                        - this.padding.left
                        - this.padding.right)
                       / this.actualItemsPerRow;
            }
            else
            {
                var layoutElement = this.itemPrefab.GetComponent<LayoutElement>();

                if (layoutElement == null)
                {
                    var rect = this.itemPrefab.transform as RectTransform;
                    return rect.rect.width;
                }

                return layoutElement.preferredWidth;
            }
        }
    }
}
