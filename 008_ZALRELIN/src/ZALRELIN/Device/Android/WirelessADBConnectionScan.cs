namespace ZALRELIN.Device.Android
{
	using System;
	using System.Collections.Generic;

	using ZALRELIN.Device.Connection;

	/// <summary>
	/// Android phones adb reaches over the network: adb lists them under their address
	/// (host:port), and "adb connect" adds one.
	/// </summary>
	public static class WirelessADBConnectionScan
	{
		/// <summary>
		/// Adds each phone adb lists under an address. Without adb no phone is found.
		/// </summary>
		public static void Scan(IAsyncTaskExecution task, List<IWirelessConnectionInfo> list)
		{
			string[] serials;
			try
			{
				serials = AdbHelper.GetAdbDevices();
			}
			catch (ADBException)
			{
				return;
			}
			foreach (string serial in serials)
			{
				int port;
				int colon = serial.LastIndexOf(':');
				if (colon > 0 && int.TryParse(serial.Substring(colon + 1), out port))
				{
					list.Add(new WirelessADBConnectionInfo(serial));
				}
			}
		}

		/// <summary>
		/// A task, not started, that runs "adb connect address" (address is host or host:port;
		/// adb takes no second argument); its result is the phone adb then lists.
		/// </summary>
		public static IAsyncTaskControl AddConnection(MobilePlatformID osplatform, string address, string argument2, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask(string.Empty, DoAddConnection, address, completed, userState);
		}

		/// <summary>
		/// adb answers "connected to host:port" or "already connected to host:port"; anything
		/// else ("failed to connect", "unable to connect") is a failure.
		/// </summary>
		private static bool DoAddConnection(AsyncTask task, string address)
		{
			const string connectedTo = "connected to ";
			string result = AdbHelper.Execute(null, "connect " + address, null, true);
			int index = result.IndexOf(connectedTo, StringComparison.OrdinalIgnoreCase);
			if (index < 0)
			{
				return false;
			}
			task.Result = new WirelessADBConnectionInfo(result.Substring(index + connectedTo.Length).Trim());
			return true;
		}

		private class WirelessADBConnectionInfo : IWirelessConnectionInfo
		{
			private readonly string serial;

			public WirelessADBConnectionInfo(string serial)
			{
				this.serial = serial;
			}

			public MobilePlatformID OSPlatform
			{
				get { return MobilePlatformID.Android; }
			}

			public bool IsEqual(IDeviceConnection connection)
			{
				return connection.Mode == DeviceConnectionMode.WiFi && string.Equals(connection.DeviceInfo.Id, serial, StringComparison.OrdinalIgnoreCase);
			}

			public IDeviceConnection CreateConnection()
			{
				DeviceBaseInfo info = new DeviceBaseInfo(serial, serial, string.Empty, string.Empty, string.Empty, string.Empty, MobilePlatformID.Android, string.Empty, string.Empty, false);
				return new WirelessConnection(info, DeviceConnectionMode.WiFi);
			}
		}
	}
}
