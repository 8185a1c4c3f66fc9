/*
 * Represents an Apple device attached over USB, in normal, Recovery or DFU mode, and prepares the
 * host side so that it can be reached. The constructor classifies the working mode from the USB
 * product ID, and reads the ECID for Recovery and DFU devices. It then follows arrival and removal
 * events from the wrapped AMDevice. Connection waiting first lets driver installation finish, then
 * starts a mobile-device service: a standalone listener, an installed Apple service, or the
 * program's own service. It then waits up to 30 seconds at a time for the device's UDID,
 * restarting services between waits. Shutdown, reboot and entering recovery run as a nested task
 * that uses lockdown, the diagnostics relay or the recovery-mode API, chosen by working mode.
 */
namespace ZALRELIN.Device.IOS
{
	#region Using Directives

	using System;
	using System.Globalization;
	using System.ServiceProcess;
	using System.Threading.Tasks;

	using ZALRELIN;
	using ZALRELIN.Common;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Connection;
	using ZALRELIN.Device.Interop;
	using ZALRELIN.Device.Interop.NativeMethods;
	using ZALRELIN.Device.IOS.Interop;
	using ZALRELIN.Device.IOS.Protocols;
	using ZALRELIN.Serialization;
	using ZALRELIN.Tasks;

	#endregion

	#region Apple Device Connection

	internal class IOSUSBConnection :
		USBDeviceConnection,
		IIOSDeviceConnection,
		IDeviceConnectionRebootPreventing
	{
		#region Constructors, Destructors

		/// <summary>
		/// The mode check must run before the AMDevice is created, because later logic reads
		/// DeviceInfo.WorkingMode. Arrival events are routed to OnDeviceArrived for the lifetime of
		/// the connection.
		/// </summary>
		public IOSUSBConnection(USBDeviceBaseInfo baseInfo) : base(baseInfo)
		{
			CheckWorkingMode(baseInfo);
			device = new AMDevice(baseInfo.PSN);
			device.Arrived += new DeviceArriveEventHandler(OnDeviceArrived);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The wrapped device is released only on explicit disposal, not from a finalizer.
				device.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Sets baseInfo.WorkingMode from the node's product ID: four IDs mean Recovery, two mean
		/// DFU, and any other ID means Normal. With no device node the mode is left as it was. Only
		/// non-Normal devices get an ECID parsed from the node serial number.
		/// </summary>
		private void CheckWorkingMode(USBDeviceBaseInfo baseInfo)
		{
			DeviceNodeInfo node = baseInfo.DeviceNode;
			if (node != null)
			{
				switch (node.PID)
				{
					case 0x1280:
					case 0x1281:
					case 0x1282:
					case 0x1283:
						baseInfo.WorkingMode = DeviceWorkingMode.Recovery;
						break;
					case 0x1222:
					case 0x1227:
						baseInfo.WorkingMode = DeviceWorkingMode.DFU;
						break;
					default:
						baseInfo.WorkingMode = DeviceWorkingMode.Normal;
						break;
				}
			}

			if ((node != null) && (baseInfo.WorkingMode != DeviceWorkingMode.Normal))
			{
				ulong ecid;
				string sn;
				ParseECID(node.SerialNumber, out ecid, out sn);
				baseInfo.ECID = ecid;
			}
		}

		/// <summary>
		/// Splits the serial string on spaces and reads hex from an ECID: token, so ECID:1A2B
		/// yields 6699. If parsing fails, ecid becomes 0. If the token appears more than once, the
		/// last one wins. A null id throws.
		/// </summary>
		private void ParseECID(string id, out ulong ecid, out string sn)
		{
			ecid = 0;
			sn = String.Empty;

			string[] tokens = id.Split(new char[] { ' ' });
			foreach (string token in tokens)
			{
				if (token.StartsWith("ECID:", StringComparison.InvariantCultureIgnoreCase))
				{
					UInt64.TryParse(
						token.Substring("ECID:".Length),
						NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
						CultureInfo.InvariantCulture, out ecid);
				}
				else if (token.StartsWith("SRNM:", StringComparison.InvariantCultureIgnoreCase))
				{
					// Strips the five-character prefix, then any leading '[' and trailing ']', so
					// SRNM:[ABC] gives ABC.
					sn = token.Substring("ECID:".Length).TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
				}
			}
		}

		/// <summary>
		/// On arrival, normal-mode devices also load their lockdown info and copy it into
		/// DeviceInfo. Recovery and DFU devices only get the plug notification.
		/// </summary>
		private void OnDeviceArrived(object sender, DeviceArriveEventArgs e)
		{
			if (e.IsArrived)
			{
				base.OnPlugged();

				AMDeviceInfo info = device.Info;
				if (DeviceInfo.WorkingMode == DeviceWorkingMode.Normal)
				{
					if (info.LoadInfo())
					{
						UpdateDeviceInfo(null);
					}
				}
			}
			else
			{	// data connection had unarrived, need reset the status
			 	// for driver repair
				if (this.IsOnline)
				{
		            // Status is set to Closed before the disconnect event, so handlers already see
		            // the connection as closed.
		            Status = DeviceConnectionStatus.Closed;
				    OnDisConnected(EventArgs.Empty);
				}
			}
		}

		internal bool InitMiniTunesVersion()
		{
			bool bRet = true;
			return bRet;
		}

		/// <summary>
		/// Outside Interface mode nothing needs checking and Ok is returned. In Interface mode the
		/// result is built from flags: driver-count first, driver-ok when the expected interface,
		/// or for Recovery/DFU the root node, is in a usable state. The service flags are always
		/// added. The service part mainly reorders the preferred service names for
		/// StartiTunesService.
		/// </summary>
		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			if (Mode == DeviceConnectionMode.Interface)
			{
				DeviceConnectPrepareStatus ret = DeviceConnectPrepareStatus.CheckDriverCount;

				if (OSUtils.IsWindows)
				{
					// check driver
					IDeviceNodeInfo expectNode = DeviceInfo.FindExpectInterface();
					// If there is no expected interface in Normal mode, CheckDriver is not set, so
					// the result cannot contain every Ok bit.
					if (expectNode != null)
					{
						DeviceNodeStatus status = expectNode.Status;
						if (status != DeviceNodeStatus.Started &&
							status != DeviceNodeStatus.Enabled &&
							status != DeviceNodeStatus.StartedNoFilter &&
							status != DeviceNodeStatus.HaveProblemNeedReset &&
							status != DeviceNodeStatus.DriverLoadFailed)
						{
							ret |= DeviceConnectPrepareStatus.CheckDriver;
						}
					}
					else
					{
						if (DeviceInfo.WorkingMode != DeviceWorkingMode.Normal)
						{	// try找到设备根节点, 看status是否正常
							DeviceNodeInfo rootNode = this.DeviceInfo.DeviceNode;
							if (rootNode != null)
							{
								DeviceNodeStatus status = this.DeviceInfo.DeviceNode.Status;
								if (status != DeviceNodeStatus.Started &&
									status != DeviceNodeStatus.Enabled &&
									status != DeviceNodeStatus.StartedNoFilter &&
									status != DeviceNodeStatus.HaveProblemNeedReset &&
									status != DeviceNodeStatus.DriverLoadFailed)
								{
									ret |= DeviceConnectPrepareStatus.CheckDriver;
								}
							}
						}
					}
				}
				else
				{	// 非Win平台,认为驱动总是ok的
					// On non-Windows platforms the driver is treated as always ready.
					ret |= DeviceConnectPrepareStatus.CheckDriver;
				}

				// With iTunes 12.1 or later, the newer service name is tried first.
				if (AppleMobileDevice.iTunesVersion.CompareTo(new Version(12, 1)) >= 0)
				{
					mobileServiceOne = mobileServiceNew;
					mobileServiceTwo = mobileServiceOld;
				}

				// check services
				ret |= DeviceConnectPrepareStatus.CheckServiceCount;
				// The name preference changes only when no listener service is running and the
				// preferred name is unusable but the other one is usable.
				if (!DeviceListener.CheckServiceRunning(null, ref serviceType))
				{
					if (!CheckService(mobileServiceOne, ref ret))
					{
						if (CheckService(mobileServiceTwo, ref ret))
						{
							// 交换服务名称优先级
							string swap = mobileServiceOne;
							mobileServiceOne = mobileServiceTwo;
							mobileServiceTwo = swap;
						}
					}
				}
				ret |= DeviceConnectPrepareStatus.CheckService;

				ConnectionDataCollector.SetDataValue(this, ConnectionDataCollectorKeys.IOS_ConnectPrepareCheck,
				    ret.ToString());

				return ret;
			}

			return DeviceConnectPrepareStatus.Ok;
		}

		private bool CheckService(string serviceName)
		{
            DeviceConnectPrepareStatus result = DeviceConnectPrepareStatus.None;
			return CheckService(serviceName, ref result);
		}

		/// <summary>
		/// On Windows, a service counts as usable when its start type is neither Disabled nor
		/// Unknown and a ServiceController can read its status. Reading Status throws for a missing
		/// service; the exception is swallowed and false is returned. A success also sets
		/// serviceOk. Off Windows it always returns false.
		/// </summary>
		private bool CheckService(string serviceName, ref DeviceConnectPrepareStatus result)
		{
            if (OSUtils.IsWindows)
            {
                try
                {
                    ServiceStartType type = ServiceHelper.GetStartType(serviceName);
                    if ((type != ServiceStartType.Disabled) && (type != ServiceStartType.Unknown))
                    {
                        ServiceController service = new ServiceController(serviceName);
                        ServiceControllerStatus status = service.Status;
                        result |= DeviceConnectPrepareStatus.CheckServiceCount;
                        serviceOk = true;
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

			return false;
		}

		public override bool DriverInitialize(IAsyncTaskExecution parentTask, bool installSuccess)
		{
			base.DriverInitialize(parentTask, installSuccess);
			return InitService(parentTask, false);
		}

		/// <summary>
		/// Tries services in order: the standalone listener, then an installed Apple service that
		/// must also pass CheckServiceRunning, then the program's own service after stopping the
		/// Apple ones. On success it records whether the driver check passes. If the Apple service
		/// was newly started, or the caller asks for a restart, it stops the listener and runs the
		/// fix-offline task. Finally it restarts the listener, and serviceOk reflects that last
		/// start.
		/// </summary>
		private bool InitService(IAsyncTaskExecution parentTask, bool needRestart)
		{
			bool changed = false;
			bool ret = DeviceListener.Start(parentTask); // 启动无依赖的独立服务
			serviceType = DeviceListener.RunningServiceType;

			// 如果安装了iTunes, 启动iTunes的服务
			if (!ret)
			{
                ret = StartiTunesService(parentTask, out changed);
				if (ret)
				{
					serviceType = AppleMobileServiceType.Apple;
					ret = DeviceListener.CheckServiceRunning(parentTask, ref serviceType);
				}
			}
			
			// 没有启动itunes 服务, 启动自己的服务
			if (!ret)
			{
				StopiTunesService(parentTask);
				ret = DeviceListener.StartMyAppleService(parentTask, out changed);
				if (ret)
				{
					serviceType = AppleMobileServiceType.MobileGo;
				}
			}

			if (ret)
			{
				// driverIsOk needs every bit of Ok to be present, not just any one of them.
				driverIsOk = ((ConnectPrepareCheck() & DeviceConnectPrepareStatus.Ok) == DeviceConnectPrepareStatus.Ok);
				if (!parentTask.IsCancelled && driverIsOk)
				{
					if ((changed &&
					    (serviceType == AppleMobileServiceType.Apple)) || needRestart)
					{
						DeviceListener.Stop();
						if (parentTask.ExecuteTask(GetFixOfflineTask(true), 0))
						{
							fixedOffline = true;
						}
					}
				}
				ret = DeviceListener.Start(parentTask);
				serviceOk = ret;
			}

			return ret;
		}

		/// <summary>
		/// Cancellation is checked after each slow step so that later steps are skipped. Recovery
		/// and DFU devices are marked Ready but return false, since no lockdown wait applies to
		/// them.
		/// </summary>
		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
		{
            if (task.IsCancelled)
            {
                return false;
            }

            base.WaitDriverInstallDone(task, -1);
			if (task.IsCancelled)
			{
				return false;
			}

            InitService(task, false);
            if (task.IsCancelled)
            {
                return false;
            }

            bool ret = false;
			switch (DeviceInfo.WorkingMode)
			{
				case DeviceWorkingMode.Recovery:
				case DeviceWorkingMode.DFU:
					Status = DeviceConnectionStatus.Ready;
					return false;
				default:
					// 设备需要等待启动 或 正常的总线状态 或 重启锁定服务
					// 重启锁定服务后需要等待设备重新连接, 需要重新定位新接入的设备
					int timeout = 30 * 1000; // 30秒超时

            		IDeviceNodeInfo editionNode = DeviceInfo.FindExpectInterfaceByClass();
            		if (editionNode != null)
            		{
            			if (editionNode.Status == DeviceNodeStatus.Normal)
            			{
            				timeout = 30 * 1000;
            			}
            		}

					// Each failed 30-second wait for the UDID re-runs InitService. It forces a
					// restart only the first time, while the interface is Normal, services and
					// driver are fine and no data connection exists. Once fixedOffline is true,
					// later rounds no longer restart.
					using (IAsyncTask2 waitEvent = DeviceListener.AddWait(device.UDID, null, null))
					{
						while (!task.IsCancelled && !(ret = task.WaitTaskDone(waitEvent, timeout)))
						{
							bool needRestart =
								(!task.IsCancelled &&
								!fixedOffline &&
								(editionNode != null) &&
								(editionNode.Status == DeviceNodeStatus.Normal) &&
								this.serviceOk &&
								this.driverIsOk &&
								this.Status != DeviceConnectionStatus.DataConnected);

							InitService(task, needRestart);
						}
					}

					// Only after the device shows up does the WaitReadyTask run to reach
					// expectState.
					if (ret)
					{
						WaitReadyTask t = new WaitReadyTask(this, expectState, options);
						ret = task.ExecuteTask(t);
					}
					return ret;
			}
		}

		/// <summary>
		/// Does nothing when the task can no longer continue; a null task means it is called from
		/// the arrival handler. Empty model or name values keep the previous ones.
		/// BeginUpdate/EndUpdate bracket the changes so they are published together, even if an
		/// exception occurs.
		/// </summary>
		public void UpdateDeviceInfo(IAsyncTaskExecution task)
		{
			if ((task == null) || task.CanContinue)
			{
				AMDeviceInfo deviceInfo = device.Info;

	            DeviceInfo.BeginUpdate();
				try
				{
		            string s = deviceInfo.Model;
	            	if (!String.IsNullOrEmpty(s))
	            	{
	            		DeviceInfo.Model = s;
	            	}

	            	s = device.Info.DeviceName;
	            	if (!String.IsNullOrEmpty(s))
	            	{
	            		DeviceInfo.FriendlyName = s;
	            	}

		            DeviceInfo.AlternateImages = deviceInfo.GetLargeIconWithColor(DeviceInfo.LargeIcon);
		            DeviceInfo.OSVersion = deviceInfo.ProductVersion;

		            InitMiniTunesVersion();
				}
				finally
				{
					DeviceInfo.EndUpdate();
				}
			}
		}

		protected override bool DoRetryAuth(IAsyncTaskExecution task, object userState)
		{
			return DoFixOffline(task, true);
		}

		/// <summary>
		/// Tries the preferred service name first, then the other one only if the first was
		/// unusable or failed to start. stateChanged reports the last start attempt.
		/// </summary>
		private bool StartiTunesService(IAsyncTaskExecution task, out bool stateChanged)
		{
			bool result = false;
			stateChanged = false;
			
			if (CheckService(mobileServiceOne))
			{
				result = task.ExecuteTask(ServiceHelper.StartService(mobileServiceOne, out stateChanged));
			}

			if (!result && CheckService(mobileServiceTwo))
			{
				result = task.ExecuteTask(ServiceHelper.StartService(mobileServiceTwo, out stateChanged));
			}

			return result;
		}

		/// <summary>
		/// Mirrors StartiTunesService with stop requests; the stateChanged value is discarded.
		/// </summary>
		private bool StopiTunesService(IAsyncTaskExecution task)
		{
			bool result = false;
			bool stateChanged;

			if (CheckService(mobileServiceOne))
			{
				result = task.ExecuteTask(ServiceHelper.StopService(mobileServiceOne, out stateChanged));
			}

			if (!result && CheckService(mobileServiceTwo))
			{
				result = task.ExecuteTask(ServiceHelper.StopService(mobileServiceTwo, out stateChanged));
			}

			return result;
		}

		/// <summary>
		/// The AMDevice session is dropped before the base class tears down the connection.
		/// </summary>
		protected override bool DoDisConnect(IAsyncTaskExecution task, object userState)
		{
			AMDevice d = this.device;
			if (d != null)
			{
				d.DisConnect();
			}

			return base.DoDisConnect(task, userState);
		}

		private void SetUnArrived()
		{
			device.SetUnArrived();
		}

		protected override bool DoEject(IAsyncTaskExecution task, EjectDeviceOptions options)
		{
			bool ret = base.DoEject(task, options);
			return ret;
		}

		/// <summary>
		/// Runs only when the reboot-prevention check allows this kind of shutdown; otherwise it
		/// returns false without doing anything.
		/// </summary>
		protected override bool DoShutdown(IAsyncTaskExecution task, DeviceShutdownKind kind)
		{
            if (this.CheckAndRecordRebootNotPreventing(kind))
            {
                var t = new ShutdownTask(this, kind);
			    return task.ExecuteTask(t, 1);
			}
			return false;
		}

		internal bool DoFixOffline(IAsyncTaskExecution task, bool blockEvents)
		{
			return base.DoFixOffline(task, blockEvents);
		}

		#region Fields

		/// <summary>
		/// Created in the constructor and disposed with the connection; BaseDevice exposes it to
		/// ShutdownTask.
		/// </summary>
		private AMDevice device;
		private bool serviceOk = false;
		/// <summary>
		/// Set by InitService and passed by ref to DeviceListener.CheckServiceRunning, which may
		/// update it.
		/// </summary>
		private AppleMobileServiceType serviceType = AppleMobileServiceType.Unknown;

		private bool driverIsOk = false;
		/// <summary>
		/// Set after the fix-offline task succeeds, so that DoWaitReady stops asking for restarts.
		/// </summary>
		private bool fixedOffline = false;

		private const string mobileServiceOld = "Apple Mobile Device";
		private const string mobileServiceNew = "Apple Mobile Device Service";
		/// <summary>
		/// Preferred and fallback Apple service names; ConnectPrepareCheck may swap or reorder
		/// them.
		/// </summary>
		private string mobileServiceOne = mobileServiceOld;
		private string mobileServiceTwo = mobileServiceNew;

		#endregion

		#region Properties

		public AMDevice BaseDevice
		{
			get { return device; }
		}

		/// <summary>
		/// Hides the base property so callers get the USB-specific info type.
		/// </summary>
		public new USBDeviceBaseInfo DeviceInfo
		{
			get { return base.DeviceInfo; }
		}

		#endregion

        #region Shutdown Task

        /// <summary>
        /// Carries out a shutdown request chosen by kind and working mode. It returns false when
        /// nothing was sent or the device rejected the request.
        /// </summary>
        public class ShutdownTask :
			AsyncTask
		{
			public ShutdownTask(IOSUSBConnection connection, DeviceShutdownKind kind)
			{
				this.connection = connection;
				this.kind = kind;
			}

			protected override bool OnWork(object workUserState)
			{
				bool ret = false;
				USBDeviceBaseInfo baseInfo = connection.DeviceInfo;
				// If a listener vetoes the shutdown, the task cancels itself instead of failing.
				if (connection.OnShutdowning(kind)) // 允许禁止关机
				{
					switch (baseInfo.WorkingMode)
					{
						case DeviceWorkingMode.Normal:
							{
								AMDevice dev = connection.BaseDevice;
								if (dev.IsArrived)
								{
									switch (kind)
									{
										case DeviceShutdownKind.EnterRecovery:
											{
												// Recovery is requested through a lockdown session,
												// which is disposed even if the request throws.
												Session session = dev.NewSession;
												try
												{
													ret = (session.Client.EnterRecovery() == LockdownErrorCode.Success);
												}
												finally
												{
													if (session != null)
													{
														session.Dispose();
													}
												}
											}
											return ret;

										case DeviceShutdownKind.Reboot:
										case DeviceShutdownKind.Shutdown:
											{
												// Restart and shutdown go through the diagnostics
												// relay as an XML plist with a Request key. Success
												// requires a reply whose Status is Success.
												Service service = new Service(dev, AppleMobileServices.DiagnosticsRelay);

												try
												{
													if (service.Start())
													{
														NSDictionary request = new NSDictionary();
														switch (kind)
														{
															case DeviceShutdownKind.Reboot:
																request.Add("Request", "Restart");
																break;

															default:
																request.Add("Request", "Shutdown");
																break;
														}

														ret = service.SendPacket(request, NSPropertyListFormat.Xml);
														if (ret)
														{
															NSDictionary answer;
															if (service.ReceivePacket(out answer))
															{	// status: success
																ret = (answer != null) && answer.TryGetString("Status") == "Success";
															}

															if (ret)
															{
																// The connection is closed as soon as the device
																// accepts, before it actually goes away.
																connection.DoEject(this, EjectDeviceOptions.CloseConnection);
															}

															if (kind == DeviceShutdownKind.Reboot)
															{
																// For reboot, polls every 500 ms for at most 120
																// rounds (60 seconds) until the device is gone or
																// the task is cancelled.
																for (int i = 0; !IsCancelled && dev.IsArrived && (i < 120); i++)
																{
																	this.Sleep(500);
																}
															}
														}
													}
												}
												finally
												{
													if (service != null)
													{
														service.Dispose();
													}
												}
											}
											break;
									}
								}
							}
							break;

						case DeviceWorkingMode.DFU:
							// DFU devices cannot be shut down, so this throws instead of returning
							// false.
							throw new MobileInvalidOperationException("DFU mode cannt support shutdown.", 0);

						case DeviceWorkingMode.Recovery:
							if (kind == DeviceShutdownKind.Reboot)
							{
								// In Recovery mode only reboot is supported: auto-boot is enabled
								// first so the device boots normally, and the interface is closed
								// afterwards. Shutdown requests return false here.
								string devicePath = connection.DeviceInfo.DeviceNode.DevicePath;
								IUSBIOInterface ioInterface = AppleMobileDevice.OpenRecoveryModeDevice(devicePath);
								if (ioInterface != null)
								{
									ret = AppleMobileDevice.AMRecoveryModeDeviceSetAutoBoot(ioInterface, true);
									if (ret)
									{
										ret = AppleMobileDevice.AMRecoveryModeDeviceReboot(ioInterface);
									}
									ioInterface.Close();
								}
							}
							return ret;
					}
				}
				else
				{
					this.Cancel();
				}
				return ret;
			}

			#region Fields & Properties

			private IOSUSBConnection connection;
			private DeviceShutdownKind kind;

			#endregion
		}
		#endregion
	}

	#endregion
}
