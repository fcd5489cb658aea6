namespace MELROREN.UI
{
	public delegate void PageChangedHandler(int currentpage, int maxpage);

	/// <summary>
	/// Represents an interface by which a UI can get informed about the
	/// current page and other page related chagned
	/// </summary>
	public interface IPagedContainer
	{
		event PageChangedHandler pageChangedEvent;

		int CurrentPage{ get; }

		int MaxPage{ get; }
	}
}
