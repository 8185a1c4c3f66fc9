// Stands in for ZALRELIN.USBDeviceNotifier.USBNotifier, the binding of the native USB watcher: once
// listening, it calls the program back with the USB description of each phone plugged in or out
// (an NSDictionary with locationID, USB Product Name, USB Serial Number, idProduct, idVendor). Here
// the phones are stand-ins, which announce themselves through Announce.
using System;
using System.Collections.Generic;
using MonoMac.Foundation;

namespace ZALRELIN.USBDeviceNotifier
{
	public delegate void USBNotifierCallback (NSDictionary usbDeviceInfo);

	public class USBNotifier
	{
		static readonly List<USBNotifier> listening = new List<USBNotifier> ();
		USBNotifierCallback connected;
		USBNotifierCallback disconnected;

		public void SetUSBNotifierConnectCallback (USBNotifierCallback callback)
		{
			connected = callback;
		}

		public void SetUSBNotifierDisConnectCallback (USBNotifierCallback callback)
		{
			disconnected = callback;
		}

		public void StartListen ()
		{
			lock (listening)
				if (!listening.Contains (this))
					listening.Add (this);
		}

		/// <summary>A phone stand-in plugged in (<paramref name="arrived"/>) or out: every listening notifier is told.</summary>
		public static void Announce (NSDictionary usbDeviceInfo, bool arrived)
		{
			USBNotifier [] notifiers;
			lock (listening)
				notifiers = listening.ToArray ();
			foreach (USBNotifier n in notifiers) {
				USBNotifierCallback callback = arrived ? n.connected : n.disconnected;
				if (callback != null)
					callback (usbDeviceInfo);
			}
		}
	}
}
