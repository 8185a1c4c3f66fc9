/*
 * Keeps a device's application list and fills it from paged IQ query responses. Every sync request
 * reaches BeginSync. A Normal sync pages app records into appSync, which also attaches data paths
 * taken from a shared config or a fallback. A Merge sync queues a read query and a boot-app query
 * in one composite operation: appMergeSync fills the list and appBootSync flags boot apps.
 * synState tracks progress (NeedClear at Normal start, Synced on a last page, SyncError on a
 * non-response). LB installs changed entries as one combined operation, and MB asks the device
 * whether an APK's package is installed, waiting on the query before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
    /// <summary>
    /// 表示应用程序列表。
    /// </summary>
    class AG : DataItemList<DG, UJH>, TJH, VMH, ICollection, IEnumerable, WJK, UJK, QJK, TJK
    {
        /// <summary>
        /// Device whose GZ member carries every query and install this list issues; it is also
        /// handed to each DG the list creates.
        /// </summary>
        private WF device;
        /// <summary>
        /// Backing field for SyncState, written by GZ, BeginSync and the response handlers.
        /// </summary>
        private RJK synState;

        internal AG(WF device)
        {
            this.device = device;
        }

        internal void GZ()
        {
            // Resets to the unsynced, empty state; it uses ListClear, unlike TJH.Clear, which goes
            // through base.Clear.
            synState = RJK.Unsync;
            base.ListClear();
        }

        /// <summary>
        /// 添加新的应用程序。
        /// </summary>
        /// <param name="packageName">应用程序的包名。</param>
        /// <returns>新添加的应用程序。</returns>
        public UJH JB(string packageName)
        {
            // Built from the package name alone rather than from a response node, and added with
            // Add rather than the ListAdd used by the sync handlers.
            DG app = new DG(this.device, packageName);
            Add(app);
            return app;
        }

        /// <summary>
        /// 同步设备连接的应用。
        /// </summary>
        /// <returns>同步操作。</returns>
        public MMK KB(SJH task, BKK handler, object state)
        {
            // Defaults to at most 20 items and passes no failure operator.
            return this.BeginSync(20, task, null, handler, state);
        }

        /// <summary>
        /// 同步设备连接的应用。
        /// </summary>
        /// <returns>同步操作。</returns>
        public MMK KB(BKK handler, object state)
        {
            // Same defaults as above, with the task fixed to Normal.
            return this.BeginSync(20, SJH.Normal, null, handler, state);
        }

        /// <summary>
        /// 从设备应用同步组件。
        /// </summary>
        /// <param name="maxCount">最大同步项目数。</param>
        /// <param name="handler">同步操作的事件处理程序。</param>
        /// <param name="state">要传递给事件处理程序的状态数据。</param>
        /// <returns>同步操作。</returns>
        public MMK KB(int maxCount, WMH failedOperator, BKK handler, object state)
        {
            return this.BeginSync(maxCount, SJH.Normal, failedOperator, handler, state);
        }

        /// <summary>
        /// 从设备应用同步组件。
        /// </summary>
        /// <param name="maxCount">最大同步项目数。</param>
        /// <param name="task">同步的类型。</param>
        /// <param name="handler">同步操作的事件处理程序。</param>
        /// <param name="state">要传递给事件处理程序的状态数据。</param>
        /// <returns>同步操作。</returns>
        private MMK BeginSync(int maxCount, SJH task, WMH failedOperator, BKK handler, object state)
        {
            // Normal sync marks the list NeedClear before the request starts; KL.Z then sends the
            // paged query and hands each page to appSync.
            if (task == SJH.Normal)
            {
                this.synState = RJK.NeedClear;
                return KL.Z(this.device.GZ, maxCount, new IQResponseEventHandler(this.appSync), failedOperator, handler, state);
            }
            else if (task == SJH.Merge)
            {
                // Merge sync gathers both queries under one CK so the caller gets a single
                // operation; the first handler slot is null and the caller's handler is passed
                // next.
                CK op = new CK(this.device.GZ, (BKK)null, handler, state);
                op.UF
                (
                    new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.read, maxCount, true)),
                    new IQResponseEventHandler(this.appMergeSync),
                    state
                );
                // appboot信息查询
                op.UF
                (
                    new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.bootapp, maxCount, true)),
                    new IQResponseEventHandler(this.appBootSync),
                    state
                );
                // FB is called only after both queries are queued. appBootSync can flag only apps
                // already in the list, so it depends on the read results having been added first.
                op.FB();
                return op;
            }
            else
            {
                // Any SJH value other than Normal or Merge is rejected.
                throw new NotSupportedException();
            }
        }

        private void appSync(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                // Clearing on the first page lets a new sync replace old entries, while later
                // pages of the same sync accumulate.
                if (e.IsFirstPage)
                {
                    base.ListClear();
                }
                AppResponse response = e.GetResponse<AppResponse>();
                // Whether a shared config exists is read once per page, not once per app.
                bool exitConfigInCommon = IG.I().rv();
                if (response.items != null)
                {
                    foreach (AppResponse.AppNode item in response.items)
                    {
                        DG app = new DG(this.device, item);
                        if (exitConfigInCommon)
                        {
                            // Looks up the config by the app's HC and QC values; a null result
                            // falls back to the default path below.
                            ApkConfig config = IG.I().I(app.HC, app.QC);
                            if (config != null)
                            {
                                // A configured path is attached only when appSyncGetPathKind finds
                                // a matching directory; paths with no directory found are dropped.
                                foreach (ApkDataPath path in config.AppDataPathList)
                                {
                                    CJH kind = appSyncGetPathKind(app, path);
                                    if (kind != CJH.Unknown)
                                    {
                                        app.YY.JB(path.Path, kind);
                                    }
                                }
                            }
                            else
                            {
                                // Fallback entry: the format string Localization.UI.M filled with
                                // the package name, recorded as Touch.
                                app.YY.JB(string.Format(Localization.UI.M, app.HC), CJH.Touch);
                            }
                        }
                        else
                        {
                            app.YY.JB(string.Format(Localization.UI.M, app.HC), CJH.Touch);
                        }
                        
                        // The app is added to the list before YQ is called on it.
                        base.ListAdd(app);
                        app.YQ();
                    }
                }
                if (e.IsLastPage)
                {
                    this.synState = RJK.Synced;
                }
            }
            else
            {
                // Any non-response state marks the sync failed and leaves the entries gathered so
                // far in place.
                this.synState = RJK.SyncError;
            }
        }

        /// <summary>
        /// Same paging rules as appSync, but entries get no data paths.
        /// </summary>
        private void appMergeSync(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                if (e.IsFirstPage)
                {
                    base.ListClear();
                }
                AppResponse response = e.GetResponse<AppResponse>();
                if (response.items != null)
                {
                    foreach (AppResponse.AppNode item in response.items)
                    {
                        DG app = new DG(this.device, item);
                        base.ListAdd(app);
                        app.YQ();
                    }
                }
                if (e.IsLastPage)
                {
                    this.synState = RJK.Synced;
                }
            }
            else
            {
                this.synState = RJK.SyncError;
            }
        }

        /// <summary>
        /// Does not clear the list; it only updates entries already present and sets Synced on its
        /// own last page.
        /// </summary>
        private void appBootSync(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                AppBootResponse response = e.GetResponse<AppBootResponse>();
                if (response.items != null)
                {
                    foreach (AppBootResponse.ApppackagenameNode item in response.items)
                    {
                        this.appBootSync(item.packagename);
                    }
                }
                if (e.IsLastPage)
                {
                    this.synState = RJK.Synced;
                }
            }
            else
            {
                this.synState = RJK.SyncError;
            }
        }

        /// <summary>
        /// The package name match is case-sensitive, unlike UD. Entries whose ZC is true are
        /// skipped, and every other matching entry is flagged, not only the first.
        /// </summary>
        private void appBootSync(string packageName)
        {
            foreach (DG mApp in (IEnumerable<UJH>)this)
            {
                if (mApp.ZC)
                {
                    continue;
                }
                if (string.Equals(mApp.HC, packageName))
                {
                    mApp.IsBoot = true;
                }
            }
        }

        /// <summary>
        /// Tries three kinds in an order set by the configured kind and returns the first whose
        /// directory exists. For example, a Noise path tries Noise, then Virtual, then Touch; if
        /// only the Virtual directory exists, the result is Virtual.
        /// </summary>
        private CJH appSyncGetPathKind(DG app, ApkDataPath path)
        {
            CJH firstKind = CJH.Unknown;
            CJH secondKind = CJH.Unknown;
            CJH thirdKind = CJH.Unknown;
            switch (path.Kind)
            {
                case CJH.Touch:
                    firstKind = CJH.Touch;
                    secondKind = CJH.Noise;
                    thirdKind = CJH.Virtual;
                    break;
                case CJH.Noise:
                    firstKind = CJH.Noise;
                    secondKind = CJH.Virtual;
                    thirdKind = CJH.Touch;
                    break;
                case CJH.Virtual:
                    firstKind = CJH.Virtual;
                    secondKind = CJH.Noise;
                    thirdKind = CJH.Touch;
                    break;
                // For any other configured kind all three candidates stay Unknown,
                // appSyncCheckExist returns empty each time, and the result is Unknown.
                default:
                    break;
            }
            string fullName = this.appSyncCheckExist(path, firstKind);
            if (string.IsNullOrEmpty(fullName))
            {
                fullName = this.appSyncCheckExist(path, secondKind);
                if (string.IsNullOrEmpty(fullName))
                {
                    fullName = this.appSyncCheckExist(path, thirdKind);
                    if (string.IsNullOrEmpty(fullName))
                    {
                        return CJH.Unknown;
                    }
                    return thirdKind;
                }
                return secondKind;
            }
            return firstKind;
        }

        /// <summary>
        /// Maps the kind to a root on cn (Touch to VC, Noise to XO, Virtual to YO). It joins that
        /// root's CB with the configured path through fMgr.UB.I and returns the joined name when
        /// fMgr.JB returns true for it.
        /// </summary>
        private string appSyncCheckExist(ApkDataPath path, CJH kind)
        {
            GN cn = this.device.GZ.YB;
            HMH fMgr = this.device.GZ.MC;
            FPH virKind = null;
            switch (kind)
            {
                case CJH.Touch:
                    virKind = cn.VC;
                    break;
                case CJH.Noise:
                    virKind = cn.XO;
                    break;
                case CJH.Virtual:
                    virKind = cn.YO;
                    break;
                default:
                    break;
            }
            if (virKind != null)
            {
                string dirName = fMgr.UB.I(virKind.CB, path.Path);
                if (fMgr.JB(dirName))
                {
                    return dirName;
                }
            }
            // An empty string means not found; callers test it with IsNullOrEmpty.
            return string.Empty;
        }

        /// <summary>
        /// 安装已更改的应用程序。
        /// </summary>
        /// <param name="handler">安装操作的事件处理程序，可以为null。</param>
        /// <param name="option">安装选项，可以为null。</param>
        /// <param name="state">要传递给事件处理程序的状态数据，可以为null。</param>
        /// <returns>安装操作。</returns>
        public MMK LB(BKK handler, DKK option, object state)
        {
            // Each changed app contributes its own operation from GZ(option, state) to one CK.
            // With no changes, FB is still called on an empty composite.
            CK op = new CK(this.device.GZ, handler, state);
            DG mApp;
            foreach (DG app in this.GetChanges())
            {
                mApp = (DG)app;
                op.UF(mApp.GZ(option, state));
            }
            op.FB();
            return op;
        }

        /// <summary>
        /// 安装已更改的应用程序。
        /// </summary>
        /// <param name="handler">安装操作的事件处理程序，可以为null。</param>
        /// <param name="state">要传递给事件处理程序的状态数据，可以为null。</param>
        /// <returns>安装操作。</returns>
        public MMK LB(BKK handler, object state)
        {
            // Delegates with a null option.
            return LB(handler, null, state);
        }

        /// <summary>
        /// 检查Apk安装包是否已经安装在设备上。
        /// </summary>
        /// <param name="pkgFile">Apk安装包文件。</param>
        /// <returns>指示是否已经安装的值。</returns>
        public bool MB(ZYJ pkgFile)
        {
            // Stays false when the package cannot be read (pkg.I false), has no package name, gets
            // a non-response reply, or is not reported as existing.
            bool rn = false;

            using (Stream pkgStream = pkgFile.PB(FileOptions.RandomAccess))
            {
                using (DW pkg = new DW(pkgStream))
                {
                    if (pkg.I())
                    {
                        if (string.IsNullOrEmpty(pkg.PackageName) == false)
                        {
                            // The handler sets the captured rn, so the result is only known after
                            // the wait below.
                            IQResponseEventHandler handler = delegate(object sender, IQResponseEventArgs e)
                            {
                                if (e.State == IQResponseType.response)
                                {
                                    InstalledAppResponse response = e.GetResponse<InstalledAppResponse>();
                                    rn = response.exist;
                                }
                            };
                            MMK op = this.device.GZ.FB(
                                new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.exist, pkg.PackageName)),
                                handler, YN.I);

                            // Blocks on FE with a 20000 limit so the method can answer
                            // synchronously, then calls AB on the operation before the streams are
                            // disposed.
                            bool ok = op.FE(20000);
                            op.AB();
                        }
                    }
                }
            }

            return rn;
        }

        /// <summary>
        /// The interface form returns the same DG lookup, typed as UJH.
        /// </summary>
        UJH TJH.UD(string packageName)
        {
            return UD(packageName);
        }

        /// <summary>
        /// 按包名查找应用程序，不区分大小写。
        /// </summary>
        /// <param name="packageName">应用程序的包名。</param>
        /// <returns>找到的应用程序；未找到时为null。</returns>
        public DG UD(string packageName)
        {
            // Case-insensitive comparison; the first match in list order wins and null is returned
            // when none matches.
            foreach (DG app in (IEnumerable<UJH>)this)
            {
                if (string.Compare(app.HC, packageName, true) == 0)
                {
                    return app;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取或设置应用列表的同步状态。
        /// </summary>
        public RJK SyncState
        {
            get { return this.synState; }
            // Only code in the same assembly can set the state directly.
            internal set { this.synState = value; }
        }

        /// <summary>
        /// 获取同步对象的支持类型。
        /// </summary>
        /// <remarks>该属性设计用于获取拔插事件的类型以及打开自动同步的类型。</remarks>
        public VJK OB
        {
            // Always App.
            get { return VJK.App; }
        }

        public SJK PB
        {
            get
            {
                // Always All.
                return SJK.All;
            }
        }

        /// <summary>
        /// Goes through base.Clear and leaves synState unchanged.
        /// </summary>
        void TJH.Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Returns base.Remove's result, so an item not in the list yields false.
        /// </summary>
        bool TJH.UL(UJH item)
        {
            return base.Remove(item);
        }

        void TJH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        UJH TJH.this[int index]
        {
            get { return base[index]; }
        }

        /// <summary>
        /// Exposes the base list's HZ counter as the sync version.
        /// </summary>
        int QJK.SyncVersion
        {
            get { return base.HZ; }
        }
    }
}
