/*
 * Shows a localized "current of max" page label for a paged container found on a linked
 * GameObject. On Start it looks up the IPagedContainer component, subscribes to its page-changed
 * event and fills the label once right away; OnDestroy removes the subscription.
 */
using IXBERO.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MELROREN.UI
{
    public class PageIndicatorPresenter : UIBehaviour
    {
        [SerializeField] private TextMeshProUGUI pageLabel;

        [SerializeField] private GameObject pagedContainerObject;

        public IPagedContainer PagedContainer { get; private set; }

        protected override void Start()
        {
            base.Start();

            // If the linked object has no IPagedContainer component, the cast yields null, nothing
            // is subscribed and the label is left as it was.
            PagedContainer = pagedContainerObject.GetComponent(typeof(IPagedContainer)) as IPagedContainer;
            if (PagedContainer != null)
            {
                PagedContainer.pageChangedEvent += OnPageChanged;
                OnPageChanged(PagedContainer.CurrentPage, PagedContainer.MaxPage);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (PagedContainer != null)
            {
                PagedContainer.pageChangedEvent -= OnPageChanged;
            }
        }

        public void OnPageChanged(int currentpage, int maxpage)
        {
            // Page numbers arrive zero-based and both are shown plus one, so currentpage 0 and
            // maxpage 4 appear as 1 and 5 through the "progress" key.
            TextLocalizer.SetOriginalText(pageLabel, Localization.Format(Localization.Key("progress"), Localization.Integer(currentpage + 1), Localization.Integer(maxpage + 1)));
        }
    }
}
