/*
 * Wireless Android connection that skips the USB preparation path: its prepare check reports every
 * prerequisite as met, waiting for readiness succeeds at once, and eject only raises the lost
 * event. Connecting goes through a nested task that returns early when the connection already sits
 * at the requested status, and otherwise runs the connection's own connect task inline, closing
 * with the begin and end connection events.
 */
using System;



namespace ZALRELIN.Device.Android
{
	public class WirelessConnection : Connection.DeviceConnection
	{
		public WirelessConnection(DeviceBaseInfo baseInfo, DeviceConnectionMode mode)
			:base(baseInfo, mode)
		{
			
		}

		/// <summary>
		/// Returns the same flag set for any device, so callers see USB support, driver, daemon and
		/// SD card as present without any check.
		/// </summary>
		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			return DeviceConnectPrepareStatus.SupportUsb | DeviceConnectPrepareStatus.HasDriver |DeviceConnectPrepareStatus.DaemonInstalled|
				DeviceConnectPrepareStatus.HasSdCard;
		}

		public override AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options,
			SyncCompletedHandler completed, object userState)
		{
			return new WirelessConnectTask(this, toStatus, wndOwner, options, completed, userState);
		}

		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
		{
			return true;
		}

		protected override bool DoEject(IAsyncTaskExecution task, EjectDeviceOptions options)
		{
			OnLosted();
			return true;
		}

		class WirelessDeviceConnectTask
		{
			public WirelessDeviceConnectTask()
			{
			}

		}

		class WirelessConnectTask : AsyncTask
		{
			WirelessConnection connection;
			DeviceConnectionToStatus toStatus;
			IntPtr wndOwner;
			ConnectionOptions options;

			public WirelessConnectTask(WirelessConnection connection, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options,
				SyncCompletedHandler completed, object userState)
				:base(completed,userState)
			{
				this.connection = connection;
				this.toStatus = toStatus;
				this.wndOwner = wndOwner;
				this.options = options;
			}

			/// <summary>
			/// Connected and Ready are satisfied by either Connected or Debuggee, Debuggee only by
			/// Debuggee, and in those cases no events are raised; for example toStatus Ready with
			/// status Debuggee returns true at once.
			/// </summary>
			protected override bool OnWork(object workUserState)
			{
				switch (toStatus)
				{
					case DeviceConnectionToStatus.Connected:
					case DeviceConnectionToStatus.Ready:
						if (connection.Status == DeviceConnectionStatus.Connected || connection.Status == DeviceConnectionStatus.Debuggee)
							return true;
						break;

					case DeviceConnectionToStatus.Debuggee:
						if (connection.Status == DeviceConnectionStatus.Debuggee)
							return true;
						break;
				}
				this.connection.OnBeginConnected(this);
				try
				{
					return ExecuteTask(this.connection.GetConnectTask(toStatus, wndOwner, options, null, null));
				}
				finally
				{
					// A status still at Connecting after the task, whether from failure, an
					// exception or cancellation, becomes NoDriver before the event arguments
					// capture it, so listeners never see a finished attempt left in Connecting.
					if (this.connection.Status == DeviceConnectionStatus.Connecting)
						this.connection.Status = DeviceConnectionStatus.NoDriver;
					DeviceConnectingEventArgs e = new DeviceConnectingEventArgs(this, this.connection.Status, this.IsCancelled);
					// OnConnected is raised only for an online connection, while OnEndConnected
					// always follows, pairing the earlier OnBeginConnected.
					if (this.connection.IsOnline)
						this.connection.OnConnected(e);
					this.connection.OnEndConnected(e);
				}
			}
		}
	}
}
