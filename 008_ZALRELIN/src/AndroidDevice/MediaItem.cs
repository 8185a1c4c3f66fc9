/*
 * Holds one media file on the device as a data item whose values live in a MediaData record, AQ,
 * filled from a VideoNode, from a scan node or from a local path. CreateSyncTask turns a Deleted
 * or Modified state into a remove or update VideoQuery wrapped in a DataItemQueryOperation, and LB
 * starts that task at once. Completion handlers adjust the outcome: one specific delete warning
 * counts as success, and a successful update moves FilePath to a name built from the new Name.
 * Writes, thumbnails, downloads and streams go to m_Device.GZ.GZ.MC together with this item's path
 * NC. m_Flags carries HasFolderName and HasFolderCount bits that these steps set and clear.
 */
namespace AndroidDevice
{
    using System;
    using System.Drawing;
    using System.IO;
    using A;
    using ZALRELIN.Device;
    using ZALRELIN.Device.Android.Protocols.Packets;

    class MediaItem : VVD<MediaItem.MediaData>, RNH, ZIH, YIH, XIH, WIH, XVD, YJK, BJH, DNH, AJH
    {
        #region Field

        private RJ m_Device;
        /// <summary>
        /// Flags start as every DJH bit except HasFolderName. The path constructor adds it, while
        /// LoadItem(VideoNode), ResetState and OnWriteCompleted clear it again.
        /// </summary>
        private DJH m_Flags = DJH.GetAll & ~DJH.HasFolderName;
        #endregion
        public MediaItem(RJ device, VideoNode video)
        {
            m_Device = device;
            AQ = new MediaData(video);
            // The device folder's category overrides the one MediaData derived from the node's
            // folder id: an Application folder gives Application and every other folder gives
            // Other.
            if (device.Category == QJH.Application)
            {
                AQ.Category = MediaCategoryType.Application;
            }
            else
            {
                AQ.Category = MediaCategoryType.Other;
            }
        }

        /// <summary>
        /// MediaItemCollection.JB calls this with id 0, so the item reports IsNew and
        /// CreateSyncTask sends no request for it.
        /// </summary>
        public MediaItem(RJ device, int id, string name, string path, DateTime addTime, DateTime lastModified)
        {
            m_Device = device;
            AQ.Id = id;
            AQ.Name = name;
            AQ.FilePath = path;
            AQ.FileName = Path.GetFileName(path);
            // The extension is stored without its dot, so "a.mp4" gives "mp4"; a path with no
            // extension gives an empty string.
            AQ.Extension = Path.GetExtension(path).TrimStart('.');
            AQ.AddTime = addTime;
            AQ.LastModified = lastModified;

            // Unlike the VideoNode constructor, a non-Application folder leaves Category at
            // MediaData's default of Other.
            if (device.Category == QJH.Application)
            {
                AQ.Category = MediaCategoryType.Application;
            }

            m_Flags |= DJH.HasFolderName;
        }

        /// <summary>
        /// An empty name or path in the scan node keeps the current value, but size, duration,
        /// resolution and both times are always overwritten.
        /// </summary>
        public void LoadItem(MediaScanResponse.MediaNode node)
        {
            AQ.Id = node.id;

            if (!string.IsNullOrEmpty(node.name))
            {
                AQ.Name = node.name;
            }

            if (!string.IsNullOrEmpty(node.path))
            {
                AQ.FilePath = node.path;
                AQ.FileName = Path.GetFileName(node.path);
                AQ.Extension = Path.GetExtension(node.path).TrimStart('.');
            }

            AQ.FileSize = node.size;
            // The node gives milliseconds and the item stores seconds: 90500 becomes 90.5.
            AQ.Duration = (double)node.duration / 1000;
            AQ.Resolution = IN.Z(node.resolution);
            AQ.AddTime = IN.AB(node.addtime);
            AQ.LastModified = IN.AB(node.lastmodified);

            if (m_Device.Category == QJH.Application)
            {
                AQ.Category = MediaCategoryType.Application;
            }
        }

        /// <summary>
        /// Replaces the whole data record, so fields set only locally are lost before YQ is called.
        /// </summary>
        public void LoadItem(VideoNode node)
        {
            AQ = new MediaData(node);

            m_Flags &= ~DJH.HasFolderName;

            YQ();
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        public void ResetState()
        {
            m_Flags &= ~DJH.HasFolderName;
        }

        #region 提交多媒体项的更改
        /// <summary>
        /// 提交多媒体项的更改
        /// </summary>
        /// <param name="callback">请求的回调函数</param>
        /// <param name="userState">与此请求关联的可选回调参数</param>
        /// <returns>同步/异步编程模式状态信息</returns>
        public MMK LB(DKK callback, object userState)
        {
            WJ task = CreateSyncTask(callback, userState);
            if (task != null)
            {
                // LB returns the task it started, or null when CreateSyncTask found nothing to
                // send.
                task.FB(m_Device.GZ.GZ);
            }
            return task;
        }

        /// <summary>
        /// 创建提交更改的任务
        /// </summary>
        /// <param name="callback">请求的回调函数</param>
        /// <param name="userState">与此请求关联的可选回调参数</param>
        /// <returns>任务，无需请求时为null</returns>
        public WJ CreateSyncTask(DKK callback, object userState)
        {
            // Only the Deleted and Modified states can produce a task. Every other state, and
            // every branch that breaks out of the switch, returns null.
            YVD state = this.BU;
            switch (state)
            {
                case YVD.Deleted:
                    // Deleting an item with id 0 sends nothing. YQ is called here and the callback
                    // is told synchronously that the delete finished with code 0.
                    if (WC == 0)
                    {
                        YQ();
                        if (callback != null)
                        {
                            callback(this, new EKK(userState, this, AKK.Finished, 0,
                                string.Empty, FKK.Delete));
                        }
                    }
                    else
                    {
                        return CreateQueryTask(MediaAction.remove,
                            OnDeleteCompleted, callback, userState);
                    }
                    break;

                case YVD.Modified:
                    // A modified item with id 0 gets no update request.
                    if (WC != 0)
                    {
                        return CreateQueryTask(MediaAction.update,
                            OnUpdateCompleted, callback, userState);
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Only an error whose text starts with "(1) " (any case) and ends exactly with the
        /// remove-files warning is turned into success, with YQ called. Every other error is left
        /// unchanged.
        /// </summary>
        private void OnDeleteCompleted(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.error)
            {
                string errorText = e.ErrorText;
                if (!string.IsNullOrEmpty(errorText))
                {
                    if (errorText.StartsWith("(1) ", StringComparison.InvariantCultureIgnoreCase)
                        && errorText.EndsWith("(warn:Unable to remove files or directories)"))
                    {
                        e.State = IQResponseType.response;
                        YQ();
                    }
                }
            }
        }

        private WJ CreateQueryTask(MediaAction action,
            IQResponseEventHandler handler, DKK callback, object userState)
        {
            // ToVideoNode uses BU to decide what is sent: a remove carries only the id, and an
            // update carries the id and Name.
            VideoNode node = AQ.ToVideoNode(BU);
            IQPacket command = new IQPacket(IQPacketType.set, new VideoQuery(action, node));

            return new DataItemQueryOperation(this, command, handler, callback, userState);
        }

        /// <summary>
        /// After a successful update, the new path joins IN.sv of the old path with Name plus the
        /// old extension, so Name "Trip" with ".../a.mp4" gives "Trip.mp4". Path.ChangeExtension
        /// replaces any dot part of Name, so "a.b" becomes "a.mp4".
        /// </summary>
        private void OnUpdateCompleted(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
            {
                return;
            }

            string filePath = AQ.FilePath;

            string extension = Path.GetExtension(filePath);
            string movePath = IN.I(
                IN.sv(filePath), Path.ChangeExtension(AQ.Name, extension));

            // FilePath is replaced only when CR.I returns true. Otherwise the item keeps its old
            // path and YQ is not called.
            bool result = CR.I(movePath, AQ.FilePath);
            if (result)
            {
                base.RT();

                // 更新路径
                AQ.FilePath = movePath;

                base.TT();

                YQ();
            }
        }
        #endregion

        /// <summary>
        /// 写入媒体信息
        /// </summary>
        /// <param name="moveData"></param>
        /// <param name="callback"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public MMK WB(ZYJ moveData, BKK callback, object userState)
        {
            // HasFolderCount stays set until OnWriteCompleted clears it. FileSize is taken from
            // moveData, which must be a YXJ or the cast throws InvalidCastException.
            m_Flags |= DJH.HasFolderCount;

            AQ.FileSize = ((YXJ)moveData).MB;

            // Combined delegates run in order, so OnWriteCompleted updates the item before the
            // caller's callback sees it.
            BKK completedCallback = new BKK(OnWriteCompleted) + callback;
            MMK task = m_Device.GZ.GZ.MC.AB(NC, moveData, completedCallback, userState);
            return task;
        }

        private void OnWriteCompleted(object sender, CKK e)
        {
            // Both flags are cleared on every outcome, before any of the checks below.
            m_Flags &= ~DJH.HasFolderName;
            m_Flags &= ~DJH.HasFolderCount;

            VK syncItemResult = sender as VK;
            if (syncItemResult != null)
            {
                if (e.IB == AKK.Finished)
                {
                    // The item reloads from the returned mediascanner node and calls YQ only when
                    // the sender is a VK, the result is Finished and the item is not Detached.
                    if (BU != YVD.Detached)
                    {
                        if (syncItemResult.UF != null)
                        {
                            if (syncItemResult.UF.mediascanner != null)
                            {
                                this.LoadItem(syncItemResult.UF.mediascanner);
                            }
                        }
                        YQ();
                    }
                }
            }
        }

        /// <summary>
        /// 获取音频视频图片的封面或缩略图
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="size">缩略图大小</param>
        /// <param name="callback">请求文件同步的回调函数</param>
        /// <param name="userState">与此请求关联的可选回调参数</param>
        /// <returns>同步/异步编程模式状态信息</returns>
        public MMK YB(VYJ filePath, Size size, BKK callback, object userState)
        {
            // Passes the id, requested size, this item's path, the target file path and the media
            // kind to MC.EB.
            return m_Device.GZ.GZ.MC.EB(WC, size, NC, filePath, AD, callback, userState);
        }

        public MMK XB(ZYJ data, BKK callback, object userState)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 下载视频到指定路径
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="callback">请求视频同步的回调函数</param>
        /// <param name="userState">与此请求关联的可选回调参数</param>
        /// <returns>同步/异步编程模式状态信息</returns>
        public MMK EC(VYJ filePath, BKK callback, object userState)
        {
            return m_Device.GZ.GZ.MC.Z(NC, filePath, callback, userState);
        }

        /// <summary>
        /// 打开音频视频文件流
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="options">文件选项</param>
        /// <returns>文件流</returns>
        public Stream FC(PUK filePath, FileOptions options)
        {
            return m_Device.GZ.GZ.MC.DB(NC, filePath, options);
        }


        #region Property

        /// <summary>
        /// GetDevice
        /// </summary>
        public RJ GZ
        {
            get { return m_Device; }
        }

        /// <summary>
        /// GetId
        /// </summary>
        object DNH.WC
        {
            get { return AQ.Id; }
        }
        /// <summary>
        /// GetId
        /// </summary>
        public int WC
        {
            get { return AQ.Id; }
        }

        /// <summary>
        /// 获取是否为尚未同步到设备的新项
        /// </summary>
        public bool IsNew
        {
            // Only id 0 counts as new; any id taken from the device makes this false.
            get { return AQ.Id == 0; }
        }

        /// <summary>
        /// 获取或设置名称
        /// </summary>
        public string GC
        {
            get { return AQ.Name; }
            set { AQ.Name = value; }
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        public string JC
        {
            get { return AQ.FileName; }
        }

        /// <summary>
        /// 获取文件扩展名
        /// </summary>
        public string LC
        {
            get { return AQ.Extension; }
        }

        /// <summary>
        /// 获取或设置路径
        /// </summary>
        public string NC
        {
            get { return AQ.FilePath; }
            set { AQ.FilePath = value; }
        }

        public long SC
        {
            get { return AQ.FileSize; }
        }

        public DateTime PC
        {
            get { return AQ.AddTime; }
        }

        public DateTime BD
        {
            get { return AQ.LastModified; }
        }

        public double RK
        {
            get { return AQ.Duration; }
        }

        public Size SK
        {
            get { return AQ.Resolution; }
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        public CJH CD
        {
            get { return AQ.FileType; }
        }

        public MediaType AD
        {
            get { return AQ.MediaKind; }
        }

        public DJH XC
        {
            get { return m_Flags; }
        }

        public MediaCategoryType TK
        {
            get { return AQ.Category; }
            set { AQ.Category = value; }
        }

        public string DD
        {
            get { return AQ.MimeType; }
        }

        #region 专辑信息
        /// <summary>
        /// The four album properties return an empty string or 0, and their setters discard the
        /// value.
        /// </summary>
        public string UK
        {
            get { return string.Empty; }
            set { }
        }

        public string VK
        {
            get { return string.Empty; }
            set { }
        }

        public string WK
        {
            get { return string.Empty; }
            set { }
        }

        public int XK
        {
            get { return 0; }
            set { }
        }
        #endregion
        #endregion

        /// <summary>  
        /// 媒体项数据  
        /// </summary>  
        public class MediaData : WVD
        {
            #region Field

            /// <summary>
            /// 标识符
            /// </summary>
            public int Id;

            public string Name;

            public string FileName;

            public string Extension;

            public string FilePath;
            /// <summary>
            /// 文件大小
            /// </summary>
            public long FileSize;

            /// <summary>
            /// 文件增加时间
            /// </summary>
            public DateTime AddTime;

            /// <summary>
            /// 文件更改时间
            /// </summary>
            public DateTime LastModified;

            /// <summary>
            /// 时长
            /// </summary>
            public double Duration;

            /// <summary>
            /// 分辨率
            /// </summary>
            public Size Resolution;

            /// <summary>
            /// 文件类型
            /// </summary>
            public CJH FileType;

            /// <summary>
            /// MIME类型
            /// </summary>
            public string MimeType;

            /// <summary>
            /// 媒体类型
            /// </summary>
            public MediaType MediaKind = MediaType.Audio;

            /// <summary>
            /// 媒体分类
            /// </summary>
            public MediaCategoryType Category = MediaCategoryType.Other;

            #endregion

            #region Constructor
            public MediaData()
            {
            }

            /// <summary>
            /// Any exception while copying is caught and logged through OUK.I. Fields copied before
            /// the failure keep their values and the rest keep their defaults.
            /// </summary>
            public MediaData(VideoNode node)
            {
                try
                {
                    Id = node.id;
                    Name = node.name;
                    FilePath = node.path;
                    FileName = Path.GetFileName(node.path);
                    Extension = Path.GetExtension(node.path).TrimStart('.');

                    FileSize = node.size;
                    if (node.folder != null)
                    {
                        // Folder id 3 gives Application. Together with the check further down, any
                        // other id or a null folder gives Other.
                        if (node.folder.id == 3)
                        {
                            Category = MediaCategoryType.Application;
                        }
                    }
                    Duration = (double)node.duration / 1000;
                    Resolution = IN.Z(node.resolution);
                    // Every record built from a VideoNode gets FileType CJH.Triad, whatever the
                    // node holds.
                    FileType = CJH.Triad;
                    AddTime = IN.AB(node.addtime);
                    LastModified = IN.AB(node.lastmodified);
                    MimeType = node.mimetype;
                    if (node.folder == null || node.folder.id != 3)
                    {
                        Category = MediaCategoryType.Other;
                    }
                }
                catch (Exception e)
                {
                    OUK.I(UN.I(5571), e);
                }
            }

            #endregion

            #region 转换

            /// <summary>
            /// 从媒体项数据转换为VideoNode
            /// </summary>
            /// <param name="state">状态</param>
            /// <returns>视频节点</returns>
            public VideoNode ToVideoNode(YVD state)
            {
                // Added sends full metadata and Modified sends only the name. Any other state,
                // such as Deleted, sends only the id.
                VideoNode node = new VideoNode();

                // 共同项
                node.id = Id;
                switch (state)
                {
                    case YVD.Added:
                        node.path = FilePath;
                        node.size = FileSize;
                        // Seconds go back to milliseconds and the cast truncates, so 90.5 becomes
                        // 90500 and 1.2345 becomes 1234.
                        node.duration = (long)(Duration * 1000);
                        node.resolution = IN.I(Resolution);
                        node.addtime = IN.I(AddTime);
                        node.lastmodified = IN.I(LastModified);
                        node.name = Name;
                        break;

                    case YVD.Modified:
                        node.name = Name;
                        break;
                }

                return node;
            }
            #endregion
        }
    }
}
