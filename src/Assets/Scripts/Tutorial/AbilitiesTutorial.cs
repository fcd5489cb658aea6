using System;
using IXBERO.AlertSystem;
using MELROREN.Model;
using MELROREN.Properties;
using MELROREN.UI;
using MELROREN.Utilities;

namespace MELROREN.Tutorial
{
    /// <summary>
    /// Explains the traits of the cards the opponent plays, within the tutorial that is running.
    /// </summary>
    public class AbilitiesTutorial : TutorialBase
    {
        private const string OpponentTableSlotAnchor = "opponentTableSlot";

        /// <summary>
        /// One explanation: first a text at the card that points at it (it waits for a trigger, e.g. a click, to go on), then,
        /// when extensive, the trait's explanation alert until it is closed.
        /// </summary>
        public class TraitExplanationState
        {
            private readonly AbilitiesTutorial _tutorial;
            private readonly CardProperties.Trait _trait;
            private readonly int _tableSlot;
            private readonly bool _extensive;
            private int _step;

            public event Action<TraitExplanationState> WaitForTrigger;
            public event Action<TraitExplanationState> ExplanationFinished;

            public TraitExplanationState(AbilitiesTutorial tutorial, CardProperties.Trait trait, int tableSlot, bool extensive)
            {
                _tutorial = tutorial;
                _trait = trait;
                _tableSlot = tableSlot;
                _extensive = extensive;
            }

            public void StartExplanation()
            {
                _step = 0;
                _tutorial.ShowText(CalrofenLocalizations.GetTraitExplanation(_trait), OpponentTableSlotAnchor + _tableSlot, autoHideInkDrops: true);
                _tutorial.PointAt(OpponentTableSlotAnchor + _tableSlot);
                EventTools.Fire(WaitForTrigger, this);
            }

            public void GoToNextStep()
            {
                _step++;
                _tutorial.HideTexts(true);
                _tutorial.HidePointers();
                if (_step == 1 && _extensive)
                {
                    AlertController.Instance.Show<TraitExplanationAlert>(alert =>
                    {
                        alert.ShowExplanation(_trait);
                        alert.AddOnHiddenEvent(_ => GoToNextStep());
                    });
                    return;
                }
                EventTools.Fire(ExplanationFinished, this);
            }
        }

        public AbilitiesTutorial(TutorialController controller) : base(controller)
        {
        }

        public TraitExplanationState InitTraitExplanation(CardProperties.Trait trait, PlayerCard card, int tableSlot, bool extensive)
        {
            return new TraitExplanationState(this, trait, tableSlot, extensive);
        }
    }
}
