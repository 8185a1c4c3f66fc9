/*
 * Brings a Windows Phone USB connection to a ready state over MTP, with TRACE defined so the Trace
 * call is compiled in. DoWaitReady waits for the device node to come online, opens an MTP device
 * with retries, and checks the lock screen with retries. It then sets Status to Disconnected,
 * Locked or Connected. While locked, it hands off to WaitPaired, which reuses the mtpDevice field
 * and polls until the screen is unlocked.
 */
#define TRACE
using System.Diagnostics;
using ZALRELIN.Common;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.MTP;

namespace ZALRELIN.Device.WinPhone
{
    internal class WPConnection : USBDeviceConnection
    {
		private ZALRELIN.Device.MTP.MtpDevice mtpDevice;
        public WPConnection(USBDeviceBaseInfo usbBaseInfo)
			: base(usbBaseInfo)
		{
		}

		#region implemented abstract members of DeviceConnection
		/// <summary>
		/// Returns ConnectPrepared whatever the Mode, so the Update branch gives the same answer as
		/// every other mode.
		/// </summary>
		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			if (Mode == DeviceConnectionMode.Update)
			{
				return DeviceConnectPrepareStatus.ConnectPrepared;
			}
			return DeviceConnectPrepareStatus.ConnectPrepared;
		}

		#endregion
		
		#region override

		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
		{
			bool result = true;
			IDeviceNodeInfo deviceNode = this.DeviceInfo.DeviceNode;
			// Polls until the node reports Online; stops early once WaitNoPendingInstall
			// returns false, so the MTP open below can still run against a node that is not
			// online.
			while (deviceNode.Status != DeviceNodeStatus.Online && this.WaitNoPendingInstall(task, 60000))
			{
				task.Sleep(10);
			}
			Loger.WriteLine(string.Format("WPConnection.DoWaitReady pnpDeviceId={0},vid={1},pid={2},add={3}", new object[]
			{
				deviceNode.WpdId,
				deviceNode.PID,
				deviceNode.VID,
				deviceNode.Address
			}));
			// Makes up to five attempts to open the MTP device, 500 ms apart, so when every
			// attempt fails the sleeps add up to 2 s. It stops sooner if the task can no longer
			// continue.
			int attemptsLeft = 5;
			while (attemptsLeft > 0 && task.CanContinue)
			{
				mtpDevice = MtpDeviceHelper.CreateDevice(deviceNode.WpdId);
				if (mtpDevice != null) break;
				attemptsLeft--;
				if (attemptsLeft > 0)
				{
					System.Threading.Thread.Sleep(500);
				}
			}
            if(mtpDevice==null)
            {
                result = false;
                Status = DeviceConnectionStatus.Disconnected;
                Loger.WriteLine("WPConnection CreateDevice is null .. ");

            }
            else
            {
                // Tries the lock-screen query up to three times, 500 ms apart, until one call
                // reports success.
                attemptsLeft = 3;
			bool bIsLockScreen = false;

			while (attemptsLeft > 0 && task.CanContinue)
			{
				bool ret = mtpDevice.IsLockScreen(ref bIsLockScreen);
				if (ret) break;
				attemptsLeft--;
				if (attemptsLeft > 0)
				{
					System.Threading.Thread.Sleep(500);
				}
			}
			
			// A cancel during the retries closes the MTP device and reports Disconnected instead
			// of a lock state.
			if(!task.CanContinue)
			{
				MtpDeviceHelper.CloseMtpDevice(mtpDevice);
				mtpDevice = null;
				Status = DeviceConnectionStatus.Disconnected;
				return false;
			}
			
			if (bIsLockScreen)
			{
				result = false;
				this.Status = DeviceConnectionStatus.Locked;
				task.OnStepChanging("NeedUnlock", TaskStep.NeedUnlock);
				Trace.WriteLine(string.Format("WPConnection this wpdStorageObject is null need unlock.. "));
			}
			else
			{
				this.Status = DeviceConnectionStatus.Connected;
			}
            // Inside this branch, result is false only when the screen was locked. WaitPaired then
            // blocks until unlock or cancel.
            if (result == false)
            {
                result = WaitPaired(task, expectState, -1);
                if (result)
                    Status = DeviceConnectionStatus.Connected;
            }
		mtpDevice = null;
            }

			return result;
		}

		
		#endregion

		/// <summary>
		/// Polls IsLockScreen every 250 ms and raises NeedUnlock on each locked pass. It returns
		/// true once the device reports unlocked, or closes the device and returns false on cancel.
		/// mtpDevice must already be set.
		/// </summary>
		private bool WaitPaired(IAsyncTaskExecution task, WaitReadyState expectState, int timeout)
		{
			bool isPaired = false;
			int tickStart = System.Environment.TickCount;
			bool bIsLockScreen = false;
			
			while (!isPaired)
			{
				if (task.IsCancelled)
				{
					MtpDeviceHelper.CloseMtpDevice(mtpDevice);
					return false;
				}
				mtpDevice.IsLockScreen(ref bIsLockScreen);
				if (bIsLockScreen)
				{
					task.Sleep(250);
					task.OnStepChanging("NeedUnlock", TaskStep.NeedUnlock);
					continue;
				}
				else
				{
					isPaired = true;
					break;
				}
			}
			return isPaired;
		}
    }
}
