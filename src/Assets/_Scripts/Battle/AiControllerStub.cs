/*
 * AI controller whose card-defeated and energy-increased notifications do nothing; its only
 * behaviour is supplying regular AI properties.
 */
using MELROREN.Model;
using MELROREN.Properties;

namespace MELROREN.Battle
{
    public class AiControllerStub : AiControllerBase
    {
        public override void NotifyOwnCardDefeated(int tableIndex)
        {
        }

        public override void NotifyEnergyIncreased()
        {
        }

        protected override AIProperties CreateAiProperties()
        {
            return new AIPropertiesRegular();
        }
    }
}
