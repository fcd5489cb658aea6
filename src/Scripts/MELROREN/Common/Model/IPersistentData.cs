namespace MELROREN.Model
{
	/// <summary>
	/// Marker interface used by other systems to identify which classes save themselves
	/// </summary>
	public interface IPersistentData
	{
		string PrimaryKey {
			get;
		}
	}
}
