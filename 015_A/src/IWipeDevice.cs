/*
 * Bundles a settable device with its info, connection, wipe manager and scan manager.
 */
namespace A
{
	public interface IWipeDevice
	{
		CBI Device
		{
			get;
			set;
		}

		OWH DeviceInfo
		{
			get;
		}

		QVD Connection
		{
			get;
		}

		IWipeManager WipeManager
		{
			get;
		}

		IScanManager ScanManager
		{
			get;
		}
	}
}
