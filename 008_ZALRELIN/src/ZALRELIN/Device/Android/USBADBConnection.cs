namespace ZALRELIN.Device.Android
{
	using System;

	using ZALRELIN.Device.Connection;

	/// <summary>
	/// An Android phone on USB, reached through adb by its USB serial number (adb lists it under
	/// that serial). The connection is ready once adb lists the phone as "device".
	/// </summary>
	public class USBADBConnection : USBDeviceConnection
	{
		private const int ReadyTimeout = 20000;

		public USBADBConnection(USBDeviceBaseInfo baseInfo)
			: base(baseInfo)
		{
		}

		/// <summary>
		/// adb needs the phone's debug interface, which the phone shows once USB debugging is on;
		/// its own service and card are checked by the device once connected.
		/// </summary>
		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			DeviceConnectPrepareStatus status = DeviceConnectPrepareStatus.HasDriver | DeviceConnectPrepareStatus.DaemonInstalled | DeviceConnectPrepareStatus.HasSdCard;
			if (DeviceInfo.ContainsExpertInterface())
			{
				status |= DeviceConnectPrepareStatus.SupportUsb;
			}
			return status;
		}

		/// <summary>
		/// Polls adb's device list until the phone is listed as "device". A phone that asks its
		/// user to allow this computer ends a connect in the Auth state; a wait begun in that state
		/// goes on until the user allows it. A phone unlisted or offline past the timeout ends the
		/// wait, offline in the Sleep state (it must be plugged in again).
		/// </summary>
		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
		{
			string serial = ((IDeviceBaseInfo)DeviceInfo).PSN;
			int start = Environment.TickCount;
			while (!task.IsCancelled && !IsLosted)
			{
				string state = AdbHelper.GetDeviceState(null, serial);
				if (state == "device")
				{
					return true;
				}
				if (state == "unauthorized")
				{
					if (Status != DeviceConnectionStatus.Auth)
					{
						Status = DeviceConnectionStatus.Auth;
						task.OnStepChanging(string.Empty, ConnectionStep.AndroidAuthDialog);
						return false;
					}
				}
				else if (Environment.TickCount - start > ReadyTimeout)
				{
					if (state == "offline")
					{
						Status = DeviceConnectionStatus.Sleep;
					}
					return false;
				}
				task.Sleep(500);
			}
			return false;
		}

		/// <summary>
		/// Ends a connect or a wait still running before the connection goes offline.
		/// </summary>
		protected override bool DoDisConnect(IAsyncTaskExecution task, object userState)
		{
			CancelConnect();
			return base.DoDisConnect(task, userState);
		}
	}
}
