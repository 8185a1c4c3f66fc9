/*
 * Keeps one process-wide registry of device connections and runs their life cycle. Scans and
 * refresh tasks match each port to an existing connection object or build a new one. A pending
 * list holds ports that got no connection, and a second list holds lost devices until they are
 * disposed. ScanDevices and OnRefreshCompleted reconcile connections against what was found and
 * disconnect entries no longer present, while SuspendCleanup/ResumeCleanup keep the cleanup timer
 * from starting mid-reconcile. Shutdown sets a flag that stops running loops, then disposes every
 * connection still in the list and raises the matching events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Tasks;
using ZALRELIN.Utilities;
namespace A
{
    /// <summary>
    /// Static, so every field below is shared by all callers and the static constructor runs once
    /// before first use.
    /// </summary>
    public static class ConnectionManager
    {
        public const int Identifier = 537;
        /// <summary>
        /// Live connections; its SyncRoot is the lock held by ScanDevices, OnRefreshCompleted and
        /// ProcessPort while they read or change the list.
        /// </summary>
        private static readonly JQC connections;
        /// <summary>
        /// Devices that reported loss and wait here for the cleanup timer to dispose them;
        /// ProcessPort moves one back into connections if its port reappears first.
        /// </summary>
        private static readonly JQC disconnectingDevices;
        /// <summary>
        /// Data for ports that produced no connection object, looked up by port name in
        /// AddPendingDevice and ReturnPendingDevice.
        /// </summary>
        private static readonly KQC pendingDevices;
        private static readonly LQC portInfoProvider;
        /// <summary>
        /// Null whenever no cleanup is scheduled; StartCleanupTimer replaces it with a new timer
        /// rather than reusing the old one.
        /// </summary>
        private static System.Timers.Timer cleanupTimer;
        /// <summary>
        /// Makes a re-entrant call to CleanupDisconnectedDevices return at once, so two passes
        /// never walk the list together.
        /// </summary>
        private static bool isCleaning;
        private static bool lastSyncSucceeded;
        /// <summary>
        /// Nesting depth of SuspendCleanup; while above zero, OnDeviceLost only increments
        /// pendingCount instead of starting the timer.
        /// </summary>
        private static int suspendCount;
        /// <summary>
        /// Number of lost devices awaiting disposal; each cleanup pass resets it to the real size
        /// of disconnectingDevices.
        /// </summary>
        private static int pendingCount;
        /// <summary>
        /// Set by Shutdown and never cleared in this class; the longer loops check it on every
        /// iteration so they can return early.
        /// </summary>
        private static bool isShuttingDown;
        private static QVD target;

        static ConnectionManager()
        {
            connections = new JQC(true);
            disconnectingDevices = new JQC(false);
            pendingDevices = new KQC();
            portInfoProvider = new LQC();
            HQC.I();
            // Outside the default AppDomain, DomainUnload is hooked instead, so Shutdown also runs
            // when only that domain is unloaded.
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
            }
            else
            {
                AppDomain.CurrentDomain.DomainUnload += OnProcessExit;
            }
        }
        private static void OnProcessExit(object sender, EventArgs e)
        {
            // The count is read before Shutdown empties connections; exit is delayed by one second
            // only when there were connections to tear down.
            int count = connections.Count;
            Shutdown(false);
            if (count > 0)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Runs ScanDevices on a task with a null parameter; the task is returned after IB() so the
        /// caller can wait on it or receive syncCompletedHandler.
        /// </summary>
        public static IDeviceTask DetectDevices(ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler, object asyncState)
        {
            ITK task = ITK.VF(string.Empty, new USK(ScanDevices), (object)null, syncCompletedHandler, asyncState);
            task.IB();
            return task;
        }
        /// <summary>
        /// Same as RefreshDevices with enableThreadSafe false; OnNetworkChanged and
        /// OnDeviceStateChanged call it with no handler or state.
        /// </summary>
        public static IDeviceTask Redetect(ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler, object asyncState)
        {
            return RefreshDevices(false, syncCompletedHandler, asyncState);
        }
        public static IDeviceTask RefreshDevices(bool enableThreadSafe, ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler, object asyncState)
        {
            ITK task = CreateRefreshTask(enableThreadSafe, syncCompletedHandler, asyncState);
            task.IB();
            return task;
        }
        internal static ITK CreateRefreshTask(bool enableThreadSafe, ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler, object asyncState)
        {
            // Delegate.Combine puts OnRefreshCompleted first, so the connection list is reconciled
            // before the caller's own handler runs.
            syncCompletedHandler = (ZALRELIN.Device.SyncCompletedHandler)Delegate.Combine(new ZALRELIN.Device.SyncCompletedHandler(OnRefreshCompleted), syncCompletedHandler);
            NQC task = new NQC(enableThreadSafe, syncCompletedHandler, asyncState);
            NQC.aq.I(task);
            return task;
        }
        /// <summary>
        /// Matches every item from HQC.I(emTask) to an existing connection or creates one, then
        /// disconnects connections that were not matched. Returns false if shutdown begins during
        /// either loop, true otherwise.
        /// </summary>
        private static bool ScanDevices(ITK emTask, object param)
        {
            List<MVD> list = HQC.I(emTask);
            // Holding the lock over both loops keeps ProcessPort and refresh completion from
            // changing the list between matching and pruning.
            lock (connections.SyncRoot)
            {
                // Only the keys are read later, as the set of connections that count as present in
                // the prune loop.
                Dictionary<QVD, MVD> dictionary = new Dictionary<QVD, MVD>();
                foreach (MVD item in list)
                {
                    if (isShuttingDown)
                    {
                        return false;
                    }
                    // Items that fail HQC.I(item.Z) are skipped, so a connection that matches only
                    // such an item is treated as absent and pruned below.
                    if (HQC.I(item.Z))
                    {
                        QVD device = connections.BB(item);
                        if (device != null)
                        {
                            // Dictionary.Add throws ArgumentException if two items resolve to the
                            // same connection.
                            dictionary.Add(device, item);
                        }
                        else
                        {
                            QVD created = item.CB();
                            AddConnection(created);
                            dictionary.Add(created, item);
                        }
                    }
                }
                // A device lost during pruning then only increments pendingCount; ResumeCleanup in
                // the finally starts the timer once, even if a disconnect throws.
                SuspendCleanup();
                try
                {
                    // Walks backwards so that removals from connections during the loop do not
                    // shift the indices still to be visited.
                    for (int num = connections.Count - 1; num >= 0; num--)
                    {
                        if (isShuttingDown)
                        {
                            return false;
                        }
                        QVD device = connections[num];
                        // Connections whose JD is (XVD)1 are left alone here; OnRefreshCompleted
                        // prunes those by port name instead.
                        if (device.JD != (XVD)1 && !dictionary.ContainsKey(device))
                        {
                            DisconnectDevice(device);
                        }
                    }
                }
                finally
                {
                    ResumeCleanup();
                }
            }
            return true;
        }
        /// <summary>
        /// Runs on every refresh completion, ahead of the caller's handler. It processes each port
        /// name the task reports, then prunes from a snapshot taken before processing. Once
        /// shutdown has begun it does nothing, and an early return skips the LastSyncSucceeded
        /// update.
        /// </summary>
        private static void OnRefreshCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            if (!isShuttingDown)
            {
                NQC task = (NQC)e.Task;
                lock (connections.SyncRoot)
                {
                    // Snapshot taken before ProcessPort runs, so connections created for these
                    // ports are not examined by the prune loop.
                    QVD[] array = connections.BB();
                    List<string> ports = task.VF;
                    // A null port list skips both processing and pruning. An empty list
                    // disconnects every (XVD)1 connection, since none of their ports is contained.
                    if (ports != null)
                    {
                        foreach (string item in ports)
                        {
                            if (isShuttingDown)
                            {
                                return;
                            }
                            ProcessPort(item);
                        }
                        SuspendCleanup();
                        try
                        {
                            for (int num = array.Length - 1; num >= 0; num--)
                            {
                                if (isShuttingDown)
                                {
                                    return;
                                }
                                QVD device = array[num];
                                if (device.JD == (XVD)1)
                                {
                                    // Example: with ports {"COM3"}, an (XVD)1 connection on COM4
                                    // is disconnected and skipped, while one on COM3 goes on to
                                    // the (TUD)128 check.
                                    if (!ports.Contains(device.DE.TB))
                                    {
                                        DisconnectDevice(device);
                                        continue;
                                    }
                                }
                                // A (TUD)128 connection is also disconnected when HQC.DB(info.KBB)
                                // is true, whatever the port list holds.
                                if (device.DE.KU == (TUD)128)
                                {
                                    LVD info = device.DE as LVD;
                                    if (HQC.DB(info.KBB))
                                    {
                                        DisconnectDevice(device);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            ResumeCleanup();
                        }
                    }
                }
                // Recorded even when the port list was null and nothing was reconciled.
                lastSyncSucceeded = e.IsSuccessCompleted;
            }
        }
        /// <summary>
        /// Hands the window handle to RXD.I with ForwardDeviceMessage and OnNetworkChanged as
        /// callbacks, so a network change later triggers Redetect; returns RXD.I's result.
        /// </summary>
        public static bool RegisterWindow(HandleRef devDetected)
        {
            return RXD.I(devDetected, new RXD.PXD(ForwardDeviceMessage), new EventHandler(OnNetworkChanged));
        }
        /// <summary>
        /// Public so window message handling can pass device notifications on to RXD.I with nDBT,
        /// wParam and lParam unchanged.
        /// </summary>
        public static void ForwardDeviceMessage(int nDBT, IntPtr wParam, IntPtr lParam)
        {
            RXD.I(nDBT, wParam, lParam);
        }
        private static void OnNetworkChanged(object sender, EventArgs e)
        {
            Redetect(null, null);
        }
        /// <summary>
        /// Every call in this class is paired with ResumeCleanup in a finally block, so the count
        /// returns to its earlier value even when pruning throws.
        /// </summary>
        private static void SuspendCleanup()
        {
            suspendCount++;
        }
        /// <summary>
        /// Only the outermost resume, with the count back at zero, starts the timer, and only if
        /// OnDeviceLost queued devices while suspended.
        /// </summary>
        private static void ResumeCleanup()
        {
            suspendCount--;
            if (suspendCount == 0 && pendingCount > 0)
            {
                StartCleanupTimer();
            }
        }
        /// <summary>
        /// Closes any existing timer first, so cleanupTimer refers to at most one timer. The first
        /// tick comes 5000 ms after start; OnCleanupTimerElapsed shortens later ticks to 3000 ms.
        /// </summary>
        private static void StartCleanupTimer()
        {
            StopCleanupTimer();
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += OnCleanupTimerElapsed;
            timer.Interval = 5000.0;
            timer.AutoReset = true;
            cleanupTimer = timer;
            timer.Start();
        }
        /// <summary>
        /// The field is cleared before Close, so a tick that reads cleanupTimer afterwards sees
        /// null and does not re-enable the timer.
        /// </summary>
        private static void StopCleanupTimer()
        {
            System.Timers.Timer timer = cleanupTimer;
            if (timer != null)
            {
                cleanupTimer = null;
                timer.Close();
            }
        }
        /// <summary>
        /// Disables the timer so no tick overlaps a long pass, then reads cleanupTimer again. If
        /// the pass stopped the timer it is null and stays off; otherwise ticks resume every 3000
        /// ms. Example: a device lost at t=0 is checked at 5 s, then about every 3 s until the list
        /// is empty.
        /// </summary>
        private static void OnCleanupTimerElapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = cleanupTimer;
            if (timer != null)
            {
                timer.Enabled = false;
            }
            CleanupDisconnectedDevices();
            timer = cleanupTimer;
            if (pendingCount > 0 && timer != null)
            {
                timer.Enabled = true;
                timer.Interval = 3000.0;
            }
        }
        /// <summary>
        /// Entries whose LD is false are dropped without disposal. Entries at least five seconds
        /// past their KD time are disposed and reported, and younger entries wait for a later tick.
        /// </summary>
        private static void CleanupDisconnectedDevices()
        {
            if (isCleaning)
            {
                return;
            }
            lock (disconnectingDevices.SyncRoot)
            {
                isCleaning = true;
                try
                {
                    // BB(num) removes by index, so walking down from Count-1 keeps the indices
                    // still to be visited valid.
                    for (int num = disconnectingDevices.Count - 1; num >= 0; num--)
                    {
                        QVD device = disconnectingDevices[num];
                        if (!device.LD)
                        {
                            disconnectingDevices.BB(num);
                            continue;
                        }
                        // Read before Dispose and used for the log line written after disposal.
                        string portName = device.DE.TB;
                        // Example: KD 4.2 s ago gives 4.2, so the device stays for now, while 5.0
                        // or more removes it. A KD in the future gives a negative value and also
                        // keeps it.
                        double totalSeconds = (DateTime.Now - device.KD).TotalSeconds;
                        if (!(totalSeconds >= 5.0))
                        {
                            continue;
                        }
                        disconnectingDevices.BB(num);
                        // LD is tested again after removal; the entry leaves the list either way,
                        // but disposal and DeviceDisconnected happen only while LD is still true.
                        if (device.LD)
                        {
                            // A failure in Dispose is logged and does not stop RaiseDisconnected
                            // or the rest of the pass.
                            try
                            {
                                ((IDisposable)device).Dispose();
                            }
                            catch (Exception ex)
                            {
                                VPK.I(PQC.I(303), ex);
                            }
                            RaiseDisconnected(device);
                            VPK.I(string.Format(PQC.I(356), (object)portName), (UPK)1);
                        }
                    }
                    // Resetting to the real list size undoes any drift from OnDeviceLost's
                    // increments; at zero the timer is stopped and the tick handler cannot
                    // re-enable it.
                    pendingCount = disconnectingDevices.Count;
                    if (pendingCount == 0)
                    {
                        StopCleanupTimer();
                    }
                }
                finally
                {
                    // Cleared in finally so an exception during the pass does not block every
                    // later pass.
                    isCleaning = false;
                }
            }
        }
        /// <summary>
        /// Writes one log line per field of portData: the four string fields are skipped when null
        /// or empty, and the last five are always written. ProcessPort calls it only when the
        /// provider reports the port's data changed.
        /// </summary>
        private static void LogPortInfo(string portName, EVD portData)
        {
            VPK.I(PQC.I(405), (UPK)1);
            VPK.I(string.Format(PQC.I(456), portName), (UPK)1);
            if (!string.IsNullOrEmpty(portData.IB))
            {
                VPK.I(string.Format(PQC.I(471), portData.IB), (UPK)1);
            }
            if (!string.IsNullOrEmpty(portData.JB))
            {
                VPK.I(string.Format(PQC.I(506), portData.JB), (UPK)1);
            }
            if (!string.IsNullOrEmpty(portData.PB))
            {
                VPK.I(string.Format(PQC.I(531), portData.PB), (UPK)1);
            }
            if (!string.IsNullOrEmpty(portData.KB))
            {
                VPK.I(string.Format(PQC.I(566), portData.KB), (UPK)1);
            }
            VPK.I(string.Format(PQC.I(581), portData.WB), (UPK)1);
            VPK.I(string.Format(PQC.I(598), portData.XB), (UPK)1);
            VPK.I(string.Format(PQC.I(615), portData.ZB), (UPK)1);
            VPK.I(string.Format(PQC.I(636), portData.AC), (UPK)1);
            VPK.I(string.Format(PQC.I(663), portData.CC), (UPK)1);
        }
        /// <summary>
        /// Returns the LVD of an (XVD)1 connection on portName when one exists. Otherwise it builds
        /// a new GNB from the provider's data for that port without adding it to any list. The
        /// provider lookup runs in both cases.
        /// </summary>
        public static LVD GetDevice(string portName)
        {
            ENB systemData = portInfoProvider.I(portName);
            QVD device = Connections.BB(portName, (XVD)1);
            if (device != null)
            {
                LVD info = device.DE as LVD;
                if (info != null)
                {
                    return info;
                }
            }
            GNB data = KNB.I(systemData);
            HQC.I(data, systemData);
            return data;
        }
        /// <summary>
        /// Handles one port named by a refresh: reuse a live connection, revive one waiting for
        /// disposal, or build a GNB and try to create a connection. When HQC.CB(systemData) is
        /// true, all of this is skipped and one line is logged.
        /// </summary>
        private static void ProcessPort(string portName)
        {
            bool changed;
            ENB systemData = portInfoProvider.I(portName, out changed);
            if (changed)
            {
                LogPortInfo(portName, systemData);
            }
            if (!HQC.CB(systemData))
            {
                lock (connections.SyncRoot)
                {
                    systemData.OC();
                    bool isUnknown = false;
                    // A live connection matching this port data may have moved to another port
                    // name; its info is updated through MY and DF, and WC is then called if it is
                    // a WVD whose LD is true.
                    VVD device = connections.BB((EVD)systemData);
                    if (device != null)
                    {
                        LVD info = device.DE;
                        if (info.TB != portName)
                        {
                            info.MY(systemData.EB);
                            info.DF();
                        }
                        WVD window = device as WVD;
                        if (window != null && device.LD)
                        {
                            window.WC();
                        }
                        return;
                    }
                    // A device still waiting for disposal is taken out of that list and re-added
                    // to connections, so a port that reappears within the wait keeps the same
                    // connection object.
                    device = disconnectingDevices.BB((EVD)systemData);
                    if (device != null)
                    {
                        disconnectingDevices.Remove(device);
                        LVD info = device.DE;
                        if (info.TB != portName)
                        {
                            info.MY(systemData.EB);
                            info.DF();
                        }
                        WVD window = device as WVD;
                        if (window != null && device.LD)
                        {
                            window.WC();
                        }
                        AddConnection(device);
                        return;
                    }
                    // If portInfoProvider.bk returns an ENB other than systemData, that ENB's EB
                    // is applied through PC and the new GNB is flagged IsUnknown, which
                    // OnDeviceInfoUpdated checks later.
                    ENB previous = portInfoProvider.bk(systemData);
                    if (previous != null && previous != systemData)
                    {
                        systemData.PC(previous.EB);
                        isUnknown = true;
                    }
                    GNB data = KNB.I(systemData);
                    if (isUnknown)
                    {
                        data.IsUnknown = true;
                    }
                    HQC.I(data, systemData);
                    // Only fields that KNB.I and HQC.I changed relative to the raw port data are
                    // logged.
                    if (data.CY != systemData.IB)
                    {
                        VPK.I(string.Format(PQC.I(471), data.CY), (UPK)1);
                    }
                    if (data.DY != systemData.JB)
                    {
                        VPK.I(string.Format(PQC.I(690), data.DY), (UPK)1);
                    }
                    if (data.ZX != systemData.PB)
                    {
                        VPK.I(string.Format(PQC.I(531), data.ZX), (UPK)1);
                    }
                    VPK.I(string.Format(PQC.I(711), UQC.I(0)), (UPK)1);
                    // A (TUD)1 port that passes HQC.I(WB, XB) is set to (TUD)0 and gets neither a
                    // connection nor a pending entry.
                    if (data.KU == (TUD)1 && HQC.I(systemData.WB, systemData.XB))
                    {
                        data.KU = (TUD)0;
                        return;
                    }
                    // Because && binds tighter than ||, any port for which HQC.Z(WB, XB) holds is
                    // also set to (TUD)0 and dropped, whatever its type.
                    if (data.KU == (TUD)1 && HQC.I(systemData.WB, systemData.XB) || HQC.Z(systemData.WB, systemData.XB))
                    {
                        data.KU = (TUD)0;
                        return;
                    }
                    // A connection is attempted for any non-zero type. For type 0 it is attempted
                    // only when an HQC check on data passes, or when CY is non-empty and HQC.I on
                    // the port data passes; otherwise the port is ignored with no pending entry.
                    if (data.KU != (TUD)0 || HQC.Z(data) || HQC.AB(data) || HQC.BB(data) || (data.KU == (TUD)0 && !string.IsNullOrEmpty(data.CY) && HQC.I((EVD)systemData)))
                    {
                        CreateDevice(data);
                    }
                }
                return;
            }
            VPK.I(string.Format(PQC.I(724), UQC.I(0)), (UPK)1);
        }
        /// <summary>
        /// Disconnects the connection matching the port's data. If none matches, the port is
        /// removed from the pending list and DeviceReturned is raised. Nothing happens when the
        /// provider has no data for the port or its HC is set.
        /// </summary>
        private static void RemovePort(string portName)
        {
            VPK.I(string.Format(PQC.I(741), portName), (UPK)1);
            ENB systemData = portInfoProvider.I(portName);
            if (systemData != null && !systemData.HC)
            {
                VVD device = connections.BB((EVD)systemData);
                if (device != null)
                {
                    DisconnectDevice(device);
                }
                else
                {
                    ReturnPendingDevice(portName);
                }
            }
        }
        /// <summary>
        /// Picks a connection class from data.KU when HQC.I(data) passes. A type with no factory
        /// lets ConfigurationRequested handlers supply a device by ref. A device goes into
        /// connections; otherwise the data goes to the pending list.
        /// </summary>
        private static void CreateDevice(GNB data)
        {
            QVD device = null;
            if (HQC.I(data))
            {
                switch (data.KU)
                {
                    case (TUD)1:
                        device = CreateKdDevice(data);
                        break;
                    case (TUD)2:
                    case (TUD)128:
                        // The type is taken from the length of XX. 40 or more characters gives
                        // type 2 (IOSUSBConnection), exactly 16 gives 128 (BYE), and any other length keeps the
                        // incoming type. The check below runs again because the type may have
                        // changed.
                        if (data.XX.Length >= 40)
                        {
                            data.KU = (TUD)2;
                        }
                        else if (data.XX.Length == 16)
                        {
                            data.KU = (TUD)128;
                        }
                        if (HQC.I(data))
                        {
                            switch (data.KU)
                            {
                                case (TUD)2:
                                    device = CreateZxeDevice(data);
                                    break;
                                case (TUD)128:
                                    device = CreateByeDevice(data);
                                    break;
                            }
                        }
                        break;
                    case (TUD)4:
                        device = CreateLyjDevice(data);
                        break;
                    case (TUD)8:
                        device = CreateYqlDevice(data);
                        break;
                }
                // Also reached when KU has no case above, for example (TUD)0 or a combined flag
                // value.
                if (device == null)
                {
                    RaiseConfigurationRequested(data, ref device);
                }
            }
            // When HQC.I(data) fails, no handler is asked and the data goes straight to the
            // pending list.
            if (device != null)
            {
                AddConnection(device);
            }
            else
            {
                AddPendingDevice(data);
            }
        }
        private static QVD CreateKdDevice(GNB data)
        {
            KD device = new KD(data);
            return device;
        }
        private static QVD CreateZxeDevice(GNB data)
        {
            IOSUSBConnection device = new IOSUSBConnection(data);
            return device;
        }
        private static QVD CreateByeDevice(GNB data)
        {
            data.KU = (TUD)128;
            BYE device = new BYE(data);
            return device;
        }
        private static QVD CreateLyjDevice(GNB data)
        {
            LYJ device = new LYJ(data);
            return device;
        }
        private static QVD CreateYqlDevice(GNB data)
        {
            YQL device = new YQL(data);
            return device;
        }
        /// <summary>
        /// Runs ConnectDevice on a task with the three arguments; the matched or created connection
        /// ends up in that task's DB.
        /// </summary>
        public static IDeviceTask Connect(TUD deviceType, string portName, string id, ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler, object asyncState)
        {
            ITK task = ITK.VF<TUD, string, string>(string.Empty, new JUK<TUD, string, string>(ConnectDevice), deviceType, portName, id, syncCompletedHandler, asyncState);
            task.IB();
            return task;
        }
        /// <summary>
        /// Waits on the JGK request through emTask.UE with 1.0 as its second argument. On success
        /// the QUK.I result is matched against connections, and a new connection is added when none
        /// matches. Returns false without touching connections when UE fails.
        /// </summary>
        private static bool ConnectDevice(ITK emTask, TUD deviceType, string portName, string id)
        {
            bool flag = false;
            JGK obj = HQC.I(deviceType, portName, id, null, null);
            flag = emTask.UE(obj, 1.0);
            if (flag)
            {
                MVD item = (MVD)QUK.I(obj, -1);
                QVD device = connections.BB(item);
                if (device == null)
                {
                    QVD created = item.CB();
                    connections.BB(created);
                    emTask.DB = created;
                }
                else
                {
                    emTask.DB = device;
                }
            }
            return flag;
        }
        /// <summary>
        /// Logs the port and hooks this class's handlers onto the device; within this class it is
        /// the only path to SubscribeDevice and so to DeviceConnected.
        /// </summary>
        internal static void AttachDevice(QVD device)
        {
            VPK.I(string.Format(PQC.I(812), device.DE.TB), (UPK)1);
            SubscribeDevice(device);
        }
        /// <summary>
        /// Sets the flag first so running scans, refresh handlers and event raisers stop early,
        /// then stops the timer and drains the lost-device list. Each live connection is removed,
        /// optionally reported through DeviceClosed, disposed and reported through
        /// DeviceDisconnected, walking the snapshot from its end. OnProcessExit calls it with
        /// raiseClosed false.
        /// </summary>
        public static void Shutdown(bool raiseClosed)
        {
            isShuttingDown = true;
            RXD.I();
            StopCleanupTimer();
            DriverInstallerUtils.ReleaseInstaller();
            QVD[] array = connections.BB();
            // The final pass disposes only entries at least five seconds old; the Clear below
            // drops the rest without disposing them.
            CleanupDisconnectedDevices();
            disconnectingDevices.Clear();
            for (int num = array.Length - 1; num >= 0; num--)
            {
                QVD device = array[num];
                connections.Remove(device);
                if (raiseClosed)
                {
                    RaiseDeviceClosed(device);
                }
                ((IDisposable)device).Dispose();
                RaiseDisconnected(device);
            }
        }
        /// <summary>
        /// Moves a lost device from connections to disconnectingDevices and unhooks this handler so
        /// repeated signals are ignored; disposal waits for the cleanup timer. When LC((SVD)32) is
        /// true, the loss is only logged and the device stays connected.
        /// </summary>
        private static void OnDeviceLost(object sender, EventArgs e)
        {
            QVD device = (QVD)sender;
            if (!device.LC((SVD)32))
            {
                VPK.I(string.Format(PQC.I(877), device.DE.TB), (UPK)1);
                device.XD -= OnDeviceLost;
                disconnectingDevices.BB(device);
                connections.Remove(device);
                RaiseDeviceClosed(device);
                // During a suspended reconcile only the counter grows; ResumeCleanup starts the
                // timer afterwards.
                if (suspendCount == 0)
                {
                    StartCleanupTimer();
                }
                else
                {
                    pendingCount++;
                }
            }
            else
            {
                VPK.I(string.Format(PQC.I(948), device.DE.TB), (UPK)1);
            }
        }
        private static void OnDataChanged(object sender, EventArgs e)
        {
            SUD data = (SUD)sender;
            KNB.I(data);
        }
        /// <summary>
        /// When GY is empty, looks up a DNB by CY and DY and passes it to ND if the info is also an
        /// HHK. The info is then always passed to KNB.I, and for IsUnknown devices a log line and a
        /// further KNB.I call follow.
        /// </summary>
        private static void OnDeviceInfoUpdated(object sender, EventArgs e)
        {
            VVD device = sender as VVD;
            if (device == null)
            {
                return;
            }
            LVD info = device.DE;
            if (string.IsNullOrEmpty(info.GY))
            {
                DNB match = KNB.I(info.CY, info.DY);
                if (match != null)
                {
                    HHK handler = info as HHK;
                    if (handler != null)
                    {
                        handler.ND(match);
                    }
                }
            }
            KNB.I((SUD)info);
            if (info.IsUnknown)
            {
                VPK.I(string.Format(PQC.I(1059), device.DE.TB), (UPK)1);
                KNB.I(info);
            }
        }
        /// <summary>
        /// Only adds to the list; event hooks are attached separately through AttachDevice.
        /// </summary>
        private static void AddConnection(QVD device)
        {
            connections.BB(device);
        }
        /// <summary>
        /// Calls XC on a WVD device unless its info's KBB.HC is set; a device whose DE is not an
        /// LVD gets XC at once. First, a 5000 ms sleep is taken when LC((SVD)32) holds or for a
        /// (TUD)1 device whose FD is 2, 8 or 11, and in the scan and refresh paths
        /// connections.SyncRoot stays held for that time.
        /// </summary>
        private static void DisconnectDevice(QVD device)
        {
            LVD info = device.DE as LVD;
            if (info == null)
            {
                WVD window = device as WVD;
                if (window != null)
                {
                    window.XC();
                }
                return;
            }
            if (device.LC((SVD)32) || (info.KU == (TUD)1 && (device.FD == (YVD)2 || device.FD == (YVD)8 || device.FD == (YVD)11)))
            {
                Thread.Sleep(5000);
            }
            if (!info.KBB.HC)
            {
                WVD window = device as WVD;
                if (window != null)
                {
                    window.XC();
                }
            }
        }
        /// <summary>
        /// Suppressed during shutdown, so clearing Target from Shutdown raises no TargetChanged.
        /// </summary>
        private static void OnTargetChanged(EventArgs e)
        {
            if (!isShuttingDown)
            {
                TargetChanged?.Invoke(target, e);
            }
        }
        /// <summary>
        /// Each handler is removed before it is added, so repeated attaches leave exactly one
        /// subscription per event. Once shutdown has begun, nothing is hooked and DeviceConnected
        /// is not raised.
        /// </summary>
        private static void SubscribeDevice(QVD device)
        {
            if (!isShuttingDown)
            {
                device.DE.MU -= OnDataChanged;
                device.DE.MU += OnDataChanged;
                device.PD -= OnDeviceInfoUpdated;
                device.PD += OnDeviceInfoUpdated;
                device.XD -= OnDeviceLost;
                device.XD += OnDeviceLost;
                device.UD -= OnDeviceStateChanged;
                device.UD += OnDeviceStateChanged;
                device.ZD -= OnDetectRequested;
                device.ZD += OnDetectRequested;
                DeviceConnected?.Invoke(device);
            }
        }
        /// <summary>
        /// When the closing device is the target, Target is cleared first, so TargetChanged
        /// handlers run before DeviceClosed handlers.
        /// </summary>
        internal static void RaiseDeviceClosed(QVD device)
        {
            if (device == target)
            {
                Target = null;
            }
            DeviceClosed?.Invoke(device);
        }
        /// <summary>
        /// A state change on a device whose DD is false triggers a full Redetect, except during
        /// shutdown.
        /// </summary>
        private static void OnDeviceStateChanged(object sender, EventArgs e)
        {
            QVD device = sender as QVD;
            if (device != null)
            {
                if (!device.DD && !IsShuttingDown)
                {
                    Redetect(null, null);
                }
            }
        }
        /// <summary>
        /// Has no shutdown check of its own; ScanDevices returns false once isShuttingDown is set.
        /// </summary>
        private static void OnDetectRequested(object sender, EventArgs e)
        {
            DetectDevices(null, null);
        }
        /// <summary>
        /// A port already known to pendingDevices.bh is ignored, so DeviceArrived is raised at most
        /// once per pending port name.
        /// </summary>
        private static void AddPendingDevice(GNB data)
        {
            if (!pendingDevices.bh(data.TB))
            {
                pendingDevices.I((LVD)data);
                RaiseDeviceArrived(data);
            }
        }
        /// <summary>
        /// Raises DeviceReturned only when the port was actually pending, after removing its entry.
        /// </summary>
        private static void ReturnPendingDevice(string portName)
        {
            LVD info = pendingDevices.I(portName);
            if (info != null)
            {
                pendingDevices.bg(info);
                RaiseDeviceReturned(info);
            }
        }
        private static void RaiseDeviceArrived(LVD info)
        {
            if (!IsShuttingDown)
            {
                DeviceArrived?.Invoke(info);
            }
        }
        /// <summary>
        /// Unlike DeviceArrived, raised even during shutdown.
        /// </summary>
        private static void RaiseDeviceReturned(LVD info)
        {
            DeviceReturned?.Invoke(info);
        }
        private static void RaiseDisconnected(QVD device)
        {
            DeviceDisconnected?.Invoke(device);
        }
        /// <summary>
        /// Every subscriber gets the same ref variable in turn, so each sees what the previous one
        /// assigned and the last assignment wins.
        /// </summary>
        private static void RaiseConfigurationRequested(LVD info, ref QVD device)
        {
            CVD handler = ConfigurationRequested;
            if (handler != null)
            {
                handler(info, ref device);
            }
        }

        /// <summary>
        /// Assigning the current value again raises nothing; a real change raises TargetChanged
        /// with the new target as sender unless shutting down.
        /// </summary>
        public static QVD Target
        {
            get
            {
                return target;
            }
            set
            {
                if (value != target)
                {
                    target = value;
                    OnTargetChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Result of the latest refresh completion that ran to its end; false until one has.
        /// </summary>
        public static bool LastSyncSucceeded
        {
            get
            {
                return lastSyncSucceeded;
            }
        }

        /// <summary>
        /// Gets a boolean value indicating whether the connection layer is shutting down.
        /// </summary>
        public static bool IsShuttingDown
        {
            get
            {
                return isShuttingDown;
            }
        }

        /// <summary>
        /// Returns the same list object whose SyncRoot this class locks, not a copy.
        /// </summary>
        public static JQC Connections
        {
            get
            {
                return connections;
            }
        }

        /// <summary>
        /// Returns the same pending list this class changes, not a copy.
        /// </summary>
        public static KQC PendingDevices
        {
            get
            {
                return pendingDevices;
            }
        }

        /// <summary>
        /// Occurs when the target has changed.
        /// </summary>
        public static event EventHandler TargetChanged;

        /// <summary>
        /// Raised from SubscribeDevice, reached through AttachDevice, not when a connection is
        /// merely added to the list.
        /// </summary>
        public static event AVD DeviceConnected;

        /// <summary>
        /// Raised when a device is lost, and by Shutdown when raiseClosed is true.
        /// </summary>
        public static event AVD DeviceClosed;

        /// <summary>
        /// Raised after a device has been disposed, by the cleanup pass or by Shutdown.
        /// </summary>
        public static event AVD DeviceDisconnected;

        /// <summary>
        /// Raised when data that got no connection object enters the pending list, except during
        /// shutdown.
        /// </summary>
        public static event BVD DeviceArrived;

        public static event BVD DeviceReturned;

        /// <summary>
        /// Lets subscribers supply a connection for data whose type had no matching factory in
        /// CreateDevice.
        /// </summary>
        public static event CVD ConfigurationRequested;
    }
}
