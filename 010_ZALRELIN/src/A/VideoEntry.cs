/*
 * A video item inside a VideoFolderEntry, backed by a YFB record. It is built either from a loaded
 * record or from an id, path and category, and in the second case its media type is set to Video.
 * ND updates the inherited properties first and then copies the resolution from the source, and QM
 * reads and writes the resolution in the record. ZQ reaches the device's file manager through the
 * folder and its store, and the explicit interface members forward to the inherited PlayableMedia
 * members.
 */
namespace A
{
    using System;
    
    
    internal class VideoEntry : PlayableMedia<YFB> , BDI, IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable, IPictureDimensions
    {
        
        /// <summary>
        /// Owning folder. VideoEntryList passes in its own folder, and file access goes through it.
        /// </summary>
        private VideoFolderEntry folder;
        
        public VideoEntry(VideoFolderEntry I, YFB Z)
        {
            folder = I;
            // Record path: the record is used as given, so the media type and id come from it.
            BT = Z;
        }
        
        public VideoEntry(VideoFolderEntry I, System.Int64 Z, System.String AB, ZALRELIN.Device.MediaCategoryType BB) : 
                base(AB, BB)
        {
            folder = I;
            BT.Id = Z;
            // New-item path: the media type is set to Video whatever the category argument is.
            PB = ZALRELIN.Device.MediaType.Video;
        }
        
        /// <summary>上层的实例</summary>
        public override FileManager ZQ
        {
            get
            {
                // Goes from the folder to its VideoStore, then to the store's device, then to RC;
                // each must be set for file access.
                return folder.IGB.PS.RC;
            }
        }
        
        /// <summary>从指定的对象中进行更新属性</summary>
        /// <param name="I">指定的对象</param>
        public override void ND(System.Object I)
        {
            // The base update runs first. LMB.I then converts the source, and only a non-null
            // result copies its resolution, so a source of another kind keeps the current
            // resolution.
            base.ND(I);
            BDI source = LMB.I(I);
            if ((source != null)) {
                BT.Resolution = ((IPictureDimensions)(source)).QM;
            }
        }

        /// <summary>媒体分辨率</summary>
        public System.Drawing.Size QM
        {
            get
            {
                return BT.Resolution;
            }
            set
            {
                BT.Resolution = value;
            }
        }

        /// <summary>
        /// This member and the explicit members below only forward to the same-named inherited
        /// members, so interface callers and class callers see the same values.
        /// </summary>
        System.Double IPlayableMediaInfo.PM
        {
            get
            {
                return PM;
            }
        }

        ZALRELIN.Device.MediaCategoryType ICategorizedMedia.RM
        {
            get
            {
                return RM;
            }
        }

        System.String IMediaCache.KB
        {
            get
            {
                return KB;
            }
        }

        System.String IMediaCache.LB
        {
            get
            {
                return LB;
            }
        }

        System.String IMediaCache.MB
        {
            get
            {
                return MB;
            }
        }

        System.String IMediaCache.NB
        {
            get
            {
                return NB;
            }
        }

        PXH IMediaCache.JB
        {
            get
            {
                return JB;
            }
        }

        QXH IMediaCache.OB
        {
            get
            {
                return OB;
            }
        }

        System.IO.Stream IMediaCache.EB(
                    ZIL I, 
                    System.IO.FileOptions Z)
        {
            return EB(I, Z);
        }

        IDeviceTask IMediaCache.FB(
                    IDataTarget I, 
                    ZALRELIN.Device.SyncCompletedHandler Z, 
                    System.Object AB)
        {
            return FB(I, Z, AB);
        }

        IDeviceTask IMediaCache.GB(
                    IDataSource I, 
                    ZALRELIN.Device.SyncCompletedHandler Z, 
                    System.Object AB)
        {
            return GB(I, Z, AB);
        }

        ZALRELIN.Device.MediaType IMediaTypeAndSize.PB
        {
            get
            {
                return PB;
            }
        }

        System.Int64 IMediaTypeAndSize.QB
        {
            get
            {
                return QB;
            }
        }

        System.String IEditableTitle.Title
        {
            get
            {
                return MI;
            }
            set
            {
                MI = value;
            }
        }

        System.String IRecordTitle.Title
        {
            get
            {
                return MI;
            }
        }

        System.DateTime ITimestampedItem.RB
        {
            get
            {
                return RB;
            }
        }

        System.DateTime ITimestampedItem.SB
        {
            get
            {
                return SB;
            }
        }

        IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler I, System.Object Z)
        {
            return AB(I, Z);
        }

        IDeviceTask IThumbnailSource.HB(IDataTarget I, System.Drawing.Size Z, ZALRELIN.Device.SyncCompletedHandler AB, System.Object BB)
        {
            return HB(I, Z, AB, BB);
        }

        IDeviceTask IThumbnailSource.IB(IDataSource I, ZALRELIN.Device.SyncCompletedHandler Z, System.Object AB)
        {
            return IB(I, Z, AB);
        }

        System.String IMusicTags.SM
        {
            get
            {
                return SM;
            }
            set
            {
                SM = value;
            }
        }

        System.String IMusicTags.TM
        {
            get
            {
                return TM;
            }
            set
            {
                TM = value;
            }
        }

        System.String IMusicTags.UM
        {
            get
            {
                return UM;
            }
            set
            {
                UM = value;
            }
        }

        System.Int32 IMusicTags.WM
        {
            get
            {
                return WM;
            }
            set
            {
                WM = value;
            }
        }

        System.Object IObjectIdentifiable.TB
        {
            get
            {
                return TB;
            }
        }
    }
}
