/*
 * Tracks iOS devices attached through the usbmuxd socket protocol and keeps them in one shared
 * static list, raising Attached and Detached events as it changes. Start runs a background monitor
 * that sends a listen request over the shared socket, reports the result of its first attempt to
 * the caller, then reads events that add or remove devices and forward pairing notices. Stop
 * cancels the monitor, closes the socket and waits; when the monitor ends, the list is emptied and
 * Detached is raised for each device. Short-lived clients check the service, pull a one-off device
 * list or ask the service to exit, and record which service type replied. AddWait lets a caller
 * wait for a given UDID to appear.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.ServiceProcess;
using System.Collections;

using ZALRELIN.Common;
using ZALRELIN;
using ZALRELIN.Configuration;
using ZALRELIN.Serialization;
using ZALRELIN.Device.Protocols;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// 设备侦听
    /// </summary>
    public static class DeviceListener
    {
        /// <summary>
        /// The running monitor, or null when none runs; Start checks it under initSyncObject, and
        /// DoMonitor and Stop clear it.
        /// </summary>
        private static AsyncTask monitorTask = null;

        /// <summary>
        /// Launches the configured Apple service process and waits for it to report readiness;
        /// returns true once the process prints "Init ok", and serviceStateChanged is set only
        /// then.
        /// </summary>
        public static bool StartMyAppleService(IAsyncTaskExecution parentTask, out bool serviceStateChanged)
        {
            bool result = false;
            serviceStateChanged = false;
            // Probes the lock without keeping it: hasLoc ends up true only when another caller
            // held initSyncObject at that moment, meaning a start was already under way.
            bool hasLoc = !Monitor.TryEnter(initSyncObject);
            if (!hasLoc)
            {
                Monitor.Exit(initSyncObject);
            }

            lock (initSyncObject)
            {
                // A caller that had to wait behind another start first checks whether the service
                // now answers, and returns without launching a second process if it does; an
                // uncontended caller always launches.
                if (hasLoc)
                {
                    if (CheckServiceRunning(parentTask, ref runningServiceType))
                    {
                        return true;
                    }
                }

                ProcessStartInfo psi = new ProcessStartInfo(BaseConfig.Instance.Drivers.AppleServicePath);
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                // The task finishes through OnStartServiceNewLine, which watches each output line,
                // so a parent task or WaitDone below returns as soon as readiness is reported.
                AsyncProcessTask startTask = new AsyncProcessTask(psi, ExecuteWait.WaitOutputLine, null, null);
                startTask.NewOutputLine += OnStartServiceNewLine;
                if (parentTask != null)
                {
                    result = parentTask.ExecuteTask(startTask, 0d);
                }
                else
                {
                    startTask.Start();
                    result = startTask.WaitDone();
                }
                if (result)
                {
                    serviceStateChanged = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Completes the start task successfully when the service prints "Init ok" (in any letter
        /// case); other lines are ignored.
        /// </summary>
        private static void OnStartServiceNewLine(object sender, AsyncTaskReadLineEventArgs e)
        {
            if (string.Equals(e.Result, "Init ok", StringComparison.OrdinalIgnoreCase))
            {
                e.Task.FireCompleted(true);
            }
        }

        /// <summary>
        /// Starts the monitor once and blocks until its first listen attempt has succeeded or
        /// failed, returning that result; if a monitor already exists it returns true at once.
        /// </summary>
        public static bool Start(IAsyncTaskExecution parentTask)
        {
            bool result = false;

            lock (initSyncObject)
            {
                if (monitorTask == null)
                {
                    // The process-exit hook is registered only on the first start, so repeated
                    // Start and Stop cycles never add a second Stop handler.
                    if (!handledExit)
                    {
                        handledExit = true;
                        AppDomain.CurrentDomain.ProcessExit += OnProcExit;
                    }
                    // DoMonitor completes this wait task once, right after its first
                    // usbmuxd_listen call, which is what the waits below block on.
                    WaitAsyncTask task = new WaitAsyncTask();
                    AsyncTask monitor = AsyncTask.NewTask<WaitAsyncTask>("usbmuxd monitor", DoMonitor, task, null, null);
                    // monitorTask is assigned before the monitor starts, so DoMonitor's finally
                    // block clears it again when the first listen fails, however quickly.
                    monitorTask = monitor;
                    monitor.StartInThread();
                    if (parentTask != null)
                    {
                        // The outcome comes from the first listen attempt, not from the monitor's
                        // whole run.
                        result = parentTask.ExecuteTask(task);
                    }
                    else
                    {
                        result = task.WaitDone();
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Stops the monitor when the process exits, so its background thread does not stay blocked
        /// on the socket.
        /// </summary>
        private static void OnProcExit(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Returns true only if a monitor was running; with no monitor it still closes the socket
        /// and returns false at once.
        /// </summary>
        public static bool Stop()
        {
            AsyncTask task = monitorTask;
            if (task != null)
            {
                // Clearing the field before cancelling lets a new Start create a fresh monitor
                // even while this one is still winding down.
                monitorTask = null;
                task.Cancel();
            }
            // Closing the shared socket once the monitor is cancelled makes a blocking receive in
            // get_next_event fail. The monitor loop then sees the cancellation and leaves, and
            // Stop waits for it: a Start that follows has the socket and the device list alone.
            socket.Close();
            if (task != null)
            {
                task.AsyncWaitHandle.WaitOne();
            }

            return task != null;
        }

        /// <summary>
        /// Asks the service, over a separate connection, to stop listening; returns true only when
        /// the reply arrives and reads OK.
        /// </summary>
        public static bool Exit()
        {
            bool result = false;
            using (USBMuxdClient usb = new USBMuxdClient(5000))
            {
                if (usb.Connect() && usb.send_exit_listen_packet())
                {
                    usbmuxd_result res;
                    NSPropertyList outfile;
                    result = usb.usbmuxd_get_result(out res, out outfile) && res == usbmuxd_result.OK;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs on the monitor thread: an outer loop re-listens after a read error, and the inner
        /// loop handles one event per pass.
        /// </summary>
        private static bool DoMonitor(AsyncTask task, WaitAsyncTask startTask)
        {
            bool result = false;
            try
            {
                while (task.CanContinue)
                {
                    try
                    {
                        result = usbmuxd_listen();
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        Loger.WriteLine("Start Listen Error: ", ex);
                    }
                    // The first listen result, success or failure, goes to Start's waiting caller
                    // exactly once; later re-listens never touch it.
                    if (startTask != null)
                    {
                        startTask.FireCompleted(result);
                        startTask = null;
                    }
                    if (result)
                    {
                        try
                        {
                            // Ends when cancelled or when get_next_event returns anything but OK,
                            // such as BadPacket for a missing payload; the outer loop then listens
                            // again while the task may continue.
                            while (task.CanContinue && get_next_event() == usbmuxd_result.OK)
                            {
                                task.Sleep(1);
                            }
                        }
                        catch (Exception exception)
                        {
                            Loger.WriteLine("Listen Event Error: ", exception);
                            // After a read exception the socket is closed before the outer loop
                            // listens again.
                            socket.Close();
                        }
                    }
                    else
                    {
                        // A failed listen ends the monitor, whether on the first attempt or after
                        // a read error.
                        break;
                    }
                }
            }
            finally
            {
                // Runs however the loop ends: every device is removed with a Detached event, and
                // monitorTask is cleared so Start can create a new monitor.
                Cleanup();
                monitorTask = null;
            }
            return result;
        }

        /// <summary>
        /// Connects the shared socket and sends listen requests until one is accepted; on a version
        /// mismatch it changes the protocol version and resends on the same connection.
        /// </summary>
        private static bool usbmuxd_listen()
        {
            bool result = false;
            if (socket.Connect())
            {
                while (true)
                {
                    if (socket.send_listen_packet())
                    {
                        usbmuxd_result res;
                        NSPropertyList outfile;
                        result = socket.usbmuxd_get_result(out res, out outfile) && res == usbmuxd_result.OK;
                        if (result)
                        {
                            if (outfile != null)
                            {
                                //提取服务类型
                                NSDictionary dict = outfile.ContentDict;
                                // A reply whose ServiceType is "MobileGo" marks that service; any
                                // other value, or none, counts as Apple. The same mapping appears
                                // in DoPullDevices and DoCheckService.
                                string serviceType = dict.TryGetValue("ServiceType", string.Empty);
                                if (string.Equals(serviceType, "MobileGo", StringComparison.OrdinalIgnoreCase))
                                {
                                    runningServiceType = AppleMobileServiceType.MobileGo;
                                }
                                else
                                {
                                    runningServiceType = AppleMobileServiceType.Apple;
                                }
                            }
                            break;
                        }
                        else if (res == usbmuxd_result.BADVERSION)
                        {
                            // Version fallback: a rejected 0 becomes 1, a rejected 1 becomes 0,
                            // and a rejected 2 becomes 1, each followed by a resend; for any other
                            // version it logs and returns false.
                            switch (USBMuxdClient.ProtocolVersion)
                            {
                                case 0:
                                    USBMuxdClient.ProtocolVersion = 1;
                                    break;
                                case 1:
                                    USBMuxdClient.ProtocolVersion = 0;
                                    break;
                                case 2:
                                    USBMuxdClient.ProtocolVersion = 1;
                                    break;
                                default:
                                    Loger.WriteLine(string.Format("ERROR: BADVersion {0}",
                                        res), LogLevel.Error);
                                    Loger.WriteLine(string.Format("ERROR: did not get OK but {0}",
                                        res), LogLevel.Error);
                                    return result;
                            }
                        }
                        else
                        {
                            Loger.WriteLine(string.Format("ERROR: did not get OK but {0}",
                                res), LogLevel.Error);
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one packet from the shared socket and applies it; a non-OK receive result is
        /// passed straight back so the monitor loop stops reading.
        /// </summary>
        private static usbmuxd_result get_next_event()
        {
            usbmuxd_result res = usbmuxd_result.Unknown;
            usbmuxd_header header;
            byte[] payload = null;
            int size;
            NSPropertyList outfile;
            res = socket.receive_packet(out header, out payload, out outfile, out size);
            if (res != usbmuxd_result.OK)
            {
                return res;
            }

            if (payload == null)
            {
                Loger.WriteLine("Invalid packet received, payload is missing!", LogLevel.Error);
                return usbmuxd_result.BadPacket;
            }

            if (header.message == usbmuxd_msgtype.DEVICE_ADD)
            {
                // An add payload is read as a device record from offset 0; AddDevice ignores IDs
                // that are already listed.
                usbmuxd_device_record receive = (usbmuxd_device_record)payload.ToStructure(0, typeof(usbmuxd_device_record));
                AddDevice(receive);
            }
            else if (header.message == usbmuxd_msgtype.DEVICE_REMOVE)
            {
                // A remove payload holds only the device ID, read as the first four bytes in the
                // machine's byte order.
                int deviceId = BitConverter.ToInt32(payload, 0);
                RemoveDevice(deviceId);
            }
            else if (header.message == usbmuxd_msgtype.PLIST && outfile != null)
            {
                //paired notification
                if (outfile.ContectType == NSDataType.Dictionary)
                {
                    NSDictionary dict = outfile.ContentDict;
                    string messageType = dict.TryGetValue("MessageType", string.Empty);

                    switch (messageType)
                    {
                        case "Paired":
                            {
                                // A notice without DeviceID looks up ID 0; if no listed device
                                // matches, it is dropped without a log entry.
                                int deviceId = dict.TryGetValue("DeviceID", 0);
                                AMDeviceId device = devices.FindDevice(deviceId);
                                if (device != null)
                                {
                                    device.OnPaired();
                                }

                            }
                            break;
                        case "UnPaired":
                            {
                                int deviceId = dict.TryGetValue("DeviceID", 0);
                                AMDeviceId device = devices.FindDevice(deviceId);
                                if (device != null)
                                {
                                    device.OnUnPaired();
                                }
                            }
                            break;
                    }
                }
            }
            else if (header.length > 0)
            {
                Loger.WriteLine(string.Format("Unexpected message type {0} length {1} received!",
                     header.message, header.length), LogLevel.Error);
            }

            return res;
        }

        /// <summary>
        /// Fetches the current device list once over its own connection and adds each entry;
        /// succeeds only on an OK reply. The version fallback here only goes from 1 to 0, after
        /// which it reconnects and asks again.
        /// </summary>
        private static bool DoPullDevices(AsyncTask task, object userState)
        {
            bool result = false;
            using (USBMuxdClient socket = new USBMuxdClient(5000))
            {
                while (true)
                {
                    if (socket.Connect() && socket.send_list_devices_packet())
                    {
                        usbmuxd_result res;
                        NSPropertyList outfile;
                        if (socket.usbmuxd_get_result(out res, out outfile) && res == usbmuxd_result.OK)
                        {
                            NSDictionary dict = outfile.ContentDict;
                            //提取服务类型
                            string serviceType = dict.TryGetValue("ServiceType", string.Empty);
                            if (string.Equals(serviceType, "MobileGo", StringComparison.OrdinalIgnoreCase))
                            {
                                runningServiceType = AppleMobileServiceType.MobileGo;
                            }
                            else
                            {
                                runningServiceType = AppleMobileServiceType.Apple;
                            }
                            // Each entry's DeviceID sits at the top level, while LocationID,
                            // ProductID and SerialNumber come from its Properties dictionary;
                            // missing values become 0 or an empty string.
                            NSArray deviceArray = dict["DeviceList"] as NSArray;
                            lock (((IList)deviceArray).SyncRoot)
                            {
                                foreach (NSDictionary device in deviceArray)
                                {
                                    NSDictionary properties = (NSDictionary)device["Properties"];
                                    AddDevice(new usbmuxd_device_record()
                                    {
                                        deviceId = device.TryGetValue("DeviceID", 0),
                                        locationId = (int)properties.TryGetValue("LocationID", 0L),
                                        productId = (ushort)properties.TryGetValue("ProductID", 0),
                                        serialNumber = properties.TryGetValue("SerialNumber", string.Empty)
                                    });
                                }
                            }
                            result = true;
                        }
                        else if (res == usbmuxd_result.BADVERSION)
                        {
                            // A BADVERSION reply under any version other than 1 ends the attempt
                            // with false.
                            if (USBMuxdClient.ProtocolVersion == 1)
                            {
                                USBMuxdClient.ProtocolVersion = 0;
                                socket.Close();
                                continue;
                            }
                        }
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the list from the end so each RemoveAt leaves the entries not yet visited where
        /// they are; Detached handlers run while the list lock is held.
        /// </summary>
        private static void Cleanup()
        {
            lock (devices.SyncRoot)
            {
                for (int i = devices.Count - 1; i >= 0;i--)
                {
                    AMDeviceId device = devices[i];
                    devices.RemoveAt(i);
                    OnDetached(new AMDeviceListChangeEventArgs(device));
                }
            }
        }

        /// <summary>
        /// Adds a device unless its ID is already listed, then raises Attached and completes any
        /// waits for its UDID; both happen outside the list lock, and only for a newly added
        /// device.
        /// </summary>
        private static void AddDevice(usbmuxd_device_record devInfo)
        {
            if (Loger.Contain(LogLevel.Debug))
            {
                Loger.WriteFormat(LogLevel.Debug, "DLAddDevice({0}, {1})", devInfo.serialNumber, devInfo.deviceId);
            }
            AMDeviceId device = null;
            lock (devices.SyncRoot)
            {
                if (devices.FindDevice(devInfo.deviceId)==null)
                {
                    device = new AMDeviceId(devInfo.deviceId, devInfo.productId, devInfo.serialNumber,
                        devInfo.locationId);
                    devices.Add(device);
                }
            }

            if (device != null)
            {
                OnAttached(new AMDeviceListChangeEventArgs(device));
                NotificationWaitHandles(true, device.UDID, device);
            }
        }

        /// <summary>
        /// Removes the device with the given ID; an unknown ID is only logged. Detached handlers
        /// see the device before it is disposed.
        /// </summary>
        private static void RemoveDevice(int deviceId)
        {
            AMDeviceId device = null;
            lock (devices.SyncRoot)
            {
                device = devices.FindDevice(deviceId);
                if (device != null)
                {
                    devices.Remove(device);
                }
                else
                {
                    Loger.WriteLine(string.Format("WARNING: got device remove message for handle {0}, but couldn't find the corresponding handle in the device list. This event will be ignored.", deviceId), LogLevel.Error);
                }
            }

            if (device != null)
            {
                if (Loger.Contain(LogLevel.Debug))
                {
                    Loger.WriteFormat(LogLevel.Debug, "DLRemoveDevice({0}, {1})", device.UDID, device.Id);
                }
                OnDetached(new AMDeviceListChangeEventArgs(device));
                device.Dispose();
            }
        }

        /// <summary>
        /// Checks whether the service accepts a listen request, running the check under parentTask
        /// when given; without a parent task any exception just yields false.
        /// </summary>
        public static bool CheckServiceRunning(IAsyncTaskExecution parentTask, ref AppleMobileServiceType serviceType)
        {
            bool ret = false;
            if (parentTask != null)
            {
                ret = parentTask.ExecuteTask(GetCheckServiceTask(), 0d);
            }
            else
            {
                try
                {
                    ret = DoCheckService(null, null);
                }
                catch (Exception)
                {
                }
            }

            // serviceType is overwritten only after a successful check and once a service type is
            // known; otherwise the caller's value is left as it was.
            if (ret && runningServiceType != AppleMobileServiceType.None)
            {
                serviceType = runningServiceType;
            }
            return ret;
        }

        private static AsyncTask GetCheckServiceTask()
        {
            string caption = string.Empty;
            AsyncTaskWorkCallback callback = new AsyncTaskWorkCallback(DoCheckService);
            AsyncTask task = AsyncTask.NewTask(caption, callback, null, null, null);
            return task;
        }

        /// <summary>
        /// Sends one listen request over its own connection to learn whether the service answers
        /// and which type it is; the connection is disposed on return.
        /// </summary>
        private static bool DoCheckService(AsyncTask task, object userState)
        {
            bool result = false;
            using (USBMuxdClient socket = new USBMuxdClient(5000))
            {
                while (true)
                {
                    if (socket.Connect() && socket.send_listen_packet())
                    {
                        usbmuxd_result res;
                        NSPropertyList outfile;
                        if (socket.usbmuxd_get_result(out res, out outfile) && res == usbmuxd_result.OK)
                        {
                            if (outfile != null)
                            {
                                //提取服务类型
                                NSDictionary dict = outfile.ContentDict;
                                string serviceType = dict.TryGetValue("ServiceType", string.Empty);
                                if (string.Equals(serviceType, "MobileGo", StringComparison.OrdinalIgnoreCase))
                                {
                                    runningServiceType = AppleMobileServiceType.MobileGo;
                                }
                                else
                                {
                                    runningServiceType = AppleMobileServiceType.Apple;
                                }
                            }
                            result = true;
                        }
                        else if (res == usbmuxd_result.BADVERSION)
                        {
                            // Here the fallback swaps between 1 and every other version (1 becomes
                            // 0, anything else becomes 1), then reconnects and asks again.
                            if ( USBMuxdClient.ProtocolVersion == 1)
                            {
                                USBMuxdClient.ProtocolVersion = 0;
                            }
                            else
                            {
                                USBMuxdClient.ProtocolVersion = 1;
                            }
                            socket.Close();
                            continue;
                        }
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Starts the one-off device pull in the background; completed receives DoPullDevices'
        /// result.
        /// </summary>
        public static IAsyncTask PullDevices(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = GetPullDevicesTask(completed, userState);
            task.Start();
            return task;
        }
         
        private static AsyncTask GetPullDevicesTask(SyncCompletedHandler completed, object userState)
        {
            string caption = string.Empty;
            AsyncTaskWorkCallback callback = new AsyncTaskWorkCallback(DoPullDevices);
            AsyncTask task = AsyncTask.NewTask(caption, callback, null, completed, userState);
            return task;
        }

        public static event AMDeviceListChangeEventHandler Attached;
        public static event AMDeviceListChangeEventHandler Detached;

        private static void OnAttached(AMDeviceListChangeEventArgs e)
        {
            AMDeviceListChangeEventHandler eh = Attached;
            if (eh!=null)
            {
                eh(e);
            }
        }

        private static void OnDetached(AMDeviceListChangeEventArgs e)
        {
            AMDeviceListChangeEventHandler eh = Detached;
            if (eh != null)
            {
                eh(e);
            }
        }

        public static AMDeviceIdList Devices
        {
            get { return DeviceListener.devices; }
        }

        /// <summary>
        /// Takes a copy of the waits under syncObject, so they are completed outside the lock and
        /// RemoveWaitHandler can take it again; UDIDs match in any letter case. AddDevice passes
        /// true.
        /// </summary>
        private static void NotificationWaitHandles(bool isConnected, string udid, AMDeviceId device)
        {
            DeviceWaitEvent[] tasks;
            lock (syncObject)
            {
                tasks = waitEvents.ToArray();
            }

            foreach (DeviceWaitEvent task in tasks)
            {
                if (string.Equals(task.UDID, udid, StringComparison.OrdinalIgnoreCase))
                {
                    task.FireCompleted(isConnected, device);
                    RemoveWaitHandler(task);
                }
            }
        }

        /// <summary>
        /// Returns a task that completes with the device once a device with this UDID is listed; if
        /// it is already listed, the task completes before this returns.
        /// </summary>
        public static IAsyncTask2 AddWait(string udid, SyncCompletedHandler completed, object userState)
        {
            DeviceWaitEvent task = new DeviceWaitEvent(udid, completed, userState);
            AddWaitHandler(task);
            return task;
        }

        private static void AddWaitHandler(DeviceWaitEvent waitEvent)
        {
            // The check and the add share syncObject with the copy taken in
            // NotificationWaitHandles; a device is listed before that copy is taken, so a wait
            // either sees the device here or is in the copy, and it completes once.
            lock (syncObject)
            {
                AMDeviceId device = DeviceListener.devices.FindDevice(waitEvent.UDID);
                if (device != null)
                {
                    waitEvent.FireCompleted(true, device);
                }
                else
                {
                    waitEvents.Add(waitEvent);
                }
            }
        }

        private static void RemoveWaitHandler(DeviceWaitEvent waitEvent)
        {
            lock (syncObject)
            {
                waitEvents.Remove(waitEvent);
            }
        }

        /// <summary>
        /// A wait for one UDID; its Result is the matched device, or null until it completes.
        /// </summary>
        private class DeviceWaitEvent : BaseAsyncTask
        {
            private string udid;
            private AMDeviceId deviceId;

            public DeviceWaitEvent(string udid, SyncCompletedHandler completed, object userState)
                : base(completed, userState)
            {
                this.udid = udid;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }

            internal void FireCompleted(bool isConnected, AMDeviceId device)
            {
                deviceId = device;
                // Success needs both a connect and an IsSuccess that was already true, so an
                // earlier failure stays recorded.
                IsSuccess = isConnected && IsSuccess;
                Complete();
            }

            public AMDeviceId DeviceId
            {
                get { return deviceId; }
            }
            public string UDID
            {
                get { return udid; }
            }

            public override object Result
            {
                get { return deviceId; }
            }

        }

        public static AppleMobileServiceType RunningServiceType
        {
            get { return DeviceListener.runningServiceType; }
        }

        /// <summary>
        /// The shared connection used by the monitor; Stop closes it to end a blocking read.
        /// </summary>
        private static USBMuxdClient socket = new USBMuxdClient(0);
        private static AMDeviceIdList devices = new AMDeviceIdList();
        /// <summary>
        /// Guards waitEvents; FindDevice may take the device list lock inside it, but never the
        /// other way round.
        /// </summary>
        private static readonly object syncObject = new object();
        /// <summary>
        /// Serializes Start and StartMyAppleService, so at most one monitor or service launch is
        /// set up at a time.
        /// </summary>
        private static readonly object initSyncObject = new object();
        /// <summary>
        /// Stays None until a listen or list reply reports a service type.
        /// </summary>
        private static AppleMobileServiceType runningServiceType = AppleMobileServiceType.None;
        private static bool handledExit = false;
        private static List<DeviceWaitEvent> waitEvents = new List<DeviceWaitEvent>();
    }
 
    public class AMDeviceListChangeEventArgs:EventArgs
    {
        private AMDeviceId id;
        public AMDeviceListChangeEventArgs(AMDeviceId id)
        {
            this.id = id;
        }
        public AMDeviceId Id
        {
            get { return id; }
        }
    }

    /// <summary>
    /// 设备列表
    /// </summary>
    public class AMDeviceIdList : List<AMDeviceId>
    {
        /// <summary>
        /// Linear search by device ID under the list lock; Monitor locks can be re-entered, so
        /// callers that already hold SyncRoot can call this.
        /// </summary>
        public AMDeviceId FindDevice(int id)
        {
            lock (this.SyncRoot)
            {
                foreach (AMDeviceId device in this)
                {
                    if (device.Id == id)
                    {
                        return device;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the ID lookup but compares UDIDs in any letter case; returns null when no device
        /// matches.
        /// </summary>
        public AMDeviceId FindDevice(string udid)
        {
            lock (this.SyncRoot)
            {
                foreach (AMDeviceId device in this)
                {
                    if(string.Equals(device.UDID, udid, StringComparison.OrdinalIgnoreCase))
                    {
                        return device;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The list's ICollection sync object, used both inside this class and by DeviceListener
        /// for every change to the list.
        /// </summary>
        public object SyncRoot
        {
            get { return ((ICollection)this).SyncRoot; }
        }
    }
}
