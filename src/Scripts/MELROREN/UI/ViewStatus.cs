/*
 * Enumerates the four visibility states a view can be in.
 */
namespace MELROREN.UI
{
	public enum ViewStatus
	{
		Hidden,
		Hiding,
		Shown,
		Showing 
	}
}
