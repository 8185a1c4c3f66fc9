/*
 * Manages the video library of a device, loading folders and their items from the "Videos.plist"
 * file and saving them back through the device's RC file manager. XO starts a sync through the
 * ReadWriteSync base unless the status already reads Synced, and adds BX to the caller's
 * completion handler. The base calls XQ to load, IR to save and EX to clear. The status StatItem
 * is what WO exposes.
 */
namespace A
{
    using System;
    
    
    /// <summary>视频库</summary>
    internal partial class VideoStore : ReadWriteSync, ADI, NBI, OEI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IFormatSupport
    {
        
        /// <summary>
        /// GC returns this same array instance on every call, so a caller that changes an element
        /// changes it for all callers.
        /// </summary>
        private static System.String[] builtInAlbums = new System.String[6] {
                "Camera",
                "DCIM",
                "Download",
                "iTunes",
                "PhotoData",
                "VRC"};
        
        private const System.String VideoListFile = 
                "Videos.list";

        private XZ device;
        
        private VideoFolderEntryList folders;
        
        private StatItem status = new StatItem();

        /// <summary>构造</summary>
        /// <param name="I">管理设备视频</param>
        public VideoStore(XZ I)
        {
            device = I;
            folders = new VideoFolderEntryList(this);
        }

        /// <summary>同步视频库</summary>
        /// <param name="I">同步完成回调</param>
        /// <param name="Z">用户状态</param>
        public IDeviceTask XO(ZALRELIN.Device.SyncCompletedHandler I, System.Object Z)
        {
            // Already synced: BX is invoked at once with AlreadyCompleted, and a TTK built with
            // true is returned, so no file is read.
            if ((SyncState == ZGK.Synced))
            {
                BX(this, new ZALRELIN.Device.SyncCompletedEventArgs(null, IHK.AlreadyCompleted, 0, String.Empty));
                return new TTK(true, I, Z);
            }
            // The status is marked Syncing before the base sync starts. Delegate.Combine places BX
            // after the caller's handler, so the caller's handler runs first, and the combined
            // delegate is passed through XHB.I.
            status.I = ZGK.Syncing;
            /* 不能写入，而是重新载入状态 */
            return base.Z(XHB.I(System.Delegate.Combine(I, new ZALRELIN.Device.SyncCompletedHandler(BX))), Z);
        }

        protected override System.Boolean IR(ITK I, System.Object Z)
        {
            WFB data = new WFB();
            // Folder records are collected first. Then each folder's item list has its changes
            // accepted, and its records are placed in that folder's Items field.
            data.Folders = folders.GetRecords<XFB>();
            foreach (System.Object item in ((System.Collections.IEnumerable)(this.MW))) {
                VideoFolderEntry folder = JMB.I(item);
                /* 保存媒体项的更改到媒体项列表数据文件中 */
                XFB folderData = folder.BT;
                folder.HBB.AcceptChanges();
                folderData.Items = folder.HBB.GetRecords<YFB>();
            }
            /* 保存视频文件夹数据文件 */
            Boolean saved = this.device.RC.NHB(("Videos" + (".plist")), ((Object)(data)));
            // The folder list's changes are accepted only after a successful write; a failed write
            // leaves them pending.
            if (saved) {
                /* 保存成功就清除更改状态 */
                this.folders.AcceptChanges();
            }
            return saved;
        }

        protected override System.Boolean XQ(ITK I, System.Object Z)
        {
            // The list is cleared with ListClear before reading, so when the read returns null the
            // library is left empty while the method still returns true.
            folders.ListClear();
            WFB data = device.RC.NHB<WFB>(("Videos" + (".plist")));
            if ((data != null))
            {
                XFB[] folderList = data.Folders;
                for (System.Int32 folderIndex = 0; (folderIndex < folderList.Length); folderIndex++)
                {
                    XFB folderData = folderList[folderIndex];
                    VideoFolderEntry folder = new VideoFolderEntry(this, folderData);
                    // Each folder, and then each of its items, is added with ListAdd and has AU
                    // called right after.
                    folders.ListAdd(folder);
                    folder.AU();
                    YFB[] items = folderData.Items;
                    for (System.Int32 itemIndex = 0; (itemIndex < items.Length); itemIndex++)
                    {
                        YFB itemData = items[itemIndex];
                        VideoEntry item = new VideoEntry(folder, itemData);
                        folder.HBB.ListAdd(item);
                        item.AU();
                    }
                }
            }
            return true;
        }

        protected override System.Boolean EX(ITK I, System.Object Z)
        {
            // Clear hook: empties the folder list and reports success without touching the file.
            folders.ListClear();
            return true;
        }
        
        /// <summary>连接到设备的实例</summary>
        public XZ PS
        {
            get
            {
                return device;
            }
        }
        
        public EDI MW
        {
            get
            {
                return folders;
            }
        }
        
        /// <summary>视频库中所有的视频数量</summary>
        public System.Int32 NM
        {
            get
            {
                // Gives the same total as VideoFolderEntryList.NM, computed here over the same
                // folder list.
                System.Int32 count = 0;
                foreach (CDI folder in ((System.Collections.Generic.IEnumerable<CDI>)(folders)))
                {
                    count = (count + ((System.Collections.ICollection)(folder.HBB)).Count);
                }
                return count;
            }
        }
        
        /// <summary>相簿改组</summary>
        public IFavoriteAlbumCollection TN
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>内建相册名称</summary>
        public System.String[] GC
        {
            get
            {
                return VideoStore.builtInAlbums;
            }
        }
        
        /// <summary>屏幕截图尺寸</summary>
        public IEncodeParameters HC
        {
            get
            {
                // Built from RQI.AB with the device's screen size, the Video media type and
                // TUD.All, computed anew on each read.
                return RQI.AB(device.SC.ScreenSize, ZALRELIN.Device.MediaType.Video, TUD.All);
            }
        }
        
        public WXH IC
        {
            get
            {
                return WXH.Default;
            }
        }
        
        /// <summary>读取能力</summary>
        public System.Boolean NHB
        {
            get
            {
                return true;
            }
        }

        public SEI WO
        {
            get
            {
                return status;
            }
        }

        IDeviceTask NBI.XB(
                    ZALRELIN.Device.SyncCompletedHandler I, 
                    System.Object Z)
        {
            // This member and the two below forward to the ReadWriteSync base members of the same
            // names.
            return base.XB(I, Z);
        }

        IDeviceTask NBI.YB(
                    OBI I, 
                    ZALRELIN.Device.SyncCompletedHandler Z, 
                    System.Object AB)
        {
            return base.YB(I, Z, AB);
        }

        IDeviceTask NBI.ZB(
                    OBI I, 
                    ZALRELIN.Device.SyncCompletedHandler Z, 
                    System.Object AB)
        {
            return base.ZB(I, Z, AB);
        }
    }
}
