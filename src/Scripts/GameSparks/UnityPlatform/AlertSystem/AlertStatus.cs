/*
 * Visibility states of an alert, including the Hiding and Showing transitions.
 */
namespace IXBERO.AlertSystem
{
	public enum AlertStatus
	{
		Hidden,
		Hiding,
		Shown,
		Showing
	}
}
