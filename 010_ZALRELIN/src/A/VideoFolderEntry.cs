/*
 * A media folder in a VideoStore, backed by an XFB record and owning a VideoEntryList of its
 * items. Each constructor works out the storage type once by matching the folder path LB against
 * the device's storage names through Util.I. AU accepts the folder's own changes and then its
 * items', and ZQ reaches file access through the store's device.
 */
namespace A
{
    using System;
    
    
    /// <summary>照片/视频文件夹</summary>
    internal class VideoFolderEntry : MediaFolder<XFB> , CDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        private VideoStore library;
        
        private VideoEntryList items;

        private PXH storageType;

        /// <summary>
        /// New-folder path: the base is built from path and category, then the id is set. LB must
        /// already be available from the base when Util.I runs.
        /// </summary>
        public VideoFolderEntry(VideoStore I, System.Int64 Z, System.String AB, EYH BB) : 
                base(AB, BB)
        {
            library = I;
            items = new VideoEntryList(this);
            BT.Id = Z;
            // Computed once here; a later change to LB does not update it.
            storageType = Util.I(I.PS.CC, LB);
        }
        
        public VideoFolderEntry(VideoStore I, XFB Z) : 
                base(Z)
        {
            library = I;
            items = new VideoEntryList(this);
            storageType = Util.I(I.PS.CC, LB);
        }
        
        public override void AU()
        {
            base.AU();
            // The items are accepted after the folder's own base changes.
            items.AcceptChanges();
        }
        
        public VideoStore IGB
        {
            get
            {
                return library;
            }
        }
        
        protected override FileManager ZQ
        {
            get
            {
                return library.PS.RC;
            }
        }
        
        DDI CDI.HBB
        {
            get
            {
                return items;
            }
        }
        
        public VideoEntryList HBB
        {
            get
            {
                return items;
            }
        }
        
        /// <summary>
        /// Returns the record id boxed as an object.
        /// </summary>
        public System.Object TB
        {
            get
            {
                return BT.Id;
            }
        }

        internal PXH JB
        {
            get
            {
                return storageType;
            }
        }
        
        public IDeviceTask HB(IDataTarget I, System.Drawing.Size Z, ZALRELIN.Device.SyncCompletedHandler AB, System.Object BB)
        {
            // Returns a new TTK built with false and the caller's handler and state; neither the
            // target nor the size is used.
            return new TTK(false, AB, BB);
        }

        /// <summary>文件夹</summary>
        System.String CYH.LB
        {
            get
            {
                return base.LB;
            }
        }

        EYH AYH.Category
        {
            get
            {
                return base.RM;
            }
        }

        QXH AYH.OB
        {
            get
            {
                return base.OB;
            }
        }

        BYH AYH.Kind
        {
            get
            {
                return base.VI;
            }
        }

        System.String IEditableTitle.Title
        {
            get
            {
                return base.MI;
            }
            set
            {
                base.MI = value;
            }
        }

        System.String IRecordTitle.Title
        {
            get
            {
                return base.MI;
            }
        }

        IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler I, System.Object Z)
        {
            return AB(I, Z);
        }
    }
}
