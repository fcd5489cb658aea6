// Stand-in for the EnhancedScroller asset (EnhancedUI.EnhancedScroller): a list view that asks its delegate for the number of
// cells, their sizes and their views, stacks the views top to bottom under itself and keeps them as its active cells.
// It does not scroll or recycle: every cell is active.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);

		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}

	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public virtual void RefreshCellView() { }
	}

	public class EnhancedScroller : MonoBehaviour
	{
		readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();

		public IEnhancedScrollerDelegate Delegate { get; set; }

		public void ReloadData()
		{
			foreach (EnhancedScrollerCellView cellView in _activeCellViews)
				Destroy(cellView.gameObject);
			_activeCellViews.Clear();

			float offset = 0f;
			for (int i = 0, count = Delegate.GetNumberOfCells(this); i < count; i++)
			{
				float size = Delegate.GetCellViewSize(this, i);
				EnhancedScrollerCellView cellView = Delegate.GetCellView(this, i, i);
				RectTransform cellTransform = (RectTransform)cellView.transform;
				cellTransform.sizeDelta = new Vector2(cellTransform.sizeDelta.x, size);
				cellTransform.anchoredPosition = new Vector2(0f, -offset);
				offset += size;
				_activeCellViews.Add(cellView);
			}
		}

		public void RefreshActiveCellViews()
		{
			foreach (EnhancedScrollerCellView cellView in _activeCellViews)
				cellView.RefreshCellView();
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			EnhancedScrollerCellView cellView = Instantiate(cellPrefab);
			cellView.transform.SetParent(transform, false);
			return cellView;
		}
	}
}
