using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.DeviceManagement
{
	/// <summary>
	/// The iPhone listener (the usbmuxd monitor) that reports the iPhones plugged in: started when
	/// a USB device is plugged in, once; a later start finds it running.
	/// </summary>
	public static class DeviceListenerUtils
	{
		public static bool Start ()
		{
			return DeviceListener.Start (null);
		}
	}
}
