/*
 * Runs the driver stage of a USB device connection as an async task. It goes through each driver
 * location from Local up to Remote. For locations before Remote it downloads and installs a
 * general driver when the config turns that on. For Remote it runs a cloud driver task for iOS
 * devices that are not yet fully prepared. After each pass it rechecks the connection's prepare
 * status and stops once every prepare flag is set. It then may wait for pending installs, calls
 * DriverInitialize, and on the failure paths reports false to the parent task.
 */
using System;
using ZALRELIN.Configuration;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Connection
{
    internal class DriverProcessTask : AsyncTask
    {
        /// <summary>
        /// parentTask is only used to fire a failed completion. prepareStatus is the starting state
        /// and is overwritten by fresh checks during OnWork.
        /// </summary>
        public DriverProcessTask(AsyncTask parentTask, USBDeviceConnection connection, DeviceConnectPrepareStatus prepareStatus, IntPtr wndOwner, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.parentTask = parentTask;
            this.connection = connection;
            this.prepareStatus = prepareStatus;
            this.wndOwner = wndOwner;
        }

        #region Override
        protected override bool OnWork(object workUserState)
        {
            // A task cancelled before it starts returns false without logging or touching the
            // connection.
            if (IsCancelled)
            {
                return false;
            }
            
            // Set only on the Remote pass; when the connection is already fully prepared, the
            // cloud driver step is skipped.
            bool zeroDriver = false;	
            bool driverOk = false;

            Log(String.Format("BaseConfig File Path:{0}", BaseConfig.Instance.FileName));

            // The loop stops early through the break below once the connection reports every
            // prepare flag.
            for (PreferredDriverLocation loc = PreferredDriverLocation.Local; loc <= PreferredDriverLocation.Remote; loc++) {
                // Locations before Remote take the general download/install path; Remote takes the
                // cloud path.
                if (loc < PreferredDriverLocation.Remote) {
                    #region General Process

                    bool isGeneralDriver = BaseConfig.Instance.Drivers.GeneralDriver;

                    if (isGeneralDriver)
                    {
                        ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_General_DownDriver, 0, "Start");
                        DriverDownloadTask downTask
                            = new DriverDownloadTask(connection, prepareStatus, loc);
                        if (!ExecuteTask(downTask, String.Empty, TaskStep.Driver, PrecentConsts.DriverDownload)) {
                            // A failed Local download that reports a remote driver is not logged
                            // as a step failure here; it only redirects the loop.
                            if (loc == PreferredDriverLocation.Local) {
                                if (downTask.DriverInfo != null && downTask.DriverInfo.Location == DriverLocation.Remote) {
                                    // The loop's increment then turns Remote-1 into Remote, so the
                                    // next pass goes straight to the cloud branch and skips any
                                    // locations in between.
                                    loc = PreferredDriverLocation.Remote - 1;
                                }
                            }
                            else {
                                // At a non-Local location, a failed download removes its local
                                // files and records the error text as a failed step.
                                downTask.DeleteLocal(this);
                                ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_General_DownDriver, 1, this.ErrorText);
                            }
                        }
                        else {
                            // Checked after the download so that a cancel during the download
                            // stops the task before an install starts.
                            if (IsCancelled) {
                                return false;
                            }

                            ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_General_DownDriver, 0, "success");

                            // 安装驱动
                            ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_General_InstallDriver, 0, "Start");

                            // The install uses the DriverInfo produced by the download. It is
                            // queued on the shared static scheduler before ExecuteTask runs it.
                            DriverInstallTask installTask = new DriverInstallTask(connection, downTask.DriverInfo, wndOwner, null, null);
                            InstallScheduler.Add(installTask); // 该调度器用来防止安装驱动并发执行
                            driverOk = ExecuteTask(installTask, "InstallDriver", TaskStep.Driver, downTask.DriverInfo.Name, PrecentConsts.Driver);
                            if (!driverOk) {
                                // The install task's error code is only fetched for the step
                                // record; driverOk already holds the failure.
                                int errorCode = IAsyncTaskHelper.WaitResultErrorCode(installTask, 0);
                                ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_General_InstallDriver, 1, "installfail,errorCode = " + errorCode);
                            }
							else {
                                ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_General_InstallDriver, 0, "success");
                            }

                            // Runs after both a failed and a successful install, so the downloaded
                            // files never outlive this pass.
                            downTask.DeleteLocal(this); // 删除本地驱动文件
                        }
                    }

                    #endregion
                }
                else {
                    #region Cloud Process

                    bool isIos = connection.DeviceInfo.OSPlatform == MobilePlatformID.iOS_RW;
                    bool isCloudDriver = BaseConfig.Instance.Drivers.CloudDriver && isIos;

                    // The status is read again because the general passes may have changed it
                    // since the constructor.
                    prepareStatus = connection.ConnectPrepareCheck();
                    zeroDriver = ((prepareStatus & DeviceConnectPrepareStatus.ALL_PREPARE_OK)
                        == DeviceConnectPrepareStatus.ALL_PREPARE_OK);

                    if (!zeroDriver) {
                        // Cloud install needs all of these: the cloud option, an iOS device, a
                        // connection that is neither destroyed nor removed, and the device
                        // interface already present.
                        if (isCloudDriver && connection.Status != DeviceConnectionStatus.Destroyed
                            && connection.Status != DeviceConnectionStatus.DeviceRemoved
                            && ((connection.ConnectPrepareCheck() & DeviceConnectPrepareStatus.DeviceInterfaceOk) == DeviceConnectPrepareStatus.DeviceInterfaceOk)) {
                            ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_Cloud_InstallDriver, 1, "installing");
							CloudDriverProcessTask cloudTask = new CloudDriverProcessTask(connection, prepareStatus, wndOwner, null, null);
                            driverOk = ExecuteTask(cloudTask, String.Empty, TaskStep.DeviceInfo, PrecentConsts.DeviceInformation);
                            ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_Cloud_InstallDriver, driverOk ? 1 : 0, this.ErrorText);
                        }
                    }

                    #endregion
                }

                // Checked after every pass, general or cloud. For example, if the Local install
                // sets every prepare flag, the Remote pass never runs.
                prepareStatus = connection.ConnectPrepareCheck();
                if ((prepareStatus & DeviceConnectPrepareStatus.ALL_PREPARE_OK) == DeviceConnectPrepareStatus.ALL_PREPARE_OK) {
                    break;
                }
            }

            if (CanContinue) {
                if ((prepareStatus & DeviceConnectPrepareStatus.ALL_PREPARE_OK) != DeviceConnectPrepareStatus.ALL_PREPARE_OK) {
                    // 1000 * 60 gives a wait of at most 60000 ms for installs the system is still
                    // running, then the status is read once more.
                    WaitForPendingInstallEvents(1000 * 60);
                    prepareStatus = connection.ConnectPrepareCheck();
                }

                if (CanContinue) {
					// driverOk passed here is the result of the last install attempt, not of the
					// prepare check.
					connection.DriverInitialize(this, driverOk);
                }
            }

            // A fully prepared connection counts as success whatever the install steps returned.
            if ((prepareStatus & DeviceConnectPrepareStatus.ALL_PREPARE_OK) == DeviceConnectPrepareStatus.ALL_PREPARE_OK) {
                driverOk = true;
                // Here the parent task is failed and the step is marked "notworking", but OnWork
                // itself still returns true, because driverOk was just set.
                if ((prepareStatus & DeviceConnectPrepareStatus.DeviceInterfaceOk) != DeviceConnectPrepareStatus.DeviceInterfaceOk) {
                    ConnectionDataCollector.SetStepInfo(connection, ConnectionDataCollectorKeys.Step_General_InstallDriver, 2, "notworking");
                    parentTask.FireCompleted(false);
                    Loger.WriteLine("Driver Process Task Done! No DeviceInterfaceOk ", LogLevel.Message);
                }               
            }
            else if ((prepareStatus & DeviceConnectPrepareStatus.DeviceInterfaceOk) == DeviceConnectPrepareStatus.DeviceInterfaceOk
                && connection.Status != DeviceConnectionStatus.Destroyed
                && connection.Status != DeviceConnectionStatus.DeviceRemoved) {
                // Reached when the connection is not fully prepared but its device interface is
                // present and it is still alive. The task logs the error, fails the parent and
                // returns false.
                ConnectionDataCollector.LogError(connection, String.Format("Install Driver Fail : {0}, {1}", ErrorCode, ErrorText));
                parentTask.FireCompleted(false);
                Loger.WriteLine("Driver Process Task Done! DeviceInterfaceOk ", LogLevel.Message);
                return false; // 已到此,有部分功能已实现，但不能保证驱动一定正常安装
            }

            // All other cases end here: a prepared connection returns true, and an unprepared one
            // without a device interface returns the last driverOk.
            Loger.WriteLine("Driver Process Task Done!", LogLevel.Message);
            return driverOk;
        }


        #endregion

        #region Private Functions

        /// <summary>
        /// Polls until msec milliseconds pass, the task is cancelled, or the device has no pending
        /// install events. TickCount subtraction stays correct across the int wraparound because C#
        /// arithmetic is unchecked by default.
        /// </summary>
        private void WaitForPendingInstallEvents(int msec) {
            int tick = Environment.TickCount;
            while (Environment.TickCount - tick < msec) {
                if (IsCancelled) {
                    return;
                }

                if (!Interop.DeviceHelper.IsPendingInstallEvents(connection.DeviceInfo.Id, 200)) {
                    // 没有进行中的安装任务了
                    return;
                }
            }
        }

        /// <summary>
        /// Messages go to the connection's data collector, not to the general Loger.
        /// </summary>
        protected void Log(string line) {
            ConnectionDataCollector.LogInfo(connection, line);
        }


        #endregion

        #region Fileds

        /// <summary>
        /// Shared between the constructor and OnWork, and updated in OnWork after each
        /// ConnectPrepareCheck.
        /// </summary>
        private DeviceConnectPrepareStatus prepareStatus;
        private USBDeviceConnection connection;
        private IntPtr wndOwner; // 用来安装驱动时弹出安装驱动对话框时，作为父窗口，成为模式对话框以阻止用户对主窗口操作

        /// <summary>
        /// Never awaited here; only FireCompleted(false) is called on it.
        /// </summary>
        private AsyncTask parentTask;

        #endregion
        // 该调度器用来防止安装驱动并发执行
        private static readonly IAsyncTaskScheduler InstallScheduler = new SingleAsyncTaskScheduler();
    }
}
