/*
 * Classifies the device running the app as desktop, tablet or phone.
 */
namespace IXBERO.Native2
{
	public enum DeviceFormFactor
	{
		Desktop,
		Tablet,
		Phone
	}
}
