/*
 * Exposes the single intervalHours value of the packOpeningUpspeed balance group as a float, read
 * through the base class with 0 passed as the default.
 */
namespace MELROREN.Properties
{
    using JetBrains.Annotations;

    [BalancePropertyClass("packOpeningUpspeed", true)]
    public class PackUpspeedProperties : BaseProperties
    {
        private const string IntervalHoursKey = "intervalHours";
        private const string BaseKeyKey = "packOpeningUpspeed";

        public PackUpspeedProperties() : base("packOpeningUpspeed")
        {
        }

        [BalanceProperty("intervalHours")]
        public float IntervalHours
        {
            get { return GetProperty(IntervalHoursKey, 0.0f); }
        }
    }
}
