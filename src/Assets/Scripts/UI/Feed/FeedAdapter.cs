/*
 * Serves the friends feed cache to an EnhancedScroller as its delegate and picks a cell prefab and
 * row height from each entry's runtime type. The scroller asks for the count, each row's size and
 * each row's cell. GetCellView takes a pooled or new cell for the chosen prefab and hands it the
 * entry and this adapter. Cells call back into RefreshActiveCellViews after they change data.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using MELROREN.Controller;
using UnityEngine;

using TData = GameSparks.FeedController.Entry;

namespace MELROREN.UI
{
	public class FeedAdapter : MonoBehaviour, IEnhancedScrollerDelegate
	{
		/// <summary>
		/// Row type codes; 0 means the entry matched none of the known entry types.
		/// </summary>
		private const int TypeCardUnlock = 1;
		private const int TypeCardUpgrade = 2;
		private const int TypeCardRequest = 3;
		private const int TypeLeagueIncrease = 4;
		private const int TypeBossBattleWon = 5;

		[SerializeField]
		private EnhancedScroller enhancedScroller;

		[SerializeField]
		private FeedCardUnlockCellView cardUnlockPrefab;
		[SerializeField]
		private FeedCardUpgradeCellView cardUpgradePrefab;
		[SerializeField]
		private FeedLeagueIncreaseCellView leagueIncreasePrefab;
		[SerializeField]
		private CardRequestCellView cardRequestPrefab;
		[SerializeField]
		private BossBattleWonCellView bossBattleWonPrefab;

		private GameSparks.MELRORENFeedController _feedController;

		private GameSparks.MELRORENFeedController FeedController
		{
			get
			{
				if (_feedController == null)
				{
					_feedController = RootController.Instance.GameSparksControllerForever.FeedController;
				}
				return _feedController;
			}
		}


		/// <summary>
		/// Read on every call, so counts and rows follow whatever the controller's cache holds at
		/// that moment.
		/// </summary>
		private List<TData> Feed => FeedController.FriendsFeedCache;

		private void Start()
		{
			enhancedScroller.Delegate = this;
		}

		/// <summary>
		/// A full reload is needed when entries are added or removed; RefreshActiveCellViews only
		/// redraws the cells now on screen.
		/// </summary>
		public void NotifyFeedChanged()
		{
			enhancedScroller.ReloadData();
		}

		public void RefreshActiveCellViews()
		{
			enhancedScroller.RefreshActiveCellViews();
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return Feed.Count;
		}

		private int GetCellViewType(EnhancedScroller scroller, int dataIndex)
		{
			TData entry = Feed[dataIndex];
			if (entry is GameSparks.MELRORENFeedController.CardUnlockEntry) { return TypeCardUnlock; }
			if (entry is GameSparks.MELRORENFeedController.CardUpgradeEntry) { return TypeCardUpgrade; }
			if (entry is GameSparks.MELRORENFeedController.CardRequestEntry) { return TypeCardRequest; }
			if (entry is GameSparks.MELRORENFeedController.LeagueIncreaseEntry) { return TypeLeagueIncrease; }
			if (entry is GameSparks.MELRORENFeedController.BossBattleWonEntry) { return TypeBossBattleWon; }
			return 0;
		}

		/// <summary>
		/// Heights come from each prefab's RectTransform, so resizing a prefab resizes its rows;
		/// unknown entries get 250.
		/// </summary>
		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			switch (GetCellViewType(scroller, dataIndex))
			{
				case TypeCardUnlock:
					return ((RectTransform)cardUnlockPrefab.transform).rect.height;
				case TypeCardUpgrade:
					return ((RectTransform)cardUpgradePrefab.transform).rect.height;
				case TypeLeagueIncrease:
					return ((RectTransform)leagueIncreasePrefab.transform).rect.height;
				case TypeCardRequest:
					return ((RectTransform)cardRequestPrefab.transform).rect.height;
				case TypeBossBattleWon:
					return ((RectTransform)bossBattleWonPrefab.transform).rect.height;
				default:
					return 250f;
			}
		}

		/// <summary>
		/// Unknown entries fall back to the card unlock prefab. The as-cast then yields null data,
		/// so that cell shows its error state.
		/// </summary>
		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			switch (GetCellViewType(scroller, dataIndex))
			{
				case TypeCardUnlock:
					return GetGenericCellView(scroller, cardUnlockPrefab, dataIndex);
				case TypeCardUpgrade:
					return GetGenericCellView(scroller, cardUpgradePrefab, dataIndex);
				case TypeLeagueIncrease:
					return GetGenericCellView(scroller, leagueIncreasePrefab, dataIndex);
				case TypeCardRequest:
					return GetGenericCellView(scroller, cardRequestPrefab, dataIndex);
				case TypeBossBattleWon:
					return GetGenericCellView(scroller, bossBattleWonPrefab, dataIndex);
				default:
					return GetGenericCellView(scroller, cardUnlockPrefab, dataIndex);
			}
		}

		/// <summary>
		/// The cast relies on the scroller returning a cell built from the given prefab.
		/// </summary>
		private FeedCellView<T> GetGenericCellView<T>(EnhancedScroller scroller, FeedCellView<T> prefab, int dataIndex)
			where T : TData
		{
			FeedCellView<T> result = scroller.GetCellView(prefab) as FeedCellView<T>;
			result.SetData(Feed[dataIndex] as T, this);
			return result;
		}
	}
}
