/*
 * Holds the attachments of one SMS message as a list with sync capabilities. Add builds each
 * Attachment bound to the owning SmsItem and appends it, and Load starts a
 * LoadSMSAttachmentListTask for this list and hands the running task back. The explicit
 * IAttachmentList and IMobileReadSync members all forward to the DataItemList base, so interface
 * callers and concrete callers act on the same storage.
 */
namespace ZALRELIN.Device.iTunesBackup
{
    using System.Collections;
    using System.Collections.Generic;
    using DeviceCore;
    using Utilities;
    using ZALRELIN.Device.Base;

    /// <summary>
    /// List storage comes from the DataItemList base; this class adds the owning message, the sync
    /// flags and the interface forwarding.
    /// </summary>
    internal class AttachmentList : DataItemList<Attachment, IAttachment>, IAttachmentList, ICollection,
        IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        /// <summary>
        /// Owning message, set once in the constructor and passed to every Attachment that Add
        /// creates.
        /// </summary>
        private SmsItem smsItem;

        private SyncState syncState;

        /// <summary>
        /// Initializes a new instance of the AttachmentList class.
        /// </summary>
        /// <param name="smsItem"></param>
        public AttachmentList(SmsItem smsItem)
        {
            this.smsItem = smsItem;
        }

        /// <summary>
        /// Forwards to the concrete Add, so both paths build and append the attachment the same
        /// way.
        /// </summary>
        IAttachment IAttachmentList.Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            return this.Add(title, fileName, mimeType, mediaType);
        }

        public Attachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            // The attachment is bound to the owning message and appended before it is returned, so
            // the caller gets an item already in the list.
            Attachment attachment = new Attachment(this.smsItem, title, fileName, mimeType, mediaType);
            this.Add(attachment);
            return attachment;
        }

        /// <summary>
        /// IMobileSyncItem:载入同步方法
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The task is started here, so callers receive a running task; the false flag is
            // passed to it unchanged.
            LoadSMSAttachmentListTask task = new LoadSMSAttachmentListTask(this, false, callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// IMobileSyncItem:保存同步方法
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // Forwards with no per-item callback.
            return this.Save(callback, null, userState);
        }

        /// <summary>
        /// 保存
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler completed,
            SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }

        public IAttachment Find(object id)
        {
            // Linear scan in list order; the first attachment whose Id matches is returned, and
            // null if none does or the list is empty.
            foreach (IAttachment attachment in this)
            {
                if (attachment.Id == id)
                {
                    return attachment;
                }
            }

            return null;
        }

        public SmsItem SmsItem
        {
            get
            {
                return this.smsItem;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                // Only read and list are advertised, which matches Load being the working path.
                return MobileSyncMethods.Read | MobileSyncMethods.List;
            }
        }

        /// <summary>
        /// IMobileSyncItem
        /// </summary>
        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }

            // Only code in this assembly can change the state; outside callers can only read it.
            internal set
            {
                this.syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                // Count is the only support flag reported.
                return MobileSyncSupports.Count;
            }
        }

        /// <summary>
        /// IAttachmentList:清除全部成员
        /// </summary>
        void IAttachmentList.Clear()
        {
            // These explicit members forward to the base list, so removal and clearing through the
            // interface change the same storage.
            base.Clear();
        }

        /// <summary>
        /// IAttachmentList:删除指定成员
        /// </summary>
        /// <returns>是否成功</returns>
        bool IAttachmentList.Remove(IAttachment value)
        {
            return base.Remove(value);
        }

        /// <summary>
        /// IAttachmentList:在指定索引处删除成员
        /// </summary>
        void IAttachmentList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// IAttachmentList:获取某索引处的附件
        /// </summary>
        IAttachment IAttachmentList.this[int index]
        {
            get
            {
                // Returns the concrete Attachment at that index, typed as IAttachment.
                return this[index];
            }
        }

        int IMobileReadSync.SyncVersion
        {
            get
            {
                // Exposes the base list's sync version through the read-sync interface.
                return base.SyncVersion;
            }
        }
    }
}
