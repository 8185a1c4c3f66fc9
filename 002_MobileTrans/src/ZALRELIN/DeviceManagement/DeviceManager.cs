using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Symbian;
using ZALRELIN.Device.WinPhone.Archive;
using ZALRELIN.Device.Management;

namespace ZALRELIN.DeviceManagement
{
	public delegate void DeviceChangedHandler (IMobileDevice device);

	/// <summary>
	/// The phones plugged into the computer, as the program sees them: the USB watcher reports
	/// each USB device plugged in or out, the connection hub then scans again and adds or removes
	/// its connections, and each phone connection gets its device object here.
	/// </summary>
	public static class DeviceManager
	{
		static readonly List<IMobileDevice> devices = new List<IMobileDevice> ();

		static DeviceManager ()
		{
			ConnectionHub.ConnectionInserted += OnConnectionInserted;
			ConnectionHub.ConnectionRemoved += OnConnectionRemoved;
		}

		public static event DeviceChangedHandler DeviceInserted;
		public static event DeviceChangedHandler DeviceRemoved;

		/// <summary>The phones now plugged in (a copy).</summary>
		public static List<IMobileDevice> Devices {
			get {
				lock (devices)
					return new List<IMobileDevice> (devices);
			}
		}

		/// <summary>Whether every connection has been closed, as when the program ends.</summary>
		public static bool IsClosedAlldevice {
			get { return ConnectionHub.IsClosedAll; }
		}

		/// <summary>
		/// A USB device was plugged in (<paramref name="arrived"/>) or out at
		/// <paramref name="location"/>: unless its vendor and product are on the black list, the
		/// hub scans the USB devices again.
		/// </summary>
		public static void OnDeviceArrival (string location, string name, int vendorId, int productId, string serial, bool arrived)
		{
			if (arrived && ConnectionFilter.CheckBlackList (vendorId, productId))
				return;
			ConnectionHub.Scan (null, null);
		}

		/// <summary>
		/// The device object of a phone connection: an iPhone's, a Symbian phone's or a Windows
		/// phone's. (The Android device layer is in no file.)
		/// </summary>
		static IMobileDevice CreateDevice (IDeviceConnection connection)
		{
			switch (connection.DeviceInfo.OSPlatform) {
			case MobilePlatformID.iOS:
				return new IOSDevice (connection);
			case MobilePlatformID.Symbian:
				return new SymbianDevice ((SymbianUSBConnection)connection);
			case MobilePlatformID.Windows:
				return WindowPhoneDeviceManager.CreateDevice (connection);
			}
			return null;
		}

		static void OnConnectionInserted (IDeviceConnection connection)
		{
			IMobileDevice device = CreateDevice (connection);
			if (device == null)
				return;
			lock (devices)
				devices.Add (device);
			DeviceChangedHandler handler = DeviceInserted;
			if (handler != null)
				handler (device);
		}

		static void OnConnectionRemoved (IDeviceConnection connection)
		{
			IMobileDevice device;
			lock (devices) {
				device = devices.Find (d => d.Connection == connection);
				if (device == null)
					return;
				devices.Remove (device);
			}
			DeviceChangedHandler handler = DeviceRemoved;
			if (handler != null)
				handler (device);
		}
	}
}
