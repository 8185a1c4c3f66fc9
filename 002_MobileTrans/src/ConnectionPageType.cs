/*
 * Names four connection pages; Welcome, being first, is the default value.
 */
namespace MobileTrans
{
	public enum ConnectionPageType
	{
        Welcome,
        Connecting,
        Info,
		Error
	}
}
