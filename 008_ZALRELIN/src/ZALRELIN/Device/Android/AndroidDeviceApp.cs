/*
 * Runs app operations on an Android device as AsyncTask objects. AndroidAppHelper builds an
 * install, uninstall or move task, starts it and returns it, so the caller follows progress and
 * completion through the handlers. The uninstall task runs pm uninstall through
 * AdbHelper.ExecuteAdbCmd and polls the process while reporting estimated progress. It then turns
 * the adb output into success, or into an ErrorCode and ErrorText. It passes the AndroidDevice as
 * the task's cancel manager, so the device holds the running process task as its WorkingTask.
 */
namespace ZALRELIN.Device.Android
{
	using System;
	using System.Diagnostics;

	using ZALRELIN.Common;
	using ZALRELIN.Configuration;

	static class AndroidAppHelper
	{
		public static AppUninstallTask UnInstallApp(AndroidDevice device, string pkg, bool keepData, SyncCompletedHandler completed, object userState)
		{
			// The device acts as the cancel manager, and its PSN is used as the adb serial.
			AppUninstallTask task = new AppUninstallTask(device, pkg, device.DeviceInfo.PSN, keepData, completed, userState);
			task.Start();
			return task;
		}

		public static AppInstallTask InstallApp(AndroidDevice device, string pkg, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2)
		{
			AppInstallTask task = new AppInstallTask(device, pkg, appInstallMedia, overwrite, completed, userState, completed2, userState2);
			task.Start();
			return task;
		}

		public static AppMovePlaceTask MoveAppPlace(AndroidDevice device, string pkg, AppInstallMedia moveAppDestMedia, long appSize, SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2)
		{
			AppMovePlaceTask task = new AppMovePlaceTask(device, pkg, moveAppDestMedia, appSize, completed, userState, completed2, userState2);
			task.Start();
			return task;
		}
	}

	class AppUninstallTask : AsyncTask
	{
		ICancelTaskMgr taskMgr;
		string pkg;
		string deviceSN;
		bool keepData;
		string resultStr;
		public AppUninstallTask(ICancelTaskMgr taskMgr, string pkg, string deviceSN, bool keepData, SyncCompletedHandler completed, object userState)            
			: base(completed, userState)
		{
			this.taskMgr = taskMgr;
			this.pkg = pkg;
			this.deviceSN = deviceSN;
			this.keepData = keepData;
		}

		protected override bool OnWork(object userState)
		{
			// Returns true only when an output line starts with "success". With a null serial, no
			// command runs and IsSuccess is returned.
			OnProgress(0);
			if (deviceSN != null)
			{
				var t = Environment.TickCount;
				try
				{
					var cmd = "shell pm uninstall ";
					if (keepData)
						cmd += " -k ";
					cmd += pkg;
					AsyncExecuteProcessTask task;
					AdbHelper.ExecuteAdbCmd(taskMgr, cmd, deviceSN, true, null, null, out task);
					if (task != null)
					{
						while (!IsCancelled && !task.IsCompleted)
						{
							// Progress assumes the command takes 3 seconds and is capped at 90, so
							// it never shows done before the result arrives. After 1500 ms it
							// reports 50; from 2700 ms on it reports 90. The loop polls every 200
							// ms.
							var p = (int)((Environment.TickCount - t) * 100L / 3000L);
							p = Math.Min(90, p);
							OnProgress(p);
							task.WaitDone(200);
						}
                        resultStr = task.ResultStr ;
					}

					Trace.WriteLine("ADB uninstall App: " + resultStr);
					if(resultStr!=null) {
					resultStr = resultStr.ToLower();
					// resultStr is lowercased first, so the tests below can use lowercase text and
					// a case-sensitive "failure " prefix.
					if (resultStr.Contains("device offline"))
					{
						ErrorCode = (int)AndroidAppUninstallErrorCode.DeviceOffline;
						ErrorText = "device offline";
						return false;
					}
					else if (resultStr.Contains("device not found"))
					{
						ErrorCode = (int)AndroidAppUninstallErrorCode.DeviceNotExists;
						ErrorText = "device not found";
						return false;
					}	
					var strs = resultStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
						foreach (var str in strs)
						{
							if (str.StartsWith("success", StringComparison.CurrentCultureIgnoreCase))
							{
								return true;
							}
							else if (str.StartsWith("failure "))
							{
								// Example: "failure [uninstall_not_allowed]" gives the ErrorText
								// "uninstall not allowed" and the errCode "notallowed". Enum.Parse
								// then matches that code against the enum names, ignoring case; a
								// code with no match sets Unknown. The loop stops at the first
								// failure line.
								var errCode = str.Substring("failure ".Length).TrimStart('[').TrimEnd(']', '\r');
								ErrorText = errCode.Replace('_', ' ');
								if (!string.IsNullOrEmpty(errCode))
								{
									if (errCode.StartsWith("UNINSTALL_", StringComparison.InvariantCultureIgnoreCase))
									{
										errCode = errCode.Substring("UNINSTALL_".Length);
									}
									errCode = errCode.Replace("_", string.Empty);
								}
								try
								{
									ErrorCode = (int)Enum.Parse(typeof(AndroidAppUninstallErrorCode), errCode, true);
								}
								catch
								{
									ErrorCode = (int)AndroidAppUninstallErrorCode.Unknown;
								}
								break;
							}
						}
                        }
					return false;
				}
                catch (AdbDeviceOfflineException e)
                {
                    // An offline exception completes the task with Error and passes the exception
                    // along, then returns IsSuccess.
                    this.OnCompleted(SyncResult.Error, e);
                    return IsSuccess;
                }
			}

			return IsSuccess;

		}
		/// <summary>
		/// 处理卸载回调
		/// </summary>
		protected void OnCompleted(SyncResult syncState)
		{
			OnCompleted(syncState, null);
		}

		private void OnCompleted(SyncResult result, Exception exception)
		{
			// Only Ok counts as success when the task is marked done.
			DoComplete(result == SyncResult.Ok, exception);
		}
	}
}
