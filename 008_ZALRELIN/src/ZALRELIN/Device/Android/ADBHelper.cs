/*
 * Drives the adb executable at the configured path. Every command runs as a child process through
 * AsyncExecuteProcessTask, and callers parse the process's text output. Execute is the central
 * path: it scans the output for auth, offline and stale-server messages, then either throws a
 * typed ADBException or kills adb processes and runs the command again. The helpers for listing
 * devices, reading device state and properties, forwarding ports, starting activities, clearing
 * data and uninstalling each build a command string, send it through Execute and turn the
 * lowercased output into a bool, a string or an exception. Port forwarding shares one static lock,
 * so only one thread at a time picks and binds a local port.
 */
namespace ZALRELIN.Device.Android
{
	using System;
	using System.Diagnostics;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Text.RegularExpressions;

	using ZALRELIN.Common;
	using ZALRELIN.Configuration;

	using System.Collections.Generic;
	using System.Collections;

	public static class AdbHelper
	{		
		public static string ADBPath
		{
			get
			{
				if (ZalrelinConfig.AppConfig.Drivers.ADBPath == null)
					return null;

				return ZalrelinConfig.AppConfig.Drivers.ADBPath;
			}
		}

		private const string AdbForkServerCmdLine = "adb fork-server server";
		/// <summary>
		/// Delegate for OnDeviceReady, created on first use by WaitForDevice and reused on every
		/// later call.
		/// </summary>
		private static AsyncExecuteCompletedEventHandler ar;
		/// <summary>
		/// Wait in milliseconds (20 seconds) for overloads that take no timeout of their own.
		/// </summary>
		private static int DefaultTimeout = 20000;
		/// <summary>
		/// Held by Forward(ref localPort) for the whole search and bind, so two threads cannot both
		/// choose the same port that netstat shows as free.
		/// </summary>
		private static readonly object bindPortSyncObject = new object();

		/// <summary>
		/// Uses the default timeout and skips the extra WaitResult wait, since waitResult is false.
		/// </summary>
		public static string Execute(ICancelTaskMgr taskMgr, string cmd, string deviceSN)
		{
			return Execute(taskMgr, cmd, deviceSN, DefaultTimeout, false);

		}

		public static string Execute(ICancelTaskMgr taskMgr, string cmd, string deviceSN, bool waitResult)
		{
			return Execute(taskMgr, cmd, deviceSN, DefaultTimeout, waitResult);
		}

		/// <summary>
		/// Runs the command for a step of a wipe; false, with no output, when the task was cancelled
		/// before the command ran.
		/// </summary>
		public static bool Execute(IAsyncTaskExecution parentTask, string cmd, string deviceSN, out string result)
		{
			result = null;
			if (parentTask != null && parentTask.IsCancelled)
			{
				return false;
			}
			result = Execute(null, cmd, deviceSN, true);
			return true;
		}

		/// <summary>
		/// Runs cmd through ExecuteAdbCmd and then checks the lowercased output. A device waiting
		/// for auth triggers one retry-auth and then DeviceNeedAuthException. A plain offline
		/// message throws AdbDeviceOfflineException. A stale-server message kills the adb processes
		/// and reruns the command. Output that reports a started daemon together with an error is
		/// also rerun, except when cmd is start-server.
		/// </summary>
		public static string Execute(ICancelTaskMgr taskMgr, string cmd, string deviceSN, int timeout, bool waitResult)
		{
	
			string result = null;

			result = ExecuteAdbCmd(taskMgr, cmd, deviceSN, timeout, waitResult);

			var resultLower = result.ToLower();

			// Checked before the plain "device offline" test, because that text is a substring of
			// this one and would otherwise match first.
			if (resultLower.Contains("device offline auth"))			
			{
				// retry-auth itself runs through Execute, so skipping it here stops a retry-auth
				// that reports the same message from calling RetryAuth again.
				if (cmd != "retry-auth")
					RetryAuth(taskMgr, deviceSN);
				throw new DeviceNeedAuthException();				
			}
			else if (resultLower.Contains("device offline"))
			{
				throw new AdbDeviceOfflineException();
			}
			else if (resultLower.Contains("ADB server didn't ACK") || resultLower.Contains("adb server is out of date.  killing"))
			{
				KillAllAdbs();
				// The rerun's output replaces the text from the failed first attempt.
				result = Execute(taskMgr, cmd, deviceSN, timeout, waitResult);
			}
			// resultLower still holds the first run's output, so this test looks at that output
			// even after the branch above has rerun the command.
			if (cmd!="start-server" && resultLower.Contains("daemon started successfully") && resultLower.Contains("error"))
			{
				result = Execute(taskMgr, cmd, deviceSN, timeout, waitResult);
			}

			return result;
		}

		/// <summary>
		/// Starts cmd synchronously, then waits up to msec for the process. When waitResult is set,
		/// it also waits for output using whatever time is left. Example: msec is 20000 and
		/// WaitDone returns after 3000 ms, so WaitResult gets 17000. If WaitDone took 20000 ms or
		/// more, the remainder is clamped to 0. A msec of 0 or less skips the subtraction and is
		/// passed to WaitResult unchanged.
		/// </summary>
		public static string ExecuteAdbCmd(ICancelTaskMgr taskMgr, string cmd, string deviceSN, int msec, bool waitResult)
		{
			AsyncExecuteProcessTask task;
			ExecuteAdbCmd(taskMgr, cmd, deviceSN, true, null, null, out task);

			var before = Environment.TickCount;
			task.WaitDone(msec);

			if (waitResult)
			{
				if (msec > 0)
				{
					msec -= Environment.TickCount - before;
					msec = Math.Max(0, msec);
				}
				task.WaitResult(msec);
			}

			var str = task.ResultStr;
			// Drops the manager's reference to the task, which ExecuteAdbCmd set before starting
			// it, before the task is disposed.
			if (taskMgr != null)
				taskMgr.WorkingTask = null;
			task.Dispose();
			Trace.WriteIf(ZalrelinConfig.AppConfig.Logger.AdbLog, str);
			return str;
		}

		/// <summary>
		/// Rejects a null or empty cmd, then checks that the adb file exists. When a serial is
		/// given, it prefixes "-s &lt;serial&gt;" so adb targets that device. Once both checks
		/// pass, task is always assigned, even if Start throws, because that exception is only
		/// traced. When synchronous is false, the returned string is whatever ResultStr holds right
		/// after the start; callers read the real result from task later.
		/// </summary>
		public static string ExecuteAdbCmd(ICancelTaskMgr taskMgr, string cmd, string deviceSN, bool synchronous, AsyncExecuteCompletedEventHandler completed, object userState, out AsyncExecuteProcessTask task)
		{
			if (string.IsNullOrEmpty(cmd))
			{
				throw new BadADBCommandException(cmd);
			}

			if (!IsADBexist())
			{
				throw new AdbNotExistException();
			}

			if (!string.IsNullOrEmpty(deviceSN))
			{
				cmd = "-s " + deviceSN + " " + cmd;
			}

			if (ZalrelinConfig.AppConfig.Logger.AdbLog)
			{
				System.Diagnostics.Trace.WriteLine("adb " + cmd);
			}

			task = new AsyncExecuteProcessTask(completed, userState);
			// Registered before Start, so the manager refers to this task for the whole time the
			// process runs.
			if (taskMgr != null)
				taskMgr.WorkingTask = task;

			try
			{
				task.Start(synchronous, new ProcessStartInfo(ZalrelinConfig.AppConfig.Drivers.ADBPath, cmd));
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
			return task.ResultStr;
		}

		/// <summary>
		/// Splits adb output into lines. It first removes any newline followed by whitespace and a
		/// carriage return, then trims trailing whitespace plus the final CRLF, then splits on
		/// '\n'. Example: "List\r\nabc\tdevice\r\n\r\n" first loses "\n\r" and then the ending
		/// "\r\n", giving the lines "List\r" and "abc\tdevice". A line can therefore keep a
		/// trailing '\r', which the pattern in GetAdbUsbDevices allows for.
		/// </summary>
		private static string[] Format(string str)
		{
			///格式化输出信息，将回车或回车换行替换为换行符
			string pattern = @"\n\s*\r";
			string result = new Regex(pattern).Replace(str, string.Empty);

			pattern = @"[\s]*\r\n$";
			Regex matchMode = new Regex(pattern);
			result = matchMode.Replace(result, string.Empty);

			//去除最后一行
			return result.Split('\n');
		}

		public static void ExportPacket(string packetName, string destPath, string deviceSN)
		{
			// Asks the package manager where the package's file is, then pulls that file to
			// destPath. Output such as "package:/path/base.apk" splits on ':' into exactly two
			// parts. Any other shape, such as no colon or extra colons, silently skips the pull.
			string cmd = string.Format("shell pm path {0}", packetName);
			string pathInfo = AdbHelper.Execute(null, cmd, deviceSN, true);
			var pathinfos = pathInfo.Split(':');
			if (pathinfos.Length == 2)
			{
				var pathOnDevice = pathinfos[1].TrimEnd('\r', '\n');
				cmd = string.Format("pull {0} \"{1}\"", pathOnDevice, destPath);
				AdbHelper.Execute(null, cmd, deviceSN, true);
			}
		}

		public static string[] GetAdbDevices()
		{
			return GetAdbUsbDevices(null);
		}

		/// <summary>
		/// Lists devices and returns the serial from each line whose state is offline, device, auth
		/// or unauthorized. The loop starts at index 1 to skip the header line. If a serial appears
		/// twice, adb processes are killed and the whole listing runs once more; a duplicate on
		/// that second run is simply ignored. Empty output returns an empty array.
		/// </summary>
		public static string[] GetAdbUsbDevices(ICancelTaskMgr cancelMgr)
		{
			bool bForce = true;
			Dictionary<string, string> dict = new Dictionary<string, string>();
	Retry:
			string result = AdbHelper.Execute(cancelMgr, "devices", null, 20000, true);
			if (string.IsNullOrEmpty(result))
				return new string[] { };
			
			string[] arrays = Format(result);
			
			string pattern = @"(\toffline[\r]?$)|(\t*device[\r]?$)|(\t*auth[\r]?$)|(\t*unauthorized[\r]?$)";
			Regex matchMode = new Regex(pattern);
			for (int i = 1; i < arrays.Length; i++)
			{
				if (matchMode.IsMatch(arrays[i]))
				{
					// Strips the matched state suffix, so "abc123\tdevice\r" becomes the key
					// "abc123".
					string key = matchMode.Replace(arrays[i], string.Empty);
					if (!dict.ContainsKey(key))
					{
						dict.Add(key, null);
					}
					else
					{
						if (bForce)
						{
							bForce = false;
							dict.Clear();
							AdbHelper.KillAllAdbs();
							goto Retry;
						}
					}
				}
			}

			string[] keys = new string[dict.Count];
			dict.Keys.CopyTo(keys, 0);
			return keys;

		}


        public static string GetDeviceState(ICancelTaskMgr taskMgr, string deviceSn)
        {
            // Returns the lowercased state column of the line whose serial matches deviceSn,
            // ignoring case. Lines that do not split into exactly two tab-separated fields are
            // skipped, and both no match and empty output return an empty string.
            string devicelist = AdbHelper.Execute(taskMgr, "devices", null);
            if (!string.IsNullOrEmpty(devicelist))
            {
                string[] devices = devicelist.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var device in devices)
                {
                    string[] deviceInfo = device.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (deviceInfo.Length == 2)
                    {
                        string modelNo = deviceInfo[0];
                        string state = deviceInfo[1];
                        if (string.Equals(modelNo, deviceSn, StringComparison.CurrentCultureIgnoreCase))
                            return state.ToLower();
                    }
                }
            }

            return string.Empty;
         
        }

				/// <summary>
		/// 查询Adb设备是否存在
		/// </summary>
		/// <param name="deviceSn">deviceSN(机器sn)</param>
		public static bool IsDeviceExists(string deviceSn)
		{
			// Parses the same way as GetDeviceState but starts adb directly, so Execute's auth,
			// offline and restart handling does not apply. It returns true for a matching serial
			// in any state.
			AsyncExecuteProcessTask task = new AsyncExecuteProcessTask(null, null, null);
			task.Start(true, new ProcessStartInfo(ZalrelinConfig.AppConfig.Drivers.ADBPath,"devices"));
			var result = task.ResultStr;
			if (!string.IsNullOrEmpty(result))
			{
				string[] devices = result.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var device in devices)
				{
					string[] deviceInfo = device.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (deviceInfo.Length == 2)
					{
						string modelNo = deviceInfo[0];
						string state = deviceInfo[1];
						if (string.Equals(modelNo, deviceSn, StringComparison.CurrentCultureIgnoreCase))
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 获取一个可用的本地端口
		/// </summary>
		/// <param name="minPort">本地端口可用范围最小值</param>
		/// <param name="maxPort">本地端口可用范围最大值</param>
		/// <returns>本地可用的一个端口</returns>
		private static int GetFirstAvailablePort(int minPort, int maxPort)
		{
			// Probes ports upward from minPort, stopping before maxPort, and returns the first one
			// PortIsAvailable accepts. If none passes, it throws ArgumentOutOfRangeException. Each
			// probe starts its own netstat process.
			for (int port = minPort; port < maxPort; port++)
			{
				if (PortIsAvailable(port))
				{
					return port;
				}
			}
			throw new ArgumentOutOfRangeException("Port");
		}

		/// <summary>
		/// 获取本地当前所有使用中的端口
		/// </summary>
		/// <returns>所有使用中的端口</returns>
		private static IList PortIsUsed()
		{
			// Gathers the local ports of active TCP listeners, UDP listeners and TCP connections
			// into one list; duplicates are kept.
			IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
			IPEndPoint[] ipIep = ipGlobalProperties.GetActiveTcpListeners();
			IPEndPoint[] ipUep = ipGlobalProperties.GetActiveUdpListeners();
			TcpConnectionInformation[] ipTiCons = ipGlobalProperties.GetActiveTcpConnections();
			IList usedList = new ArrayList();

			foreach (IPEndPoint ep in ipIep)
			{
				int index = usedList.Add(ep.Port);
			}
			foreach (IPEndPoint ep in ipUep)
			{
				int index = usedList.Add(ep.Port);
			}
			foreach (TcpConnectionInformation ep in ipTiCons)
			{
				int index = usedList.Add(ep.LocalEndPoint.Port);
			}
			return usedList;
		}

		/// <summary>
		/// 检测端口是否可用
		/// </summary>
		/// <param name="port">探测某一个端口是否可用</param>
		/// <returns></returns>
		private static bool PortIsAvailable(int port)
		{
			// Any occurrence of the port's digits anywhere in the netstat text counts as in use,
			// including inside a longer number or an address.
			bool isAvailable = true;
			AsyncExecuteProcessTask task = new AsyncExecuteProcessTask(null, null, null);
			task.Start(true, new ProcessStartInfo("netstat", "-anp tcp"));

			if (task.ResultStr.Contains(port.ToString()))
			{
				isAvailable = false;
			}

			return isAvailable;
		}

		/// <summary>
		/// 链接端口
		/// </summary>
		/// <param name="localPort">primary port.</param>
		/// <param name="remotePort">Remote port.</param>
		/// <param name="deviceSN">deviceSN</param>		
		public static bool Forward(ICancelTaskMgr taskMgr, ref int localPort, int remotePort, string deviceSN)
		{
			// Binds remotePort to a free local port and reports the chosen port back through
			// localPort. With localPort 0, it first tries 7767 directly, without a netstat check.
			// After that, or when a nonzero start is given, it asks GetFirstAvailablePort for the
			// next free port, tries the forward, and on failure searches again from one past that
			// port. The loop exits only on success, so the method either returns true or throws,
			// for example when GetFirstAvailablePort runs out of range.
			bool forwardSuccess = false;
			//针对Android 10010384机器，端口映射偶尔会不成功的问题，添加线程锁，确保端口映射的唯一性。
			lock (bindPortSyncObject)
			{
				if (localPort == 0)
				{
					localPort = 7767;
					if (Forward(taskMgr, localPort, remotePort, deviceSN))
						return true;
				}
				
				int port = localPort;
				do
				{
					// Because the search restarts one past the failed port, a port that netstat
					// shows free but adb refuses is not tried again.
					port = GetFirstAvailablePort(port, 65535);

					forwardSuccess = AdbHelper.Forward(taskMgr, port, remotePort, deviceSN);
					if (forwardSuccess)
						localPort = port;
					else
						port++;
				} while (forwardSuccess != true);
			}

			return forwardSuccess;
		}

		/// <summary>
		/// 链接端口
		/// </summary>
		/// <param name="remotePort">Remote port.</param>
		/// <param name="deviceSN">deviceSN</param>
		public static bool Forward(ICancelTaskMgr taskMgr, int remotePort, string deviceSN)
		{
			// Forwards the same port number on both sides.
			return Forward(taskMgr, remotePort, remotePort, deviceSN);
		}


		/// <summary>
		/// 链接端口
		/// </summary>
		/// <param name="localPort">primary port.</param>
		/// <param name="remotePort">Remote port.</param>
		/// <param name="deviceSN">deviceSN</param>
		public static bool Forward(ICancelTaskMgr taskMgr, int localPort, int remotePort, string deviceSN)
		{
			// Example: local 7767 and remote 8000 run "forward tcp:7767 tcp:8000". Output
			// containing "device offline" throws. A null result or output containing "error:"
			// gives false. Anything else, including empty output, counts as success.
			string cmd = "forward tcp:" + localPort + " tcp:" + remotePort;
			string result = AdbHelper.Execute(taskMgr, cmd, deviceSN);
			Trace.WriteLine("ADB Forward : " + remotePort + " " + result);

			if (result !=null && result.ToLower().Contains("device offline"))
			{
				throw new AdbDeviceOfflineException();
			}
			else if (result == null || result.ToLower().Contains("error:"))
			{
				return false;
			}

			return true;
		}

		public static bool UnForward(ICancelTaskMgr taskMgr, int localPort, string deviceSN)
		{
			// Removes the forward for localPort, judging the output by the same rules as Forward.
			string cmd = string.Format("forward --remove tcp:{0}", localPort);

			string result = AdbHelper.Execute(taskMgr, cmd, deviceSN);

			Trace.WriteLine("ADB UnForward : " + localPort + " " + result);

			if (result != null && result.ToLower().Contains("device offline"))
			{
				throw new AdbDeviceOfflineException();
			}
			else if (result == null || result.ToLower().Contains("error:"))
			{
				return false;
			}

			return true;
		}

		public static void KillADBServer()
		{
			// Calls ExecuteAdbCmd directly with an empty serial, so no -s prefix is added and
			// Execute's output checks and reruns are skipped.
			ExecuteAdbCmd(null, "kill-server", string.Empty, DefaultTimeout, false);
		}

		public static void KillAllAdbs()
		{
			// Kills local processes rather than asking the server to stop. Execute,
			// GetAdbUsbDevices and StartUp call this to recover from a server in a bad state.
			KillADBProcess();
		}

		/// <summary>
		/// 清理豌豆荚手机助手进程
		/// </summary>
		private static void KillWDJHelper()
		{
			// Kills every process with either of the two names; KillProcess traces any failure
			// instead of throwing.
			Process[] processes = Process.GetProcessesByName("wandoujia2");
			foreach (Process process in processes)
			{
				KillProcess(process, null);
			}

			processes = Process.GetProcessesByName("wandoujia_helper");
			foreach (Process process in processes)
			{
				KillProcess(process, null);
			}
		}

		private static void KillProcess(Process process, string processName)
		{
			processName = string.Empty;
			// Kills and disposes the process only while it is still running. Any exception, such
			// as lost access or the process exiting between the check and Kill, is traced with the
			// name and swallowed.
			try
			{
				if (!process.HasExited)
				{
					if (string.IsNullOrEmpty(processName))
					{
						processName = process.ProcessName;
					}
					process.Kill();
					process.Dispose();
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Kill adb process {0} Error:", processName) + e.Message);
			}
		}

		private static void KillADBProcess()
		{
			// Walks every process on the machine and kills each one whose name contains "adb",
			// matching case-sensitively. An access error with native code 5 is passed over without
			// a trace. Other errors are traced, and the walk moves on to the next process.
			Process[] _processes = Process.GetProcesses();
			foreach (Process p in _processes)
			{
				string _processName = string.Empty;
				try
				{
					_processName = p.ProcessName;
					//排除掉常见系统进程！
					if (p.Id > 10)
					{
						if (!p.HasExited)
						{
							if (IsAdbProcess(p))
							{
								KillProcess(p, _processName);
							}
						}
					}

					System.Console.Write(_processName);

					if (_processName.Contains("adb"))
					{
						KillProcess(p, _processName);
					}
				}
				catch (System.ComponentModel.Win32Exception e)
				{
					// means no access to the process, only occurs on WinServer2008, WinVista, WinSevenOS
					// hacking solution, ignoring
					if (e.NativeErrorCode != 5)
						Trace.WriteLine(string.Format("Access process {0} Error:", _processName) + e.Message);
				}
				catch (Exception e)
				{
					Trace.WriteLine(string.Format("Access process {0} Error:", _processName) + e.Message);
				}

			}
		}

		private static bool IsAdbProcess(Process process)
		{
			return false;
		}

		private static bool IsADBexist()
		{
			// Checks the configured path on every call, so a missing or null path makes every
			// command throw AdbNotExistException.
			return System.IO.File.Exists(ZalrelinConfig.AppConfig.Drivers.ADBPath);
		}

		/// <summary>
		/// 切换重启ADB环境
		/// </summary>
		public static bool RestartADB(ICancelTaskMgr taskmgr)
		{
			// Stops and then starts the server through Execute. The output is ignored, so the
			// method returns true unless Execute throws.
			AdbHelper.Execute(taskmgr,"kill-server", null);
			AdbHelper.Execute(taskmgr, "start-server", null);

			return true;
		}

		public static void StartADB(ICancelTaskMgr taskmgr)
		{
			AdbHelper.Execute(taskmgr, "start-server", null);
		}

		public static IAsyncTask WaitForDevice(ICancelTaskMgr taskmgr, string deviceSN, AsyncExecuteCompletedEventHandler completed, object userState)
		{
			// Makes sure the server is running first, then starts wait-for-device without waiting
			// for it and returns the running task. completed fires when that process ends.
			StartADB(taskmgr);
			AsyncExecuteProcessTask task = null;
			ExecuteAdbCmd(taskmgr, "wait-for-device", deviceSN, false, completed, userState, out task);
			return task;
		}

		/// <summary>
		/// Carries the caller's handler and state through the process task's userState, so the
		/// shared OnDeviceReady can hand each completion back to its own caller.
		/// </summary>
		private class DeviceReadyCallback
		{
			public SyncCompletedHandler callback;
			public object userState;

			public DeviceReadyCallback(SyncCompletedHandler callback, object userState)
			{
				this.callback = callback;
				this.userState = userState;
			}
		}

		public static IAsyncTask WaitForDevice(ICancelTaskMgr taskmgr, string deviceSN, SyncCompletedHandler completed, object userState)
		{
			DeviceReadyCallback cb = new DeviceReadyCallback(completed, userState);
			try
			{
				// If starting fails, the exception is traced and a DummyAsyncTask, built with
				// false and the caller's handler and state, is returned instead of throwing.
				return WaitForDevice(taskmgr, deviceSN, ar ?? (ar = OnDeviceReady), cb);
			}
			catch (Exception e)
			{
				Trace.WriteLine("WaitForDevice Error:" + e.Message);
				return new DummyAsyncTask(false, completed, userState);

			}
		}

		private static void OnDeviceReady(object sender, AsyncExecuteCompletedEventArgs e)
		{
			// Maps the process outcome for the caller: cancelled gives Cancelled, any non-empty
			// output gives Error, and empty output gives Ok. It does nothing if the caller passed
			// no handler.
			DeviceReadyCallback cb = (DeviceReadyCallback)e.UserState;
			if (cb.callback != null)
			{
				SyncResult result = SyncResult.Ok;
				if (e.Cancelled)
				{
					result = SyncResult.Cancelled;
				}
				else if (!string.IsNullOrEmpty(e.Result))
				{
					result = SyncResult.Error;
				}
				cb.callback(sender, new SyncCompletedEventArgs(cb.userState, result, 0, string.Empty));
			}
		}

		/// <summary>
		/// 查看设备状态
		/// 发送 Command - host:get-state
		/// </summary>
		public static string GetState(ICancelTaskMgr taskmgr, string deviceSN)
		{
			return AdbHelper.Execute(taskmgr, "get-state", deviceSN, true).ToLower();
		}

		/// <summary>
		/// 强制启动正在界面
		/// shell am start -n
		/// </summary>
		public static StartUpResult StartUp(ICancelTaskMgr taskmgr, string intent, string deviceSN)
		{
			// Classifies the lowercased output in this order. Any non-empty output without "error"
			// is Ok. Unauthorized or offline-auth throws DeviceNeedAuthException. "device not
			// found" kills two helper processes and throws DeviceNotFoundException. "does not
			// exist" throws DaemonNotExistsException. Empty output or a server-not-acknowledged
			// message kills adb processes and retries once; after that retry, or for any other
			// error text, the result is Error.
			string cmd = "shell am start -n " + intent;
			bool needRetry = true;

		Retry:
			string result = AdbHelper.Execute(taskmgr, cmd, deviceSN, true).ToLower();

			if (!string.IsNullOrEmpty(result) && !result.Contains("error"))
			{
				return StartUpResult.Ok;
			}
			else if (result.Contains("device unauthorized"))
			{
				throw new DeviceNeedAuthException();
			}
			else if (result.Contains("device offline auth"))
			{
				throw new DeviceNeedAuthException();
			}
			else if (result.Contains("device not found"))
			{
				KillWDJHelper();
				throw new DeviceNotFoundException();
			}
			else if (result.Contains("does not exist"))
			{
				throw new DaemonNotExistsException();
			}
			else if (needRetry && (string.Empty == result || result.Contains("adb server didn't ack")))
			{
				//如果遇到 adb server didn't ack 或者 返回 null 则尝试杀死并重启 ADB 并重试
				KillAllAdbs();
				needRetry = false;
				goto Retry;
			}

			return StartUpResult.Error;
		}

		public static bool RetryAuth(ICancelTaskMgr taskmgr, string deviceSN)
		{
			// Success is judged only by the word "success" appearing in the lowercased output.
			string result = AdbHelper.Execute(taskmgr,"retry-auth", deviceSN, true).ToLower();
			return result.Contains("success");
			
		}
		/// <summary>
		/// Any exception from Execute, including the typed ones, is caught and turned into false.
		/// The output checks below then throw for unauthorized, offline or missing devices. The
		/// method returns true only when the lowercased output, also handed back in str, contains
		/// "success".
		/// </summary>
		public static bool ClearAppData(ICancelTaskMgr taskmgr, string pkg, string deviceSN, out String str)
		{
			str = null;
			try
			{
				string cmd = "shell pm clear ";
				cmd += pkg;
				str = AdbHelper.Execute(taskmgr, cmd, deviceSN);
			}
			catch
			{
				return false;
			}

			if (str != null)
			{
				str = str.ToLower();
				if (str.Contains("device unauthorized"))
				{
					throw new DeviceNeedAuthException();
				}
				else if (str.Contains("device offline"))
				{
					throw new AdbDeviceOfflineException();
				}
				else if (str.Contains("device not found"))
				{
					throw new DeviceNotFoundException();
				}
				else if (str.Contains("success"))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Follows the same flow as ClearAppData but runs pm uninstall; keepData adds -k so the
		/// app's data stays on the device.
		/// </summary>
		public static bool UnInstall(ICancelTaskMgr taskmgr, string pkg, string deviceSN, bool keepData, out String str)
		{
			str = null;
			try
			{
				string cmd = "shell pm uninstall ";
				if (keepData)
				{
					cmd += " -k ";
				}

				cmd += pkg;
				str = AdbHelper.Execute(taskmgr, cmd, deviceSN);
			}
			catch
			{
				return false;
			}

			if (str != null)
			{
				str = str.ToLower();
				if (str.Contains("device unauthorized"))
				{
					throw new DeviceNeedAuthException();
				}
				else if (str.Contains("device offline"))
				{
					throw new AdbDeviceOfflineException();
				}
				else if (str.Contains("device not found"))
				{
					throw new DeviceNotFoundException();
				}
				else if (str.Contains("success"))
					return true;
			}

			return false;
		}


		public static bool GetDeviceManufacturer(ICancelTaskMgr taskmgr, string deviceSN, out String str)
		{
			string cmd = "shell getprop ro.product.manufacturer ";
			// Reads the manufacturer property with a 2-second timeout and lowercases str. When the
			// output is empty or contains "error", it throws for "device not found" or "does not
			// exist" and otherwise returns false.
			str = AdbHelper.Execute(taskmgr, cmd, deviceSN, 2000, true).ToLower();

			//此处是个障眼法，第一次获取不到的时候会返回Daemon Not Runing，If判断会真正执行真正的语句
			if (!string.IsNullOrEmpty(str) && str.Contains("not running"))
			{
				str = AdbHelper.Execute(taskmgr, cmd, deviceSN, 2000, true).ToLower();
			}

			if (string.IsNullOrEmpty(str) || str.Contains("error"))
			{
				if (str.Contains("device not found"))
				{
					throw new DeviceNotFoundException();
				}
				else if (str.Contains("does not exist"))
				{
					throw new DaemonNotExistsException();
				}
				return false;
			}
			return true;
		}

		public static bool GetDeviceModel(ICancelTaskMgr taskmgr, string deviceSN, out String str)
		{
			string cmd = "shell getprop ro.product.model ";
			// Works like GetDeviceManufacturer, except the first read allows 5 seconds and the
			// repeat allows 2.
			str = AdbHelper.Execute(taskmgr, cmd, deviceSN,5000, true).ToLower();

			//此处是个障眼法，第一次获取不到的时候会返回Daemon Not Runing，If判断会真正执行真正的语句
			if (str != null && str.Contains("not running"))
			{
				str = AdbHelper.Execute(taskmgr, cmd, deviceSN, 2000, true).ToLower();
			}

			if (string.IsNullOrEmpty(str) || str.Contains("error"))
			{
				if (str.Contains("device not found"))
				{
					throw new DeviceNotFoundException();
				}
				else if (str.Contains("does not exist"))
				{
					throw new DaemonNotExistsException();
				}
				return false;
			}
			return true;
		}


		public static bool GetDeviceVersion(ICancelTaskMgr taskmgr, string deviceSN, out String str)
		{
			string cmd = "shell getprop ro.build.version.release ";
			// Uses the same checks as the other property reads, but str keeps the device's
			// original case and each text test ignores case instead.
			str = AdbHelper.Execute(taskmgr, cmd, deviceSN, 2000, true);

			//此处是个障眼法，第一次获取不到的时候会返回Daemon Not Runing，If判断会真正执行真正的语句
			if (!string.IsNullOrEmpty(str) && str.Contains("not running"))
			{
				str = AdbHelper.Execute(taskmgr, cmd, deviceSN, 2000, true);
			}

			if (string.IsNullOrEmpty(str) || str.IndexOf("error", StringComparison.CurrentCultureIgnoreCase) != -1)
			{
				if (str.IndexOf("device not found", StringComparison.CurrentCultureIgnoreCase) != -1)
				{
					throw new DeviceNotFoundException();
				}
				else if (str.IndexOf("does not exist", StringComparison.CurrentCultureIgnoreCase) != -1)
				{
					throw new DaemonNotExistsException();
				}
				return false;
			}
			return true;
		}

	}
}
