/*
 * Represents a message attachment as a device file whose DFB record holds id, title, MIME type,
 * media type and path. It is built either from an existing record, whose path is then stored
 * without a leading slash, or from a name, title, MIME type and media type. In the second case a
 * media type is inferred when none is given and a new path under the attachments folder is made.
 * File access goes through the file manager reached via the owning ThreadMessage, and the explicit
 * interface members forward to the inherited FileMedia members.
 */
namespace A
{
    using System;
    
    
    internal class MessageAttachment : FileMedia<DFB> , HEI, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IObjectIdentifiable
    {
        
        /// <summary>
        /// Owning message. ZQ reaches the device's file manager through it, so it must be set
        /// before any file access.
        /// </summary>
        private ThreadMessage message;
        
        /// <summary>构造</summary>
        public MessageAttachment(ThreadMessage I)
        {
            message = I;
        }
        
        /// <summary>构造</summary>
        public MessageAttachment(ThreadMessage I, DFB Z) : 
                this(I)
        {
            // Existing-record path: a path such as "/Library/SMS/a.jpg" is stored as
            // "Library/SMS/a.jpg". TrimStart removes every leading slash, and a null or empty path
            // is left as it is.
            BT = Z;
            if ((!(System.String.IsNullOrEmpty(BT.Path))))
            {
                DFB data = BT;
                System.String path = BT.Path;
                data.Path = path.TrimStart(new Char[1] {
                                    '/'});
            }
        }
        
        /// <summary>构造</summary>
        public MessageAttachment(ThreadMessage I, System.String Z, System.String AB, System.String BB, ZALRELIN.Device.MediaType CB) : 
                base(ZOK.AB(AB))
        {
            message = I;
            /* 标题 */
            BT.Title = Z;
            // Media type precedence: an explicit value other than None wins. Otherwise a non-empty
            // MIME type decides through GQK.Z, and only when the MIME type is empty is the name AB
            // passed to GQK.I.
            if ((CB == ZALRELIN.Device.MediaType.None))
            {
                if ((!(System.String.IsNullOrEmpty(BB))))
                {
                    /* 根据Mime类型确定媒体类型 */
                    CB = GQK.Z(BB);
                }
                else
                {
                    CB = GQK.I(AB);
                }
            }
            /* Mime类型 */
            BT.MimeType = BB;
            /* 媒体类型 */
            BT.MediaType = CB;
            // A new GUID in "D" form is passed to RPK.EB between the attachments folder and the
            // file name, so two attachments with the same file name get different paths. With an
            // empty AB the path is left unset.
            if ((!(System.String.IsNullOrEmpty(AB))))
            {
                DFB data = BT;
                System.String folder = attachmentsFolder;
                data.Path = RPK.EB(folder, System.Guid.NewGuid().ToString("D"), BT.FileName);
            }
        }
        
        /// <summary>
        /// This is a static initializer, so it is set before any constructor above reads it even
        /// though it is declared after them.
        /// </summary>
        private static readonly System.String attachmentsFolder = 
                "Root/Library/SMS/Attachments";
        
        /// <summary>获取设备文件的文件管理器</summary>
        public override FileManager ZQ
        {
            get
            {
                return message.NHB.IGB.PS.RC;
            }
        }
        
        /// <summary>数据库Id</summary>
        System.Object IObjectIdentifiable.TB
        {
            // Returns the Int64 id boxed. MessageAttachmentList.OD matches with Object.Equals, so
            // only a boxed Int64 key of the same value finds it; an Int32 key does not.
            get
            {
                return BT.Id;
            }
        }

        /// <summary>数据库Id</summary>
        public System.Int64 TB
        {
            // Plain read and write of the record id. MessageAttachmentList assigns it from its own
            // counter when it creates attachments.
            get
            {
                return BT.Id;
            }
            set
            {
                BT.Id = value;
            }
        }

        System.String IMediaCache.KB
        {
            get
            {
                return base.KB;
            }
        }

        System.String IMediaCache.LB
        {
            get
            {
                return base.LB;
            }
        }

        System.String IMediaCache.MB
        {
            get
            {
                return base.MB;
            }
        }

        System.String IMediaCache.NB
        {
            get
            {
                return base.NB;
            }
        }

        PXH IMediaCache.JB
        {
            get
            {
                return base.JB;
            }
        }

        QXH IMediaCache.OB
        {
            get
            {
                return base.OB;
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
                return base.PB;
            }
        }

        System.Int64 IMediaTypeAndSize.QB
        {
            get
            {
                return base.QB;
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

        System.DateTime ITimestampedItem.RB
        {
            get
            {
                return base.RB;
            }
        }

        System.DateTime ITimestampedItem.SB
        {
            get
            {
                return base.SB;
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
    }
}
