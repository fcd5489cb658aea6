namespace MELROREN.Model
{
    /// <summary>
    /// Common definition for observable values.
    /// </summary>
    public delegate void ValueChangedEventHandler(string ValueKey, object oldValue, object newValue);

    public delegate void IndexedValueChangedEventHandler<T>(int index, T oldValue, T newValue);

}
