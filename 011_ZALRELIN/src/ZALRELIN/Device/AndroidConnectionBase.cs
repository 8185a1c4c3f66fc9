/*
 * Keeps one connection-statistics collector per Android device key in a static dictionary guarded
 * by a lock. Static helpers turn a device or its USB info into a key and forward step records,
 * temporary info and log lines to that key's collector, creating it on first use. A connection
 * attempt runs StartConnect and then FinishConnect: the start archives the previous attempt's
 * items, counts the attempt and uploads a start event. The finish records the duration and status,
 * sorts the outcome into success, cancel, fail or no verdict, may upload hourly statistics, saves
 * data and uploads the log when the result is fail. The first instance starts a sync whose
 * completion deletes files older than seven days next to the connection data file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Log;
using ZALRELIN.Util;
using ZALRELIN.Device.Connection;
using ZALRELIN.UI;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 安卓连接类，工厂类，管理整个安卓设备的连接过程
    /// </summary>
    public partial class AndroidConnectionBase : ConnectionDataCollectorBase
    {
        /// <summary>
        /// 设备连接工厂，为每一个连上的设备保存一个连接类
        /// </summary>
        static IDictionary<string, AndroidConnectionBase> s_dicAndroidConnectionFactory
            = new Dictionary<string, AndroidConnectionBase>();

        /// <summary>
        /// Guards every read and write of s_dicAndroidConnectionFactory in the lookup,
        /// partial-match, remove and clear methods.
        /// </summary>
        static object locker = new object();

        /// <summary>
        /// Set before the sync is started, so later StaticInit calls skip starting another one.
        /// </summary>
        static bool s_bSyncInitialized = false;

        /// <summary>
        /// Holds the full path of connection.dat, not a directory. It is passed to the base
        /// constructor, and DeleteExpiredFiles uses only its parent folder.
        /// </summary>
        static string ConnectionDataDir;

        static SyncCompletedHandler m_syncCompleteEventHander;

        /// <summary>
        /// m_iConnectCount, m_iSuccessCount and m_iFailCount accumulate over the whole life of this
        /// collector and are never reset in this class.
        /// </summary>
        private int m_iConnectCount;
        private int m_iSuccessCount;
        private int m_iFailCount;
        /// <summary>
        /// Result of the latest classified attempt. Before any FinishConnect it holds the enum
        /// default, success (0).
        /// </summary>
        private ConnectResult m_connectResult;
        /// <summary>
        /// Tick count taken in StartConnect; FinishConnect subtracts it to get the connect time in
        /// seconds.
        /// </summary>
        private int m_iConnectStartTick;
        private string m_strUDID;
        /// <summary>
        /// True from StartConnect until FinishConnect or CloseConnection. CloseConnection relies on
        /// it to record an exit only for an attempt still in progress.
        /// </summary>
        private bool m_bConnecting;
        /// <summary>
        /// The period counters count attempts since the last statistics upload. UploadStatistics
        /// sets each one back to zero once it has been sent.
        /// </summary>
        private int m_iPeriodSuccessCount;
        private int m_iPeriodFailCount;
        /// <summary>
        /// Written as the ConnectionVersion temporary item at every StartConnect.
        /// </summary>
        private string m_strConnectionVersion = "connection_version";
        private ConnectStatus m_lastStatus = ConnectStatus.Connecting;
        /// <summary>
        /// Printed in the error field of the summary that FinishConnect logs.
        /// </summary>
        private string m_strLastError = string.Empty;
        /// <summary>
        /// Start of the statistics window. It is set when the object is created and reset after
        /// each statistics upload.
        /// </summary>
        private int m_iStatisticsStartTick = Environment.TickCount;

        /// <summary>
        /// Runs before any instance exists, so the path is ready when the constructor passes it to
        /// the base class.
        /// </summary>
        static AndroidConnectionBase()
        {
            ConnectionDataDir = FileUtil.CombinePath(AppPath.UserDataDir, "Log", "ConnectionData", "connection.dat");
        }

        /// <summary>
        /// udid is the key under which GetAndroidConnection stores this instance. StaticInit runs
        /// on every construction but only starts the sync the first time.
        /// </summary>
        public AndroidConnectionBase(string udid)
            : base(ConnectionDataDir)
        {
            m_strUDID = udid;
            StaticInit();
        }

        ~AndroidConnectionBase()
        {
        }

        /// <summary>
        /// The completion handler is created once and reused. The sync targets the MyDevice module
        /// and runs asynchronously, and its completion later triggers DeleteExpiredFiles.
        /// </summary>
        public static void StaticInit()
        {
            if (!s_bSyncInitialized)
            {
                s_bSyncInitialized = true;
                if (m_syncCompleteEventHander == null)
                {
                    m_syncCompleteEventHander = new SyncCompletedHandler(SyncManager_OnSyncCompleted);
                }
                SyncUtility sync = new SyncUtility(m_syncCompleteEventHander, Modules.SynModules.MyDevice);
                bool success = sync.UpdateAllAsync();
            }
        }

        public static void RecycleQuicklyConnectLogPluginCall()
        {
        }

        /// <summary>
        /// A null device yields an empty string, so the callers end up using a collector stored
        /// under the empty key.
        /// </summary>
        protected static string GetAndroidUID(AndroidPlatformDevice device)
        {
            if (device != null)
            {
                return GetAndroidUID(device.Device.UsbInfo);
            }
            return string.Empty;
        }

        /// <summary>
        /// The key is "bus_port_vid_serial". For example, bus 1, port 3 and serial ABC give
        /// "1_3_&lt;vid&gt;_ABC", with the vid in default formatting, not the hex used in
        /// SetDeviceInfo. A null usbInfo throws a NullReferenceException.
        /// </summary>
        protected static string GetAndroidUID(AndroidUsbInfo usbInfo)
        {
            return string.Format("{0}_{1}_{2}_{3}", usbInfo.BusNumber, usbInfo.PortNumber, usbInfo.Vid, usbInfo.SerialNumber);
        }

        /// <summary>
        /// 取得udid对应的连接，没有则新建一个
        /// </summary>
        /// <param name="udid"></param>
        /// <returns></returns>
        public static AndroidConnectionBase GetAndroidConnection(string udid)
        {
            // The lookup and the insert happen under one lock, so concurrent callers with the same
            // key receive the same instance.
            lock (locker)
            {
                if (s_dicAndroidConnectionFactory.ContainsKey(udid))
                {
                    return s_dicAndroidConnectionFactory[udid];
                }
                AndroidConnectionBase connection = new AndroidConnectionBase(udid);
                s_dicAndroidConnectionFactory.Add(udid, connection);
                return connection;
            }
        }

        /// <summary>
        /// Returns an Android Connection that has this udid as part
        /// of the key for the device
        /// </summary>
        /// <param name="udid"></param>
        /// <returns></returns>
        public static AndroidConnectionBase GetPartialAndroidConnectionMatch(string udid)
        {
            // Without this check an empty string would match every key, because every string
            // contains the empty string.
            if (string.IsNullOrEmpty(udid))
            {
                return null;
            }
            lock (locker)
            {
                // Returns the first key containing udid in dictionary enumeration order, which
                // Dictionary does not define. Unlike GetAndroidConnection, it never creates a
                // collector.
                foreach (string key in s_dicAndroidConnectionFactory.Keys)
                {
                    if (key.Contains(udid))
                    {
                        return s_dicAndroidConnectionFactory[key];
                    }
                }
            }
            return null;
        }

        public static AndroidConnectionBase GetAndroidConnection(AndroidPlatformDevice device)
        {
            return GetAndroidConnection(GetAndroidUID(device));
        }

        public static AndroidConnectionBase GetAndroidConnection(AndroidUsbInfo usbInfo)
        {
            return GetAndroidConnection(GetAndroidUID(usbInfo));
        }

        /// <summary>
        /// Removes the entry only. The collector is not closed and its statistics are not uploaded,
        /// unlike in ClearAndroidConnection.
        /// </summary>
        public static void RemoveAndroidConnection(string udid)
        {
            lock (locker)
            {
                if (s_dicAndroidConnectionFactory.ContainsKey(udid))
                {
                    s_dicAndroidConnectionFactory.Remove(udid);
                }
            }
        }

        #region 清空s_dicAndroidConnectionFactory

        public static void ClearAndroidConnection()
        {
            lock (locker)
            {
                // Under the lock, each collector is closed, which records an exit if it is
                // mid-attempt, and its statistics are force-uploaded before the map is emptied.
                foreach (KeyValuePair<string, AndroidConnectionBase> connection in s_dicAndroidConnectionFactory)
                {
                    connection.Value.CloseConnection();
                    connection.Value.UploadStatistics(true);
                }
                s_dicAndroidConnectionFactory.Clear();
            }
        }
        #endregion

        /// <summary>
        /// 删除目录下7天前的文件
        /// </summary>
        /// <param name="strPath">目录下任一文件的路径</param>
        /// <returns></returns>
        public static bool DeleteExpiredFiles(string strPath)
        {
            // Any exception, such as a missing folder or a locked file, is swallowed, and the
            // method returns true in every case.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(strPath));
                if (dir != null)
                {
                    // Lists only the top level of the folder holding strPath and checks every file
                    // in it, not just strPath. A file goes when its last write is older than seven
                    // days before the current local time.
                    FileInfo[] files = dir.GetFiles();
                    DateTime expireTime = DateTime.Now.AddDays(-7d);
                    foreach (FileInfo file in files)
                    {
                        if (file.LastWriteTime < expireTime)
                        {
                            File.Delete(file.FullName);
                        }
                    }
                }
            }
            catch
            {
            }
            return true;
        }

        #region 整体数据统计接口
        /// <summary>
        /// 针对WMM_Connect_Step进行数据统计，通过设备找到对应的设备连接
        /// </summary>
        /// <param name="device">安卓设备</param>
        /// <param name="step">该连接阶段WMM.Device.Connection.ConnectionDataCollectorKeys类型</param>
        /// <param name="iDisPlayType">UI显示类型</param>
        /// <param name="strRes">UI显示字符串</param>
        public static void AttachConnectionItemInfo(AndroidPlatformDevice device, ConnectionDataCollectorKeys step, int iDisPlayType, string strRes)
        {
            // Creates a collector for the device's key if none exists yet.
            AndroidConnectionBase connectionBase = AndroidConnectionBase.GetAndroidConnection(AndroidConnectionBase.GetAndroidUID(device));
            ((ConnectionDataCollectorBase)connectionBase).AttachConnectionItemInfo(step.ToString(), iDisPlayType, strRes);
        }

        /// <summary>
        /// 针对WMM_Connect_Step进行数据统计，通过设备找到对应的设备连接
        /// </summary>
        /// <param name="device">设备，非安卓设备时不统计</param>
        /// <param name="step">该连接阶段WMM.Device.Connection.ConnectionDataCollectorKeys类型</param>
        /// <param name="iDisPlayType">UI显示类型</param>
        /// <param name="strRes">UI显示字符串</param>
        public static void AttachConnectionItemInfo(PlatformDevice device, ConnectionDataCollectorKeys step, int iDisPlayType, string strRes)
        {
            // Non-Android devices are ignored without creating a collector.
            AndroidPlatformDevice androidDevice = device as AndroidPlatformDevice;
            if (androidDevice == null)
            {
                return;
            }

            ConnectionDataCollectorBase connectionBase = AndroidConnectionBase.GetAndroidConnection(AndroidConnectionBase.GetAndroidUID(androidDevice));
            connectionBase.AttachConnectionItemInfo(step.ToString(), iDisPlayType, strRes);
        }

        public static void AttachConnectionStep(AndroidPlatformDevice device, int iDisPlayType, string strRes)
        {
            AttachConnectionItemInfo(device, ConnectionDataCollectorKeys.Step_DaemonConnect, iDisPlayType, strRes);
        }

        public static void BeginConnect(AndroidPlatformDevice device)
        {
            // Passes the inner device info, which StartConnect uses for the Connect_Start event.
            GetAndroidConnection(GetAndroidUID(device)).StartConnect(device.Device);
        }

        public static void EndConnect(AndroidPlatformDevice device, ConnectStatus status, ConnectResultCode successCode, bool isCancel)
        {
            // FinishConnect compares status and successCode by their integer values, so the two
            // enums must line up numerically.
            GetAndroidConnection(GetAndroidUID(device)).FinishConnect(device.Device, status, successCode, isCancel);
        }

        /// <summary>
        /// 针对WMM_Connect_Step进行数据统计，通过设备找到对应的设备连接
        /// </summary>
        /// <param name="device">安卓设备</param>
        /// <param name="step">该连接阶段名称</param>
        /// <param name="iDisPlayType">UI显示类型</param>
        /// <param name="strRes">UI显示字符串</param>
        public static void AttachConnectionItemInfo(AndroidPlatformDevice device, string step, int iDisPlayType, string strRes)
        {
            ConnectionDataCollectorBase connectionBase = AndroidConnectionBase.GetAndroidConnection(AndroidConnectionBase.GetAndroidUID(device));
            connectionBase.AttachConnectionItemInfo(step, iDisPlayType, strRes);
        }

        public static void SetConnectStep(AndroidPlatformDevice device, string step)
        {
            GetAndroidConnection(GetAndroidUID(device)).AttachStep(step);
        }

        /// <summary>
        /// 针对WMM_Connect_Step进行数据统计，通过USB信息找到对应的设备连接
        /// </summary>
        /// <param name="usbInfo">设备USB信息</param>
        /// <param name="step">该连接阶段名称</param>
        /// <param name="iDisPlayType">UI显示类型</param>
        /// <param name="strRes">UI显示字符串</param>
        public static void AttachConnectionItemInfo(AndroidUsbInfo usbInfo, string step, int iDisPlayType, string strRes)
        {
            ConnectionDataCollectorBase connectionBase = AndroidConnectionBase.GetAndroidConnection(AndroidConnectionBase.GetAndroidUID(usbInfo));
            connectionBase.AttachConnectionItemInfo(step, iDisPlayType, strRes);
        }

        public static void FlushOtherInfo(AndroidPlatformDevice device, ConnectionDataCollectorKeys key, string strOtherInfo)
        {
            FlushOtherInfo(device, key.ToString(), strOtherInfo);
        }

        public static void FlushOtherInfo(PlatformDevice device, ConnectionDataCollectorKeys key, string strOtherInfo)
        {
            AndroidPlatformDevice androidDevice = device as AndroidPlatformDevice;
            if (androidDevice != null)
            {
                FlushOtherInfo(androidDevice, key.ToString(), strOtherInfo);
            }
        }

        public static void FlushOtherInfo(AndroidPlatformDevice device, string key, string strOtherInfo)
        {
            AndroidConnectionBase connectionBase = AndroidConnectionBase.GetAndroidConnection(AndroidConnectionBase.GetAndroidUID(device));
            connectionBase.FlushTemInfo(key, strOtherInfo);
        }

        public static void WriteLog(AndroidPlatformDevice device, string strLog)
        {
            ((ConnectionDataCollectorBase)GetAndroidConnection(GetAndroidUID(device))).AppendLog(ConnectionLogType.Info, strLog);
        }

        public static void WriteErrorLog(AndroidPlatformDevice device, string strLog)
        {
            ((ConnectionDataCollectorBase)GetAndroidConnection(GetAndroidUID(device))).AppendLog(ConnectionLogType.Error, strLog);
        }

        public static void WriteLog(AndroidPlatformDevice device, ConnectionLogType logType, string strLog)
        {
            ((ConnectionDataCollectorBase)GetAndroidConnection(GetAndroidUID(device))).AppendLog(logType, strLog);
        }

        public static void WriteLog(string udid, ConnectionLogType logType, string strLog)
        {
            // Uses a substring match on the key. When no key contains udid, the line is dropped
            // and nothing is created.
            AndroidConnectionBase connectionBase = GetPartialAndroidConnectionMatch(udid);
            if (connectionBase != null)
            {
                ((ConnectionDataCollectorBase)connectionBase).AppendLog(logType, strLog);
            }
        }

        public static void WriteLog(AndroidUsbInfo usbInfo, ConnectionLogType logType, string strLog)
        {
            // GetAndroidConnection creates a collector when one is missing, so this overload
            // always logs.
            AndroidConnectionBase connectionBase = GetAndroidConnection(usbInfo);
            if (connectionBase != null)
            {
                ((ConnectionDataCollectorBase)connectionBase).AppendLog(logType, strLog);
            }
        }

        public static void WriteLog(AndroidPlatformDevice device, ConnectionLogType logType, string[] lines)
        {
            ((ConnectionDataCollectorBase)GetAndroidConnection(GetAndroidUID(device))).AppendLog(logType, lines);
        }
        #endregion

        /// <summary>
        /// Android and AndroidWifi types use the reported UDID. Any other type builds
        /// "vid_serial_clientId" from the USB info and this machine's client id.
        /// </summary>
        protected static string GetDeviceUDID(AndroidDeviceInfo info)
        {
            AndroidUsbInfo usbInfo = info.UsbInfo;
            string id;
            if (info.DeviceType == DeviceType.Android || info.DeviceType == DeviceType.AndroidWifi)
            {
                id = info.UDID;
            }
            else
            {
                id = string.Format("{0}_{1}_{2}", usbInfo.Vid, usbInfo.SerialNumber, MachineInfo.GetClientId());
            }
            return id;
        }

        /// <summary>
        /// The step name becomes Connect_Step. Reaching the auth dialog marks Step_Auth as
        /// "waiting". Reaching DaemonConnect turns a still-waiting Step_Auth into "success", so an
        /// auth result is recorded only if the dialog step was seen first.
        /// </summary>
        public void AttachStep(string step)
        {
            SetConnectionItem(ConnectionDataCollectorKeys.Connect_Step, step);
            if (step.Equals(ConnectionStep.AndroidAuthDialog.ToString()))
            {
                AttachConnectionItemInfo(ConnectionDataCollectorKeys.Step_Auth, 0, "waiting");
            }
            if (step.Equals(ConnectionStep.DaemonConnect.ToString()))
            {
                ConnectionItem item = GetConnectionItem(ConnectionDataCollectorKeys.Step_Auth.ToString());
                if (item != null)
                {
                    if (item.Value.Equals("waiting"))
                    {
                        AttachConnectionItemInfo(ConnectionDataCollectorKeys.Step_Auth, 0, "success");
                    }
                }
            }
        }

        public void StartConnect(AndroidDeviceInfo info)
        {
            m_bConnecting = true;
            ResetConnectionItems();
            // Archiving is skipped on the first attempt because no earlier attempt has items yet.
            if (m_iConnectCount > 0)
            {
                ArchiveConnectionItems();
            }
            // The count is incremented before the summary line, so the logged connect count
            // includes the current attempt.
            m_iConnectCount++;
            AppendLog(ConnectionLogType.Info, "begin connect: " + m_strUDID);
            if (m_iConnectCount > 0)
            {
                AppendLog(ConnectionLogType.Info, string.Format("connect:{0} success:{1} fail:{2}", m_iConnectCount, m_iSuccessCount, m_iFailCount));
            }
            m_iConnectStartTick = Environment.TickCount;
            FlushTemInfo(ConnectionDataCollectorKeys.ConnectionVersion.ToString(), m_strConnectionVersion);
            FlushTemInfo(ConnectionDataCollectorKeys.Connect_Type.ToString(), "usb");
            // Connect_Sign is the client id plus the local start time as a 14-digit yyyyMMddHHmmss
            // stamp, which tells attempts from the same machine apart.
            SetConnectionItem(ConnectionDataCollectorKeys.Connect_Sign, string.Format("{0}_{1}", MachineInfo.GetClientId(), DateTime.Now.ToString("yyyyMMddHHmmss")));
            UploadConnectEvent(true, false, info);
        }

        public void FinishConnect(AndroidDeviceInfo info, ConnectStatus status, ConnectResultCode successCode, bool isCancel)
        {
            m_bConnecting = false;
            // Uses whole seconds through integer division, so 2500 ms since StartConnect is stored
            // as "2".
            FlushTemInfo(ConnectionDataCollectorKeys.Connect_Time.ToString(), string.Format("{0}", (Environment.TickCount - m_iConnectStartTick) / 1000));
            StopConnectCollect();
            FlushTemInfo(ConnectionDataCollectorKeys.Connect_Status.ToString(), status.ToString());
            m_lastStatus = status;
            // The order matters. First, a status numerically equal to successCode counts as
            // success. Next, isCancel or Disconnected counts as cancel. Then NeedAuthorize and
            // Offline get no verdict, and everything else fails. For example, Offline without
            // cancel changes no counter and leaves m_connectResult at the previous attempt's
            // value.
            if ((int)status == (int)successCode)
            {
                OnConnectSuccess(info);
            }
            else if (isCancel || status == ConnectStatus.Disconnected)
            {
                OnConnectCancel(info);
            }
            else
            {
                switch (status)
                {
                    case ConnectStatus.NeedAuthorize:
                    case ConnectStatus.Offline:
                        break;
                    default:
                        if (!isCancel)
                        {
                            OnConnectFail(info);
                        }
                        break;
                }
            }

            string[] lines = new string[3];
            // For NeedAuthorize or Offline, the logged result is the one left by an earlier
            // attempt.
            lines[0] = string.Format("connect:{0} success:{1} fail:{2} result:{3}", m_iConnectCount, m_iSuccessCount, m_iFailCount, m_connectResult);
            lines[1] = string.Format("status:{0} error:{1} cancel:{2} result:{3}", status, m_strLastError, isCancel, m_connectResult.ToString());
            lines[2] = "end connect: " + m_strUDID;
            AppendLog(ConnectionLogType.Info, lines);
            // A non-forced upload sends only after more than an hour of the statistics window has
            // passed.
            UploadStatistics(false);
            SaveConnectionData(false);
            // The log is uploaded only while m_connectResult is fail. That includes a
            // NeedAuthorize or Offline finish that follows a failed attempt.
            if (m_connectResult == ConnectResult.fail)
            {
                UploadLog();
            }
        }

        protected void CloseConnection()
        {
            // Does nothing outside an attempt. Mid-attempt, it marks both cancel and result as
            // "exit" and saves with force.
            if (m_bConnecting)
            {
                SetConnectionItem(ConnectionDataCollectorKeys.Connect_Cancel, "exit");
                SetConnectionItem(ConnectionDataCollectorKeys.Connect_Result, "exit");
                StopConnectCollect();
                SaveConnectionData(true);
            }
            m_bConnecting = false;
        }

        /// <summary>
        /// Success raises both the lifetime and the period counters, marks the items, and uploads
        /// Connect_Success.
        /// </summary>
        protected void OnConnectSuccess(AndroidDeviceInfo info)
        {
            m_connectResult = ConnectResult.success;
            m_iSuccessCount++;
            m_iPeriodSuccessCount++;
            SetConnectionItem(ConnectionDataCollectorKeys.Connect_Cancel, "success");
            SetConnectionItem(ConnectionDataCollectorKeys.Connect_Result, "success");
            UploadConnectEvent(false, true, info);
        }

        protected void OnConnectFail(AndroidDeviceInfo info)
        {
            // Failure mirrors success, with the fail counters, "fail" items and a Connect_Fail
            // event.
            m_connectResult = ConnectResult.fail;
            m_iFailCount++;
            m_iPeriodFailCount++;
            SetConnectionItem(ConnectionDataCollectorKeys.Connect_Cancel, "fail");
            SetConnectionItem(ConnectionDataCollectorKeys.Connect_Result, "fail");
            UploadConnectEvent(false, false, info);
        }

        /// <summary>
        /// A cancel changes no counters and uploads no event. Connect_Cancel goes through
        /// FlushTemInfo, while Connect_Result goes through SetConnectionItem.
        /// </summary>
        protected void OnConnectCancel(AndroidDeviceInfo info)
        {
            FlushTemInfo(ConnectionDataCollectorKeys.Connect_Cancel.ToString(), "cancel");
            SetConnectionItem(ConnectionDataCollectorKeys.Connect_Result, "cancel");
            m_connectResult = ConnectResult.cancel;
        }

        protected void UploadConnectEvent(bool isStart, bool isSuccess, AndroidDeviceInfo info)
        {
            CollectDataBase data = new CollectDataBase();
            data.Append(ConnectionDataCollectorKeys.Device_UDID.ToString(), GetDeviceUDID(info));
            data.Append(ConnectionDataCollectorKeys.Device_Platform.ToString(), info.DeviceType.ToString());
            // isStart takes priority, so isSuccess is ignored for start events.
            if (isStart)
            {
                DataCollect.Upload("Connect_Start", data);
            }
            else if (isSuccess)
            {
                DataCollect.Upload("Connect_Success", data);
            }
            else
            {
                DataCollect.Upload("Connect_Fail", data);
            }
        }

        /// <summary>
        /// Platform, UDID, type and connect time are read back from collected items, which
        /// SetDeviceInfo, StartConnect and FinishConnect fill. The counts come from this instance's
        /// fields.
        /// </summary>
        protected CollectDataBase BuildStatistics(int iSeconds)
        {
            CollectDataBase data = new CollectDataBase();
            data.Append(ConnectionDataCollectorKeys.Device_Platform.ToString(), GetItemValue(ConnectionDataCollectorKeys.Device_Platform.ToString()));
            data.Append(ConnectionDataCollectorKeys.Device_UDID.ToString(), GetItemValue(ConnectionDataCollectorKeys.Device_UDID.ToString()));
            data.Append(ConnectionDataCollectorKeys.Connect_Type.ToString(), GetItemValue(ConnectionDataCollectorKeys.Connect_Type.ToString()));
            data.Append("Duration", iSeconds.ToString());
            data.Append("ConnectTime", GetItemValue(ConnectionDataCollectorKeys.Connect_Time.ToString()));
            data.Append("ConnectCount", m_iConnectCount.ToString());
            data.Append("SuccessCount", m_iSuccessCount.ToString());
            data.Append("FailCount", m_iFailCount.ToString());
            data.Append("PeriodSuccessCount", m_iPeriodSuccessCount.ToString());
            data.Append("PeriodFailCount", m_iPeriodFailCount.ToString());
            return data;
        }

        /// <summary>
        /// 每小时或强制时上传连接成功、失败统计
        /// </summary>
        /// <param name="bForce"></param>
        protected void UploadStatistics(bool bForce)
        {
            // One window serves both uploads. iSeconds is computed once, so both can be sent in
            // the same call. For example, after 3700 s with 2 successes and 1 failure, the success
            // upload carries PeriodSuccessCount 2. The fail upload, built after that reset,
            // carries 0 successes and 1 failure. A window with no period counts never resets, so
            // its iSeconds keeps growing.
            int iSeconds = (Environment.TickCount - m_iStatisticsStartTick) / 1000;
            if (m_iPeriodSuccessCount > 0)
            {
                if (iSeconds > 3600 || bForce)
                {
                    CollectDataBase data = BuildStatistics(iSeconds);
                    DataCollect.Upload("Connect_Success_Statistics", data);
                    m_iPeriodSuccessCount = 0;
                    m_iStatisticsStartTick = Environment.TickCount;
                }
            }
            if (m_iPeriodFailCount > 0)
            {
                if (iSeconds > 3600 || bForce)
                {
                    CollectDataBase data = BuildStatistics(iSeconds);
                    DataCollect.Upload("Connect_Fail_Statistics", data);
                    m_iPeriodFailCount = 0;
                    m_iStatisticsStartTick = Environment.TickCount;
                }
            }
        }

        protected void SaveConnectionData(bool bForce = false)
        {
            // Saves this collector's data under the ConnectionData section name.
            SaveData("ConnectionData", bForce);
        }

        public void SetDeviceInfo(AndroidDeviceInfo info)
        {
            // The device info is written into a DeviceInfo section. VID and PID are written as
            // four-digit uppercase hex, so 0x18D1 becomes "18D1". An empty Brand falls back to
            // Manufacturer.
            AndroidUsbInfo usbInfo = info.UsbInfo;
            BeginSection("DeviceInfo");
            SetConnectionItem(ConnectionDataCollectorKeys.Device_Platform, info.DeviceType.ToString());
            SetConnectionItem(ConnectionDataCollectorKeys.Device_UDID, GetDeviceUDID(info));
            SetConnectionItem(ConnectionDataCollectorKeys.Device_HardID, usbInfo.HardID);
            SetConnectionItem(ConnectionDataCollectorKeys.Device_VID, string.Format("{0:X4}", usbInfo.Vid));
            SetConnectionItem(ConnectionDataCollectorKeys.Device_PID, string.Format("{0:X4}", usbInfo.Pid));
            if (info.Brand.Length == 0)
            {
                SetConnectionItem(ConnectionDataCollectorKeys.Device_Brand, info.Manufacturer);
            }
            else
            {
                SetConnectionItem(ConnectionDataCollectorKeys.Device_Brand, info.Brand);
            }
            SetConnectionItem(ConnectionDataCollectorKeys.Device_Model, info.Model);
            SetConnectionItem(ConnectionDataCollectorKeys.Device_Version, info.OsVersion.ToString());
        }

        private int ConnectCount
        {
            get { return m_iConnectCount; }
            set { m_iConnectCount = value; }
        }

        private int SuccessCount
        {
            get { return m_iSuccessCount; }
            set { m_iSuccessCount = value; }
        }

        private int FailCount
        {
            get { return m_iFailCount; }
            set { m_iFailCount = value; }
        }

        private static void SyncManager_OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            // Clean-up runs when the sync started by StaticInit completes and uses the folder of
            // connection.dat.
            DeleteExpiredFiles(ConnectionDataDir);
        }

        /// <summary>
        /// success is 0, so it is also the value m_connectResult holds before any attempt finishes.
        /// </summary>
        private enum ConnectResult : int
        {
            success = 0,
            fail = 1,
            cancel = 2,
            programexit = 3,
        }
    }
}
