/*
 * Keeps a per-device XML record of connection attempts on disk and decides when a connect result
 * is raised through DuplicateCommitHandler. Each Device element holds counts, begin and end times,
 * and a success child and a fail child, which DeviceConnectNode reads and writes.
 * CheckCommitCollectIf rebuilds a DeviceNode from its element, runs the version, system-run and
 * interval checks, bumps counters, may raise the event, then writes the element back and saves the
 * file. UpdateOnProgramBegin resets session counts and UpdateOnProgramEnd raises events for
 * results still flagged ExitCommit. The static config holds the shared instance, and only that
 * instance saves in its finalizer.
 */
using System;
using System.IO;
using System.Xml;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    public class ConnectDuplicateReport
    {
        public static readonly string ConfigFileName = "DuplicateConenctInfo.xml";

        /// <summary>
        /// Root element name; Load creates a root with this name when the file is absent or
        /// unreadable.
        /// </summary>
        private static readonly string DevicesName = "Devices";        

        /// <summary>
        /// In-memory copy of one Device element; every caller builds a fresh instance through
        /// CheckCreateDevice, and changes persist only after Write puts them back on the element.
        /// </summary>
        [System.Reflection.Obfuscation]
        internal class DeviceNode : IDeviceReprortInfo
        {
            public static readonly string NodeName = "Device";
            public static readonly string PSNName = "PSN";            
            private static readonly string TotalConnectCountName = "TotalConnectCount";
            private static readonly string SessionConnectCountName = "SessionConnectCount";
            private static readonly string BeginConnectTimeName = "BeginConnectTime";
            private static readonly string EndConnectTimeName = "EndConnectTime";

            private static readonly string DeviceOSPlatformName = "DeviceOSPlatform";            

            /// <summary>
            /// A new device starts with zero counts and two connect nodes whose LastEndConnectTime
            /// is MinValue and whose ExitCommit is true.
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
            /// Returns true only when this outcome's last end time is at least checkInterval old
            /// and not older than the other outcome's; e.g. interval 1h, success last ended 10:00,
            /// fail 9:00, now 11:30 gives true, stamps success to now and clears its ExitCommit. If
            /// fail had ended at 10:30 the result is false, but the success time is still stamped.
            /// </summary>
            public bool CheckStatusContinue(bool connectSuccess, TimeSpan checkInterval)
            {
                DeviceConnectNode thisInfo = connectSuccess ? SuccessInfo : FailInfo;
                DeviceConnectNode otherInfo = connectSuccess ? FailInfo : SuccessInfo;

                bool lastInterval = thisInfo.LastEndConnectTime + checkInterval <= DateTime.Now;
                bool newer = thisInfo.LastEndConnectTime >= otherInfo.LastEndConnectTime;
                if (lastInterval || !newer)
                {
                    thisInfo.UpdateLastEndConnectTime();
                }
                if (lastInterval && newer)
                {
                    thisInfo.ExitCommit = false;
                }
                return lastInterval && newer;
            }

            private TimeSpan GetLastConnectDuration()
            {
                TimeSpan result = EndConnectTime - BeginConnectTime;
                TimeSpan lastSucDuration = SuccessInfo.LastEndConnectTime - BeginConnectTime;
                TimeSpan lastFailDuration = FailInfo.LastEndConnectTime - BeginConnectTime;

                // Prefers End minus Begin; if End predates Begin (e.g. End 9:50, Begin 10:00), it
                // falls back to the fail node's end time, then to the larger of the two node
                // durations, and clamps a negative result to zero.
                TimeSpan retSpan = result >= TimeSpan.Zero ? result : lastFailDuration >= TimeSpan.Zero ? lastFailDuration : (lastSucDuration > lastFailDuration ? lastSucDuration : lastFailDuration);
                return retSpan >= TimeSpan.Zero ? retSpan : TimeSpan.Zero;
            }

            /// <summary>
            /// Overwrites every field from the element's attributes and child nodes; a missing
            /// child leaves that connect node as constructed.
            /// </summary>
            public XmlElement Read(XmlElement thisNode)
            {
                if (thisNode == null)
                    return thisNode;

                PSN = thisNode.GetAttribute(PSNName);

                int totalCount = 0;
                // TryParse sets the out value to its default on failure, so a missing or malformed
                // count reads as 0.
                int.TryParse(thisNode.GetAttribute(TotalConnectCountName), out totalCount);
                TotalConnectCount = totalCount;

                totalCount = 0;
                int.TryParse(thisNode.GetAttribute(SessionConnectCountName), out totalCount);
                SessionConnectCount = totalCount;

                FailInfo.Read(IsConnectSubNodeExist(thisNode, DeviceConnectNode.FailNodeName));
                SuccessInfo.Read(IsConnectSubNodeExist(thisNode, DeviceConnectNode.SunncessNodeName));

                DateTime connectTime = DateTime.Now;
                // On a missing or unparsable time TryParse writes DateTime.MinValue, replacing the
                // DateTime.Now seed.
                DateTime.TryParse(thisNode.GetAttribute(BeginConnectTimeName), out connectTime);
                BeginConnectTime = connectTime;

                connectTime = DateTime.Now;
                DateTime.TryParse(thisNode.GetAttribute(EndConnectTimeName), out connectTime);
                EndConnectTime = connectTime;

                string platform = thisNode.GetAttribute(DeviceOSPlatformName);
                // An empty attribute keeps the platform passed to the constructor.
                if (!String.IsNullOrEmpty(platform))
                {
                    DeviceOSPlatform = platform;
                }

                return thisNode;
            }

            public XmlElement Write(XmlElement thisNode)
            {
                if (thisNode == null)
                    return thisNode;

                thisNode.SetAttribute(PSNName, PSN);

                thisNode.SetAttribute(TotalConnectCountName, TotalConnectCount.ToString());
                thisNode.SetAttribute(SessionConnectCountName, SessionConnectCount.ToString());

                // The ConnectFail and ConnectSuccess children are created on the first write and
                // reused after that.
                FailInfo.Write(CheckCreateConnectSubNode(thisNode, DeviceConnectNode.FailNodeName));
                SuccessInfo.Write(CheckCreateConnectSubNode(thisNode, DeviceConnectNode.SunncessNodeName));

                // Times use the current culture's ToString format, which is the same format
                // DateTime.TryParse expects in Read.
                thisNode.SetAttribute(BeginConnectTimeName, BeginConnectTime.ToString());
                thisNode.SetAttribute(EndConnectTimeName, EndConnectTime.ToString());

                thisNode.SetAttribute(DeviceOSPlatformName, DeviceOSPlatform);

                return thisNode;
            }

            /// <summary>
            /// The "./name" XPath matches only direct children and yields the first match, or null.
            /// </summary>
            private XmlElement IsConnectSubNodeExist(XmlElement thisNode, string nodeName)
            {
                if (thisNode == null || String.IsNullOrEmpty(nodeName))
                    return null;

                return thisNode.SelectSingleNode(String.Format("./{0}", nodeName)) as XmlElement;
            }

            /// <summary>
            /// thisNode must be non-null and belong to a document, because the new child is created
            /// through OwnerDocument.
            /// </summary>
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

            public TimeSpan LastConnectDuration { get { return GetLastConnectDuration(); } }

            /// <summary>
            /// Not stored in XML; DoDuplicateCommit fills it from the committing connect node just
            /// before raising the event.
            /// </summary>
            public int TryFailCount { get; set; }

            public string DeviceOSPlatform { get; private set; }
        }

        /// <summary>
        /// State for one outcome, success or fail, of a device's connects.
        /// </summary>
        [System.Reflection.Obfuscation]
        internal class DeviceConnectNode
        {
            /// <summary>
            /// Shared by every node; CreateConfig and UpdateOnProgramBegin replace it, and
            /// CheckSameVersion compares stored versions against it.
            /// </summary>
            public static System.Version DefaultVersion = new System.Version();
            public static readonly string SunncessNodeName = "ConnectSuccess";
            public static readonly string FailNodeName = "ConnectFail";
            private static readonly string LastEndConnectTimeName = "LastEndConnectTime";
            private static readonly string TryFailCountName = "TryFailCount";
            private static readonly string ProgramVersionName = "ModelVersion";
            private static readonly string CommitName = "ExitCommit";

            public DeviceConnectNode()
            {
                LastEndConnectTime = DateTime.MinValue;
                ModelVersion = DefaultVersion;
                ExitCommit = true;
            }

            public XmlElement Read(XmlElement thisNode)
            {
                if (thisNode == null)
                    return thisNode;

                DateTime connectTime = DateTime.MinValue;
                DateTime.TryParse(thisNode.GetAttribute(LastEndConnectTimeName), out connectTime);
                LastEndConnectTime = connectTime;

                try
                {
                    // Version throws on an empty or malformed string, so a missing attribute falls
                    // back to version 0.0.
                    ModelVersion = new System.Version(thisNode.GetAttribute(ProgramVersionName));
                }
                catch
                {
                    ModelVersion = new System.Version();
                }

                bool commit = true;
                // A missing or unparsable attribute reads as false, because TryParse overwrites
                // the true seed on failure.
                bool.TryParse(thisNode.GetAttribute(CommitName), out commit);
                ExitCommit = commit;

                int count = 0;
                int.TryParse(thisNode.GetAttribute(TryFailCountName), out count);
                TryFailCount = count;

                return thisNode;
            }

            public XmlElement Write(XmlElement thisNode)
            {
                if (thisNode == null)
                    return thisNode;

                // Any exception during attribute writes is swallowed, which can leave the element
                // only partly updated.
                try
                {
                    thisNode.SetAttribute(LastEndConnectTimeName, LastEndConnectTime.ToString());
                    // The whole version is stored, so it reads back equal to DefaultVersion.
                    thisNode.SetAttribute(ProgramVersionName, ModelVersion.ToString());
                    thisNode.SetAttribute(CommitName, ExitCommit.ToString());
                    thisNode.SetAttribute(TryFailCountName, TryFailCount.ToString());
                }
                catch
                {
                }

                return thisNode;
            }

            /// <summary>
            /// On a version mismatch (e.g. stored 1.0 and current 1.1) the node adopts the current
            /// version, marks ExitCommit, stamps now and returns false, so the connect is not
            /// committed right away.
            /// </summary>
            public bool CheckSameVersion()
            {
                bool sameVersion = (ModelVersion) == (DefaultVersion);
                if (!sameVersion)
                {
                    ExitCommit = true;
                    ModelVersion = DefaultVersion;
                    UpdateLastEndConnectTime();
                }
                return sameVersion;
            }

            /// <summary>
            /// False when the last end time predates the machine start time derived by
            /// SystemRunTime, so a result carried over from before a restart is stamped anew and
            /// marked ExitCommit instead of being committed.
            /// </summary>
            public bool CheckSystemContinueRun()
            {
                bool continueRun = LastEndConnectTime >= ConnectDuplicateUtils.SystemRunTime();
                if (!continueRun)
                {
                    ExitCommit = true;
                    UpdateLastEndConnectTime();
                }
                return continueRun;
            }

            public void UpdateLastEndConnectTime()
            {
                LastEndConnectTime = DateTime.Now;
            }



            public DateTime LastEndConnectTime { get; private set; }

            public Version ModelVersion { get; private set; }

            public bool ExitCommit { get; set; }

            public int TryFailCount { get; set; }
        }

        /// <summary>
        /// Raised from DoDuplicateCommit on the calling thread; with no subscriber,
        /// DoDuplicateCommit does nothing at all.
        /// </summary>
        public event EventHandler<DuplicateCommitEventArgs> DuplicateCommitHandler;

        public string FilePath { get; private set; }

        /// <summary>
        /// An empty sub path puts the file in two nested folders under roaming application data;
        /// the constructor loads the file or creates it.
        /// </summary>
        private ConnectDuplicateReport(string fileSubPath = "")
        {
            if (String.IsNullOrEmpty(fileSubPath))
            {
                FilePath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Syromex"), "MobileGo"), ConfigFileName);
            }
            else
            {
                FilePath = Path.Combine(fileSubPath, ConfigFileName);
            }
            Load();
        }

        private static ConnectDuplicateReport config = null;
        /// <summary>
        /// Each call replaces the shared instance; the version is set only after the constructor
        /// has loaded the file.
        /// </summary>
        public static ConnectDuplicateReport CreateConfig(string fileSubPath = "", Version modelVersion = null)
        {
            config = new ConnectDuplicateReport(fileSubPath);
            if (modelVersion != null)
            {
                DeviceConnectNode.DefaultVersion = modelVersion;
            }
            return config;
        }
        /// <summary>
        /// Creates a default-path instance on first use when CreateConfig has not run.
        /// </summary>
        public static ConnectDuplicateReport Config
        {
            get
            {
                if (config == null)
                {
                    config = new ConnectDuplicateReport(String.Empty);
                }
                return config;
            }
        }
        private XmlDocument xmlDoc;

        /// <summary>
        /// Sets the current version and zeroes every device's session count in memory, without
        /// saving the file.
        /// </summary>
        public void UpdateOnProgramBegin(System.Version version)
        {
            if (xmlDoc == null || String.IsNullOrEmpty(FilePath))
                return;

            ConnectDuplicateReport.DeviceConnectNode.DefaultVersion = version;

            XmlElement rootNode = xmlDoc.DocumentElement;
            if (rootNode == null) return;

            // CheckCreateDevice moves each visited element to the end of the root, and iterating
            // backward leaves indices below i unchanged, so each original element is visited once;
            // the loop expects every child to be an element.
            for (int i = rootNode.ChildNodes.Count - 1; i >= 0; --i)
            {
                XmlElement node = rootNode.ChildNodes[i] as XmlElement;
                DeviceNode device = CheckCreateDevice(node.GetAttribute(DeviceNode.PSNName));
                device.SessionConnectCount = 0;
                device.Write(node);
            }
        }

        /// <summary>
        /// Adds the device if it is new and stamps its begin time; the change reaches disk at the
        /// next Save.
        /// </summary>
        public void RecordBeginConnectTime(string psn,string devicePlatform)
        {
            DeviceNode device = CheckCreateDevice(psn, devicePlatform);
            device.BeginConnectTime = DateTime.Now;
            device.Write(IFDeviceExist(psn));
        }

        /// <summary>
        /// Returns false for an empty psn; otherwise records the end time and counters and saves
        /// the file every time.
        /// </summary>
        public bool CheckCommitCollectIf(bool connectSuccess, string psn, TimeSpan checkInterval)
        {
            if (String.IsNullOrEmpty(psn))
                return false;

            DeviceNode device = CheckCreateDevice(psn);
            device.EndConnectTime = DateTime.Now;

            DeviceConnectNode checkInfo = connectSuccess ? device.SuccessInfo : device.FailInfo;
            // The && chain short-circuits, so a version mismatch skips the system-run and interval
            // checks and their side effects.
            bool needCommitUpdate = checkInfo.CheckSameVersion()
                                    && checkInfo.CheckSystemContinueRun()
                                    && device.CheckStatusContinue(connectSuccess, checkInterval);
            // A failure counts on both nodes; a committed success resets both counters in
            // DoDuplicateCommit.
            if(!connectSuccess)
            {
                ++device.FailInfo.TryFailCount;
                ++device.SuccessInfo.TryFailCount;
            }

            ++device.TotalConnectCount;
            ++device.SessionConnectCount;

            if (needCommitUpdate)
            {
                DoDuplicateCommit(connectSuccess, device);
            }
            device.Write(IFDeviceExist(psn));
            Save();
            return needCommitUpdate;
        }

        /// <summary>
        /// Raises one event per connect node still flagged ExitCommit and returns whether any event
        /// fired; the caller must call Save to persist the cleared flags.
        /// </summary>
        public bool UpdateOnProgramEnd()
        {
            if (xmlDoc == null || String.IsNullOrEmpty(FilePath))
                return false;

            XmlElement rootNode = xmlDoc.DocumentElement;
            if (rootNode == null) return false;

            bool commited = false;
            for (int i = rootNode.ChildNodes.Count - 1; i >= 0; --i)
            {
                XmlElement node = rootNode.ChildNodes[i] as XmlElement;
                DeviceNode device = CheckCreateDevice(node.GetAttribute(DeviceNode.PSNName));
                commited |= CheckExitCommit(device, device.SuccessInfo);
                commited |= CheckExitCommit(device, device.FailInfo);
                // commited accumulates across devices, so once any device commits, every later
                // device visited is written back as well.
                if(commited)
                {
                    device.Write(node);
                }
            }

            return commited;
        }

        private bool CheckExitCommit(DeviceNode device, DeviceConnectNode connect)
        {
            // A MinValue end time means the outcome was never recorded, so it is not reported.
            bool result = connect.ExitCommit && connect.LastEndConnectTime != DateTime.MinValue;
            if(result)
            {
                DoDuplicateCommit(connect == device.SuccessInfo, device);
                connect.ExitCommit = false;
            }
            return result;
        }

        /// <summary>
        /// Saves on finalization only when this object is still the shared instance, and ignores
        /// any failure.
        /// </summary>
        ~ConnectDuplicateReport()
        {
            if (!ReferenceEquals(config, this))
                return;
            try
            {
                Save();
            }
            catch
            {
            }
        }

        private bool Load()
        {
            xmlDoc = new XmlDocument();
            if (!File.Exists(FilePath) || !IsValidXmlFile(FilePath))
            {
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
                xmlDoc.AppendChild(xmlDoc.CreateElement(DevicesName));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                Save();
            }
            else
            {
                xmlDoc.Load(FilePath);
            }
            return true;
        }

        /// <summary>
        /// An unreadable file is deleted so that Load writes a fresh one; xmlDoc is replaced here
        /// and again in Load.
        /// </summary>
        private bool IsValidXmlFile(string filePath)
        {
            xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(FilePath);
                return true;
            }
            catch
            {
                File.Delete(FilePath);
                return false;
            }
        }

        /// <summary>
        /// Returns false without writing when no document or path is set.
        /// </summary>
        public bool Save()
        {
            if (xmlDoc == null || String.IsNullOrEmpty(FilePath))
                return false;

            xmlDoc.Save(FilePath);
            return true;
        }

        /// <summary>
        /// Searches the whole document and returns the first Device element whose PSN matches
        /// exactly.
        /// </summary>
        private XmlElement IFDeviceExist(string psn)
        {
            if (xmlDoc == null || String.IsNullOrEmpty(psn))
                return null;

            foreach (XmlNode node in xmlDoc.GetElementsByTagName(DeviceNode.NodeName))
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.GetAttribute(DeviceNode.PSNName) == psn)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// The device is read from its existing element, or written to a new element; AppendChild
        /// then adds that element to the root or moves the existing one to the end. The root
        /// element must exist.
        /// </summary>
        private DeviceNode CheckCreateDevice(string psn, string devicePlatform="Android")
        {
            XmlElement thisNode = IFDeviceExist(psn);
            DeviceNode device = new DeviceNode(psn, devicePlatform);
            xmlDoc.DocumentElement.AppendChild(thisNode == null ? device.Write(xmlDoc.CreateElement(DeviceNode.NodeName)) : device.Read(thisNode));
            return device;
        }

        private void DoDuplicateCommit(bool success, DeviceNode node)
        {
            EventHandler<DuplicateCommitEventArgs> handler = DuplicateCommitHandler;
            if(handler!=null)
            {
                DeviceConnectNode thisConnectNode = success ? node.SuccessInfo : node.FailInfo;
                node.TryFailCount = thisConnectNode.TryFailCount;
                if (success)
                {
                    // Counters reset only on a committed success and only after the value has been
                    // copied for the event.
                    node.FailInfo.TryFailCount = node.SuccessInfo.TryFailCount = 0;
                }
                handler(this, new DuplicateCommitEventArgs(success, node));
            }
        }
    }
}
