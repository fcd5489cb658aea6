namespace MELROREN.Model {
    /// <summary>
    /// Act as a marker for data
    /// whose values can be observed
    /// </summary>
    public interface IObservableData {

        /// <summary>
        /// Occurs when one of changes
        /// its values.
        /// </summary>
        event ValueChangedEventHandler ValueChangedEvent;
    }
}
