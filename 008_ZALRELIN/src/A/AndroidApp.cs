/*
 * Represents one Android package on the host side and runs the async operations on it. The two
 * constructors fill the nested AppDatas record, either from a local APK path or from an AppNode
 * sent by the device. Several later device replies pass through ApplyAppNode as well. Pull, icon,
 * install and removal methods start work through KL, A.TC or the device and pass private handlers.
 * Those handlers clear bits in _Flags, update Datas and call DataChanged. _HasWaitStatus is read
 * and signalled under lock(this), which lets WaitActionComplete block until p_ActionComplete calls
 * Set on the current handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols.Packets.AppResponse;
using A;

namespace A
{
    class AndroidApp : VVD<AndroidApp.AppDatas>, UJH, XJH, XIH, WIH, XVD, YJK, ANH
    {
        #region 构造函数

        /// <summary>
        /// Builds an entry from a local APK path using only the parts of the file name:
        /// "/tmp/foo.apk" gives Name "foo", Fullname "foo.apk" and Extension "apk". ID and Path are
        /// not set here. Only this constructor sets DJH.Active, and StartInstallTask reads that
        /// bit.
        /// </summary>
        public AndroidApp(WF host, string apk)            
        {
            this.host = host;
            _Apps = new AppDirectoryList(this);

            this.Datas.Name = System.IO.Path.GetFileNameWithoutExtension(apk);
            this.Datas.Fullname = System.IO.Path.GetFileName(apk);
            this.Datas.Extension = System.IO.Path.GetExtension(apk).TrimStart(new char[] {'.'});
            this.Datas.InstallDate = DateTime.Now;
            _Flags = DJH.Active;
        }

        /// <summary>
        /// Builds an entry from a device-side AppNode. _Flags keeps its default value instead of
        /// being set to DJH.Active, so StartInstallTask treats this entry as one that is on the
        /// phone.
        /// </summary>
        public AndroidApp(WF host, AppNode node)
        {
            this.host = host;
            this.Datas.ApplyAppNode(node, this);
            _Apps = new AppDirectoryList(this);
        }

        #endregion

        #region XVD 成员

        #region 属性
                
        public WF Host
        {
            get { return host; }
        }

        public YI Device
        {
            get { return host.Host.Device; }
        }

        #endregion

        #region 方法

        /// <summary>
        /// Sets ActionCompleted and Downloading before any request is made, and the completion
        /// handler of either route clears them again. When MTP is inactive, or the device has root
        /// and an active Location, or the app is a system app, the package is requested through KL
        /// and p_AppPackageResponse updates Datas. In that case a fresh wait handle replaces
        /// _HasWaitStatus. Otherwise Path is fetched over the MTP connection's serial. Because
        /// p_DownloadCompleted is first in the combined delegate, it runs before the caller's
        /// callback.
        /// </summary>
        public MMK StartPullApkAsync(ZJH location, BKK callback, object tag)
        {
            _Flags |= DJH.ActionCompleted;
            _Flags |= DJH.Downloading;

            GIH w = host.Host.Location;
            bool isRoot = host.Host.DataHelper.HasRoot && w != null && w.Active;
            if (!host.Host.Mtp.Active || isRoot || IsSys)
            {
                _HasWaitStatus = new RLK(new DLK(p_WaitAction), YN.Empty);
                return KL.AsyncGetAppFile(host.Host, this.ID, new IQResponseEventHandler(p_AppPackageResponse), callback, tag);
            }
            else
            {
                BKK __callback = new BKK(this.p_DownloadCompleted);
                __callback = (BKK)Delegate.Combine(__callback, callback);
                return A.TC.AsyncDownloadFile(
                    ((RYD)host.Host.Mtp).Connection.Serial,
                    Path,
                    location,
                    IC.Mtp, 
                    __callback,
                    tag);
            }
        }
                
        /// <summary>
        /// Clears the two bits set by StartPullApkAsync on every outcome. After that, Datas is
        /// updated only for a real response that carries an item, and only while SId is not
        /// YVD.Delete. ApplyAppNode catches a bad Base64 icon, but the second decode here catches
        /// nothing.
        /// </summary>
        void p_AppPackageResponse(object sender, IQResponseEventArgs e)
        {
            _Flags &= ~DJH.ActionCompleted;
            _Flags &= ~DJH.Downloading;

            if (e.State == IQResponseType.response)
            {
                InstallAppResponse resp = e.GetResponse<InstallAppResponse>();
                if (resp.item != null)
                {
                    if (SId != YVD.Delete)
                    {
                        this.Datas.ApplyAppNode(resp.item, this);
                        if (resp.item.icon != null)
                        {
                            this.Datas.Icon = Convert.FromBase64String(resp.item.icon);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cast to YXJ comes first, so folder must be a YXJ before any flag is set. Over MTP,
        /// p_PullCompleted handles the result. Without MTP, a device-side path is built from the
        /// directory CGetPath picks plus the target's name, or "&lt;new guid&gt;.apk" when that
        /// name is empty. That path is kept in p_DescName so RecyclingApkAsyncCaller can free it
        /// later, and p_RecveryCompleted handles the result.
        /// </summary>
        public MMK StartPullApkAsync(ZYJ folder, ZJH location, AKH option, BKK callback, object tag)
        {
            Datas.Size = ((YXJ)folder).Length;
            _Flags |= DJH.ActionCompleted;
            p_PullTarget = folder;
            BKK __callback;
          
            if (host.Host.Mtp.Active)
            {
                __callback = (BKK)Delegate.Combine(new BKK(p_PullCompleted), callback);
                return A.TC.AsyncDownloadFile(
                    host.Host.DataHelper.Serial,
                    folder,
                    location,
                    option, 
                    __callback,
                    tag);
            }
            else
            {
                // PreferCard is passed as isCopy, so the card directory is chosen only when it is
                // preferred and also has more free space than the phone.
                string srcFile = CGetPath(host.Host.PreferCard);

                string destFileName = NYJ.GetName(folder);

                if (string.IsNullOrEmpty(destFileName))
                {
                    Guid guid = Guid.NewGuid();
                    destFileName = guid.ToString() + ".apk";
                }

                string destFile = IN.Combine(srcFile, destFileName); 

                p_DescName = destFile;

                __callback = (BKK)Delegate.Combine(new BKK(p_RecveryCompleted), callback);
                _HasWaitStatus = new RLK(new DLK(p_WaitAction), YN.Empty);
                return host.Host.Device.DownloadFileAsync (
                    destFile,
                    folder,
                    location,
                    __callback,
                    tag);
            }
        }

        /// <summary>
        /// Waits with no timeout on the handle it receives. The handle must also be a TLK, which is
        /// the same cast WaitActionComplete and p_ActionComplete rely on.
        /// </summary>
        private bool p_WaitAction(RLK handle, object state)
        {
            return ((TLK)handle).WaitOne();
        }

        /// <summary>
        /// On success it requests the icon and blocks until that request ends. The caller's
        /// callback comes after this handler in the combined delegate, so it runs only once the
        /// wait returns.
        /// </summary>
        void p_DownloadCompleted(object sender, CKK e)
        {
            _Flags &= ~DJH.ActionCompleted;
            _Flags &= ~DJH.Downloading;
            if (e.Status == AKK.Completed)
            {
                MMK cp = GetIconAsync(null, YN.Empty);
                bool _b = cp.WaitOne();
            }
        }
                
        /// <summary>
        /// Clears Active and ActionCompleted whatever the status. On success, and only while
        /// base.Active holds, the pulled file is opened: if dw.Parse() returns true, its
        /// PackageName becomes ID. Any exception while reading is only traced, and ID keeps its
        /// previous value. InstallDate is then set to the current time, the icon request gets a
        /// bounded wait, and DataChanged is raised. p_PullTarget is cleared and the wait handle is
        /// signalled on every path, so WaitActionComplete callers are released even when the pull
        /// failed.
        /// </summary>
        void p_PullCompleted(object sender, CKK e)
        {
            _Flags &= ~DJH.Active;
            _Flags &= ~DJH.ActionCompleted;
            if (e.Status == AKK.Completed)
            {
                if (base.Active)
                {
                    try
                    {
                        using (Stream fs = p_PullTarget.Open(FileOptions.RandomAccess))
                        {
                            using (DW dw = new DW(fs))
                            {
                                if (dw.Parse())
                                    this.Datas.ID = dw.PackageName;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        Trace.WriteLine(exp.Message);
                    }

                    this.Datas.InstallDate = DateTime.Now;
                    MMK cp = GetIconAsync(null, YN.Empty);
                    if (cp != null)
                    {
                        bool _b = cp.WaitOne(20000);
                    }
                    this.DataChanged();

                }
            }
            p_PullTarget = null;
            p_ActionComplete();
        }

        /// <summary>
        /// Returns CardAppPathName only when isCopy is true and card free space is strictly greater
        /// than phone free space. A tie, or isCopy false, gives AppPathName. For example, card free
        /// 500 against phone free 800 yields AppPathName.
        /// </summary>
        private string CGetPath(bool isCopy)
        {
            string sch1 = host.Host.Storage.AppPathName;
            string sch2 = host.Host.Storage.CardAppPathName;
            string scheme;

            if (isCopy)
            {
                if (host.Host.Storage.CardSpace.Free > host.Host.Storage.PhoneSpace.Free)
                    scheme = sch2;
                else
                    scheme = sch1;
            }
            else
                scheme = sch1;

            return scheme;
        }

        /// <summary>
        /// Does nothing unless the non-MTP folder pull has stored a device path. p_DescName is not
        /// cleared afterwards, so a second call asks to free the same path again.
        /// </summary>
        internal void RecyclingApkAsyncCaller()
        {
            if (!string.IsNullOrEmpty(p_DescName))
            {
                bool _b = this.Host.Host.Device.FreeFile(p_DescName);
            }
        }

        /// <summary>
        /// The sender must be an XK. When InfoResult has an item, that AppNode is applied.
        /// Otherwise the sender is cast to TK so its pulled file can be parsed with ApplyApkFile. A
        /// failure whose ONK code is not 1 calls DownloadOK and frees the device copy, while code 1
        /// leaves both alone.
        /// </summary>
        void p_RecveryCompleted(object sender, CKK e)
        {
            XK info = (XK)sender;
            _Flags &= ~DJH.Active;
            _Flags &= ~DJH.ActionCompleted;
            if (e.Status == AKK.Completed)
            {
                if (info.InfoResult != null && info.InfoResult.item != null)
                {
                    this.Datas.ApplyAppNode(info.InfoResult.item, this);
                    this.DataChanged();                        
                }
                else
                {
                    using (Stream fs = ((TK)info).File.Open(FileOptions.RandomAccess))
                    {
                        this.Datas.ApplyApkFile(fs);
                        this.DataChanged();
                    }
                }
            }
            else if (((ONK)e).Code != 1)
            {
                this.DownloadOK();
                this.RecyclingApkAsyncCaller();
            }

            p_PullTarget = null;
        }

        /// <summary>
        /// The steps run in this order: observers get DataChanged, the device copy is freed, and
        /// the icon request gets a bounded wait. Only then is the action handle signalled and the
        /// event raised, so handlers run after the icon request has finished or timed out. The
        /// delegate is copied to a local first, so the null check and the call use the same
        /// instance.
        /// </summary>
        internal void OnCompletedLoadDetailedData(EventArgs e)
        {
            this.DataChanged();
            RecyclingApkAsyncCaller();
            MMK cp = GetIconAsync(null, YN.Empty);
            bool _b = cp.WaitOne(10000);
            p_ActionComplete();
            EventHandler handler = CompletedLoadDetailedData;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises DataChanged before DataLoaded. The local copy keeps the null check and the
        /// invocation on the same delegate instance.
        /// </summary>
        internal void OnDataLoaded(EventArgs e)
        {
            this.DataChanged();
            EventHandler handler = DataLoaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public MMK StartPushApkAsync(ZYJ folder, BKK callback, object tag)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// GetPackageIconAsyncCaller carries destFile and this entry into its Response handler.
        /// That handler stores the decoded icon in Datas and writes the bytes to destFile.
        /// </summary>
        public MMK GetIconAsync(VYJ destFile, Size desSize, BKK callback, object tag)
        {
            GetPackageIconAsyncCaller caller = new GetPackageIconAsyncCaller();
            caller.file = destFile;
            caller._dataInfo = this;
            IQResponseEventHandler iqhandler = new IQResponseEventHandler(caller.Response);
            return KL.AsyncSaveAppIcon(host.Host, this.ID, iqhandler, callback, tag);
        }

        /// <summary>
        /// 获取一个App应用的图标（流）
        /// </summary>
        /// <param name="callback">异步回调对象</param>
        /// <param name="tag">异步操作状态对象</param>
        public MMK GetIconAsync(BKK callback, object tag)
        {
            // Replies go to p_IconResponse, which applies the whole returned AppNode through
            // ApplyAppNode, not only its icon field.
            return KL.AsyncGetAppIcon(host.Host, this.ID,
                new IQResponseEventHandler(p_IconResponse), callback, tag);
        }

        /// <summary>
        /// Has an effect only for a response that carries an item, and only while SId is not
        /// YVD.Delete. Unlike the pull handlers, it touches no bits in _Flags.
        /// </summary>
        void p_IconResponse(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                InstallAppResponse resp = e.GetResponse<InstallAppResponse>();
                if (resp.item != null)
                {
                    if (SId != YVD.Delete)
                    {
                        this.Datas.ApplyAppNode(resp.item, this);
                    }
                }
            }
        }

        /// <summary>
        /// 异步安装应用。
        /// <param name="callback">异步回调对象</param>
        /// <param name="tag">异步操作状态对象</param>
        public MMK AsyncInstall(BKK callback, object tag)
        {
            // Only a system app sends a query through KL. Any other app gets a GMK built with
            // true, which receives the callback and tag directly.
            if (IsSys)
            {
                return KL.AsyncQueryApp(Host.Host, this.ID, new IQResponseEventHandler(p_InstallResponse), callback, tag);
            }
            else
            {
                return new GMK(true, callback, tag);
            }
        }

        void p_InstallResponse(object sender, IQResponseEventArgs e)
        {
        }


        /// <summary>
        /// 异步反安装应用。
        /// <param name="callback">异步回调对象</param>
        /// <param name="tag">异步操作状态对象</param>
        public MMK AsyncUninstall(BKK callback, object tag)
        {
            // Returns null for a system app, so callers must check the result before waiting on
            // it.
            if (!IsSys)
            {
                return KL.AsyncUninstallApp(Host.Host, this.ID, new IQResponseEventHandler(p_UninstallResponse), callback, tag);
            }
            return null;
        }

        void p_UninstallResponse(object sender, IQResponseEventArgs e)
        {
        }
        

        /// <summary>
        /// 将应用文件复制至目标目录。
        /// </summary>
        /// <param name="dstDirectory">目标目录。</param>
        /// <param name="callback">异步回调对象</param>
        /// <param name="tag">异步操作状态对象</param>
        public MMK AsyncCopyTo(VYJ dstDirectory, BKK callback, object tag)
        {
            // Copies from the device-side Path. Only ApplyAppNode fills Path, so an entry built
            // from an APK path alone has none.
            return host.Host.Device.AsyncCopyFileTo(this.Path, dstDirectory, callback, tag);
        }


#region File Mananger

        /// <summary>
        /// Opens Path on the device. Like AsyncCopyTo, this depends on Path having come from an
        /// AppNode.
        /// </summary>
        public System.IO.Stream OpenRead(PUK mode, FileOptions options)
        {
            return Host.Host.Device.OpenFileForRead(this.Path, mode, options);
        }

        #endregion

        /// <summary>
        /// Overload with ZJH.None and AKH.None that takes the same folder route as the full
        /// overload.
        /// </summary>
        public MMK StartPullApkAsync(ZYJ folder, BKK callback, object tag)
        {
            return StartPullApkAsync(folder, ZJH.None, AKH.None, callback, tag);
        }

        /// <summary>
        /// Clears only the Active bit. After this, StartInstallTask treats an entry in the Delete
        /// state as one to remove from the device.
        /// </summary>
        internal void FreeMe()
        {
            _Flags &= ~DJH.Active;
        }
        
        /// <summary>
        /// 卸载标为删除的程序。
        /// </summary>
        /// <param name="callback">异步回调对象</param>
        /// <param name="tag">异步操作状态对象</param>
        public WJ StartInstallTask(DKK callback,
            object tag)
        {
            // Only an item in the Delete state starts a task, which removes the app from the
            // phone. An item still flagged Active (added here, never on the phone) only raises
            // DataChanged. Every path other than a started task returns null.
            if (SId == YVD.Delete)
            {
                if ((_Flags & DJH.Active) == DJH.Active)
                {
                    this.DataChanged();
                }
                else
                {
                    GIH w = host.Host.Location;
                    bool isRoot = host.Host.DataHelper.HasRoot && w != null && w.Active;
                    // Uses the same route test as StartPullApkAsync. On that route a remove packet
                    // is wrapped in an XJ that reports to p_InstallAppResponse; on the other route
                    // StartPushAppCaller carries the job with JC.None.
                    if (!host.Host.Mtp.Active || isRoot || IsSys)
                    {
                        IQPacket packet = new IQPacket(IQPacketType.set,
                            new AppInfoQuery(MediaAction.remove, this.ID));
                        return new XJ(packet,
                            new IQResponseEventHandler(p_InstallAppResponse),
                            callback, tag, this, FKK.ActionCompleted);
                    }
                    return new StartPushAppCaller(this, host.Host.DataHelper.Serial, this.ID, JC.None,
                        callback, tag);
                }
            }
            return null;
        }

        /// <summary>
        /// A response raises DataChanged. Cancel or error calls DownloadOK unless ErrorCode is 2,
        /// and any other state, such as timeout, does nothing.
        /// </summary>
        void p_InstallAppResponse(object sender, IQResponseEventArgs e)
        {
            switch (e.State)
            {
            case IQResponseType.response:
                this.DataChanged();   
                break;
            case IQResponseType.cancelled:
            case IQResponseType.error:
                if (e.ErrorCode != 2)
                {
                    this.DownloadOK();
                }
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Builds the task and starts it on host.Host immediately. The MMK from StartAsyncWork is
        /// discarded, and the method returns the WJ itself, or null when StartInstallTask built
        /// none.
        /// </summary>
        public MMK RunInstallTask(DKK callback, object tag)
        {
            WJ help = StartInstallTask(callback, tag);
            if (help != null)
            {
                MMK w = help.StartAsyncWork(host.Host);
            }
            return help;
        }
        #endregion

        /// <summary>
        /// 等待当前动作的完成。
        /// </summary>
        /// <returns>真:动作完成。假:超时退出。动作有可能在操作。</returns>
        public bool WaitActionComplete(int iTimeOut)
        {
            // The field is read under the lock, but the wait happens outside it, so
            // p_ActionComplete, which takes the same lock, is not held up by a waiting thread.
            // With no handle yet, true is returned at once.
            RLK waitStatus;
            lock (this)
            {
                waitStatus = _HasWaitStatus;
            }
            if (waitStatus != null)
                return ((TLK)waitStatus).WaitOne(iTimeOut);
            else
                return true;
        }

        /// <summary>
        /// Sets whichever handle is current. A handle that a later pull has already replaced is not
        /// signalled by this call.
        /// </summary>
        private void p_ActionComplete()
        {
            lock (this)
            {
                if (_HasWaitStatus != null)
                    ((TLK)_HasWaitStatus).Set();
            }
        }

        #endregion

        #region IDataInfo 属性

        public string Name
        {
            get { return Datas.Name; }
            set { }
        }

        public string ID
        {
            get { return Datas.ID; }
        }

        public string Title
        {
            get { return Datas.Name; }
        }

        public string Fullname
        {
            get { return Datas.Fullname; }
        }

        public string Extension
        {
            get { return Datas.Extension; }
        }

        public byte[] Icon
        {
            get { return Datas.Icon; }
        }

        public string Path
        {
            get { return Datas.Path; }
        }

        public string Dir
        {
            get { return Datas.Dir; }
        }

        /// <summary>
        /// LastWriteTime and CreationTime both report Datas.InstallDate.
        /// </summary>
        public DateTime LastWriteTime
        {
            get { return Datas.InstallDate; }
        }

        public string VersionName
        {
            get { return Datas.VersionName; }
        }

        public int VersionCode
        {
            get { return Datas.VersionCode; }
        }

        public long Size
        {
            get { return Datas.Size; }
        }

        public long CacheSize
        {
            get { return Datas.CacheSize; }
        }

        public long DataSize
        {
            get { return Datas.DataSize; }
        }

        public long Memory
        {
            get { return Datas.Memory; }
        }

        public int UId
        {
            get { return Datas.UId; }
        }

        public DJH Flags
        {
            get { return _Flags; }
        }

        public YJH Attributes
        {
            get { return Datas.Attributes; }
        }

        public bool IsSys
        {
            get { return ((Attributes & YJH.IsSys) == YJH.IsSys); }
        }

        public bool IsSaveButNotMove
        {
            get { return ((Attributes & YJH.IsSaveButNotMove) == YJH.IsSaveButNotMove); }
        }

        public bool IsBoot
        {
            get { return ((Attributes & YJH.IsBoot) == YJH.IsBoot); }
            // Setting false rebuilds Attributes from the four other named flags instead of
            // clearing a single bit, so any other bit is dropped. For example,
            // IsSys|IsBoot|IsRunning becomes IsSys|IsRunning.
            internal set
            {
                if (value)
                    Datas.Attributes |= YJH.IsBoot;
                else
                {
                    YJH i = YJH.None;
                    if (IsSys)
                        i |= YJH.IsSys;
                    if (IsSyncProvider)
                        i |= YJH.IsSyncProvider;
                    if (IsRunning)
                        i |= YJH.IsRunning;
                    if (IsSaveButNotMove)
                        i |= YJH.IsSaveButNotMove;
                    Datas.Attributes = i;
                }
            }
        }

        public bool IsSyncProvider
        {
            get { return ((Attributes & YJH.IsSyncProvider) == YJH.IsSyncProvider); }
        }

        public bool IsRunning
        {
            get { return ((Attributes & YJH.IsRunning) == YJH.IsRunning); }
        }

        public MediaType MediaType
        {
            get { return MediaType.App; }
        }

        
        public DateTime CreationTime
        {
            get { return Datas.InstallDate; }
        }

        /// <summary>
        /// InstallLocation yields only Card or Phone, so the final CJH.None return is not reached.
        /// </summary>
        public CJH Location
        {
            get
            {
                switch (InstallLocation)
                {
                    case ZJH.Phone:
                        return CJH.Phone;
                    case ZJH.Card:
                        return CJH.Card;
                }
                return CJH.None;
            }
        }

        /// <summary>
        /// Derived solely from Datas.Extstorage. The private setter stores only whether the value
        /// equals Card, so any other ZJH value reads back as Phone.
        /// </summary>
        public ZJH InstallLocation
        {
            get
            {
                if (this.Datas.Extstorage)
                {
                    return ZJH.Card;
                }
                else
                {
                    return ZJH.Phone;
                }
            }
            private set
            {
                this.Datas.Extstorage = (value == ZJH.Card);
            }
        }

        public string Category
        {
            get { return "package"; }
        }

        #endregion

        #region IDataInfo2 Members

        public IDictionary<string, string> Permissions
        {
            get { return Datas.Permissions; }
        }

        public AppDirectoryList Directories
        {
            get { return _Apps; }
        }

        /// <summary>
        /// The explicit implementation returns the same list as Directories, typed as VJH.
        /// </summary>
        VJH UJH.Directories
        {
            get { return _Apps; }
        }

        #endregion

#region IDataInfo 事件

        public event EventHandler CompletedLoadDetailedData;

        public event EventHandler DataLoaded;

        #endregion

        #region 数据成员

        private AppDirectoryList _Apps;
        private WF host;
        /// <summary>
        /// Bits are set when an action starts and cleared by the completion handlers. Active is set
        /// only by the path constructor and cleared by FreeMe and the pull handlers.
        /// </summary>
        private DJH _Flags;
        /// <summary>
        /// The handle waited on by WaitActionComplete. Pulls replace it, and it is read and
        /// signalled under lock(this).
        /// </summary>
        private RLK _HasWaitStatus;
        /// <summary>
        /// Device-side path of the copy made by the non-MTP folder pull, and the only input of
        /// RecyclingApkAsyncCaller.
        /// </summary>
        private string p_DescName;
        /// <summary>
        /// Target of the current folder pull. p_PullCompleted reads it, and both pull completion
        /// handlers reset it to null.
        /// </summary>
        private ZYJ p_PullTarget;

        #endregion

        #region 内部数据 

        /// <summary>
        /// Plain field record behind the AndroidApp properties. Extension starts as "apk" and
        /// Permissions starts empty, so neither is null before any Apply call.
        /// </summary>
        internal class AppDatas : WVD
        {
            public string ID;
            public string Name;
            public string Fullname;
            public byte[] Icon;
            public string Path;
            public string Dir;
            public DateTime InstallDate;
            public string VersionName;
            public int VersionCode;
            public long CacheSize;
            public long DataSize;
            public long Size;
            public long Memory;
            public YJH Attributes;
            public bool Extstorage;
            public int UId;
            public string Extension = "apk";
            public Dictionary<string, string> Permissions = new Dictionary<string, string>();
            
            /// <summary>
            /// If dw.Validate() fails, nothing changes. On success, only package, label, icon,
            /// versions and size are set, while Path, Dir, Attributes and Permissions keep their
            /// earlier values.
            /// </summary>
            public void ApplyApkFile(string name)
            {
                DW dw = new DW(name);
                if (dw.Validate())
                {
                    this.ID = dw.PackageName;
                    this.Name = dw.GetLabel(string.Empty, string.Empty);
                    this.Icon = dw.Icon;
                    this.VersionName = dw.VersionName;
                    this.VersionCode = dw.VersionCode;
                    Size = dw.FileSize;
                }
            }

            /// <summary>
            /// Same field mapping as the path overload, read from an already open stream.
            /// </summary>
            public void ApplyApkFile(Stream stream)
            {
                DW dw = new DW(stream);
                if (dw.Validate())
                {
                    this.ID = dw.PackageName;
                    this.Name = dw.GetLabel(string.Empty, string.Empty);
                    this.Icon = dw.Icon;
                    this.VersionName = dw.VersionName;
                    this.VersionCode = dw.VersionCode;
                    Size = dw.FileSize;
                }
            }

            /// <summary>
            /// Overwrites the record from a device AppNode. Attributes is reset first and rebuilt
            /// from the node's integer flags, so a flag the node lacks ends up cleared. iscanmove
            /// works inversely: 0 sets IsSaveButNotMove. Memory is scaled by 1000, so a node memory
            /// of 512 becomes 512000. Any exception is logged and stops the copy partway, leaving
            /// the fields assigned before it updated.
            /// </summary>
            internal void ApplyAppNode(AppNode node, AndroidApp info)
            {
                try
                {
                    this.Attributes = YJH.None;
                    this.Name = node.appname;
                    this.ID = node.packagename;
                    // Dir is built from the package name: "com.example.app" gives "Install
                    // com.example.app".
                    this.Dir = string.Format("Install {0}", node.packagename);

                    if (node.icon != null)
                    {
                        try
                        {
                            Icon = Convert.FromBase64String(node.icon);
                        }
                        catch (Exception exp)
                        {
                            Trace.WriteLine("Invalid ICON:" + exp.Message);
                        }

                    }

                    this.Path = node.sourcedir;
                    this.Fullname = System.IO.Path.GetFileName(node.sourcedir);

                    // Extension is empty when sourcedir is null or empty. Otherwise
                    // "/data/app/base.apk" gives "apk".
                    this.Extension = string.IsNullOrEmpty(node.sourcedir) ? string.Empty : System.IO.Path.GetExtension(node.sourcedir).TrimStart(new char[] { '.' });

                    this.VersionName = node.versionname;
                    this.VersionCode = node.versioncode;
                    this.Size = node.size;
                    this.CacheSize = node.cachesize;
                    this.DataSize = node.datasize;
                    this.UId = node.uid;
                    this.Memory = node.memory * 1000;
                    this.InstallDate = IN.ToDateTime((double)node.installdate);
                    
                    // These two package names are marked as sync providers by case-insensitive
                    // match, independently of the node's flags.
                    if (string.Equals(this.ID, "com.google.android.gsf", StringComparison.OrdinalIgnoreCase))
                    {
                        this.Attributes |= YJH.IsSyncProvider;
                    }
                    else if (string.Equals(this.ID, "com.android.contacts", StringComparison.OrdinalIgnoreCase))
                    {
                        this.Attributes |= YJH.IsSyncProvider;
                    }

                    if (node.issystem != 0)
                        this.Attributes |= YJH.IsSys;
                    if (node.isrunning != 0)
                        this.Attributes |= YJH.IsRunning;
                    if (node.iscanmove == 0)
                        this.Attributes |= YJH.IsSaveButNotMove;
                    if (node.isbootapp != 0)
                        this.Attributes |= YJH.IsBoot;
                    Extstorage = (node.isextstorage != 0);
                    

                    // Permissions is rebuilt from a ';'-separated list. Empty segments are
                    // skipped, and because the ArgumentException from Add is swallowed, a repeated
                    // name keeps its first description. For example, "A;B;;A" yields the keys A
                    // and B.
                    Permissions.Clear();
                    if (node.permissions != null)
                    {
                        string[] items = node.permissions.Split(new char[] { ';' });
                        foreach (string name in items)
                        {
                            if (!string.IsNullOrEmpty(name))
                            {
                                string description = AWM.GetPermissionDescription(name);
                                try
                                {
                                    Permissions.Add(name, description);
                                }
                                catch (ArgumentException)
                                {

                                }
                            }
                        }
                    }

            }
            catch (Exception ex)
            {
                    OUK.LogError("PullApkPackage:", ex);
		}

            }

            /// <summary>
            /// Copies back only the fields assigned below. Attribute flags, uid, Dir and
            /// permissions are not written into the node. If anything throws, the error is logged
            /// and null is returned.
            /// </summary>
            internal AppNode ToAppNode(YVD state)
            {
                try
                {
                AppNode node = new AppNode();
                node.appname = this.Name;
                node.packagename = this.ID;

                if (this.Icon != null)
                {
                    node.icon = System.Convert.ToBase64String(this.Icon);
                }
                node.sourcedir = this.Path;
                node.versionname = this.VersionName;
                node.versioncode = this.VersionCode;
                node.size = this.Size;
                node.cachesize = this.CacheSize;
                node.datasize = this.DataSize;
                node.installdate = IN.ToDouble(this.InstallDate);
                node.memory = (int)this.Memory / 1000;
                    node.isextstorage = (this.Extstorage) ? 1 : 0;
                return node;
                }
                catch (Exception e)
                {
                    OUK.LogError("AndroidDevice.CopyTo", e);
                    return null;
                }
            }
            }

        /// <summary>
        /// Per-request holder that lets the fixed IQ response handler signature reach both the
        /// destination file and the entry.
        /// </summary>
        private sealed class GetPackageIconAsyncCaller
        {
            internal VYJ file;
            internal AndroidApp _dataInfo;

            /// <summary>
            /// Acts only on a response that has an item and an icon, and only while the entry is
            /// not in the Delete state. A bad Base64 string is traced and leaves the previous Icon
            /// in place, and that previous icon, if any, is what gets written. file must be
            /// non-null, because it is opened whenever Icon is non-null.
            /// </summary>
            internal void Response(object sender, IQResponseEventArgs e)
            {
                if (e.State == IQResponseType.response)
                {
                    InstallAppResponse resp = e.GetResponse<InstallAppResponse>();
                    if (resp.item != null && _dataInfo.SId != YVD.Delete && resp.item.icon != null)
                    {
                        try
                        {
                            _dataInfo.Datas.Icon = Convert.FromBase64String(resp.item.icon);
                        }
                        catch (Exception exp)
                        {
                            Trace.WriteLine("Invalid ICON:" + exp.Message);
                        }
                        if (_dataInfo.Datas.Icon != null)
                        {
                            using (Stream fs = file.OpenWrite(FileOptions.SequentialScan))
                            {
                                fs.Write(_dataInfo.Datas.Icon, 0, _dataInfo.Datas.Icon.Length);
                            }
                        }
                    }
                }
            }
        }

        #endregion

    }

}
