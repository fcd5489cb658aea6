using IXBERO.Native2;

namespace MELROREN.Track
{
    /// <summary>
    /// Sends the game's analytics events on to Google Analytics through the native bindings.
    /// </summary>
    public class Tracking : MonoBehaviourSingleton<Tracking>
    {
        /// <summary>
        /// Tracks the event with its label formatted with the arguments.
        /// </summary>
        public void TrackEvent(EventIDs eventId, params object[] labelArgs)
        {
            TrackEvent(new EventBuilder(eventId).FormatLabel(labelArgs));
        }

        public void TrackValueEvent(EventIDs eventId, long value, params object[] labelArgs)
        {
            TrackEvent(new EventBuilder(eventId).FormatLabel(labelArgs).WithValue(value));
        }

        public void TrackEvent(EventBuilder eventBuilder)
        {
            NativeBindings.Instance.GoogleAnalyticsSendEvent(eventBuilder.Category, eventBuilder.Action, eventBuilder.Label, eventBuilder.Value);
        }

        /// <summary>
        /// Tracks a purchase; the price is sent in the currency given, which goes along as the category.
        /// </summary>
        public void TrackTransaction(string orderId, string productId, double price, double tax, double shipping, string currencyCode)
        {
            NativeBindings.Instance.GoogleAnalyticsSendPurchase(orderId, productId, productId, currencyCode, price);
        }
    }
}
