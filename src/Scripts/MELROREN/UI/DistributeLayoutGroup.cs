/*
 * A Unity UI layout group that lays children along one axis at their preferred sizes. Leftover
 * space is split into two outer margins and the gaps between children, with each gap weighted by
 * betweenWeight against a margin weight of 1. On the cross axis, each child is sized between its
 * min and its preferred size, or up to the full size when flexible, and placed by the group's
 * alignment. Unity calls the Calculate methods first to report sizes, then the SetLayout methods
 * to place the children gathered in rectChildren.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class DistributeLayoutGroup : LayoutGroup
    {
        public enum Orientation
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// These indices follow Unity's axis order for Rect sizes and LayoutUtility: 0 is
        /// horizontal and 1 is vertical.
        /// </summary>
        const int XAxis = 0;
        const int YAxis = 1;

        [SerializeField]
        protected Orientation m_Orientation = Orientation.Horizontal;

        [SerializeField]
        protected float m_BetweenWeight = 1;

        /// <summary>
        /// LayoutGroup.SetProperty stores the value and marks the layout dirty only when the value
        /// changes.
        /// </summary>
        public Orientation orientation { get { return m_Orientation; } set { SetProperty(ref m_Orientation, value); } }
        public float betweenWeight { get { return m_BetweenWeight; } set { SetProperty(ref m_BetweenWeight, value); } }
        public override void CalculateLayoutInputHorizontal()
        {
            // The base call gathers rectChildren. The vertical pass, which has no base call,
            // relies on this pass having run first.
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(XAxis, orientation);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(YAxis, orientation);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(XAxis, orientation);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(YAxis, orientation);
        }

        protected void CalcAlongAxis(int axis, Orientation orientation)
        {
            bool isVertical = orientation == Orientation.Vertical;
            float paddingForAxis = axis == XAxis ? padding.horizontal : padding.vertical;
            float totalMin = paddingForAxis;
            float totalPreferred = paddingForAxis;
            float totalFlexible = 0;
            // True when axis is the cross axis. For example, Horizontal orientation with YAxis
            // gives false ^ true = true.
            bool alongOtherAxis = (isVertical ^ (axis == YAxis));
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float min = LayoutUtility.GetMinSize(child, axis);
                float preferred = LayoutUtility.GetPreferredSize(child, axis);
                float flexible = LayoutUtility.GetFlexibleSize(child, axis);

                if (alongOtherAxis)
                {
                    // On the cross axis, totals are the largest child plus padding. On the main
                    // axis, children's sizes are summed on top of padding.
                    totalMin = Mathf.Max(min + paddingForAxis, totalMin);
                    totalPreferred = Mathf.Max(preferred + paddingForAxis, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                }
                else
                {
                    totalMin += min;
                    totalPreferred += preferred;
                    totalFlexible += flexible;
                }
            }
            // Keeps the preferred size from being reported below the min size.
            totalPreferred = Mathf.Max(totalMin, totalPreferred);

            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, Orientation orientation)
        {
            bool isVertical = orientation == Orientation.Vertical;
            float rectTransformSize = rectTransform.rect.size[axis];
            bool alongOtherAxis = (isVertical ^ (axis == YAxis));

            if (alongOtherAxis)
            {
                // On the cross axis, each child is sized and aligned on its own within the padded
                // inner size.
                float innerSize = rectTransformSize - (axis == XAxis ? padding.horizontal : padding.vertical);
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    float min = LayoutUtility.GetMinSize(child, axis);
                    float preferred = LayoutUtility.GetPreferredSize(child, axis);
                    float flexible = LayoutUtility.GetFlexibleSize(child, axis);

                    // Example: with innerSize 100, min 20 and preferred 60, a child with flexible
                    // 0 gets 60 and a child with flexible above 0 gets 100. A min above innerSize,
                    // such as 120, wins.
                    float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? rectTransformSize : preferred);
                    float startOffset = GetStartOffset(axis, requiredSpace);
                    SetChildAlongAxis(child, axis, startOffset, requiredSpace);
                }
            }
            else
            {
                // The main axis starts at the left or top padding.
                float pos = axis == XAxis ? padding.left : padding.top;
                // Leftover space after the preferred total, which already includes padding from
                // CalcAlongAxis. It is negative when the children do not fit.
                float totalRoom = rectTransformSize - GetTotalPreferredSize(axis);

                //the spaces between each UI element
                int loopCount = rectChildren.Count;
                // With spare room there are gaps plus two margins. Without it, the gaps between
                // children only, so a negative space makes children overlap. Example: room -60
                // with 4 children gives 3 gaps of -20. A single child gives 0 gaps and a space of
                // 0.
                int spaceCount = totalRoom > 0 ? loopCount + 1 : loopCount - 1;
                float space = spaceCount == 0 ? 0 : (totalRoom / spaceCount);

                if (totalRoom > 0)
                {
                    //normally, you would use the min size (preferred, not clipped) for the card plus a fixed amount of space. this time,
                    //take the extra space and divide it by total amount of space used (each child's width + the spaces between them + the outer spaces)
                    float spaceDivby = (2 + (loopCount - 1) * betweenWeight);
                    // Example: room 120, 3 children and weight 2 give a divisor of 6, margins of
                    // 20 and gaps of 40, so 20+40+40+20 = 120. A weight of 0 gives margins of 60
                    // and no gaps.
                    space = (totalRoom / spaceDivby) * betweenWeight;
                    pos += totalRoom / spaceDivby;
                }

                for (int i = 0; i < loopCount; i++)
                {
                    RectTransform child = rectChildren[i];
                    float preferred = LayoutUtility.GetPreferredSize(child, axis);
                    SetChildAlongAxis(child, axis, pos, preferred);
                    // Each child is placed at its preferred size, and the next one starts after it
                    // plus one gap.
                    pos += preferred + space;
                }
            }
        }
    }
}
