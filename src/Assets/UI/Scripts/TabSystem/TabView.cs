/*
 * Keeps one tab active at a time, or none when ActiveTabIndex is -1, across two lists matched by
 * index: buttons and content panels. Awake picks the initial index from saved preferences or the
 * default tab and aligns every button and panel without animation. Later changes all go through
 * UpdateActiveTab, which toggles the old and new buttons, swaps panel visibility, saves the index
 * under savedTabKey when one is set, and raises TabIndexChangedEvent. Disabled tabs are avoided by
 * searching outward for the nearest interactable one.
 */
using System.Collections.Generic;

using MELROREN.Controller;

using UnityEngine;

namespace MELROREN.UI.TabSystem
{
	[RequireComponent( typeof (CanvasGroup) )]
    public class TabView : MonoBehaviour
    {
        public delegate void TabIndexChangedEventHandler( int oldIndex, int newIndex );
        public event TabIndexChangedEventHandler TabIndexChangedEvent;
        void FireTabIndexChangedEvent( int oldIndex )
        {
			if( TabIndexChangedEvent != null )
			{
				TabIndexChangedEvent( oldIndex, ActiveTabIndex );
			}
        }

        [SerializeField]
        TabButtonView defaultTab;

        [SerializeField]
		[Tooltip("Storage key for persisting the selected tab. Set to null or \"\" to not persist the selected tab.")]
        string savedTabKey;

        [SerializeField]
        List<TabButtonView> orderedTabButtonViews;

        /// <summary>
        /// Must be at least as long as the button list. Entries may be null for tabs without a
        /// panel.
        /// </summary>
        [SerializeField]
        List<TabContentView> orderedTabContentViews;

		CanvasGroup _canvasGroup;

        public bool Awoken { get; private set; }
        public int ActiveTabIndex { get; private set; }

        void Awake()
        {
			this._canvasGroup = this.GetComponent<CanvasGroup>();

            ActiveTabIndex = GetInitiallyActiveTabIndex();

            for( int i = 0, numTabs = orderedTabButtonViews.Count; i < numTabs; ++i )
            {
                var tab = orderedTabButtonViews[i];

                // Toggle flips state, so it is called only when the button disagrees with the
                // chosen index.
                if (tab.IsActive != (i == ActiveTabIndex))
                {
                    tab.Toggle(animate: false);
                }

                TabContentView content = orderedTabContentViews[i];

                if (content != null)
                {
                    bool newIsShown = (i == ActiveTabIndex);
                    if (content.IsShown != newIsShown)
                    {
                        content.ShowContent(newIsShown);
                    }
                }
            }

            Awoken = true;
        }

        public void SelectTab( int index )
        {
			// -1 is accepted and clears the selection; any other out-of-range index is ignored
			// without effect.
			if( index < -1 || index >= orderedTabButtonViews.Count )
			{
				return;
			}

			if( index == -1 )
			{
				UpdateActiveTab( null );
			}
			else
			{
				UpdateActiveTab( orderedTabButtonViews[ index ] );
			}
        }

		public void SetTabEnabled( int index, bool enabled )
		{
			if( index < 0 || index >= orderedTabButtonViews.Count )
			{
				return;
			}

			orderedTabButtonViews[index].interactable = enabled;

			// Enabling a tab while none is active selects it. Disabling the active tab moves to
			// the nearest enabled tab, or to none if none is left.
			if( enabled && this.ActiveTabIndex == -1 )
			{
				this.UpdateActiveTab( this.orderedTabButtonViews[ index ] );
			}
			else if( !enabled && index == ActiveTabIndex )
			{
				int newIndex = this.FindClosestEnabledTab( index );
				this.UpdateActiveTab( newIndex >= 0 ? this.orderedTabButtonViews[ newIndex ] : null );
			}
		}

        public void OnTabButtonClicked( TabButtonView tabButtonView )
        {
            UpdateActiveTab( tabButtonView );
        }

		/// <summary>
		/// An explicit index is always selected. With no index, the initial tab is reselected only
		/// if the canvas group was non-interactable, for example after DisableTabs cleared the
		/// selection.
		/// </summary>
		public void EnableTabs( int activateIndex = -1 )
		{
			var wasDisabled = !this._canvasGroup.interactable;

			this._canvasGroup.interactable = true;

            if (activateIndex != -1)
            {
                this.SelectTab(activateIndex);
            }

			if( wasDisabled && activateIndex == -1 )
			{
				this.SelectTab( this.GetInitiallyActiveTabIndex() );
			}
		}

		public void DisableTabs()
		{
            this._canvasGroup.interactable = false;
			this.UpdateActiveTab( null );
		}

        int GetDefaultTabIndex()
        {
			int count = orderedTabButtonViews.Count;
			int max = count - 1;
			// If defaultTab is missing from the list, IndexOf gives -1 and is clamped to 0. A null
			// defaultTab picks the last tab, so three tabs give index 2.
			return defaultTab != null ? Mathf.Clamp( orderedTabButtonViews.IndexOf( defaultTab ), 0, max ) : max;
        }

        int GetInitiallyActiveTabIndex()
        {
			int count = orderedTabButtonViews.Count;
			int max = count - 1;

			if( !string.IsNullOrEmpty( savedTabKey ) )
            {
				int selectedTabIndex = RootController.Instance.GamePreferences.GetLastSelectedTab( savedTabKey );
				// A stored -1 falls back to the default tab.
				if( selectedTabIndex == -1 )
				{
					return GetDefaultTabIndex();
				}

				// For example, a saved 5 with 3 tabs clamps to 2. If tab 2 is disabled and tab 1
				// is enabled, the result is 1, which differs from 5, so the preference is
				// rewritten as 1.
				int clampedIndex = Mathf.Clamp( selectedTabIndex, -1, max );

				if( !orderedTabButtonViews[ clampedIndex ].interactable )
				{
					clampedIndex = FindClosestEnabledTab( clampedIndex );
				}

				if( selectedTabIndex != clampedIndex )
				{
					RootController.Instance.GamePreferences.SetLastSelectedTab( savedTabKey, clampedIndex );
				}

                return clampedIndex;
            }

            return GetDefaultTabIndex();
        }

		int FindClosestEnabledTab( int index )
		{
			int min = 0;
			int max = orderedTabButtonViews.Count - 1;

			// Checks distance 1, then 2, and so on, left before right, so ties go to the lower
			// index and the starting tab itself is never checked. For example, from index 2 with
			// tabs 1 and 3 enabled, the result is 1. It returns -1 when no other tab is
			// interactable.
			for( int i = 1; index - i >= min || index + i <= max; ++i )
			{
				if( index - i >= min && orderedTabButtonViews[ index - i ].interactable )
				{
					return index - i;
				}
				if( index + i <= max && orderedTabButtonViews[ index + i ].interactable )
				{
					return index + i;
				}
			}

			return -1;
		}

        void UpdateActiveTab(TabButtonView newTab)
        {
            int prevIndex = ActiveTabIndex;
			// newTab is expected to be one of orderedTabButtonViews.
			int newIndex = newTab == null ? -1 : orderedTabButtonViews.IndexOf( newTab );

            // Reselecting the current tab does nothing: nothing is toggled, saved or raised.
            if( prevIndex == newIndex )
			{
                return;
			}

			if( prevIndex != -1 )
			{
                orderedTabButtonViews[ prevIndex ].Toggle();

                if( orderedTabContentViews[ prevIndex ] != null )
                {
                    orderedTabContentViews[prevIndex].ShowContent(false);
                }
			}

            if( newTab != null )
            {
                ActiveTabIndex = newIndex;

                newTab.Toggle();

                if( orderedTabContentViews[ newIndex ] != null )
                {
                    orderedTabContentViews[newIndex].ShowContent(true);
                }

                if (!string.IsNullOrEmpty(savedTabKey))
                {
                    RootController.Instance.GamePreferences.SetLastSelectedTab(savedTabKey, newIndex);
                }
            }
            else
            {
				ActiveTabIndex = -1;
			}

            // The event fires last, after the buttons, panels and saved preference all reflect the
            // new index.
            FireTabIndexChangedEvent(prevIndex);
        }
    }
}
