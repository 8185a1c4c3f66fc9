/*
 * Keeps one ConnectionDataCollector per device, keyed by a string built from the USB node's
 * manufacturer, product, VID and serial, in a static dictionary guarded by a lock. Static wrappers
 * look up or create the instance and forward step, data and log calls to it. An attempt runs
 * BeginConnect then EndConnect. BeginConnect resets per-attempt data, counts the retry, records
 * start time and identifying values and emits a total event. EndConnect classifies the outcome as
 * success, cancel or fail, updates counters, logs a summary and submits the attempt data through
 * the LogCollector base. Success and fail counts are also batched per instance and reported at
 * most once an hour, or at once when ReleaseAll runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;

using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using DCU = ZALRELIN.UI.DataCollectUtil;
using DCH = ZALRELIN.UI.DataCollectUtil.DataCollectorHelper;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// Counters for retries, successes, failures and duplicate-window counts live across attempts
    /// until ReleaseInstance or ReleaseAll drops the instance from the registry.
    /// </summary>
    public class ConnectionDataCollector : LogCollector
    {
        /// <summary>
        /// Every instance passes the shared defaultLogPath to the base LogCollector; dataID appears
        /// in the Begin and End Connection log lines.
        /// </summary>
        public ConnectionDataCollector(string dataID) :
            base(defaultLogPath)
        {
            this.dataID = dataID;
            // Read the simple config file settings
            string iniFile = Path.ChangeExtension(Syromex.Forms.SimpleApplication.ExecutablePath, ".ini");
            // The first construction starts the one-time log pruning; later calls do nothing.
            InitConnectionDataCollector();
        }
        ~ConnectionDataCollector()
        {
        }

        public static void InitConnectionDataCollector()
        {
            // The static flag makes this body run once per process, and
            // UnInitConnectionDataCollector does not reset it.
            if (!isCollectorInit)
            {
                isCollectorInit = true;

                // The pruning delegate is built once, kept in h and started through AsyncTask.
                if (null == h)
                {
                    h = delegate
                    {
                        ClearLogFiles(defaultLogPath);
                    };
                }

                AsyncTask task = new AsyncTask(h, null);
                task.Start();
            }
        }

        public static void UnInitConnectionDataCollector()
        {
        }

        /// <summary>
        /// A null connection gives an empty key, so every such call shares the single instance
        /// stored under the empty string.
        /// </summary>
        protected static string FormatID(IUSBDeviceConnection connection)
        {
            if (null != connection)
            {
                return FormatID(connection.DeviceInfo.DeviceNode);
            }

            return string.Empty;
        }

        /// <summary>
        /// Key layout is Manufacturer_Product_VID_Serial, with VID as four uppercase hex digits.
        /// For example, manufacturer "M", product "P", VID 255 and serial "S1" give "M_P_00FF_S1".
        /// </summary>
        protected static string FormatID(IDeviceNodeInfo nodeInfo)
        {
            return String.Format("{0}_{1}_{2:X4}_{3}", nodeInfo.Manufacturer,
                                                             nodeInfo.Product,
                                                             nodeInfo.VID,
                                                             nodeInfo.SerialNumber);
        }

        /// <summary>
        /// Lookup and insert happen under dataLock, so concurrent callers with the same ID get the
        /// same instance. A new ID creates a collector, whose constructor also calls
        /// InitConnectionDataCollector.
        /// </summary>
        public static ConnectionDataCollector GetInstance(string dataID)
        {
            lock (dataLock)
            {
                if (instanceList.ContainsKey(dataID))
                {
                    return instanceList[dataID];
                }

                ConnectionDataCollector collector = new ConnectionDataCollector(dataID);
                instanceList.Add(dataID, collector);
                return collector;
            }
        }

        /// <summary>
        /// Matches by substring: it returns the first key, in dictionary enumeration order, that
        /// contains id, so a part such as a serial number can match a full key. A null or empty id
        /// returns null without taking the lock.
        /// </summary>
        public static ConnectionDataCollector FindInstance(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }

            lock (dataLock)
            {
                foreach (string key in instanceList.Keys)
                {
                    if (key.Contains(id))
                    {
                        return instanceList[key];
                    }
                }

                return null;
            }
        }

        public static ConnectionDataCollector GetInstance(IUSBDeviceConnection connection)
        {
            return GetInstance(FormatID(connection));
        }

        public static ConnectionDataCollector GetInstance(IDeviceNodeInfo nodeInfo)
        {
            return GetInstance(FormatID(nodeInfo));
        }

        /// <summary>
        /// Only removes the entry; unlike ReleaseAll it neither closes an in-progress attempt nor
        /// flushes duplicate counts.
        /// </summary>
        public static void ReleaseInstance(string dataID)
        {
            lock (dataLock)
            {
                if (instanceList.ContainsKey(dataID))
                {
                    instanceList.Remove(dataID);
                }
            }
        }

        /// <summary>
        /// Under the lock, each collector first closes any in-progress attempt as programexit and
        /// submits it at once. It then flushes its duplicate-window counts with isProcessExit true,
        /// so they skip the one-hour wait, and only then is the registry emptied.
        /// </summary>
        public static void ReleaseAll()
        {
            lock (dataLock)
            {
                foreach (KeyValuePair<string, ConnectionDataCollector> pair in instanceList)
                {
                    pair.Value.CheckConnectingOnProgramExit();
                    pair.Value.CollectDuplicateConnectData(true);
                }

                instanceList.Clear();
            }
        }

        /// <summary>
        /// dir is a file path, and only its directory is scanned. Files last written more than
        /// seven days before now are deleted: at day 10, a file from day 2 goes and one from day 4
        /// stays. Any exception ends the scan silently, and the result is always true.
        /// </summary>
        public static bool ClearLogFiles(string dir)
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(dir));
                if (null != info)
                {
                    FileInfo[] files = info.GetFiles();
                    DateTime pastTime = DateTime.Now.AddDays(-7.0);
                    foreach (FileInfo fileInfo in files)
                    {
                        if (fileInfo.LastWriteTime < pastTime)
                        {
                            File.Delete(fileInfo.FullName);
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }

            return true;
        }



        public static void SetStepInfo(IUSBDeviceConnection connection, ConnectionDataCollectorKeys step, int status, string value)
        {
            GetInstance(FormatID(connection)).SetStepInfo(step.ToString(), status, value);
        }

        /// <summary>
        /// Non-USB connections are ignored, as in the matching SetDataValue overload.
        /// </summary>
        public static void SetStepInfo(IDeviceConnection connection, ConnectionDataCollectorKeys step, int status, string value)
        {
            IUSBDeviceConnection usbConnection = connection as IUSBDeviceConnection;
            if (null != usbConnection)
            {
                GetInstance(FormatID(usbConnection)).SetStepInfo(step.ToString(), status, value);
            }
        }

        public static void SetDaemonConnect(IUSBDeviceConnection connection, int status, string value)
        {
            SetStepInfo(connection, ConnectionDataCollectorKeys.Step_DaemonConnect, status, value);
        }

        public static void BeginConnect(IUSBDeviceConnection connection)
        {
            GetInstance(FormatID(connection)).BeginConnect(connection.DeviceInfo);
        }

        public static void EndConnect(IUSBDeviceConnection connection, DeviceConnectionStatus status, DeviceConnectionToStatus toStatus, bool isCancel)
        {
            GetInstance(FormatID(connection)).EndConnect(connection.DeviceInfo, status, toStatus, isCancel);
        }

        public static void SetStepInfo(IUSBDeviceConnection connection, string step, int status, string info)
        {
            GetInstance(FormatID(connection)).SetStepInfo(step, status, info);
        }

        public static void OnStepChanged(IUSBDeviceConnection connection, string step)
        {
            GetInstance(FormatID(connection)).OnStepChanged(step);
        }

        public static void SetStepInfo(IDeviceNodeInfo nodeInfo, string step, int status, string info)
        {
            GetInstance(FormatID(nodeInfo)).SetStepInfo(step, status, info);
        }

        public static void SetDataValue(IUSBDeviceConnection connection, ConnectionDataCollectorKeys key, string value)
        {
            SetDataValue(connection, key.ToString(), value);
        }

        public static void SetDataValue(IDeviceConnection connection, ConnectionDataCollectorKeys key, string value)
        {
            IUSBDeviceConnection usbConnection = connection as IUSBDeviceConnection;
            if (null != usbConnection)
            {
                SetDataValue(usbConnection, key.ToString(), value);
            }
        }

        public static void SetDataValue(IUSBDeviceConnection connection, string key, string value)
        {
            GetInstance(FormatID(connection)).SetDataValue(key, value);
        }

        public static void LogInfo(IUSBDeviceConnection connection, string line)
        {
            GetInstance(FormatID(connection)).Log(LogLevel.Info, line);
        }

        public static void LogError(IUSBDeviceConnection connection, string line)
        {
            GetInstance(FormatID(connection)).Log(LogLevel.Error, line);
        }

        public static void Log(IUSBDeviceConnection connection, LogLevel logLevel, string line)
        {
            GetInstance(FormatID(connection)).Log(logLevel, line);
        }

        /// <summary>
        /// Unlike the other overloads this never creates an instance; it logs only if FindInstance
        /// finds a key containing id.
        /// </summary>
        public static void Log(string id, LogLevel logLevel, string line)
        {
            ConnectionDataCollector collector = FindInstance(id);
            if (null != collector)
            {
                collector.Log(logLevel, line);
            }
        }

        public static void Log(IDeviceNodeInfo nodeInfo, LogLevel logLevel, string line)
        {
            ConnectionDataCollector collector = GetInstance(nodeInfo);
            if (null != collector)
            {
                collector.Log(logLevel, line);
            }
        }

        public static void Log(IUSBDeviceConnection connection, LogLevel logLevel, string[] lines)
        {
            GetInstance(FormatID(connection)).Log(logLevel, lines);
        }



        private int RetryCount { get { return this.retryCount; } set { this.retryCount = value; } }
        private int SuccessCount { get { return this.successCount; } set { this.successCount = value; } }
        private int FailCount { get { return this.failCount; } set { this.failCount = value; } }


        /// <summary>
        /// Android and Windows devices use the PSN. Any other platform gets the VID as four hex
        /// digits, the serial and this PC's MAC address joined by dashes, so VID 255 and serial S1
        /// give "00FF-S1-" followed by the MAC.
        /// </summary>
        protected static string GetUDID(IUSBDeviceBaseInfo deviceInfo)
        {
            IDeviceNodeInfo nodeInfo = deviceInfo.DeviceNode;
            return (MobilePlatformID.MP_ANDROID == deviceInfo.OSPlatform ||
                    MobilePlatformID.MP_Windows == deviceInfo.OSPlatform) ?
                deviceInfo.PSN : string.Format("{0:X4}-{1}-{2}", nodeInfo.VID, nodeInfo.SerialNumber, IPHelper.GetMACAddress());
        }

        /// <summary>
        /// Reaching ReadyGetAuthenticationRequest marks Step_Auth as wait, and a later
        /// ConnectionSuccess turns a still-waiting Step_Auth into success. If the auth step was
        /// never reached, Step_Auth stays absent.
        /// </summary>
        public void OnStepChanged(string step)
        {
            SetDataValue(ConnectionDataCollectorKeys.Connect_Step, step);

            if (step.Equals(ConnectionStep.ReadyGetAuthenticationRequest.ToString()))
            {
                SetStepInfo(ConnectionDataCollectorKeys.Step_Auth, 0, "wait");
            }

            if (step.Equals(ConnectionStep.ConnectionSuccess.ToString()))
            {
                StepInfo authInfo = FindStepInfo(ConnectionDataCollectorKeys.Step_Auth.ToString());
                if (null != authInfo)
                {
                    if (authInfo.info.Equals("wait"))
                    {
                        SetStepInfo(ConnectionDataCollectorKeys.Step_Auth, 0, "success");
                    }
                }
            }
        }

        /// <summary>
        /// Sets isConnecting, which CheckConnectingOnProgramExit checks, then clears per-attempt
        /// data and the log and counts the retry.
        /// </summary>
        public void BeginConnect(IUSBDeviceBaseInfo deviceInfo)
        {
            isConnecting = true;

            // When retry, the log string is too long. So clear it.
            ResetData();

            if (retryCount > 0)
            {
                ResetLog();
            }


            ++retryCount;

            Log(LogLevel.Info, "Begin Connection : " + dataID);

            if (retryCount > 0)
            {
                Log(LogLevel.Info, string.Format("Retry Info : {0}-{1}-{2}", retryCount, successCount, failCount));
            }

            // EndConnect subtracts this tick count and divides by 1000, so 12,500 ms elapsed is
            // stored as Connect_Time "12".
            nStartTime = Environment.TickCount;

            // collection data
            SetDataValue(ConnectionDataCollectorKeys.ConnectionVersion.ToString(), ConnectionVersion);
            SetDataValue(ConnectionDataCollectorKeys.Connect_Type.ToString(), "USB");
            // Connect_Sign combines this PC's MAC address with a local timestamp formatted
            // yyyyMMdd HHmmss fff.
            SetDataValue(ConnectionDataCollectorKeys.Connect_Sign, String.Format("{0} {1}", IPHelper.GetMACAddress(), DateTime.Now.ToString("yyyyMMdd HHmmss fff")));

            // Emits New_Device_Connect_Total for this attempt.
            CollectSingleConnectData(true, false, deviceInfo);
        }

        /// <summary>
        /// Stores duration, PC info and status, classifies the outcome, logs a summary, then
        /// submits the duplicate counts, the attempt data and, on failure, the log file.
        /// </summary>
        public void EndConnect(IUSBDeviceBaseInfo deviceInfo, DeviceConnectionStatus status, DeviceConnectionToStatus toStatus, bool isCancel)
        {
            isConnecting = false;

            // Collection data
            SetDataValue(ConnectionDataCollectorKeys.Connect_Time.ToString(), string.Format("{0}", (Environment.TickCount - nStartTime) / 1000));

            SetPCInfo();

            SetDataValue(ConnectionDataCollectorKeys.Connect_Status.ToString(), status.ToString());
            this.status = status;

            // Success means status equals the DeviceConnectionStatus member that has the same name
            // as toStatus. If no such member exists, TryParse fails and the attempt is not a
            // success.
            if (Enum.TryParse(toStatus.ToString(), out DeviceConnectionStatus reached) && status == reached)
            {
                OnSuccess(deviceInfo);
            }
            else
            {
                // A cancel flag or an Idle status counts as cancel and changes neither counter.
                if (isCancel || DeviceConnectionStatus.Idle == status)
                {
                    OnCancel(deviceInfo);
                }
                else
                {
                    switch (status)
                    {
                        // Disable and TooManyPswAttempts are neither success, fail nor cancel. No
                        // counter changes, and lastResult keeps its value from the previous
                        // attempt.
                        case DeviceConnectionStatus.Disable:
                        case DeviceConnectionStatus.TooManyPswAttempts:
                            {
                                break;
                            }
                        default:
                            {
                                if (!isCancel)
                                {
                                    OnFail(deviceInfo);
                                }
                                break;
                            }
                    }
                }
            }

            base.Log(LogLevel.Info, new string[]
            {
                string.Format("Retry Info : {0}-{1}-{2}-{3}", retryCount, successCount, failCount, lastResult),
                string.Format("Status Info : {0}, {1}, {2}, {3}", status, this.statusinfo, isCancel, lastResult.ToString()),
                "End Connection : " + dataID
            });

            // The duplicate flush runs after the counters are updated, so this attempt is
            // included; it submits only when more than an hour has passed since the last flush.
            CollectDuplicateConnectData(false);

            // Attempt data goes to the base collector without the immediate flag. The log file
            // follows only when lastResult is fail.
            SubmitDeviceConnection(false);

            if (ConnectResult.fail == lastResult)
            {
                SubmitLogFile();
            }
        }

        /// <summary>
        /// Called by ReleaseAll. An attempt still between BeginConnect and EndConnect is recorded
        /// as programexit and submitted immediately.
        /// </summary>
        protected void CheckConnectingOnProgramExit()
        {
            if (isConnecting)
            {
                SetDataValue(ConnectionDataCollectorKeys.Connect_Cancel, "programexit");
                SetDataValue(ConnectionDataCollectorKeys.Connect_Result, "programexit");
                SetPCInfo();

                SubmitDeviceConnection(true);
            }

            isConnecting = false;
        }

        /// <summary>
        /// Success and fail both update the lifetime and duplicate-window counters and emit a
        /// New_Device_Connect event, while cancel only records the result.
        /// </summary>
        protected void OnSuccess(IUSBDeviceBaseInfo deviceInfo)
        {
            lastResult = ConnectResult.success;
            ++successCount;
            ++successCountInDupTime;
            SetDataValue(ConnectionDataCollectorKeys.Connect_Cancel, "success");
            SetDataValue(ConnectionDataCollectorKeys.Connect_Result, "success");

            CollectSingleConnectData(false, true, deviceInfo);
        }

        protected void OnFail(IUSBDeviceBaseInfo deviceInfo)
        {
            lastResult = ConnectResult.fail;
            ++failCount;
            ++failCountInDupTime;
            SetDataValue(ConnectionDataCollectorKeys.Connect_Cancel, "fail");
            SetDataValue(ConnectionDataCollectorKeys.Connect_Result, "fail");

            CollectSingleConnectData(false, false, deviceInfo);
        }

        protected void OnCancel(IUSBDeviceBaseInfo deviceInfo)
        {
            SetDataValue(ConnectionDataCollectorKeys.Connect_Cancel, "cancel");
            SetDataValue(ConnectionDataCollectorKeys.Connect_Result, "cancel");
            lastResult = ConnectResult.cancel;
        }

        /// <summary>
        /// isStart picks the Total event; otherwise isSuccess chooses Success or Failed. Each event
        /// carries only the UDID and platform.
        /// </summary>
        protected void CollectSingleConnectData(bool isStart, bool isSuccess, IUSBDeviceBaseInfo deviceInfo)
        {
            DCU.CollectDataBase dataBase = new DCU.CollectDataBase();
            dataBase.Append(ConnectionDataCollectorKeys.Device_UDID.ToString(), GetUDID(deviceInfo));
            dataBase.Append(ConnectionDataCollectorKeys.Device_Platform.ToString(), deviceInfo.OSPlatform.ToString());

            if (isStart)
            {
                DCH.WAFCollectData("New_Device_Connect_Total", dataBase);
            }
            else
            {
                if (isSuccess)
                {
                    DCH.WAFCollectData("New_Device_Connect_Success", dataBase);
                }
                else
                {
                    DCH.WAFCollectData("New_Device_Connect_Failed", dataBase);
                }
            }
        }

        /// <summary>
        /// Platform, UDID, type and time are read back from values stored earlier through
        /// SetDataValue. The counts come from instance fields, and estimate is the seconds since
        /// the last flush.
        /// </summary>
        protected DCU.CollectDataBase GetDuplicateConnectDataBase(int estimate)
        {
            DCU.CollectDataBase dataBase = new DCU.CollectDataBase();
            dataBase.Append(ConnectionDataCollectorKeys.Device_Platform.ToString(), base.GetDataValue(ConnectionDataCollectorKeys.Device_Platform.ToString()));
            dataBase.Append(ConnectionDataCollectorKeys.Device_UDID.ToString(), base.GetDataValue(ConnectionDataCollectorKeys.Device_UDID.ToString()));
            dataBase.Append(ConnectionDataCollectorKeys.Connect_Type.ToString(), base.GetDataValue(ConnectionDataCollectorKeys.Connect_Type.ToString()));

            // extra
            dataBase.Append("connect_Estimate", estimate.ToString());
            dataBase.Append("connect_Time", base.GetDataValue(ConnectionDataCollectorKeys.Connect_Time.ToString()));
            dataBase.Append("RetryCount", retryCount.ToString());
            dataBase.Append("AllSuccessCount", successCount.ToString());
            dataBase.Append("AllFailCount", failCount.ToString());
            dataBase.Append("SuccessCount", successCountInDupTime.ToString());
            dataBase.Append("FailCount", failCountInDupTime.ToString());

            return dataBase;
        }

        protected void CollectDuplicateConnectData(bool isProcessExit)
        {
            // Seconds since the last flush, computed once and used by both branches. For example,
            // 4,000 s passes the 3,600 s limit, while 1,800 s waits unless isProcessExit is set.
            int estimate = (Environment.TickCount - dupDataSubmitTime) / 1000;
            if (successCountInDupTime > 0)
            {
                if ((estimate > 3600) || isProcessExit)
                {
                    DCU.CollectDataBase dataBase = GetDuplicateConnectDataBase(estimate);
                    if (isProcessExit)
                    {
                        // At process exit the data goes through SubmitDataCollector instead of
                        // WAFCollectData.
                        DCH.SubmitDataCollector("DuplicateDeviceConnectionSuccess", dataBase);
                    }
                    else
                    {
                        DCH.WAFCollectData("DuplicateDeviceConnectionSuccess", dataBase);
                    }
                    // Resetting the window count and time keeps the next report from repeating
                    // these counts.
                    successCountInDupTime = 0;
                    dupDataSubmitTime = Environment.TickCount;
                }
            }

            if (failCountInDupTime > 0)
            {
                if ((estimate > 3600 || isProcessExit))
                {
                    DCU.CollectDataBase dataBase = GetDuplicateConnectDataBase(estimate);
                    if (isProcessExit)
                    {
                        DCH.SubmitDataCollector("DuplicateDeviceConnectionFail", dataBase);
                    }
                    else
                    {
                        DCH.WAFCollectData("DuplicateDeviceConnectionFail", dataBase);
                    }
                    failCountInDupTime = 0;
                    dupDataSubmitTime = Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// submitRightNow is passed through to the base SubmitCollectData under the
        /// DeviceConnection name.
        /// </summary>
        protected void SubmitDeviceConnection(bool submitRightNow = false)
        {
            base.SubmitCollectData("DeviceConnection", submitRightNow);
        }

        public void SetPCInfo()
        {
            base.LogInfo("======== OS Info ========");

            SetDataValue(ConnectionDataCollectorKeys.os_name, OSUtils.OSVersion.ToString());

            Version v = Environment.OSVersion.Version;
            // Stored as Major.Minor.Revision with Build kept separately, so version 10.0 with
            // revision 0 and build 19045 gives "10.0.0" and "19045".
            SetDataValue(ConnectionDataCollectorKeys.os_version, string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Revision));
            SetDataValue(ConnectionDataCollectorKeys.os_version_build, v.Build.ToString());

            int bits = 0;
            // OSBits maps to 16, 32 or 64; any other value leaves 0.
            switch (ZALRELIN.Common.OSUtils.OSBits)
            {
                case ZALRELIN.Common.OSBits._86:
                    bits = 16;
                    break;
                case ZALRELIN.Common.OSBits._86_32:
                    bits = 32;
                    break;
                case ZALRELIN.Common.OSBits._86_64:
                    bits = 64;
                    break;
                default:
                    break;
            }

            SetDataValue(ConnectionDataCollectorKeys.os_bits.ToString(), bits.ToString());
        }

        public void SetDeviceInfo(IUSBDeviceBaseInfo deviceInfo)
        {
            IDeviceNodeInfo nodeInfo = deviceInfo.DeviceNode;
            base.LogInfo("======== Mobile Info ========");

            SetDataValue(ConnectionDataCollectorKeys.Device_Platform, deviceInfo.OSPlatform.ToString());
            SetDataValue(ConnectionDataCollectorKeys.Device_UDID, GetUDID(deviceInfo));
            SetDataValue(ConnectionDataCollectorKeys.Device_HardID, nodeInfo.HardwareId);
            SetDataValue(ConnectionDataCollectorKeys.Device_VID, string.Format("{0:X4}", nodeInfo.VID));
            SetDataValue(ConnectionDataCollectorKeys.Device_PID, string.Format("{0:X4}", nodeInfo.PID));
            // An empty Brand falls back to Manufacturer.
            if (deviceInfo.Brand.Length == 0)
            {
                SetDataValue(ConnectionDataCollectorKeys.Device_Brand, deviceInfo.Manufacturer);
            }
            else
            {
                SetDataValue(ConnectionDataCollectorKeys.Device_Brand, deviceInfo.Brand);
            }
            SetDataValue(ConnectionDataCollectorKeys.Device_Model, deviceInfo.Model);
            SetDataValue(ConnectionDataCollectorKeys.Device_Version, deviceInfo.OSVersion.ToString());
        }

        private enum ConnectResult
        {
            success = 0,
            fail,
            cancel,
            programexit
        };

        /// <summary>
        /// Registry of live collectors by formatted device key, read and written only under
        /// dataLock.
        /// </summary>
        private static IDictionary<string, ConnectionDataCollector> instanceList = new Dictionary<string, ConnectionDataCollector>();
        private static object dataLock = new object();

        /// <summary>
        /// Written as ConnectionVersion on every BeginConnect.
        /// </summary>
        private const string ConnectionVersion = "2.6.1";
        private static bool isCollectorInit = false;

        private DeviceConnectionStatus status = DeviceConnectionStatus.Abort;
        private string statusinfo = string.Empty;

        /// <summary>
        /// Log file shared by all instances; ClearLogFiles prunes its directory.
        /// </summary>
        private static string defaultLogPath = Path.Combine(BaseConfig.MyAppDataPath, "Logs", "DeviceConnection", "Connection.Log");

        private int retryCount = 0;
        private int successCount = 0;
        private int failCount = 0;
        /// <summary>
        /// Starts as fail, so a first attempt ending in Disable or TooManyPswAttempts still submits
        /// the log file.
        /// </summary>
        private ConnectResult lastResult = ConnectResult.fail;
        private int nStartTime = 0;

        private string dataID = null;
        private bool isConnecting = false;

        // For deactive duplicate collect data.
        private int dupDataSubmitTime = Environment.TickCount;
        /// <summary>
        /// Counts since the last duplicate flush, reset by CollectDuplicateConnectData; the window
        /// time starts at construction.
        /// </summary>
        private int successCountInDupTime = 0;
        private int failCountInDupTime = 0;

        /// <summary>
        /// Pruning delegate cached by InitConnectionDataCollector.
        /// </summary>
        private static SyncCompletedHandler h = null;
    }
}
