/*
 * Reinstalls an app with pm install -r in the device shell, so the package path is read on the
 * device rather than on the PC. The flag -s targets the SD card, -f targets internal memory, and
 * no flag is added otherwise. AppMovePlaceTask takes its inputs and completion handling from
 * AppInstallTask and replaces only OnWork. It estimates progress from the app size with the same
 * formula and reads "success" or the first failure line from the output.
 */
using System;
using System.Diagnostics;
using System.Text;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
    public interface ICancelTaskMgr
    {
        IAsyncTask WorkingTask { get; set; }
        bool IsCancelled { get; }
    }

	/// <summary>
	/// The base is built with overwrite set to true, but OnWork here builds its own command and
	/// always includes -r.
	/// </summary>
	internal class AppMovePlaceTask : AppInstallTask
	{
		/// <summary>
		/// App大小
		/// </summary>
		private long appSize;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="device">Android设备</param>
		/// <param name="pkg">包名</param>
		/// <param name="appInstallMedia">安装介质</param>
		/// <param name="appSize">App大小</param>
		/// <param name="completed">完成回调</param>
		/// <param name="userState">用户状态</param>
		/// <param name="completed2">完成回调2</param>
		/// <param name="userState2">用户状态2</param>
		internal AppMovePlaceTask(AndroidDevice device, string pkg,AppInstallMedia appInstallMedia, long appSize,
			SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2)
            : base(device, pkg, appInstallMedia, true, 
                completed, userState, completed2, userState2)
		{
			this.appSize = appSize;
		}

		protected override bool OnWork(object userState)
		{
			this.OnProgress(0);

            string deviceSN = DeviceSN;
            if (deviceSN != null)
			{
				int startTime = Environment.TickCount;

				try
				{
					StringBuilder sb = new StringBuilder();

					// pm install -r reinstalls in place, so the chosen flag moves the app to the
					// requested storage.
					string cmd = "shell pm install -r ";
					if (this.AppInstallMedia == AppInstallMedia.SD)
					{
						cmd += " -s \"" + Pkg + "\"";
					}
					else if (this.AppInstallMedia == AppInstallMedia.Memory)
					{
						cmd += " -f \"" + Pkg + "\"";
					}
					else
					{
						cmd += " \"" + Pkg + "\"";
					}
					string strOutput = string.Empty;
					sb.Length = 0;

					AsyncExecuteProcessTask task;
					strOutput = AdbHelper.ExecuteAdbCmd(this.device, cmd, deviceSN, true, null, null, out task);
					// Progress is polled only when the size is known. With appSize 0 no division
					// happens, and the string returned by ExecuteAdbCmd is used as it is. A
					// 3,000,000-byte app reaches the 90% cap after 4,500 ms.
					if (task != null && this.appSize > 0)
					{
						while (!task.IsCompleted)
						{
							// 方程：进度百分比 = 当前的时间差值 * 60*1000（ms）  / 字节大小
							int percent = (int)((Environment.TickCount - startTime) * 60000L / appSize);
							percent = Math.Min(90, percent);
							this.OnProgress(percent);

							task.WaitDone(200);
						}

						// The raw adb output is kept as ErrorText whether or not the move
						// succeeds.
						this.ErrorText = task.ResultStr;
						strOutput = task.ResultStr;
					}

					Trace.WriteLine("ADB move App place : " + strOutput);

					if (strOutput != null)
					{
						strOutput = strOutput.ToLower();

						// The exception is caught below and turned into an Error completion. Other
						// exceptions are not caught in this method.
						if (strOutput.Contains("device offline"))
						{
							throw new AdbDeviceOfflineException();
						}
						else if (strOutput.Contains("success"))
						{
							return true;
						}

						string[] lines = strOutput.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string line in lines)
						{
							// Only the first failure line is kept, and the method still returns
							// false.
							if (line.StartsWith("failure "))
							{
								sb.Append(line.Substring("failure ".Length).TrimStart('[').TrimEnd(']'));
								break;
							}
						}
						if (sb.Length > 0)
						{
							strOutput = sb.ToString();
						}
					}
					return false;
				}
                catch (AdbDeviceOfflineException ex)
                {
                    OnCompleted(SyncResult.Error, ex);
                }
			}
			// Reached only when the serial is null or the device was offline.
			return this.IsSuccess;
		}
	}
}
