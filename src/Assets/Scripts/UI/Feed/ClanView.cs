/*
 * Declares ClanView as a FeedListView with no members of its own.
 */
namespace MELROREN.UI
{
	public class ClanView : FeedListView
	{
	}
}
