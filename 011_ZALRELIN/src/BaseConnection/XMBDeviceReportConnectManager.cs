/*
 * Keeps a per-device connection history in an XML file and raises LocalConnectEvent when a
 * device's success or failure state should be reported. Each device is a Device element keyed by
 * its PSN attribute, with SuccessInfo and FailInfo child elements that DeviceNode and
 * DeviceConnectNode copy to and from with Read and Write. Callers call BeginConnectDevice before a
 * connection and EndConnectDevice after it; the latter updates the counters, decides whether to
 * report through version, restart and interval checks, and saves the file. CommitDeviceConnect
 * reports states left pending by those checks, and the static DeviceConnectNode.DefaultVersion is
 * the program version that stored records are compared against.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.IO;
using ZALRELIN.Common.DataCollect.DriverConnect;

namespace BaseConnection {
    // 管理提交哪些设备状态的类, 提供API给代码调用和编写xml来管理提交的状态策略
    public class XMBDeviceReportConnectManager
    {
        // 如果只有一个实例, 那么就可以用静态变量控制访问
        private static XMBDeviceReportConnectManager msSingleInstance = null;
        // 指向我们的Xml节点
        private XmlDocument msXmlDocument = null;
        // 哪些设备需要提交状态，在哪些情况下提交状态
        public static readonly string sFileName = "DeviceConnectReportSetting.xml";
        // 根节点
        static readonly string sRootNodeName = "DeviceConnectReportSettingRootNode";
        // 连接设备完成事件
        public event EventHandler<XMBDeviceReprortInfoEventArgs> LocalConnectEvent;
        // 文件路径
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mFilePath = null;
        /// <summary>
        /// Without a directory, the file lives in the user's ApplicationData folder under
        /// DiagReport and Md5S. InitNowFile then loads the file or creates an empty one.
        /// </summary>
        private XMBDeviceReportConnectManager(string directory = "") {
            if (string.IsNullOrEmpty(directory)) {
                FilePath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DiagReport"), "Md5S"), sFileName);
            } else {
                FilePath = Path.Combine(directory, sFileName);
            }
            bool bInit = InitNowFile();
        }

        public string FilePath
        {
            get { return mFilePath; }
            private set { mFilePath = value; }
        }

        #region 全局静态变量
        /// <summary>
        /// Always builds a new manager, reloading the file, and replaces the stored instance, so
        /// only this new one saves in its finalizer. A non-null version becomes
        /// DeviceConnectNode.DefaultVersion, which new records take and CheckSameVersion compares
        /// against.
        /// </summary>
        public static XMBDeviceReportConnectManager CreateOrGetInstance (string directory = "", Version waitNewDriverVersion = null) {
            msSingleInstance = new XMBDeviceReportConnectManager(directory);
            // 赋值到设备全局静态变量
            if (waitNewDriverVersion != null) {
                XMBDeviceReportConnectManager.DeviceConnectNode.DefaultVersion = waitNewDriverVersion;
            }
            return XMBDeviceReportConnectManager.msSingleInstance;
        }

        public static XMBDeviceReportConnectManager Instance 
        {
            get 
            {
                // Creates the instance on first use with the default directory when
                // CreateOrGetInstance has not run.
                if (msSingleInstance == null) {
                    msSingleInstance = new XMBDeviceReportConnectManager(string.Empty);
                }
                return msSingleInstance;
            }
        }
        #endregion
        #region 事件处理
        // 设置当前版本, 并清零所有设备此次软件开启后的连接次数
        public void ResetSessionConnectCount(Version currentVersion)
        {
            if (msXmlDocument == null || string.IsNullOrEmpty(FilePath))
            {
                return;
            }
            // Sets the version that later CheckSameVersion calls compare each record against.
            XMBDeviceReportConnectManager.DeviceConnectNode.DefaultVersion = currentVersion;
            XmlElement rootNode = msXmlDocument.DocumentElement;
            if (rootNode == null)
            {
                return;
            }
            // Walks from the last child down because GetCreateSigleNode re-appends each device
            // element to the end of the root. Elements below index i keep their places, so each
            // one is visited once.
            for (int i = rootNode.ChildNodes.Count - 1; i >= 0; i--)
            {
                XmlElement deviceNode = rootNode.ChildNodes[i] as XmlElement;
                XMBDeviceReportConnectManager.DeviceNode device = GetCreateSigleNode(deviceNode.GetAttribute(XMBDeviceReportConnectManager.DeviceNode.PSNName));
                device.SessionConnectCount = 0;
                // Writes the zeroed count back into the element; the file is not saved here, so
                // SaveXmlDocument must be called to persist it.
                device.Write(deviceNode);
            }
        }
        //   1 进入连接流程前: 记录时间搓
        public void BeginConnectDevice(string psn, string devicePlatform)
        {
            // Creates the device element if the PSN is new; for an existing element, its stored
            // platform takes precedence over devicePlatform. The begin time reaches the file only
            // when EndConnectDevice saves.
            DeviceNode thisDevice = GetCreateSigleNode(psn, devicePlatform);
            thisDevice.BeginConnectTime = DateTime.Now;
            XmlElement thisNode = thisDevice.Write(GetDeviceXmlNode(psn));
        }
        //   2 连接流程结束: 记录结束时间戳, 记录成功或失败的连接次数, 计算是否要提交, 如果需要提交, 则触发提交事件
        public bool EndConnectDevice (bool connectSuccess, string psn, TimeSpan lastConnectTimeSpan) {
            if (string.IsNullOrEmpty(psn)) {
                return false;
            }
            DeviceNode thisDevice = GetCreateSigleNode(psn);
            thisDevice.EndConnectTime = DateTime.Now;
            // Selects the record for this outcome; only that record goes through the version and
            // restart checks.
            DeviceConnectNode currentConnectState = !connectSuccess ? thisDevice.FailInfo : thisDevice.SuccessInfo;
            // && short-circuits here: after a version change or a restart is detected, the record
            // is stamped and marked ExitCommit, the interval check is skipped, and no event fires
            // now. The pending state is left for CommitDeviceConnect.
            bool bVerionContinue = currentConnectState.CheckSameVersion() && currentConnectState.CheckSystemContinueRun();
            bool successStatusContinue = bVerionContinue && thisDevice.CheckStatusContinue(connectSuccess, lastConnectTimeSpan);
            // A failure raises the streak on both records before any report, so a reported failure
            // counts the current attempt; a success leaves the streak for StartThreadReport to
            // read and reset.
            if (!connectSuccess) {
                // 记录是否是连续的失败
                thisDevice.FailInfo.TryFailCount += 1;
                thisDevice.SuccessInfo.TryFailCount += 1;
            }
            // 记录总的连接次数和此次软件开启后的总次数
            thisDevice.TotalConnectCount += 1;
            thisDevice.SessionConnectCount += 1;
            // 如果需要提交, 则触发提交事件
            if (successStatusContinue) {
                // Runs after the counters change, so handlers see this attempt in the totals.
                StartThreadReport(connectSuccess, thisDevice);
            }
            // 连接成功或失败后，保存文件发生了修改，以方便出现异常时有据可查
            XmlElement thisNode = thisDevice.Write(GetDeviceXmlNode(psn));
            // The record has just been written into its element; saving persists the whole
            // document after every connection, successful or failed.
            bool WsaveResult = SaveXmlDocument();
            // True means the reporting conditions were met, even when no handler is subscribed.
            return successStatusContinue;
        }
        // 提交所有设备尚未提交的连接状态
        public bool CommitDeviceConnect()
        {
            if (msXmlDocument == null || string.IsNullOrEmpty(FilePath))
            {
                return false;
            }
            XmlElement rootNode = msXmlDocument.DocumentElement;
            if (rootNode == null)
            {
                return false;
            }
            bool bCommitNode = false;
            // Walks backward for the same reason as ResetSessionConnectCount: GetCreateSigleNode
            // moves each element to the end.
            for (int i = rootNode.ChildNodes.Count - 1; i >= 0; i--)
            {
                // 获取节点和实例
                XmlElement deviceNode = rootNode.ChildNodes[i] as XmlElement;
                XMBDeviceReportConnectManager.DeviceNode device = GetCreateSigleNode(deviceNode.GetAttribute(XMBDeviceReportConnectManager.DeviceNode.PSNName));
                // 标识过去产生失败的情况或软件开启后拔插过设备, 则获取继续判断
                bCommitNode |= CommitSingleDeviceConnectState(device, device.SuccessInfo);
                bCommitNode |= CommitSingleDeviceConnectState(device, device.FailInfo);
                // 最终如果有任何事项要报送, 则对节点进行更新
                if (bCommitNode) {
                    device.Write(deviceNode);
                }
            }
            // True if any device reported; the document is not saved here.
            return bCommitNode;
        }
        // 判断单个设备的成功或失败状态是否需要提交
        private bool CommitSingleDeviceConnectState (DeviceNode thisDevice, DeviceConnectNode thisCommitInfo) {
            // 2、把成功/链接失败的设备的连接信息提交到sdk提交处
            if (thisCommitInfo.ExitCommit) {
                // 结束连接时间不是初始值时才报送
                if (!thisCommitInfo.LastEndConnectTime.Equals(DateTime.MinValue)) {
                    // 执行报送
                    StartThreadReport(thisCommitInfo == thisDevice.SuccessInfo, thisDevice);
                    // 修改发送开关
                    thisCommitInfo.ExitCommit = false;
                    // 发送设备提交状态信息
                    return true;
                }
            }
            // Reaching here means there is nothing to report. A record reports only while
            // ExitCommit is set and it has a timestamp other than MinValue; which record it is
            // decides whether the report is a success or a failure, and clearing ExitCommit stops
            // it from being reported twice.
            return false;
        }
        #endregion
        #region 销毁
        // 退出的时候执行
        ~XMBDeviceReportConnectManager() {
            // 最后存储一下
            if (!ReferenceEquals(msSingleInstance, this)) {
                // Replaced instances skip saving, so only the current singleton writes its
                // document when finalized.
                return;
            }
            // Exceptions are swallowed because an exception escaping a finalizer would end the
            // process.
            try {
                bool bSaveXmlDoc = SaveXmlDocument();
            } catch {
            }
        }
        #endregion
        #region 文件操作
        // 加载应用数据目录的文件到当前对象，如果加载失败，则新建一个文档，请开发人员不要修改里面的数据
        private bool InitNowFile() {
            // 新建
            msXmlDocument = new XmlDocument();
            // 第一种情况， 文件不存在或打不开， 则创建新文件
            if (!System.IO.File.Exists(FilePath) || !LoadXmlDocument(FilePath)) {
                // 创建头部节点
                XmlDeclaration xmldecl = msXmlDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                XmlNode root = msXmlDocument.AppendChild(xmldecl);
                // 创建根节点
                msXmlDocument.AppendChild(msXmlDocument.CreateElement(sRootNodeName));
                // 创建文件 - 保存文档 - 啥也不做也无所谓
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                // Covers a missing or unreadable file (LoadXmlDocument deletes an unreadable one):
                // the declaration and an empty root are built, the folder is created, and saving
                // now writes a valid file for the next start.
                bool bSaveXmlDoc = SaveXmlDocument();
            } else {
                // 第二种情况， 正常的文件， 则正常处理
                this.msXmlDocument.Load(FilePath);
            }
            return true;
        }
        private bool LoadXmlDocument(string filepath) {
            // Replaces the document first, so after a failed load InitNowFile fills an empty
            // XmlDocument.
            msXmlDocument = new XmlDocument();
            try {
                this.msXmlDocument.Load(FilePath);
                return true;
            } catch {
                // 这里文件可能损毁， 需要删除
                System.IO.File.Delete(FilePath);
                // The unparsable file has been deleted, so InitNowFile recreates it.
                return false;
            }
        }
        // 保存文档
        public bool SaveXmlDocument()
        {
            if (this.msXmlDocument == null || string.IsNullOrEmpty(this.FilePath))
            {
                return false;
            }
            // Exceptions from Save are not caught here and reach the caller.
            this.msXmlDocument.Save(this.FilePath);
            return true;
        }
        #endregion
        #region 获取节点和实例
        // 注意: 获取节点可能会获取错误, 但是就是根据设备的PSN来搞得, 这里的设备只有可能是同一个设备, 因为寻找只找了一个设备对应的唯一值
        private XmlElement GetDeviceXmlNode (string psn)
        {
            // Searches only the root's direct children for Device elements whose PSN equals psn;
            // it returns the first match, or null if there is none.
            if (msXmlDocument == null || string.IsNullOrEmpty(psn)) {
                return null;
            }
            // 取第一个匹配到的节点
            return this.msXmlDocument.DocumentElement.SelectSingleNode(string.Format("{0}[@{1}='{2}']", XMBDeviceReportConnectManager.DeviceNode.NodeName, 
                                                                                XMBDeviceReportConnectManager.DeviceNode.PSNName, psn)) as XmlElement;
        }
        // 根据PSN取设备, 如果没有就创建, 如果xml中有, 则从xml中读取, 如果xml中没有, 则创建新的
        private DeviceNode GetCreateSigleNode (string psn, string devicePlatform = "Android") {
            XmlElement deviceNode = GetDeviceXmlNode(psn);
            // A fresh DeviceNode starts with zero counts and new success and failure records that
            // carry the current DefaultVersion.
            DeviceNode device = new DeviceNode (psn, devicePlatform);
            // 如果有节点, 则使用节点的数据创建, 如果没有节点, 则对节点进行格式化
            // 总之 此时 newNode 里一定有节点, 而不是 null
            XmlElement newNode = deviceNode == null ?
                device.Write(this.msXmlDocument.CreateElement(DeviceNode.NodeName)) :
                device.Read(deviceNode);
            // 把节点插入到管理节点中
            msXmlDocument.DocumentElement.AppendChild(newNode);
            // AppendChild either adds the new element or moves the existing one to the root's end,
            // so the returned device always has an element in the document.
            return device;
        }
        #endregion
        #region 执行报送
        private void StartThreadReport(bool bSuccess, DeviceNode thisDevice)
        {
            // Copying the delegate first keeps it from becoming null between the check and the
            // call if a handler unsubscribes.
            var local = this.LocalConnectEvent;
            if (local != null)
            {
                DeviceConnectNode currentConnectState = bSuccess ? thisDevice.SuccessInfo : thisDevice.FailInfo;
                // Takes the streak for the event before a success resets it. Example: three
                // failures then a success leave TryFailCount at 3 on both records; the success is
                // reported with 3, and both records return to 0. The counts reset only when a
                // handler is subscribed.
                thisDevice.TryFailCount = currentConnectState.TryFailCount;
                if (bSuccess) {
                    thisDevice.FailInfo.TryFailCount = thisDevice.SuccessInfo.TryFailCount = 0;
                }
                // Handlers run synchronously on the calling thread, before EndConnectDevice saves.
                local(this, new XMBDeviceReprortInfoEventArgs(bSuccess, thisDevice));
            }
        }
        #endregion
        #region 设备节点
        // 单个设备的连接记录
        internal class DeviceNode : IDeviceReprortInfo
        {
            /// <summary>
            /// Begin and end times start at DateTime.MinValue and TryFailCount starts at 0 until
            /// Read or a connection sets them.
            /// </summary>
            public DeviceNode(string psn, string devicePlatform)
            {
                PSN = psn;
                TotalConnectCount = 0;
                SessionConnectCount = 0;
                SuccessInfo = new DeviceConnectNode();
                FailInfo = new DeviceConnectNode();
                DeviceOSPlatform = devicePlatform;
            }
            /// <summary>
            /// These are the element and attribute names in the XML file; renaming them stops
            /// existing files from being read back.
            /// </summary>
            public static readonly string NodeName = "Device";
            public static readonly string PSNName = "PSN";
            private static readonly string TotalConnectCountName = "TotalConnectCount";
            private static readonly string SessionConnectCountName = "SessionConnectCount";
            private static readonly string BeginConnectTimeName = "BeginConnectTime";
            private static readonly string EndConnectTimeName = "EndConnectTime";
            private static readonly string DeviceOSPlatformName = "DeviceOSPlatform";

            // 判断当前状态是否持续了足够长的时间, 需要提交
            public bool CheckStatusContinue(bool connectSuccess, TimeSpan checkInterval)
            {
                DeviceConnectNode currentState = connectSuccess ? SuccessInfo : FailInfo;
                DeviceConnectNode otherState = connectSuccess ? FailInfo : SuccessInfo;
                // Example with a 10-minute interval: a success at 9:00 after a failure stamps 9:00
                // and returns false. A success at 9:05 finds 9:10 not yet passed and returns
                // false. A success at 9:15 passes 9:10 with the same status, so it stamps 9:15 and
                // returns true.
                bool bIntervalPassed = currentState.LastEndConnectTime + checkInterval < DateTime.Now;
                // True when the previous recorded outcome was of the same kind, because this
                // record was stamped later than the other one.
                bool bSameStatus = currentState.LastEndConnectTime > otherState.LastEndConnectTime;
                if (bIntervalPassed || !bSameStatus)
                {
                    // Within an unbroken run the stamp moves only when the interval has passed, so
                    // the interval is measured from the last report or status change.
                    currentState.UpdateLastEndConnectTime();
                }
                if (bIntervalPassed)
                {
                    if (bSameStatus)
                    {
                        // ExitCommit is cleared because this call returns true and the state gets
                        // reported now.
                        currentState.ExitCommit = false;
                    }
                }
                return bIntervalPassed && bSameStatus;
            }
            // 计算上次连接所用的时长
            private TimeSpan GetLastConnectDuration()
            {
                // Example: a begin of 10:00:00 and an end of 10:00:05 give 5 seconds. If that span
                // is not positive, the method falls back to the record stamps measured from the
                // begin time.
                TimeSpan endDuration = EndConnectTime - BeginConnectTime;
                TimeSpan successDuration = SuccessInfo.LastEndConnectTime - BeginConnectTime;
                TimeSpan failDuration = FailInfo.LastEndConnectTime - BeginConnectTime;
                TimeSpan duration = endDuration > TimeSpan.Zero ? endDuration :
                                    failDuration > TimeSpan.Zero ? failDuration :
                                    successDuration > failDuration ? successDuration : failDuration;
                // Clamps at zero so that a begin time later than every end time never yields a
                // negative duration.
                return duration < TimeSpan.Zero ? TimeSpan.Zero : duration;
            }
            public XmlElement Read(XmlElement thisNode)
            {
                if (thisNode == null)
                {
                    return thisNode;
                }
                PSN = thisNode.GetAttribute(PSNName);
                int count = 0;
                // Missing or unparsable counts read as 0.
                bool bTotal = int.TryParse(thisNode.GetAttribute(TotalConnectCountName), out count);
                TotalConnectCount = count;
                count = 0;
                bool bSession = int.TryParse(thisNode.GetAttribute(SessionConnectCountName), out count);
                SessionConnectCount = count;
                // Each sub-record is read only if its child element exists; otherwise it keeps its
                // constructor values.
                XmlElement failNode = FailInfo.Read(IsConnectSubNodeExist(thisNode, DeviceConnectNode.FailNodeName));
                SuccessInfo.Read(IsConnectSubNodeExist(thisNode, DeviceConnectNode.SunncessNodeName));
                DateTime time = DateTime.Now;
                bool bBegin = DateTime.TryParse(thisNode.GetAttribute(BeginConnectTimeName), out time);
                BeginConnectTime = time;
                time = DateTime.Now;
                bool bEnd = DateTime.TryParse(thisNode.GetAttribute(EndConnectTimeName), out time);
                EndConnectTime = time;
                string platform = thisNode.GetAttribute(DeviceOSPlatformName);
                // An empty stored platform keeps the one passed to the constructor.
                if (!string.IsNullOrEmpty(platform))
                {
                    DeviceOSPlatform = platform;
                }
                return thisNode;
            }
            public XmlElement Write(XmlElement thisNode)
            {
                if (thisNode == null)
                {
                    return thisNode;
                }
                thisNode.SetAttribute(PSNName, PSN);
                thisNode.SetAttribute(TotalConnectCountName, TotalConnectCount.ToString());
                thisNode.SetAttribute(SessionConnectCountName, SessionConnectCount.ToString());
                // Creates the FailInfo and SuccessInfo children when they are absent, so a newly
                // formatted element gets both.
                XmlElement failNode = FailInfo.Write(CheckCreateConnectSubNode(thisNode, DeviceConnectNode.FailNodeName));
                SuccessInfo.Write(CheckCreateConnectSubNode(thisNode, DeviceConnectNode.SunncessNodeName));
                thisNode.SetAttribute(BeginConnectTimeName, BeginConnectTime.ToString());
                thisNode.SetAttribute(EndConnectTimeName, EndConnectTime.ToString());
                thisNode.SetAttribute(DeviceOSPlatformName, DeviceOSPlatform);
                return thisNode;
            }
            private XmlElement IsConnectSubNodeExist(XmlElement thisNode, string nodeName)
            {
                if (thisNode == null || string.IsNullOrEmpty(nodeName))
                {
                    return null;
                }
                // Relative XPath: the first direct child element with that name.
                return thisNode.SelectSingleNode(string.Format("{0}", nodeName)) as XmlElement;
            }
            private XmlElement CheckCreateConnectSubNode(XmlElement thisNode, string nodeName)
            {
                XmlElement subNode = IsConnectSubNodeExist(thisNode, nodeName);
                if (subNode == null)
                {
                    subNode = thisNode.AppendChild(thisNode.OwnerDocument.CreateElement(nodeName)) as XmlElement;
                }
                return subNode;
            }
            public string PSN { get; private set; }
            public int TotalConnectCount { get; set; }
            public int SessionConnectCount { get; set; }
            public DeviceConnectNode SuccessInfo { get; private set; }
            public DeviceConnectNode FailInfo { get; private set; }
            public DateTime BeginConnectTime { get; set; }
            public DateTime EndConnectTime { get; set; }
            /// <summary>
            /// Computed from the stored times on each read.
            /// </summary>
            public TimeSpan LastConnectDuration
            {
                get { return GetLastConnectDuration(); }
            }
            /// <summary>
            /// Streak copied in by StartThreadReport for the event; Write does not store it in the
            /// XML.
            /// </summary>
            public int TryFailCount { get; set; }
            public string DeviceOSPlatform { get; private set; }
        }
        // 设备成功或失败连接状态的记录
        internal class DeviceConnectNode
        {
            /// <summary>
            /// A new record is unstamped (MinValue), takes the current program version, and is
            /// pending report (ExitCommit is true).
            /// </summary>
            public DeviceConnectNode()
            {
                LastEndConnectTime = DateTime.MinValue;
                ModelVersion = DefaultVersion;
                ExitCommit = true;
            }
            public static readonly string SunncessNodeName = "SuccessInfo";
            public static readonly string FailNodeName = "FailInfo";
            private static readonly string LastEndConnectTimeName = "LastEndConnectTime";
            private static readonly string TryFailCountName = "TryFailCount";
            private static readonly string ProgramVersionName = "ModelVersion";
            private static readonly string CommitName = "ExitCommit";
            /// <summary>
            /// Shared and mutable; changing it affects every record created afterwards and every
            /// later CheckSameVersion.
            /// </summary>
            public static Version DefaultVersion = new Version();

            public XmlElement Read(XmlElement thisNode)
            {
                if (thisNode == null)
                {
                    return thisNode;
                }
                DateTime lastEndTime = DateTime.MinValue;
                DateTime.TryParse(thisNode.GetAttribute(LastEndConnectTimeName), out lastEndTime);
                LastEndConnectTime = lastEndTime;
                try
                {
                    // Version throws on an empty or malformed attribute, so such a record reads as
                    // 0.0 and differs from any DefaultVersion other than 0.0.
                    ModelVersion = new Version(thisNode.GetAttribute(ProgramVersionName));
                }
                catch
                {
                    ModelVersion = new Version();
                }
                bool commit = true;
                bool bCommit = bool.TryParse(thisNode.GetAttribute(CommitName), out commit);
                ExitCommit = commit;
                int tryFailCount = 0;
                // A missing streak reads as 0.
                int.TryParse(thisNode.GetAttribute(TryFailCountName), out tryFailCount);
                TryFailCount = tryFailCount;
                return thisNode;
            }
            public XmlElement Write(XmlElement thisNode)
            {
                if (thisNode == null)
                {
                    return thisNode;
                }
                try
                {
                    thisNode.SetAttribute(LastEndConnectTimeName, LastEndConnectTime.ToString());
                    thisNode.SetAttribute(ProgramVersionName, ModelVersion.ToString());
                    thisNode.SetAttribute(CommitName, ExitCommit.ToString());
                    thisNode.SetAttribute(TryFailCountName, TryFailCount.ToString());
                }
                catch
                {
                }
                return thisNode;
            }
            // 版本变化时, 需要重新提交
            public bool CheckSameVersion()
            {
                // Version's == compares component values. On a mismatch the record adopts the
                // current version, is stamped, and is marked for reporting.
                bool bSame = ModelVersion == DefaultVersion;
                if (!bSame)
                {
                    ExitCommit = true;
                    ModelVersion = DefaultVersion;
                    UpdateLastEndConnectTime();
                }
                return bSame;
            }
            // 系统重启过时, 需要重新提交
            public bool CheckSystemContinueRun()
            {
                // A stamp at or before the estimated boot time, including MinValue, means a
                // restart has happened since the last stamp; the record is then stamped and marked
                // for reporting.
                bool bContinue = LastEndConnectTime > Common_SystemStartTime.GetSystemStartTime();
                if (!bContinue)
                {
                    ExitCommit = true;
                    UpdateLastEndConnectTime();
                }
                return bContinue;
            }
            public void UpdateLastEndConnectTime()
            {
                LastEndConnectTime = DateTime.Now;
            }
            /// <summary>
            /// MinValue means never stamped, and CommitSingleDeviceConnectState skips such records.
            /// </summary>
            public DateTime LastEndConnectTime { get; private set; }
            public Version ModelVersion { get; private set; }
            /// <summary>
            /// True while a state waits to be reported by CommitDeviceConnect.
            /// </summary>
            public bool ExitCommit { get; set; }
            public int TryFailCount { get; set; }
        }
        #endregion
    }
}
