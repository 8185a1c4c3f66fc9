/*
 * Brings an iOS USB connection from attached to usable, to the level that expectState asks for.
 * OnWork loops while the device stays arrived. Each pass calls WaitReady, which validates an
 * existing pair record or checks escrow, may wait for an unlock, and otherwise blocks in
 * WaitPaired. WaitPaired calls DoPair, which opens a session and retries Pair until
 * CheckAuthStatus says to stop. CheckAuthStatus turns each lockdown error code into a connection
 * Status and a UI step. The fixedOffline field is shared across these methods, so once an offline
 * repair succeeds in a run, later lost-connection codes do not retry it.
 */
using System;
using ZALRELIN.Common;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Tasks;
#pragma warning disable 0618

namespace ZALRELIN.Device.IOS
{
    internal class WaitReadyTask : AsyncTask
    {
        private IOSUSBConnection connection;
        /// <summary>
        /// Captured once from connection.BaseDevice in the constructor; every pairing, escrow and
        /// unlock check below goes through this object.
        /// </summary>
        private AMDevice device;
        
        /// <summary>
        /// Selects the work in OnWork: Arrived succeeds at once, and the other states run the
        /// pairing loop, with extra escrow or MTP checks.
        /// </summary>
        private WaitReadyState expectState;
        private ConnectionOptions options;
        public WaitReadyTask(IOSUSBConnection connection, WaitReadyState expectState, ConnectionOptions options)
        {
            this.connection = connection;
            this.device = connection.BaseDevice;
            this.expectState = expectState;
            this.options = options;
        }

        public USBDeviceBaseInfo DeviceInfo
        {
            get { return connection.DeviceInfo; }
        }

        /// <summary>
        /// Reset to false at the start of each pairing run and set by DoFixOffline results in
        /// WaitReady and CheckAuthStatus, so a successful repair is not repeated.
        /// </summary>
        private bool fixedOffline;
        /// <summary>
        /// Returns false right away if the task can no longer continue, and returns true without
        /// touching the device for Arrived.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            bool result = false;
            if (!CanContinue)
            {
                return result;
            }
            switch (expectState)
            {
                case WaitReadyState.Arrived:
                    result = true;
                    break;
                case WaitReadyState.WaitPaired:
                case WaitReadyState.WaitEscrow:
                case WaitReadyState.WaitMtpReady:
                    connection.Status = DeviceConnectionStatus.Connecting;
                    // Copies the product version into the shared device info before pairing
                    // starts, so it is filled in even if pairing never completes.
                    DeviceInfo.OSVersion = device.Info.ProductVersion;
                    fixedOffline = false;
                    result = false;
                    // Stops on success, on cancellation, when the device leaves, or when the user
                    // denies pairing; any other error code simply starts another WaitReady pass.
                    while (!result && CanContinue && device.IsArrived)
                    {
                        bool firstPaired;
                        var errorCode = WaitReady(this, expectState, out firstPaired);
                        result = (errorCode == LockdownErrorCode.Success);
                        if (result)
                        {
                            //ready
                            connection.Status = DeviceConnectionStatus.WaitReady;
                            OnStepChanging("Ready", TaskStep.UI_END_WAIT_ACTIVATION_OR_TRUST);
                            // firstPaired is false when the device was not usable at the start of
                            // this pass and only became paired through WaitPaired, so the
                            // post-pairing reconnect handling must run.
                            if (!firstPaired)
                            {
                                //fix first pair，第一次配对成后需要等设备重新连接，然后再检查设备是否被重
                                //置
                                var waitArriveTask = DeviceListener.AddWait(device.UDID, null, null);
                                // A false result here, for example no re-arrival within 20 s on
                                // iOS 7, keeps the loop going while the device is still arrived.
                                result = FixFirstPaired(this, waitArriveTask, options);
                                waitArriveTask.Dispose();
                            }
                        }
                        else if (errorCode == LockdownErrorCode.UserDeniedPairing)
                        {
                            break;
                        }
                    }
                    if (result)
                    {
                        //ready
                        connection.Status = DeviceConnectionStatus.WaitReady;
                        OnStepChanging("Ready", TaskStep.UI_END_WAIT_ACTIVATION_OR_TRUST);
                        connection.UpdateDeviceInfo(this);
                        // After pairing, the final result depends on device info being refreshed
                        // and on InitMiniTunesVersion succeeding.
                        result = connection.InitMiniTunesVersion();
                    }
                    if (expectState == WaitReadyState.WaitMtpReady)
                    {
                        // For WaitMtpReady the returned value is whatever WaitMtpReady reports,
                        // and it replaces the earlier result.
                        result = WaitMtpReady();
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Only iOS 7 devices wait here; every other version returns true at once. Arrival,
        /// removal, reset and similar events are suppressed during the wait, and the finally block
        /// ends that suppression even if a wait throws.
        /// </summary>
        private bool FixFirstPaired(IAsyncTaskExecution task, IAsyncTask waitArriveTask, ConnectionOptions options)
        {
            var result = true;
            connection.BeginPreventEvents(PreventingEvents.DeviceArrived | PreventingEvents.DeviceRemoved | PreventingEvents.DeviceDetached | PreventingEvents.DeviceReconnecting | PreventingEvents.DeviceDetached | PreventingEvents.DeviceReset | PreventingEvents.DeviceDFUModeChanged);
            try
            {
                if (device.Info.ProductVersion.Major == 7)
                {
                    //iOS 7设备第一次配对成功需要重插设备
                    var timeOut = Environment.TickCount;
                    // Polls once a second for up to 10 s for the device to drop off. The TickCount
                    // difference stays correct across wraparound because int subtraction is
                    // unchecked by default.
                    while (device.IsArrived && Environment.TickCount - timeOut < 10000)
                    {
                        task.Sleep(1000);
                    }
                    //等待设备重新插入
                    result = task.WaitTaskDone(waitArriveTask, 20000, 0d);
                    if (result)
                    {
                        //Asset Firmware Update服务需在设备连接后一段时间才能生效。
                        task.Sleep(1000);
                    }
                }
            }
            finally
            {
                connection.EndPreventEvents(true);
            }
            return result;
        }

        /// <summary>
        /// Returns Undefined at once if cancelled. Otherwise it makes a quick readiness check, adds
        /// an escrow and unlock check for WaitEscrow, and, on any failure, reports the auth status
        /// and blocks in WaitPaired with no timeout.
        /// </summary>
        private LockdownErrorCode WaitReady(IAsyncTaskExecution task, WaitReadyState expectState, out bool firstPaired)
        {
            var errorCode = LockdownErrorCode.Undefined;
            firstPaired = false;
            if (task.IsCancelled)
            {
                return errorCode;
            }
            if (device.HavePairedRecord())
            {
                errorCode = device.ValidatePair();
                // A Read error from ValidatePair is counted as a valid pairing.
                if (errorCode == LockdownErrorCode.Read)
                {
                    errorCode = LockdownErrorCode.Success;
                }
            }
            else
            {
                // Without a pair record, the escrow service start acts as the readiness probe, and
                // the device is disconnected right after it.
                errorCode = CheckEscrow(task);
                device.DisConnect();
            }
            if (task.IsCancelled)
            {
                return errorCode;
            }
            // True only when the device was usable without a new pairing; OnWork uses this to skip
            // FixFirstPaired.
            firstPaired = (errorCode == LockdownErrorCode.Success);
            var result = firstPaired;
            if (result &&  expectState == WaitReadyState.WaitEscrow)
            {
                errorCode = CheckEscrow(task);
                switch (errorCode)
                {
                    case LockdownErrorCode.PasswordProtected:
                    case LockdownErrorCode.EscrowLocked:
                        result = false;
                        connection.Status = DeviceConnectionStatus.WaitUnlock;
                        if (connection.TipStatus != DeviceConnectionTipStatus.NeedUnlock)
                        {
                            task.OnStepChanging("NeedUnlock", TaskStep.PROMPT_NEED_UNLOCK_IN_IOS);
                        }
                        // Passes -1 and loops until the escrow check succeeds or the task stops.
                        result = WaitUnlockEscrow(task, expectState, -1);
                        if (result)
                        {
                            errorCode = LockdownErrorCode.Success;
                        }
                        break;
                    // result stays true in this branch, so WaitPaired is skipped and ServiceLimit
                    // is returned; OnWork then runs another pass.
                    case LockdownErrorCode.ServiceLimit:
                        //服务端会话已被占用，需要恢复 USB 连接
                        if (!fixedOffline)
                        {
                            fixedOffline = connection.DoFixOffline(task, true);
                            if (!fixedOffline)
                            {
                                connection.Status = DeviceConnectionStatus.NeedReplug;
                                if (connection.TipStatus != DeviceConnectionTipStatus.NeedReplug)
                                {
                                    task.OnStepChanging("NeedReplug", TaskStep.PROMPT_NEED_REPLUG);
                                }
                            }
                        }
                        break;
                    case LockdownErrorCode.EscrowFailure:
                        //EscrowFailure，不能将用户强制解锁
                        device.InvalidEscrowBag();
                        // Changing the code to Undefined sends it to the default branch of
                        // CheckAuthStatus instead of the EscrowFailure branch, so the escrow bag
                        // is invalidated only once.
                        errorCode = LockdownErrorCode.Undefined;
                        result = false;
                        break;
                    case LockdownErrorCode.InvalidHostID:
                    case LockdownErrorCode.InvalidPairRecord:
                        // After Unpair, the false result leads into WaitPaired, which creates a
                        // new pairing.
                        device.Unpair();
                        result = false;
                        break;
                    case LockdownErrorCode.Success:
                        result = true;
                        break;
                    default:
                        result = false;
                        break;
                }
            }
            if (!result)
            {
                // MissingPairRecord skips the status update here; DoPair's own CheckAuthStatus
                // call sets the trust prompt once pairing is tried.
                if (errorCode != LockdownErrorCode.MissingPairRecord)
                {
                    CheckAuthStatus(task, errorCode);
                }
                errorCode = WaitPaired(task, expectState, -1);
            }
            return errorCode;
        }

        /// <summary>
        /// On iOS 7 and later, starting the backup service shows whether the device is locked or
        /// escrow is valid. Older versions always count as Success. Exceptions are logged and
        /// rethrown to the caller.
        /// </summary>
        private LockdownErrorCode CheckEscrow(IAsyncTaskExecution task)
        {
            var result = LockdownErrorCode.Undefined;
            if (device.Info.ProductVersion.Major >= 7)
            {
                try
                {
                    using (var service = new Service(device, BackupService.ServiceName))
                    {
                        //会话不要启用SSL，但后续服务要启用SSL
                        result = service.StartInternal(true, false);
                    }
                }
                catch (Exception e)
                {
                    Loger.Write("Check device unlock error: ", e);
                    throw;
                }
            }
            else
            {
                result = LockdownErrorCode.Success;
            }
            return result;
        }

        /// <summary>
        /// Rechecks escrow every 250 ms until it returns Success or the task stops. Only
        /// PasswordProtected refreshes the unlock prompt; any other code is just retried.
        /// </summary>
        private bool WaitUnlockEscrow(IAsyncTaskExecution task, WaitReadyState expectState, int timeout)
        {
            var result = false;
            while (!result && task.CanContinue)
            {
                var errorCode = CheckEscrow(task);
                switch (errorCode)
                {
                    case LockdownErrorCode.PasswordProtected:
                        connection.Status = DeviceConnectionStatus.WaitUnlock;
                        if (connection.TipStatus != DeviceConnectionTipStatus.NeedUnlock)
                        {
                            task.OnStepChanging("NeedUnlock", TaskStep.PROMPT_NEED_UNLOCK_IN_IOS);
                        }
                        break;
                }
                result = (errorCode == LockdownErrorCode.Success);
                task.Sleep(250);
            }
            return result;
        }

        /// <summary>
        /// Repeats DoPair until Success, UserDeniedPairing or cancellation. An exception is logged,
        /// and the loop retries with the previous code, which is Undefined on the first try.
        /// </summary>
        private LockdownErrorCode WaitPaired(IAsyncTaskExecution task, WaitReadyState expectState, int timeout)
        {
            var errorCode = LockdownErrorCode.Undefined;
            while (errorCode != LockdownErrorCode.Success)
            {
                if (errorCode == LockdownErrorCode.UserDeniedPairing || !task.CanContinue)
                {
                    break;
                }
                try
                {
                    errorCode = DoPair(task, expectState);
                }
                catch (Exception e)
                {
                    Loger.Write(e);
                }
            }
            return errorCode;
        }

        /// <summary>
        /// When the device is absent, it sleeps 10 ms and returns Undefined so WaitPaired retries.
        /// Otherwise it keeps one session and calls Pair every 250 ms. For example,
        /// PairingDialogResponsePending makes CheckAuthStatus return false and Pair is retried,
        /// while UserDeniedPairing returns true and ends the loop.
        /// </summary>
        private LockdownErrorCode DoPair(IAsyncTaskExecution task, WaitReadyState expectState)
        {
            var result = LockdownErrorCode.Undefined;
            if (device.IsArrived)
            {
                using (var session = new Session(device.Id))
                {
                    while ((result != LockdownErrorCode.Success) && task.CanContinue)
                    {
                        result = session.Client.Pair();
                        if (CheckAuthStatus(task, result))
                        {
                            return result;
                        }
                        task.Sleep(250);
                    }
                }
            }
            else
            {
                task.Sleep(10);
            }
            return result;
        }

        /// <summary>
        /// True means the caller should stop retrying Pair in this session; false means keep
        /// waiting for the user or for a repaired connection. Status is set every time, but a UI
        /// step is raised only when TipStatus is not already showing that tip.
        /// </summary>
        private bool CheckAuthStatus(IAsyncTaskExecution task, LockdownErrorCode errorCode)
        {
            var result = false;
            switch (errorCode)
            {
                case LockdownErrorCode.PasswordProtected:
                case LockdownErrorCode.EscrowLocked:
                    connection.Status = DeviceConnectionStatus.WaitUnlock;
                    if (connection.TipStatus != DeviceConnectionTipStatus.NeedUnlock)
                    {
                        task.OnStepChanging("NeedUnlock", TaskStep.PROMPT_NEED_UNLOCK_IN_IOS);
                    }
                    break;
                case LockdownErrorCode.EscrowFailure:
                    //EscrowFailure
                    device.InvalidEscrowBag();
                    // Falls through to the trust prompt after the escrow bag is discarded, and
                    // returns false so pairing keeps waiting.
                    goto case LockdownErrorCode.MissingPairRecord;
                case LockdownErrorCode.MissingHostID:
                case LockdownErrorCode.InvalidHostID:
                case LockdownErrorCode.InvalidPairRecord:
                    // Bad host or pair records are removed first, so the next Pair call starts a
                    // fresh pairing dialog.
                    device.Unpair();
                    goto case LockdownErrorCode.MissingPairRecord;
                case LockdownErrorCode.MissingPairRecord:
                case LockdownErrorCode.PairingDialogResponsePending:
                    connection.Status = DeviceConnectionStatus.WaitUnpaired;
                    if (connection.TipStatus != DeviceConnectionTipStatus.WaitTrust)
                    {
                        task.OnStepChanging("NeedAuth", TaskStep.PROMPT_NEED_AUTH_IN_IOS);
                    }
                    break;
                case LockdownErrorCode.PairingProhibited:
                case LockdownErrorCode.UserDeniedPairing:
                    connection.Status = DeviceConnectionStatus.Untrusted;
                    task.OnStepChanging("UserDeniedAuth", TaskStep.PROMPT_FORBIDDEN_TRUST_IN_IOS);
                    // Denial ends DoPair, and WaitPaired and OnWork both stop on
                    // UserDeniedPairing.
                    result = true;
                    break;
                case LockdownErrorCode.TimeOut:
                // A lost client is repaired at most once per run. If the repair fails, the user is
                // asked to replug and false keeps DoPair retrying in the same session.
                case LockdownErrorCode.MuxConnect:
                    //client lost
                    if (!fixedOffline)
                    {
                        fixedOffline = connection.DoFixOffline(task, true);
                        if (!fixedOffline)
                        {
                            connection.Status = DeviceConnectionStatus.NeedReplug;
                            if (connection.TipStatus != DeviceConnectionTipStatus.NeedReplug)
                            {
                                task.OnStepChanging("NeedReplug", TaskStep.PROMPT_NEED_REPLUG);
                            }
                            return result;
                        }
                    }
                    break;
                case LockdownErrorCode.Read:
                case LockdownErrorCode.Write:
                    // On iOS 11 and later, a read or write failure while waiting for trust
                    // switches the prompt to unlock. Returning true makes WaitPaired open a new
                    // session.
                    if (device.Info.ProductVersion.Major >= 11 && connection.Status == DeviceConnectionStatus.WaitUnpaired)
                    {
                        connection.Status = DeviceConnectionStatus.WaitUnlock;
                        if (connection.TipStatus != DeviceConnectionTipStatus.NeedUnlock)
                        {
                            task.OnStepChanging("NeedUnlock", TaskStep.PROMPT_NEED_UNLOCK_IN_IOS);
                        }
                    }
                    result = true;
                    break;
                case LockdownErrorCode.Success:
                case LockdownErrorCode.NotConnected:
                    result = true;
                    break;
                default:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns at once when the WPD node is already Ready. Otherwise it waits for the unlock,
        /// pauses 200 ms, repairs the connection, and then polls the node every 500 ms for up to 60
        /// s.
        /// </summary>
        private bool WaitMtpReady()
        {
            var result = false;
            if (CanContinue)
            {
                connection.DeviceInfo.DeviceNode.Refresh(true);
                var node = connection.DeviceInfo.DeviceNode.WpdNode;
                //是否无需等待node提升状态
                result = (node != null && node.Status == DeviceNodeStatus.Ready);
                if (!result && WaitUnlock())
                {
                    Sleep(200);
                    if (connection.DoFixOffline(this, true))
                    {
                        var timeOut = Environment.TickCount;
                        while (!result && Environment.TickCount - timeOut < 60000)
                        {
                            connection.DeviceInfo.DeviceNode.Refresh(true);
                            node = connection.DeviceInfo.DeviceNode.WpdNode;
                            result = (node != null && node.Status == DeviceNodeStatus.Ready);
                            if (!result)
                            {
                                //不要消耗太多的CPU
                                Sleep(500);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Polls PasswordProtected every 250 ms. If the unlock step is refused, the task is
        /// cancelled and false is returned. It also returns false when the task stops while the
        /// device is still protected, or stops before the first check; it returns true only once
        /// the device is unlocked.
        /// </summary>
        private bool WaitUnlock()
        {
            var result = true;
            while (CanContinue && (result = device.Info.PasswordProtected))
            {
                connection.Status = DeviceConnectionStatus.WaitUnlock;
                if (connection.TipStatus != DeviceConnectionTipStatus.NeedUnlock && !OnStepChanging("NeedUnlock", TaskStep.PROMPT_NEED_UNLOCK_IN_IOS))
                {
                    Cancel();
                    return false;
                }
                Sleep(250);
            }
            //回复 PasswordProtected 状态
            return !result;
        }
    }
}
