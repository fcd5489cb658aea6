namespace MELROREN.Properties
{
	/// <summary>
	/// The kind of change made to a property.
	/// </summary>
	public enum PropertyChange
	{
		Added = 0,
		Removed = 1,
		ValueChanged = 2
	}
}
