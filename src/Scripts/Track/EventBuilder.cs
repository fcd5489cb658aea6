/*
 * Copies an event ID's category and format strings into a builder; FormatAction and FormatLabel
 * replace each format with its string.Format result, WithValue sets the number, and each returns
 * the same builder so the calls chain. Value stays 0 unless WithValue is called.
 */
using System.Globalization;

namespace MELROREN.Track
{
    /// <summary>
    /// An analytics event: its action and label are the event's formats, filled in with FormatAction and FormatLabel.
    /// </summary>
    public class EventBuilder
    {
        public EventBuilder(EventIDs eventId)
        {
            Category = eventId.Category;
            Action = eventId.Action;
            Label = eventId.Label;
        }

        public string Category { get; private set; }
        public string Action { get; private set; }
        public string Label { get; private set; }
        public long Value { get; private set; }

        public EventBuilder FormatAction(params object[] args)
        {
            // The invariant culture keeps numbers the same on every device locale, so 1.5 is
            // written "1.5" and never "1,5".
            Action = string.Format(CultureInfo.InvariantCulture, Action, args);
            return this;
        }

        public EventBuilder FormatLabel(params object[] args)
        {
            Label = string.Format(CultureInfo.InvariantCulture, Label, args);
            return this;
        }

        public EventBuilder WithValue(long value)
        {
            Value = value;
            return this;
        }
    }
}
