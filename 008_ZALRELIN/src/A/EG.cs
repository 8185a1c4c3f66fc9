/*
 * Holds the objects an app entry works with besides itself. AppDirectoryList keeps the
 * AppDirectory routes belonging to one AndroidApp. StartPushAppCaller is the work object
 * AndroidApp.StartInstallTask returns when it does not build a remove packet. It runs a UC and
 * turns its completion into an IQ state plus a DKK callback. ApkConfigManager is a lazily created
 * single instance that loads a per-package XML config, replaces it from a server when the server
 * version is newer, and then matches package and version names against the loaded list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols.Packets;
using A;

namespace A
{
    class AppDirectoryList : ZALRELIN.Device.DataItemList<AppDirectory, WJH>, VJH, System.Collections.ICollection, System.Collections.IEnumerable, UVD
    {
        #region 构造函数

        public AppDirectoryList(AndroidApp owner)
        {
            this.owner = owner;

        }

        #endregion

        #region XVD 成员

        #region 方法

        /// <summary>
        /// Empties the list first, then queries the device about the owner's package through KL.
        /// </summary>
        public MMK AsyncEnumAll(BKK callback, object tag)
        {
            this.ListClear();
            return KL.AsyncQueryApp(owner.Host.Host, owner.ID, new IQResponseEventHandler(GetDirectoriesResponse), callback, tag);
        }

        void GetDirectoriesResponse(object sender, IQResponseEventArgs e)
        {
        }

        /// <summary>
        /// Creates a new AppDirectory on the owner's Device and adds it on every call, so two calls
        /// with the same name and location add two entries.
        /// </summary>
        public WJH GetPartitionRoute(string name, CJH location)
        {
            AppDirectory route = new AppDirectory(this.owner.Device, location, name);
            this.Add(route);
            return route;
        }
        #endregion   

        #endregion

        /// <summary>
        /// The explicit VJH members forward to the base list, so code holding the interface acts on
        /// the same WJH items.
        /// </summary>
        bool VJH.Remove(WJH item)
        {
            return base.Remove(item);
        } 
		
        void VJH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        WJH VJH.this[int index]
        {
        	get { return base[index]; }
        }
        #region 数据成员

        private AndroidApp owner;
        #endregion

    }

    #region class AppDirectory
    /// <summary>
    /// A location and directory name tied to a device, set once in the constructor and exposed only
    /// through getters.
    /// </summary>
    class AppDirectory : VVD<AppDirectory.DirectoryData>, WJH, XVD
    {
        #region 构造函数

        internal AppDirectory(HMH device, CJH location, string directory)
        {
            this.device = device;
            this.Datas.Location = location;
            this.Datas.Directory = directory;
        }

        #endregion

        #region IDirectory 成员

        public HMH Device
        {
            get { return device; }
        }

        /// <summary>
        /// 获取当前数据信息所述的存储介质。
        /// </summary>
        public CJH Location
        {
            get { return Datas.Location; }
        }

        public string Directory
        {
            get { return Datas.Directory; }
        }

        #endregion

        #region 数据定义

        internal class DirectoryData : WVD
        {
            public CJH Location;
            public string Directory;
        }

        #endregion

        #region 数据成员
        private HMH device;

        #endregion

    }

    #endregion

    #region StartPushAppCaller
    partial class StartPushAppCaller : WJ
    {
        #region 构造函数

        /// <summary>
        /// Passes null for the base's first two arguments and keeps its own DKK callback. _flag is
        /// set to ActionCompleted here, and p_Completed wraps it into the EKK passed to that
        /// callback.
        /// </summary>
        internal StartPushAppCaller(AndroidApp app, string serial, string packageName, JC mode, DKK callback, object tag)
            : base(null, null, tag)
        {
            this._serial = serial;
            _packageName = packageName;
            _mode = mode;
            _app = app;
            _flag = FKK.ActionCompleted;
            _callback = callback;
        }

        #endregion

        /// <summary>
        /// Starts a UC for the stored serial, package name and mode, with p_Completed as its
        /// completion. _task keeps the UC so that p_Exists and CancelAsync can reach it.
        /// </summary>
        public override MMK StartAsyncWork(HM app, IQResponseEventHandler callbackCode)
        {
            _callbackCode = callbackCode;
            UC wu = new UC(
                _serial,
                _packageName,
                _mode,
                new BKK(p_Completed),
                Tag);
            bool b = wu.AsyncStart();
            wu.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(OnProgressChanged);

            _task = wu;
            return wu;
        }

        /// <summary>
        /// Compares by the running task, not by the tag argument.
        /// </summary>
        protected override bool p_Exists(object tag)
        {
            return p_TaskEquals(_task);
        }

        /// <summary>
        /// Cancels the UC, then the base, then calls DownloadOK on the app. If StartAsyncWork never
        /// ran, only the last two steps happen.
        /// </summary>
        public override void CancelAsync()
        {
            if (_task != null)
            {
                _task.CancelAsync();
            }
            base.CancelAsync();
            _app.DownloadOK();
        }

        /// <summary>
        /// Maps the status to an IQ state: Completed becomes response, after DataChanged is raised
        /// first; UserAbort becomes cancelled; Timeout becomes timeout; anything else becomes
        /// error. The IQ handler from StartAsyncWork is called before the DKK callback, and
        /// p_FreeMe runs last on every status.
        /// </summary>
        private void p_Completed(object sender, CKK e)
        {
            IQResponseType state;
            if (e.Status == AKK.Completed)
            {
                _app.DataChanged();                
                state = IQResponseType.response;
            }
            else if (e.Status == AKK.UserAbort)
            {
                state = IQResponseType.cancelled;
            }
            else if (e.Status == AKK.Timeout)
            {
                state = IQResponseType.timeout;
            }
            else
            {
                state = IQResponseType.error;
            }

            if (_callbackCode != null)
            {
                _callbackCode(sender, new IQResponseEventArgs(state, Tag));
            }

            if (_callback != null)
            {
                _callback(sender, new EKK(e, _flag));
            }
            p_FreeMe(e);
        }

        private AndroidApp _app;
        private string _packageName;
        private string _serial;
        private JC _mode;
        private MMK _task;
        IQResponseEventHandler _callbackCode;
        FKK _flag;
        DKK _callback;
    }

    #endregion

    /// <summary>
    /// Single instance created on the first GetInstance call. info starts as an empty TextVersion,
    /// so FindConfig returns null before any load instead of throwing.
    /// </summary>
    public class ApkConfigManager
    {
        /// <summary>
        /// Shape that both deserializers read under the root element ApkConfigs. Version holds the
        /// string that CheckUpdate compares with the server's.
        /// </summary>
        public class TextVersion
        {
            private string xmlVersion;
            private List<ApkConfig> apkList;
            public TextVersion()
            {
                apkList = new List<ApkConfig>();
            }

            /// <summary>
            /// The given list replaces the one the chained constructor made, so passing null leaves
            /// ApkList null.
            /// </summary>
            public TextVersion(List<ApkConfig> apkList)
                : this()
            {
                this.apkList = apkList;
            }

            [XmlElement("Version")]
            public string Version
            {
                get { return xmlVersion; }
                set { xmlVersion = value; }
            }

            [XmlArrayItem("Apk")]
            [XmlArray("")]
            public List<ApkConfig> ApkList
            {
                get { return apkList; }
                set { apkList = value; }
            }
        }

        static ApkConfigManager re;

        TextVersion info = new TextVersion();
        /// <summary>
        /// True only after LoadConfig has deserialized the file; it stops later calls from
        /// reloading.
        /// </summary>
        bool _HasLoadData;

        private ApkConfigManager() { }

        public static ApkConfigManager GetInstance()
        {
            if (re == null)
            {
                re = new ApkConfigManager();
            }
            return re;
        }

        /// <summary>
        /// Loads once: after a success, later calls return true without touching disk or network.
        /// CheckUpdate may already fill info, and this method reads the file again after it. On any
        /// failure _HasLoadData stays false, so the next call tries again.
        /// </summary>
        public bool LoadConfig()
        {
            if (!_HasLoadData)
            {
                if (CheckUpdate())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TextVersion), new XmlRootAttribute("ApkConfigs"));
                    try
                    {
                        string p = LRC.Instance.Paths.ApkConfigFile;
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(p, true))
                        {
                            info = serializer.Deserialize(reader) as TextVersion;
                        }
                        _HasLoadData = true;
                    }
                    catch (Exception exp)
                    {
                        Console.WriteLine(exp.Message);
                        _HasLoadData = false;
                    }
                }
            }

            return this._HasLoadData;
        }

        public ApkConfig FindConfig(string packName, string versionName)
        {
            ApkConfig result = null;
            foreach (var item in info.ApkList)
            {
                if (string.Equals(item.ApkPackName, packName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (string.IsNullOrEmpty(item.Version))
                    {
                        result = item;
                        continue;
                    }

                    System.Version itemVersion;
                    System.Version localVersion;
                    try
                    {
                        itemVersion = new Version(item.Version);
                        localVersion = new Version(versionName);
                    }
                    catch (System.FormatException exp)
                    {
                        Trace.WriteLine(string.Format("{0}:{1}:{2}", exp, packName, versionName));
                        if (string.Equals(item.Version, versionName))
                        {
                            result = item;
                            break;
                        }
                        continue;
                    }
                    catch (System.ArgumentException exp)
                    {
                        Trace.WriteLine(string.Format("{0}:{1}:{2}", exp, packName, versionName));
                        if (string.Equals(item.Version, versionName))
                        {
                            result = item;
                            break;
                        }
                        continue;
                    }
                    if (itemVersion.Major == localVersion.Major
                            && itemVersion.Minor == localVersion.Minor
                            && itemVersion.Build == localVersion.Build
                            && itemVersion.Revision == localVersion.Revision)
                    {
                        result = item;
                        break;
                    }

                    if (IsMatch(itemVersion, localVersion))
                    {
                        if (result == null)
                        {
                            result = item;
                            continue;
                        }

                        if (string.IsNullOrEmpty(result.Version))
                        {
                            result = item;
                            continue;
                        }

                        if (!IsMatch(itemVersion, new Version(result.Version)))
                        {
                            result = item;
                            continue;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A part left out of the config string parses as -1 and acts as a wildcard for that part
        /// and the ones after it. So "2.1" matches any 2.1.x.y and "2.1.3" matches any 2.1.3.y.
        /// Major must always be equal, and a part missing from ver matches only when item lacks it
        /// too.
        /// </summary>
        private bool IsMatch(System.Version item, System.Version ver)
        {
            if (item.Major == ver.Major)
            {
                if (item.Minor == ver.Minor)
                {
                    if (item.Build == ver.Build)
                    {
                        if (item.Revision == ver.Revision)
                        {
                            return true;
                        }
                        else if (item.Revision == -1)
                        {
                            return true;
                        }
                    }
                    else if (item.Build == -1 && item.Revision == -1)
                    {
                        return true;
                    }
                }
                else if (item.Minor == -1)
                {
                    if ((item.Build == -1) &&
                        (item.Revision == -1))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public string Version
        {
            get
            {
                return info.Version;
            }
        }

        /// <summary>
        /// When the file exists it is deserialized into info here, before any server check. A
        /// corrupt local file or a malformed local or server version makes this return false. An
        /// empty server reply keeps the local file and returns true.
        /// </summary>
        private bool CheckUpdate()
        {
            XmlSerializer textSerializer = new XmlSerializer(typeof(TextVersion), new XmlRootAttribute("ApkConfigs"));

            //取配置文件中的版本号比较
            try
            {
            // When no local file exists, the try block is skipped and the method ends with a
            // download.
            if (System.IO.File.Exists(LRC.Instance.Paths.ApkConfigFile))
            {
                using (System.IO.StreamReader reader2 = new System.IO.StreamReader(LRC.Instance.Paths.ApkConfigFile, true))
                {
                    info = textSerializer.Deserialize(reader2) as TextVersion;
                }


                //取本地配置文件版本
                string localVersion = info.Version;


                //取服务器版本
                string serverVersion = ATK.Instance.DownloadString(LRC.Instance.Paths.ApkConfigVersionUrl, 10000);
                if (!string.IsNullOrEmpty(serverVersion))
                {
                    System.Version local = new Version(localVersion);
                    System.Version server = new Version(serverVersion);

                    // When VO.IsNewer says the server is not newer, the local content already
                    // deserialized into info is kept and true is returned.
                    if (VO.IsNewer(server, local))
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("ApkConfigs version{0}", serverVersion));
                        return this.DownloadConfig(LRC.Instance.Paths.ApkConfigFile);
                    }
                }
                return true;
            }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                return false;
            }
            return this.DownloadConfig(LRC.Instance.Paths.ApkConfigFile);
        }



        /// <summary>
        /// Fetches ApkConfigUrl into savePath. It returns what AsyncStart(true) returns, and an
        /// exception from constructing or starting the AMK gives false.
        /// </summary>
        private bool DownloadConfig(string savePath)
        {
            bool result = false;

            string url2 = LRC.Instance.Paths.ApkConfigUrl;
            try
            {
                AMK ae = new AMK(url2, savePath, string.Empty, FMK.Explicit,
                    YN.Empty);
                result = ae.AsyncStart(true);

            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                result = false;
            }

            return result;
        }
    }
}
