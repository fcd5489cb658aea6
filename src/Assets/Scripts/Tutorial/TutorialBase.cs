using System;
using IXBERO.Localization;
using MELROREN.Controller;

namespace MELROREN.Tutorial
{
    /// <summary>
    /// A tutorial: a script of steps that shows texts, pointers and highlights on the scene's TutorialPresenter and goes on
    /// when the player clicks or does what it asks. It reports its start and end to the TutorialController, which keeps
    /// the tutorials the player has finished.
    /// </summary>
    public abstract class TutorialBase
    {
        protected TutorialBase(TutorialController controller)
        {
            Controller = controller;
        }

        public TutorialController Controller { get; private set; }

        protected TutorialPresenter Presenter
        {
            get { return MonoBehaviourSingleton<TutorialPresenter>.Instance; }
        }

        public void StartTutorial()
        {
            Controller.StartTutorial(GetType().Name);
            OnTutorialStarted();
        }

        public virtual void OnTutorialStarted()
        {
        }

        public virtual void OnTutorialEnded()
        {
        }

        /// <summary>
        /// Ends the tutorial; it counts as finished when markAsFinished is set. With hideOverlay its texts, pointers and
        /// highlights go and the screen takes clicks again; without, they stay for what comes next.
        /// </summary>
        protected void EndTutorial(bool markAsFinished = true, bool hideOverlay = true)
        {
            if (hideOverlay)
            {
                HideTexts(true);
                HidePointers();
                HideHighlights();
                DisableScreenClick();
                RunOnClick(null);
            }
            Controller.EndCurrentTutorial(markAsFinished);
            OnTutorialEnded();
        }

        protected void ShowText(Localization.RawString text, string anchorId, bool playSound = false, bool showInkDrops = false, bool autoHideInkDrops = false)
        {
            Presenter.ShowText(text, anchorId, playSound, showInkDrops, autoHideInkDrops);
        }

        protected void ShowCenterText(Localization.RawString text, bool playSound = false, bool showInkDrops = false, bool autoHideInkDrops = false)
        {
            ShowText(text, null, playSound, showInkDrops, autoHideInkDrops);
        }

        protected void HideTexts(bool hideInkDrops)
        {
            Presenter.HideTexts(hideInkDrops);
        }

        protected void PointAt(string anchorId)
        {
            Presenter.PointAt(anchorId);
        }

        protected void HidePointers()
        {
            Presenter.HidePointers();
        }

        protected void HideHighlights()
        {
            Presenter.HideHighlights();
        }

        protected void EnableScreenClick()
        {
            Presenter.SetScreenClickEnabled(true);
        }

        protected void DisableScreenClick()
        {
            Presenter.SetScreenClickEnabled(false);
        }

        protected void RunOnClick(Action action)
        {
            Presenter.RunOnClick(action);
        }
    }
}
