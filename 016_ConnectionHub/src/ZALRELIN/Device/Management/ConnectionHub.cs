/*
 * Keeps the process-wide set of mobile device connections and moves each device through detection,
 * live use, loss and disposal. USB changes arrive either as node notifications (registered through
 * RegisterUSBDevicesNotify and routed to OnDeviceArrival) or as finished scan tasks
 * (OnDeviceScanCompleted). Wireless devices come from WirelessScan and AddWirelessConnection. New
 * USB nodes are classified in AddUSBConnection and become a platform connection in the live list
 * or an entry in the unsupported list. A removed device is told it is lost; its Losted event moves
 * it to a lost list, and a timer disposes it once it has stayed lost for five seconds. SuspendLost
 * and ResumeLost bracket batch removals so that the timer starts once, and isClosedAll stops most
 * of this work after CloseAllConnection.
 */
namespace ZALRELIN.Device.Management {
    using System;
    using System.Timers;
    using ZALRELIN;
    using ZALRELIN.Common;
    using ZALRELIN.Device;
    using ZALRELIN.Device.Android;
    using ZALRELIN.Device.Connection;
    using ZALRELIN.Device.Interop;
    using ZALRELIN.Device.IOS;
    using ZALRELIN.Device.Management;
    using ZALRELIN.Device.Symbian;
    using ZALRELIN.Device.WinPhone;
    using ZALRELIN.Tasks;

    public static class ConnectionHub
    {
        /// <summary>
        /// Windows message id for device-change broadcasts; a host window can pass such messages to
        /// WmDeviceChange.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x219;
        /// <summary>
        /// Live connections. Its SyncRoot is the lock that every add, scan merge and removal pass
        /// takes.
        /// </summary>
        private static DeviceConnectionList connectionList;
        /// <summary>
        /// Connections that reported Losted and wait for reconnection or disposal; it is guarded by
        /// its own SyncRoot in DoCleanLostList.
        /// </summary>
        private static DeviceConnectionList lostList;
        /// <summary>
        /// USB devices for which no connection could be created, deduplicated by Id.
        /// </summary>
        private static USBDeviceBaseInfoList unknownList;
        /// <summary>
        /// Device node records, fetched by instance id with Add and matched against other records
        /// with Find.
        /// </summary>
        private static NodeInfoList nodeList;
        /// <summary>
        /// Drives DoCleanLostList while lost connections remain; it is null whenever no cleanup is
        /// pending.
        /// </summary>
        private static System.Timers.Timer cleanLostTimer;
        private static bool loaded;
        /// <summary>
        /// Nesting depth of SuspendLost calls; while it is above zero, losses are only counted and
        /// do not start the timer.
        /// </summary>
        private static int lostSuspendCount;
        /// <summary>
        /// Number of lost connections still pending. It is resynced from lostList by each cleanup
        /// pass and incremented by OnLosted while suspended.
        /// </summary>
        private static int lostCount;
        /// <summary>
        /// Set once by CloseAllConnection. Scan handlers and several event raisers check it and
        /// stop early.
        /// </summary>
        private static bool isClosedAll;
        private static IDeviceConnection currentConnection;
        public static event System.EventHandler CurrentConnectionChanged;
        public static event DeviceConnectionChangedEventHandler ConnectionInserted;
        public static event DeviceConnectionChangedEventHandler ConnectionRemoved;
        public static event DeviceConnectionChangedEventHandler ConnectionDisposed;
        public static event UnsupportDeviceEventHandler UnsupportDeviceInserted;
        public static event UnsupportDeviceEventHandler UnsupportDeviceRemoved;
        public static event DeviceConnectionCreation ConnectionCreation;

        static ConnectionHub()
        {
            
            // Each list is created before the exit hook is attached, so OnProcessExit never finds
            // them null.
            connectionList = new DeviceConnectionList(true);
            lostList = new DeviceConnectionList(false);
            unknownList = new USBDeviceBaseInfoList();
            nodeList = new NodeInfoList();
            ConnectionFilter.RegisterCustomScan();
            // ProcessExit is raised only in the default AppDomain, so a hub loaded into another
            // domain hooks DomainUnload instead.
            if (System.AppDomain.CurrentDomain.IsDefaultAppDomain()) {
                System.AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);
            }
            else {
                System.AppDomain.CurrentDomain.DomainUnload += new EventHandler(OnProcessExit);
            }
        }

        private static void OnProcessExit(object sender, EventArgs e)
        {
            // The count is read before CloseAllConnection empties the list.
            int count = connectionList.Count;
            CloseAllConnection(false);
            if (count > 0) {
                // Waits 1000 ms only if live connections were closed; with none, exit is not
                // delayed.
                System.Threading.Thread.Sleep(0x3e8);
            }
        }

        /// <summary>
        /// Starts OnWirelessScan at once on a new task and returns it; completed and userState go
        /// to that task.
        /// </summary>
        public static IAsyncTask WirelessScan(  SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask(string.Empty, 
                new AsyncTaskWorkCallback(OnWirelessScan ), null, completed, userState);
            task.Start();              
            return task;
        }


        /// <summary>
        /// Same as Scan(false, ...).
        /// </summary>
        public static IAsyncTask Scan(SyncCompletedHandler completed, object userState)
        {
            return Scan(false, completed, userState);
        }

        public static IAsyncTask Scan(bool rescan, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = GetScanTask( rescan, completed, userState);
            task.Start();
            return task;
        }


        /// <summary>
        /// Delegate.Combine puts OnDeviceScanCompleted ahead of the caller's handler, so the hub's
        /// lists are already merged when the caller is notified. A null completed leaves only the
        /// hub's handler. The task is queued on the scan scheduler but not started here; Scan
        /// starts it.
        /// </summary>
        internal static AsyncTask GetScanTask(bool rescan, SyncCompletedHandler completed, object userState)
        {            
            ConnectionScanTask task = new ConnectionScanTask(rescan,  (SyncCompletedHandler) 
                Delegate.Combine(new SyncCompletedHandler(OnDeviceScanCompleted), completed),
                 userState);
            ConnectionScanTask.scheduler.Add(task);
            return task;
        }       

        /// <summary>
        /// Merges a wireless scan result into the live list. Each supported info is mapped to its
        /// existing connection, or to a new one that is added. Any non-USB connection that the scan
        /// did not report is then removed. Returns false if shutdown begins midway.
        /// </summary>
        private static bool OnWirelessScan(AsyncTask task, object userState)
        {
            var list = ConnectionFilter.DoWirelessScan(task);
            lock (connectionList.SyncRoot)
            {
                // Keyed by connection, so the removal pass can test in constant time whether a
                // wireless connection was seen in this scan.
                System.Collections.Generic.Dictionary<IDeviceConnection, IWirelessConnectionInfo> hashAll = 
                    new System.Collections.Generic.Dictionary<IDeviceConnection, IWirelessConnectionInfo>();
                foreach (var info in list)
                {
                    if (isClosedAll)
                    {
                        return false;
                    }
                    if (!ConnectionFilter.IsSupportPlatform(info.OSPlatform))
                    {
                        continue;
                    }
                    var connection = connectionList.Find(info);
                    if (connection != null)
                    {
                        hashAll.Add(connection, info);
                    }
                    else
                    {
                        var newConnection = info.CreateConnection();
                        AddConnection(newConnection);
                        hashAll.Add(newConnection,  info);
                    }
                }
                // Losses raised during the removal loop are only counted. ResumeLost in the
                // finally block then starts the cleanup timer once, including when an early return
                // false leaves the loop.
                SuspendLost();
                try
                {
                    // Walking from the end keeps the unvisited lower indices valid if a removal
                    // takes an entry out of connectionList.
                    for (int i = connectionList.Count - 1; i >= 0; i--)
                    {
                        if (isClosedAll)
                        {
                            return false;
                        }
                        IDeviceConnection connection = connectionList[i];
                        // USB connections are owned by the USB scan and notifications, so a
                        // wireless scan never removes them.
                        if (connection.Mode == DeviceConnectionMode.USB)
                        {
                            continue;
                        }
                        if (!hashAll.ContainsKey(connection))
                        {
                            RemoveConnection(connection);
                        }                        
                    }
                }
                finally
                {
                    ResumeLost();
                }
            }         
            return true;
        }

        /// <summary>
        /// Runs before the caller's completion handler. It adds every device id that the scan
        /// found, then removes USB connections whose ids were not found, as well as iPod
        /// connections whose node reports ejected.
        /// </summary>
        private static void OnDeviceScanCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            if (isClosedAll)
            {
                return;
            }

            ConnectionScanTask task = (ConnectionScanTask)e.Task;
            lock (connectionList.SyncRoot)
            {
                
                // The snapshot is taken before the adds, so connections created from this scan are
                // not checked again in the removal pass below.
                var connections = connectionList.ToArray();
                var deviceIds = task.DeviceIds;
                // A null id list leaves the connections untouched, but loaded is still updated
                // from the task outcome.
                if (deviceIds != null)
                {
                    foreach (string deviceId in deviceIds)
                    {
                        if (isClosedAll)
                        {
                            return;
                        }
                        AddUSBConnection(deviceId);
                    }

                    SuspendLost();
                    try
                    {
                        for (int i = connections.Length - 1; i >= 0; i--)
                        {
                            if (isClosedAll)
                            {
                                return;
                            } 
                            var connection = connections[i];
                            if (connection.Mode ==  DeviceConnectionMode.USB && !deviceIds.Contains(connection.DeviceInfo.Id))
                            {
                                // A USB connection is removed when its id is missing from the set
                                // the scan found; for example, with ids {A, B} and connections A
                                // and C, only C is removed.
                                RemoveConnection(connections[i]);
                            }
                            else if (connection.DeviceInfo.OSPlatform == MobilePlatformID.IPod)
                            {
                                var iPodInfo = connection.DeviceInfo as IUSBDeviceBaseInfo;
                                if (ConnectionFilter.IsDeviceEjected(iPodInfo.DeviceNode)) 
                                {
                                    RemoveConnection(connection);
                                }
                            }
                        }
                    }
                    finally
                    {
                        ResumeLost();
                    }
                }
            }

            // Skipped by the early returns during shutdown, so Loaded keeps its previous value
            // then.
            loaded = e.IsSuccessCompleted;
        }

        /// <summary>
        /// Registers hRecipient for device notifications. Per-node arrival and removal go to
        /// OnDeviceArrival, and list changes go to OnListChanged, which triggers a full scan.
        /// </summary>
        public static bool RegisterUSBDevicesNotify(System.Runtime.InteropServices.HandleRef hRecipient)
        {
            return DeviceHelper.RegisterDevicesNotify(hRecipient,
                new DeviceHelper.DeviceNotification(OnDeviceArrival),
                new System.EventHandler(OnListChanged));
        }

        /// <summary>
        /// Forwards a window message so that DeviceHelper can raise the callbacks registered above.
        /// </summary>
        public static void WmDeviceChange(int Msg, System.IntPtr WParam, System.IntPtr LParam)
        {
            DeviceHelper.WmDeviceChange(Msg, WParam, LParam);
        }

        private static void OnListChanged (object sender, EventArgs e)
        {
            // Starts a non-rescan USB scan with no caller handler; the results are merged by
            // OnDeviceScanCompleted.
            Scan(null, null);
        }

        /// <summary>
        /// Handles one node notification in one of three ways, depending on whether GetMI returns
        /// something for its instance id and on the interface class.
        /// </summary>
        private static void OnDeviceArrival(DeviceHelper.EnumDevNodeInfo deviceInfo, bool isArrival)
        {
            string deviceId = deviceInfo.InstanceId;
            if (string.IsNullOrEmpty(DeviceHelper.GetMI(deviceId)))
            {
                // The hub child is resolved from the node. On removal the child may no longer be
                // found, so the raw instance id is used instead.
                deviceId = DeviceHelper.FindHubChildren(deviceId, isArrival);
                if (!isArrival && string.IsNullOrEmpty(deviceId))
                {
                    deviceId = deviceInfo.InstanceId;
                }
                if (!string.IsNullOrEmpty(deviceId))
                {
                    // AddUSBConnection takes this lock again; Monitor locks are reentrant, so
                    // nesting on the same thread does not block.
                    lock (connectionList.SyncRoot)
                    {
                        if (isArrival)
                        {
                            AddUSBConnection(deviceId);
                        }
                        else
                        {
                            RemoveUSBConnection(deviceId);
                        }
                    }
                }
            }
            else if (isArrival && deviceInfo.ClassGuid == DeviceClassGuids.GUID_DEVINTERFACE_WPD)
            {
                deviceId = DeviceHelper.FindHubChildren(deviceId, isArrival);
                if (!string.IsNullOrEmpty(deviceId))
                {
                    var info = nodeList.Add(deviceId);
                    var connection = connectionList.Find(info);
                    if (connection != null && !connection.DeviceInfo.HasWpdName)
                    {
                        connection.DeviceInfo.Refresh();
                    }
                }
            }
            else
            {
                // Any other node change only records the node and refreshes it with false;
                // connections are not changed.
                deviceId = DeviceHelper.FindHubChildren(deviceId, isArrival);
                if (!string.IsNullOrEmpty(deviceId))
                {
                    var info = nodeList.Add(deviceId);
                    info.Refresh(false);
                }
            }
        }

        private static void SuspendLost()
        {
            lostSuspendCount++;
        }

        /// <summary>
        /// Only the outermost resume can start the timer, and only if at least one loss was counted
        /// while suspended.
        /// </summary>
        private static void ResumeLost()
        {
            lostSuspendCount--;
            if (lostSuspendCount == 0 && lostCount > 0)
            {
                StartCleanLostTimer();
            }
        }

        /// <summary>
        /// Replaces any running timer, so each call restarts the wait. The first tick comes 5000 ms
        /// later, and AutoReset makes it repeat.
        /// </summary>
        private static void StartCleanLostTimer()
        {
            KillCleanLostTimer();
            System.Timers.Timer t = new System.Timers.Timer();
            t.Elapsed += new System.Timers.ElapsedEventHandler(DoCleanLostList);
            t.Interval = 5000;
            t.AutoReset = true;
            cleanLostTimer = t;
            t.Start();
        }

        /// <summary>
        /// Clears the field before Close so that a tick already running reads null and does not
        /// re-enable a closed timer.
        /// </summary>
        private static void KillCleanLostTimer()
        {
            System.Timers.Timer t = cleanLostTimer;
            if (t != null)
            {
                cleanLostTimer = null;
                t.Close();
            }
        }

        /// <summary>
        /// Timer tick. The timer is disabled during the pass so ticks cannot overlap. It is
        /// re-enabled with a 3000 ms period only if losses remain and the timer was not killed
        /// meanwhile.
        /// </summary>
        private static void DoCleanLostList(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Timers.Timer t = cleanLostTimer;
            if (t != null)
            {
                t.Enabled = false;
            }
            DoCleanLostList();
            // Read again because the pass itself calls KillCleanLostTimer, which sets the field to
            // null, once the list is empty.
            t = cleanLostTimer;
            if (lostCount > 0 && t != null)
            {
                t.Enabled = true;
                t.Interval = 3000;
            }            
        }

        /// <summary>
        /// Disposes lost connections that have been lost for at least five seconds. It drops
        /// without disposing those that are no longer lost, because AddUSBConnection brought them
        /// back.
        /// </summary>
        private static void DoCleanLostList()
        {
            lock (lostList.SyncRoot)
            {
                // Iterates backwards so RemoveAt does not shift entries that have not been visited
                // yet.
                for (int i = lostList.Count - 1; i >= 0; i--) {
                    IDeviceConnection connection = lostList[i];
                    if (!connection.IsLosted) {
                        lostList.RemoveAt(i);
                        continue;
                    }
                    string id = connection.DeviceInfo.Id;
                    var total = (System.DateTime.Now - connection.LostTime).TotalSeconds;
                    // Example: lost at t=0 with the first tick at t=5 gives 5.0 seconds, so it is
                    // disposed. Lost at t=3 gives 2 seconds at that tick, so it waits for the next
                    // tick 3000 ms later, at 5 seconds.
                    if (total >= 5.0) {
                        lostList.RemoveAt(i);
                        if (connection.IsLosted) {
                            try {
                                ((IDisposable)connection).Dispose();
                            }
                            catch (Exception exception) {
                                // A Dispose failure is only logged; ConnectionDisposed is still
                                // raised afterwards.
                                Loger.WriteLine("Dispose Connection Error: ", exception);
                            }                       
                            OnConnectionDisposed(connection);
                            Loger.WriteLine(string.Format("Connection {0} Disposed.", id), LogLevel.Details);
                        }
                    }
                }
                // Resyncs the counter with what actually remains, undoing any drift from
                // increments made while suspended.
                lostCount = lostList.Count;
                if (lostCount == 0)
                {
                    KillCleanLostTimer();
                }
            }		
        }

        /// <summary>
        /// Writes detail-level log lines for a found node. Text fields are logged only when
        /// non-empty; VID, PID, class, subclass and protocol are always written.
        /// </summary>
        private static void LogFoundDeviceInfo(string deviceId, IDeviceNodeInfo usbInfo)
        {
            Loger.WriteLine("ConnectionHub.FoundDevice", LogLevel.Details);
            Loger.WriteLine(string.Format("\tId={0}", deviceId), LogLevel.Details);
            if (!string.IsNullOrEmpty(usbInfo.Manufacturer))
            {
                Loger.WriteLine(string.Format("\tManufacturer={0}", usbInfo.Manufacturer), LogLevel.Details);
            }
            if (!string.IsNullOrEmpty(usbInfo.Product))
            {
                Loger.WriteLine(string.Format("\tProduct={0}", usbInfo.Product), LogLevel.Details);
            }
            if (!string.IsNullOrEmpty(usbInfo.FriendlyName))
            {
                Loger.WriteLine(string.Format("\tFriendlyName={0}", usbInfo.FriendlyName), LogLevel.Details);
            }
            if (!string.IsNullOrEmpty(usbInfo.SerialNumber)) {
                Loger.WriteLine(string.Format("\tSN={0}", usbInfo.SerialNumber), LogLevel.Details);
            }
            Loger.WriteLine(string.Format("\tVID={0}", usbInfo.VID), LogLevel.Details);
            Loger.WriteLine(string.Format("\tPID={0}", usbInfo.PID), LogLevel.Details);
            Loger.WriteLine(string.Format("\tClass={0}", usbInfo.ClassId), LogLevel.Details);
            Loger.WriteLine(string.Format("\tSubClass={0}", usbInfo.SubClassId), LogLevel.Details);
            Loger.WriteLine(string.Format("\tProtocol={0}", usbInfo.ProtocolId), LogLevel.Details);
        }

		/// <summary>
		/// Returns the device info of the live USB connection with this id if there is one.
		/// Otherwise it builds driver-database info for the node and corrects its platform.
		/// </summary>
		public static IUSBDeviceBaseInfo GetDeviceInfo(string deviceId) {
            var info = nodeList.Add(deviceId);

            var connection = Devices.Find(deviceId, DeviceConnectionMode.USB);
            if (connection != null)
            {
                var d = connection.DeviceInfo as IUSBDeviceBaseInfo;
                if (d != null) {
                    return d;
                }
            }

            var deviceInfo = USBDriverManager.GetDeviceInfo(info);
            ConnectionFilter.FixOSPlatformID(deviceInfo, info);
            return deviceInfo;			
		}

        /// <summary>
        /// Turns a USB node into a connection. An existing live or lost connection for the same
        /// device is reused first. Otherwise the node is classified through the driver database,
        /// the blacklists and the platform checks. Excluded devices are only logged.
        /// </summary>
        private static void AddUSBConnection(string deviceId) {
            var deviceInfo = nodeList.Add(deviceId);			
			
            LogFoundDeviceInfo(deviceId, deviceInfo);
            if (!ConnectionFilter.IsExcludeUSBDevice(deviceInfo))      {

                lock (connectionList.SyncRoot) {

                    // The node is passed to EjectUsbStor before any matching or classification.
                    deviceInfo.EjectUsbStor();

                    bool isReplaced = false;

                    // A live connection already matches: its id is brought up to date, a lost
                    // connection is told it is plugged again, and nothing new is created.
                    var connection = connectionList.Find(deviceInfo);
                    if (connection != null) {
                        var info = connection.DeviceInfo;
                        if (info.Id != deviceId) {
                            info.ChangeId(deviceInfo.Id);
                            info.Refresh();
                        }

                        var plug = connection as IConnectionPlugManager;
                        if (plug != null) {
                            if (connection.IsLosted) {
                                plug.OnPlugged();
                            }
                        }
                        return;
                    }

                    // A connection that is waiting in the lost list is taken out before the
                    // cleanup timer disposes it. It is revived and put back in the live list.
                    connection = lostList.Find(deviceInfo);
                    if (connection != null) {
                        lostList.Remove(connection);

                        var info = connection.DeviceInfo;
                        if (info.Id != deviceId) {
                            info.ChangeId(deviceInfo.Id);
                            info.Refresh();
                        }

                        var plug = connection as IConnectionPlugManager;
                        if (plug != null) {
                            if (connection.IsLosted) {
                                plug.OnPlugged();
                            }
                        }
                        AddConnection(connection);
                        return;
                    }
                    // A different node record matching this one is taken to be the same device
                    // under an earlier id. Its id is kept as the old id, and the driver info is
                    // flagged unknown, so OnConnected will upload it once connected.
                    var replacedInfo = nodeList.Find(deviceInfo);
                    if (replacedInfo != null && replacedInfo != deviceInfo)
                    {
                        deviceInfo.AssignOldId(replacedInfo.Id);
                        isReplaced = true;
                    }                    

                    var driverInfo = USBDriverManager.GetDeviceInfo(deviceInfo);
                    if (isReplaced)
                    {
                        driverInfo.IsUnknown = true;
                    }
                    ConnectionFilter.FixOSPlatformID(driverInfo, deviceInfo);
                    // Only values that the driver database changed relative to the node are
                    // logged.
                    if (driverInfo.Manufacturer != deviceInfo.Manufacturer)
                    {
                        Loger.WriteLine(string.Format("\tManufacturer={0}", driverInfo.Manufacturer), LogLevel.Details);
                    }                    
                    if (driverInfo.Model != deviceInfo.Product)
                    {
                        Loger.WriteLine(string.Format("\tModel={0}", driverInfo.Model), LogLevel.Details);
                    }
                    if (driverInfo.FriendlyName != deviceInfo.FriendlyName)
                    {
                        Loger.WriteLine(string.Format("\tFriendlyName={0}", driverInfo.FriendlyName), LogLevel.Details);
                    }
                    Loger.WriteLine(string.Format("Added!"), LogLevel.Details);
                    // A blacklisted device returns with its platform set to Unknown. It gets
                    // neither a connection nor an unsupported-list entry.
                    if (driverInfo.OSPlatform == MobilePlatformID.Android && ConnectionFilter.CheckAndroidBlackList(deviceInfo.VID, deviceInfo.PID))
                    {
                        driverInfo.OSPlatform  = MobilePlatformID.Unknown;
                        return;
                    }
                    // The general blacklist applies to every platform, not only Android.
                    if ((driverInfo.OSPlatform == MobilePlatformID.Android && ConnectionFilter.CheckAndroidBlackList(deviceInfo.VID, deviceInfo.PID))
                        || ConnectionFilter.CheckBlackList(deviceInfo.VID, deviceInfo.PID))
                    {
                        driverInfo.OSPlatform = MobilePlatformID.Unknown;
                        return;
                    }
                    // A known platform is used directly. An Unknown one is tried against the
                    // Android, Windows Phone and BlackBerry checks in turn, and finally the
                    // generic mobile check, which needs a manufacturer. A device that passes none
                    // of these gets neither a connection nor an unsupported entry.
                    if (driverInfo != null && driverInfo.OSPlatform != MobilePlatformID.Unknown)  {
                        AddConnection(driverInfo);
                    }
                    else if (ConnectionFilter.CheckIsAndroidPlatform(driverInfo))
                    {
                        AddConnection(driverInfo);
                    }
                    else if (ConnectionFilter.CheckIsWindowsPhonePlatform(driverInfo))
                    {
                        AddConnection(driverInfo);
                    }
                    else if (ConnectionFilter.CheckIsBlackBerryPlatform(driverInfo))
                    {
                        AddConnection(driverInfo);
                    }
                    else if (driverInfo != null && driverInfo.OSPlatform == MobilePlatformID.Unknown && !string.IsNullOrEmpty(driverInfo.Manufacturer) &&
                         ConnectionFilter.CheckIsMobileDevice(deviceInfo)) {
                        AddConnection(driverInfo);
                    }

                }
            }
            else {               
                Loger.WriteLine(string.Format("Ignored!"), LogLevel.Details);
            }		
        }

        /// <summary>
        /// Acts only if the node no longer reports as available. It removes the matching connection
        /// or, if none exists, the unsupported-list entry with this id.
        /// </summary>
        private static void RemoveUSBConnection(string deviceId) {
            Loger.WriteLine(string.Format("ConnectionHub.RemoveConnection({0})", deviceId), LogLevel.Details);
            var deviceInfo = nodeList.Add(deviceId);			

            if (deviceInfo != null && !deviceInfo.IsAvailable) {
                var connection = connectionList.Find(deviceInfo);
                if (connection != null) {
                    RemoveConnection(connection);
                }
                else
                {
                    RemoveUnsupportDevice(deviceId);
                }
            }	
        }

        #region Add


        /// <summary>
        /// Creates the platform-specific connection for classified info. If no built-in type
        /// applies, ConnectionCreation subscribers get a chance to supply one. When no connection
        /// results, the device goes to the unsupported list.
        /// </summary>
        private static void AddConnection(USBDeviceBaseInfo deviceInfo)  {
            IDeviceConnection connection = null;
            if (ConnectionFilter.IsSupportPlatform(deviceInfo))
            {
                switch (deviceInfo.OSPlatform)
                {
                    case MobilePlatformID.Android:
                        connection = CreateAndroidConnection(deviceInfo);
                        break;

                    case MobilePlatformID.IOS:
                    case MobilePlatformID.IPod:
                        {
                            // Apple devices are split by PSN length: 40 or more characters means
                            // IOS, exactly 16 means IPod, and any other length keeps the reported
                            // platform. Support is checked again because the reclassified platform
                            // may be unsupported.
                            if (deviceInfo.PSN.Length >= 40)
                            {
                                deviceInfo.OSPlatform = MobilePlatformID.IOS;
                            }
                            else if (deviceInfo.PSN.Length == 16)
                            {
                                deviceInfo.OSPlatform = MobilePlatformID.IPod;
                            }
                            if (ConnectionFilter.IsSupportPlatform(deviceInfo))
                            {
                                switch (deviceInfo.OSPlatform)
                                {
                                    case MobilePlatformID.IOS:
                                        connection = CreateiOSConnection(deviceInfo);
                                        break;

                                    case MobilePlatformID.IPod:
                                        connection = CreateiPodConnection(deviceInfo);
                                        break;
                                }
                            }
                        }
                        break;

                    case MobilePlatformID.Symbian:
                        connection = CreateSymbianConnection(deviceInfo);
                        break;

                    case MobilePlatformID.WindowsPhone:
                        connection = CreateWinPhoneConnection(deviceInfo);
                        break;
                    default:
                        break;
                }

                // Also reached for a supported platform with no case here, for example a platform
                // that the default branch leaves with a null connection.
                if (connection == null)
                {
                    OnConnectionCreation(deviceInfo, ref connection);
                }
            }
            if (connection != null) {
                AddConnection(connection);
            }
            else
            {
                AddUnsupportDevice(deviceInfo);
            }
        }

        private static IDeviceConnection CreateAndroidConnection(USBDeviceBaseInfo deviceInfo) {
            USBADBConnection connection = new USBADBConnection(deviceInfo);
            return connection;
        }

        private static IDeviceConnection CreateiOSConnection(USBDeviceBaseInfo deviceInfo) {
            IOSUSBConnection connection = new IOSUSBConnection(deviceInfo);
            return connection;
        }

        private static IDeviceConnection CreateiPodConnection(USBDeviceBaseInfo deviceInfo) {
            deviceInfo.OSPlatform = MobilePlatformID.IPod;
            iPodConnection connection = new iPodConnection(deviceInfo);
            return connection;
        }		

        private static IDeviceConnection CreateSymbianConnection(USBDeviceBaseInfo deviceInfo) {
            SymbianUSBConnection connection = new SymbianUSBConnection(deviceInfo);
            return connection;
        }

        private static IDeviceConnection CreateWinPhoneConnection(USBDeviceBaseInfo deviceInfo) {
            WPConnection connection = new WPConnection(deviceInfo);
            return connection;
        }

		/// <summary>
		/// Starts DoAddConnection on a new task for one wireless endpoint. The task Result is the
		/// resulting connection.
		/// </summary>
		public static IAsyncTask AddWirelessConnection(MobilePlatformID osplatform, string address, string argument2, SyncCompletedHandler completed, object userState) {
            AsyncTask task = AsyncTask.NewTask<MobilePlatformID, string, string>(string.Empty, 
                new AsyncTaskFunction<MobilePlatformID, string, string>(DoAddConnection ),
                osplatform, address, argument2, completed, userState);
            task.Start();
            return task;
		}

		/// <summary>
		/// Runs the filter's add operation as a sub-task. On success it stores in task.Result the
		/// existing connection for the returned info, or a new one that it adds to the live list.
		/// Returns the sub-task outcome.
		/// </summary>
		private static bool DoAddConnection(AsyncTask task, MobilePlatformID osplatform, string address, string argument2)
		{            
            bool result = false;
			IWirelessConnectionInfo connectionInfo;
            IAsyncTaskControl ctrl = ConnectionFilter.DoAddConnection(osplatform, address, argument2, null, null);
            result = task.ExecuteTask(ctrl, 1);
            if (result)
            {
                connectionInfo = (IWirelessConnectionInfo)ctrl.WaitResultValue();
                var connection = connectionList.Find(connectionInfo);
                if (connection == null)
                {
                    var newConnection = connectionInfo.CreateConnection();
                    connectionList.Add(newConnection);
                    task.Result = newConnection;
                }
                else
                {
                    task.Result = connection;
                }
            }            
			return result;
		}
        #endregion

        internal static void OnAddConnection(IDeviceConnection connection)
        {
            Loger.WriteLine(string.Format("ConnectionHub.AddConnection({0})", connection.DeviceInfo.Id), LogLevel.Details);
            OnConnectionInserted(connection);
        }

		/// <summary>
		/// Shuts the hub down for good. Setting isClosedAll first makes running scans return early
		/// and suppresses insert and current-change events. Live connections are then removed,
		/// optionally announced, disposed, and reported through ConnectionDisposed.
		/// </summary>
		public static void CloseAllConnection(bool raiseEvent) {
            isClosedAll = true;
            DeviceHelper.StopDevicesNotify();
			KillCleanLostTimer();
			DriverInstallerUtils.ReleaseInstaller();

            // The snapshot lets the loop remove entries from connectionList while still visiting
            // each one.
            var connections = connectionList.ToArray();
			// One cleanup pass disposes connections that have been lost for five seconds or more
			// before the lost list is emptied.
			DoCleanLostList();
			lostList.Clear();

			for (int i = connections.Length - 1; i >= 0; i--) {
				var connection = connections[i];

				connectionList.Remove(connection);
				if (raiseEvent) {
					OnConnectionRemoved(connection);
				}
				((IDisposable)connection).Dispose();
				OnConnectionDisposed(connection);
			}             
        }

        /// <summary>
        /// Losted handler. Unless the connection is preventing OnLost events, it moves from the
        /// live list to the lost list and ConnectionRemoved is raised. The handler unsubscribes
        /// itself, so a second Losted has no effect until the connection is inserted again.
        /// </summary>
        private static void OnLosted(object sender, EventArgs e)
        {
            IDeviceConnection connection = (IDeviceConnection)sender;
            if (!connection.CheckIsPreventingEvents(PreventingEvents.OnLost))
            {
                Loger.WriteLine(string.Format("ConnectionHub.OnConnectionLost({0})", connection.DeviceInfo.Id), LogLevel.Details);
                connection.Losted -= new EventHandler(OnLosted);
                lostList.Add(connection);
                connectionList.Remove(connection);
                OnConnectionRemoved(connection);
                // Outside a suspended batch, the cleanup timer restarts at once. Inside one, the
                // loss is counted so that ResumeLost starts the timer.
                if (lostSuspendCount == 0)
                {
                    StartCleanLostTimer();
                }
                else
                {
                    lostCount++;
                }
            }
            else
            {
                Loger.WriteLine(string.Format("ConnectionHub.OnConnectionLost({0}, IsPreventingEvents)", connection.DeviceInfo.Id), LogLevel.Details);
            }
        }

        private static void OnDeviceInfoChanged(object sender, EventArgs e)
        {         
            var deviceInfo = sender as IDeviceBaseInfo;
            USBDriverManager.SaveDeviceHistory(deviceInfo);
        }

        /// <summary>
        /// After a USB connection connects, missing display data is filled from the driver database
        /// by model when there is no large icon. The device history is saved, and a device flagged
        /// unknown is uploaded as new.
        /// </summary>
        private static void OnConnected(object sender, EventArgs e)
        {
            var connection = sender as IUSBDeviceConnection;
            if (connection != null) {
                var deviceInfo = connection.DeviceInfo;
                if (string.IsNullOrEmpty(deviceInfo.LargeIcon))
                {
                    var info = USBDriverManager.FindDeviceInfoByModel(deviceInfo.Manufacturer, deviceInfo.Model);
                    if (info != null)
                    {
                        var m = deviceInfo as IMobileAssignable;
                        if (m != null) {
                            m.Assign(info);
                        }
                    }
                }
                USBDriverManager.SaveDeviceHistory(deviceInfo);
                if (deviceInfo.IsUnknown) 
                {
                    Loger.WriteLine(string.Format("A new unknown device {0} was connected, now add it into my database.)", connection.DeviceInfo.Id), LogLevel.Details);
                    USBDriverManager.UploadNewDeviceInfo(deviceInfo);
                }
            }
        }

        /// <summary>
        /// Only adds the connection to the live list.
        /// </summary>
        private static void AddConnection(IDeviceConnection connection)
        {
            connectionList.Add(connection);
        }

        /// <summary>
        /// Asks a connection to go lost. For USB devices it first waits while the device may still
        /// be busy, and then does nothing if the node is still present. The actual move to the lost
        /// list happens in OnLosted when the connection raises Losted.
        /// </summary>
        private static void RemoveConnection(IDeviceConnection connection)
        {
            IUSBDeviceBaseInfo usbDevice = connection.DeviceInfo as IUSBDeviceBaseInfo;
            if (usbDevice != null) {
                // A connection that is preventing OnLost, or an Android device in the Pushing,
                // Recognizing or Updating state, gets a 5000 ms wait on the calling thread before
                // the node status is read.
                if (connection.CheckIsPreventingEvents(PreventingEvents.OnLost) || (usbDevice.OSPlatform == MobilePlatformID.Android && 
                    (connection.Status == DeviceConnectionStatus.Pushing ||
                     connection.Status == DeviceConnectionStatus.Recognizing ||  
                     connection.Status == DeviceConnectionStatus.Updating 
                    )
                    ))
                {
                    System.Threading.Thread.Sleep(5000);
                }

                var status = usbDevice.DeviceNode.Status;
                // A present iPod node can still be ejected; it is treated as Ejected so that it
                // gets reported as lost.
                if (connection.DeviceInfo.OSPlatform == MobilePlatformID.IPod && ConnectionFilter.IsDeviceEjected(usbDevice.DeviceNode))
                {
                    status = DeviceNodeStatus.Ejected;
                }

                // A USB node that is still available and not ejected is not reported as lost.
                if (usbDevice.DeviceNode.IsAvailable && status != DeviceNodeStatus.Ejected)
                {
                    return;
                }
            }

            
            // Wireless connections skip the availability check above and always reach this call.
            IConnectionPlugManager plug = connection as IConnectionPlugManager;
            if (plug != null) {
                plug.OnLosted();                
            }
        }

        /// <summary>
        /// The sender passed to handlers is the new current connection, which may be null.
        /// </summary>
        private static void OnCurrentConnectionChanged(System.EventArgs e)
        {
            if (!isClosedAll) {
                var handler = CurrentConnectionChanged;
                if (handler != null) {
                    handler(currentConnection, e);
                }
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so a connection inserted twice still has
        /// exactly one subscription per event.
        /// </summary>
        private static void OnConnectionInserted(IDeviceConnection connection)
        {
            if (!isClosedAll) {
                connection.DeviceInfo.Changed -= new System.EventHandler(OnDeviceInfoChanged);
                connection.DeviceInfo.Changed += new System.EventHandler(OnDeviceInfoChanged);

                connection.Connected -= new EventHandler(OnConnected);
                connection.Connected += new EventHandler(OnConnected);

                connection.Losted -= new System.EventHandler(OnLosted);
                connection.Losted += new System.EventHandler(OnLosted);

                connection.PreventingEventsChanged -= new EventHandler(OnPreventingEventsChanged);
                connection.PreventingEventsChanged += new EventHandler(OnPreventingEventsChanged);

                connection.TcpListenChanged -= new System.EventHandler(OnTcpListenChanged);
                connection.TcpListenChanged += new System.EventHandler(OnTcpListenChanged);
                
                var handler = ConnectionInserted;
                if (handler != null) {
                    handler(connection);
                }
            }
        }

        /// <summary>
        /// Clearing CurrentConnection here raises CurrentConnectionChanged before
        /// ConnectionRemoved. This event is raised even after CloseAllConnection.
        /// </summary>
        internal static void OnConnectionRemoved(IDeviceConnection connection)
        {
            if (connection == currentConnection)
            {
                CurrentConnection = null;
            }
            
            var handler = ConnectionRemoved;
            if (handler != null) {
                handler(connection);
            }
        }

        /// <summary>
        /// When a connection stops preventing events, a USB scan is started. Removals that were
        /// ignored while it was preventing them get evaluated again.
        /// </summary>
        private static void OnPreventingEventsChanged(object sender, EventArgs e)
        {
            IDeviceConnection conn = sender as IDeviceConnection;
            if (conn != null && !conn.IsPreventingEvents && !IsClosedAll) {
                Scan(null, null);
            }
        }

        /// <summary>
        /// Any change in a connection's TCP listening starts a fresh wireless scan.
        /// </summary>
        private static void OnTcpListenChanged(object sender, EventArgs e)
        {
            WirelessScan(null, null);
        }

        /// <summary>
        /// Adds and announces the device only if its Id is not already listed, so repeated
        /// notifications raise UnsupportDeviceInserted once.
        /// </summary>
        private static void AddUnsupportDevice(USBDeviceBaseInfo deviceInfo)
        {
            if (!unknownList.Contains(deviceInfo.Id))
            {
                unknownList.Add(deviceInfo);
                OnUnsupportDeviceInserted(deviceInfo);
            }
        }

        private static void RemoveUnsupportDevice(string deviceId)
        {
            IUSBDeviceBaseInfo deviceInfo = unknownList.Find(deviceId);
            if (deviceInfo != null)
            {
                unknownList.Remove(deviceInfo);
                OnUnsupportDeviceRemoved(deviceInfo);
            }
        }

        private static void OnUnsupportDeviceInserted(IUSBDeviceBaseInfo deviceInfo)
        {
            if (!IsClosedAll)
            {
                var handler = UnsupportDeviceInserted;
                if (handler != null)
                {
                    handler(deviceInfo);
                }
            }
        }

        /// <summary>
        /// Unlike the inserted event, this one is raised during shutdown as well.
        /// </summary>
        private static void OnUnsupportDeviceRemoved(IUSBDeviceBaseInfo deviceInfo)
        {
            var handler = UnsupportDeviceRemoved;
            if (handler != null)
            {
                handler(deviceInfo);
            }
        }

        private static void OnConnectionDisposed(IDeviceConnection connection)
        { 
            var handler = ConnectionDisposed;
            if (handler != null)
            {
                handler(connection);
            }
        }

        /// <summary>
        /// The connection is passed by ref, so a subscriber can set it. With several subscribers,
        /// each sees the value left by the one before, and the final value is returned to
        /// AddConnection.
        /// </summary>
        private static void OnConnectionCreation(IUSBDeviceBaseInfo deviceInfo, ref IDeviceConnection connection)
        {
            var handler = ConnectionCreation;
            if (handler != null)
            {
                handler(deviceInfo, ref connection);
            }        
        }

        public static  IDeviceConnection CurrentConnection
        {
            get
            {
                return currentConnection;
            }
            // The change event fires only when the reference actually changes; assigning the same
            // connection again is silent.
            set
            {
                if (value != currentConnection)
                {
                    currentConnection = value;
                    OnCurrentConnectionChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Whether the most recent completed USB scan finished successfully; it is false until the
        /// first scan completes.
        /// </summary>
        public static bool Loaded
        {
            get
            {
                return loaded;
            }
        }

        public static bool IsClosedAll
        {
            get
            {
                return isClosedAll;
            }
        }

        /// <summary>
        /// Returns the live list itself, not a copy. Callers that enumerate it while the hub
        /// changes it should lock its SyncRoot.
        /// </summary>
        public static DeviceConnectionList Devices
        {
            get
            {
                return connectionList;
            }
        }

        public static USBDeviceBaseInfoList UnsupportDevices
        {
            get
            {
                return unknownList;
            }
        }


    }
}
