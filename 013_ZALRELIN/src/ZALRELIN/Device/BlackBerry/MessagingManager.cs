/*
 * Models a BlackBerry 10 device's text messages as a tree of in-memory objects: a manager, its
 * conversation threads, each thread's messages and each message's attachments. Constructors build
 * the tree downward from records: an SmsThread creates an SmsItem for each SmsRecord, and each
 * SmsItem creates an Attachment for each attachment record. Once a child list is filled, the
 * constructor marks it Synced. The thread list loads through an SmsLoadTask only when the device
 * allows loading, and the manager's message count depends on which list reports Synced.
 * Attachments hand file reads and thumbnails to FileMediaHelper using the path stored in their
 * record.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using ZALRELIN.Device;

namespace ZALRELIN.Device.BlackBerry
{
    /// <summary>
    /// Root of the tree, holding the device and two lists: the conversation threads and a flat list
    /// of messages; each list keeps a back reference to this manager.
    /// </summary>
    internal class SMSManager : ISmsManager
    {
        public SMSManager(BlackBerry10Device device)
        {
            this.device = device;

            // The thread list reaches the device through this manager when it loads, so the device
            // field is assigned before either list is created.
            threadList = new SmsThreadList(this);
            smsList = new SmsItemList(this);
        }

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType,
                                SyncCompletedHandler completed, out IAsyncTask task)
        {
            task = null;
            return null;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public BlackBerry10Device Device
        {
            get { return device; }
        }

        /// <summary>
        /// Uses the per-thread items when the thread list is Synced, summing each thread's
        /// Items.Count: threads holding 3 and 5 messages give 8. Otherwise it uses the flat list if
        /// that is Synced. A result of 0 can mean either no messages or neither list loaded yet.
        /// </summary>
        public int SMSCount
        {
            get
            {
                if (threadList.SyncState == SyncState.Synced)
                {
                    int count = 0;
                    foreach (SmsThread thread in threadList)
                    {
                        count += thread.Items.Count;
                    }
                    return count;
                }
                else if (smsList.SyncState == SyncState.Synced)
                {
                    return smsList.Count;
                }
                return 0;
            }
        }

        public ISmsThreadList Threads
        {
            get { return threadList; }
        }

        public ISmsItemList AllSms
        {
            get { return smsList; }
        }

        /// <summary>
        /// Two capability flags combined with bitwise OR: attachments can be both created and read.
        /// </summary>
        public SmsCapacitabilities Capacitabilities
        {
            get
            {
                return SmsCapacitabilities.SupportCreateAttachment | SmsCapacitabilities.SupportGetAttachment;
            }
        }

        public event SmsNotificationEventHandler SmsNotification;

        private BlackBerry10Device device;

        /// <summary>
        /// Internal, so other code in the assembly can reach the concrete list types instead of the
        /// interfaces that Threads and AllSms return.
        /// </summary>
        internal SmsThreadList threadList;
        internal SmsItemList smsList;
    }

    /// <summary>
    /// Stores SmsThread objects in the DataItemList base and exposes them as ISmsThread; the
    /// explicit interface members below only forward to that base.
    /// </summary>
    internal class SmsThreadList : DataItemList<SmsThread, ISmsThread>, ISmsThreadList
    {
        public SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }

        public ISmsThread Add(int id)
        {
            return null;
        }

        public ISmsThread Add(int id, string[] numbers, DateTime lastTime)
        {
            return null;
        }

        /// <summary>
        /// Linear scan that returns the first thread with a matching id, or null when none matches.
        /// </summary>
        public ISmsThread Find(int id)
        {
            foreach (ISmsThread thread in this)
            {
                if (thread.Id == id)
                {
                    return thread;
                }
            }
            return null;
        }

        public ISmsThread Find(string[] numbers)
        {
            foreach (ISmsThread thread in this)
            {
                // Numbers is an array, so the entries are compared: a separate array with equal
                // entries matches.
                if (StringUtils.StringArrayEquals(thread.Numbers, numbers))
                {
                    return thread;
                }
            }
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted,
                               object userState)
        {
            return null;
        }

        /// <summary>
        /// When the device allows loading, the owner and callback go to an SmsLoadTask, which is
        /// started and returned. Otherwise a new AsyncTask built without arguments is returned, and
        /// the completed handler is never passed to it.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            if (owner.Device.AllowLoadData)
            {
                SmsLoadTask task = new SmsLoadTask(owner, completed, userState);
                task.Start();
                return task;
            }
            return new AsyncTask();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public SMSManager Owner
        {
            get { return owner; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                // Both sync methods are offered, combined as flags.
                return MobileSyncMethods.Normal | MobileSyncMethods.FastSync;
            }
        }

        /// <summary>
        /// Only assembly code can set this. SMSCount switches to summing per-thread items once this
        /// reads Synced.
        /// </summary>
        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.ReadRequiredLoad ;
            }
        }

        /// <summary>
        /// Clear, Remove, RemoveAt and the indexer forward to the DataItemList base, so callers
        /// using ISmsThreadList work on the same storage as callers using the concrete type.
        /// </summary>
        void ISmsThreadList.Clear()
        {
            base.Clear();
        }

        bool ISmsThreadList.Remove(ISmsThread value)
        {
            return base.Remove(value);
        }

        void ISmsThreadList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ISmsThread ISmsThreadList.this[int index]
        {
            // The base indexer returns the stored element, which is cast to the interface type.
            get { return (ISmsThread)base[index]; }
        }

        /// <summary>
        /// Reports the base list's version counter through the IMobileReadSync interface.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }
        
        SMSManager owner;
        SyncState syncState;
    }

    /// <summary>
    /// Holds messages either for one thread or as the manager's flat list, depending on which
    /// constructor built it.
    /// </summary>
    internal class SmsItemList : DataItemList<SmsItem, ISmsItem>, ISmsItemList
    {
        public SmsItemList(SmsThread thread)
        {
            owner = thread;
            // Reads thread.Owner, so the thread must set its own owner before it creates this
            // list. The SmsThread constructor does this in that order.
            smsManager = thread.Owner;

            owner = thread;
        }

        /// <summary>
        /// Manager-level list: no owning thread, so the owner field stays null.
        /// </summary>
        public SmsItemList(SMSManager smsManager)
        {
            this.smsManager = smsManager;
        }

        public ISmsItem Add(SmsType SmsType, string numbers, string body)
        {
            return null;
        }

        /// <summary>
        /// Linear scan, first match by integer id, null if none.
        /// </summary>
        public ISmsItem Find(int id)
        {
            foreach (ISmsItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Normal | MobileSyncMethods.FastSync; }
        }

        /// <summary>
        /// Public setter, unlike the thread list's. SmsThread sets this to Synced after filling the
        /// list, and SMSCount reads it on the manager's flat list.
        /// </summary>
        public SyncState SyncState
        {
            get { return syncState; }
            set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ReadRequiredLoad; }
        }

        void ISmsItemList.Clear()
        {
            base.Clear();
        }

        bool ISmsItemList.Remove(ISmsItem value)
        {
            return base.Remove(value);
        }

        void ISmsItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ISmsItem ISmsItemList.this[int index]
        {
            // Resolves to the base indexer typed as SmsItem, which converts to ISmsItem.
            get { return this[index]; }
        }

        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        SMSManager smsManager;
        SmsThread owner;

        SyncState syncState;
    }

    /// <summary>
    /// Wraps an SmsRecord. Every property reads or writes that record directly, so changes show up
    /// in the record that was passed in.
    /// </summary>
    internal class SmsItem : DataItem<SmsRecord>, ISmsItem
    {
        /// <summary>
        /// Stamps Time with the local clock at construction, not a time supplied by the caller.
        /// </summary>
        public SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
        {
            this.thread = thread;
            Record.Number = toNumber;
            Record.Content = content;
            Record.SmsType = smsType;
            Record.Time = DateTime.Now;
        }

        /// <summary>
        /// The record's fields are used as given. Each attachment record becomes an Attachment with
        /// a back reference to this item.
        /// </summary>
        public SmsItem(SmsThread thread, SmsRecord record)
        {
            this.thread = thread;
            Record = record;
            attachments = new AttachmentList(this);
            foreach (BB10SmsAttachRecord ar in record.Attachments)
            {
                Attachment a = new Attachment(this, ar);
                attachments.Add(a);
            }
            // 附件以及加载完成，设置此列表的状态为已同步
            attachments.SyncState = SyncState.Synced;
        }

        #region 实现ISmsItem的方法

        #region IMobileItemSync 成员

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #endregion
        #region 实现ISmsItem的属性
        /// <summary>
        /// Id and ThreadId come straight from the record and have no setter, so they can't be
        /// changed through this object.
        /// </summary>
        public int Id
        {
            get { return Record.Id; }
        }

        public SmsThread Thread
        {
            get { return thread; }
        }

        public IAttachmentList Attachments
        {
            get { return attachments; }
        }

        public string Number
        {
            get { return Record.Number; }
            set { Record.Number = value; }
        }

        public string Subject
        {
            get { return Record.Subject; }
            set { Record.Subject = value; }
        }

        public string Body
        {
            get { return Record.Content; }
            set { Record.Content = value; }
        }

        public SmsType SmsType
        {
            get { return Record.SmsType; }
            set { Record.SmsType = value; }
        }

        public DateTime Time
        {
            get { return Record.Time; }
            set { Record.Time = value; }
        }

        public SmsSendState SendState
        {
            get { return Record.SendState; }
            set { Record.SendState = value; }
        }

        public string ContactId
        {
            get { return Record.ContactId; }
            set { Record.ContactId = value; }
        }

        public int ThreadId
        {
            get { return Record.ThreadId; }
        }

        public bool Locked
        {
            get { return Record.Locked; }
            set { Record.Locked = value; }
        }

        public bool Read
        {
            get { return Record.Read; }
            set { Record.Read = value; }
        }
        #endregion

        SmsThread thread;
        AttachmentList attachments;
    }

    /// <summary>
    /// Wraps an attachment record. One constructor builds a new attachment with a generated id; the
    /// other adopts an existing record unchanged.
    /// </summary>
    internal class Attachment : DataItem<BB10SmsAttachRecord>, IAttachment
    {
        public Attachment(SmsItem smsItem, string title, string fileName, string mimeType, MediaType mediaType)
        {
            this.smsItem = smsItem;

            // The id is derived from the message id plus the current attachment count. For
            // example, message 15 with 2 attachments gives 15 + 2 + 200 = 217. It reads
            // smsItem.Attachments, so that list must already exist. Ids from different messages
            // can collide, such as message 16 with 1 attachment also giving 217. If the id is
            // already held by an attachment of this message, the next free one is used.
            int id = smsItem.Id + smsItem.Attachments.Count + 200;
            // Id is typed object, so it holds a boxed int. object.Equals compares the boxed
            // values, whereas == on object would compare references and never match a new box.
            while (smsItem.Attachments.Any(a => object.Equals(a.Id, id)))
            {
                id++;
            }
            Record.Id = id;

            Record.Title = title;
            Record.FileName = fileName;
            Record.MimeType = mimeType;
            Record.MediaType = mediaType;
        }

        public Attachment(SmsItem smsItem, BB10SmsAttachRecord record)
        {
            this.smsItem = smsItem;
            Record = record;
        }

        #region 实现IAttachment的方法

        #region IFileMedia 成员

        /// <summary>
        /// Returns null unless the media type is Picture and a file exists at the record's path.
        /// Otherwise FileMediaHelper produces the thumbnail at the requested resolution.
        /// </summary>
        public Image GetThumbnailImage(Size resolution)
        {
            Image img = null;

            if (img == null && this.MediaType == MediaType.Picture && File.Exists(this.Path))
            {
                FileMediaHelper helper = new FileMediaHelper(Record.Path);

                img = helper.GetThumbnailImage(resolution);
            }

            return img;
        }

        /// <summary>
        /// Returns null instead of throwing when no file exists at the path. The stream comes from
        /// FileMediaHelper with the given access mode and options.
        /// </summary>
        public Stream Open(FileStreamAccess mode, System.IO.FileOptions options)
        {
            if (File.Exists(this.Path))
            {
                FileMediaHelper helper = new FileMediaHelper(this.Path);
                return helper.Open(mode, options);
            }
            return null;
        }

        #endregion

        #region IFileData 成员
        /// <summary>
        /// Unlike Open and GetThumbnail, this hands the path to FileMediaHelper without checking
        /// first that the file exists.
        /// </summary>
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            FileMediaHelper helper = new FileMediaHelper(this.Path);
            return helper.Get(storage, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IThumbFile 成员

        /// <summary>
        /// Checks this.Path but builds the helper from Record.Path. Both are the same value, since
        /// Path returns Record.Path. Returns null when the file is absent.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            if (File.Exists(this.Path))
            {
                FileMediaHelper helper = new FileMediaHelper(Record.Path);
                return helper.GetThumbnail(storage, resolution, completed, userState);
            }

            return null;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMobileItemSync 成员

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }
        #endregion

        #endregion
        #region 实现IAttachment的属性
        public SmsItem SmsItem
        {
            get { return smsItem; }
        }
        #region IFileMedia 成员

        public string FileName
        {
            get { return Record.FileName; }

        } 

        public string Path
        {
            get { return Record.Path; }
        }

        public string Extension
        {
            get { return Record.Extension; }
        }

        public string MimeType
        {
            get { return Record.MimeType; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.StoreMedium; }
        }

        /// <summary>
        /// Always reports no attributes, whatever the record holds.
        /// </summary>
        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        #region 实现IMobileMedia的属性

        public string Title
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }

        public MediaType MediaType
        {
            get { return Record.MediaType;}
        }
	      
        public long Size
        {
            get { return Record.Size; }
        }

        public DateTime AddedTime
        {
            get { return Record.AddedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.ModifiedTime; }
        }  
        #endregion
        #endregion
        #region 实现IIdDataItem的属性

        /// <summary>
        /// Returns the record's id boxed as object. Comparisons must therefore use Equals, as both
        /// the constructor and AttachmentList.Find do.
        /// </summary>
        public object Id
        {
            get { return Record.Id; }
        }

        #endregion
        #endregion
        SmsItem smsItem;
    }

    /// <summary>
    /// Attachments belonging to one SmsItem. New entries get their id from that item's current
    /// attachment list.
    /// </summary>
    internal class AttachmentList : DataItemList<Attachment, IAttachment>, IAttachmentList
    {
        public AttachmentList(SmsItem smsItem)
        {
            this.smsItem = smsItem;
        }

        IAttachment IAttachmentList.Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            return Add(title, fileName, mimeType, mediaType);
        }

        /// <summary>
        /// The Attachment constructor reads smsItem.Attachments before the new attachment is added.
        /// The item must already hold this list, and the count used for the id excludes the new
        /// entry. For message 15 with no attachments, the first one added gets id 215.
        /// </summary>
        public Attachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            Attachment attach = new Attachment(smsItem, title, fileName, mimeType, mediaType);
            Add(attach);
            return attach;
        }

        #region 实现IMobileListSync的方法
        /// <summary>
        /// Only starts an AsyncTask with the callback. The entries themselves are filled in by the
        /// SmsItem constructor from the record.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Same as the three-argument overload with no per-item callback.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }

        #endregion
        #region 实现IMobileListSync的属性

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Normal | MobileSyncMethods.FastSync; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ReadRequiredLoad; }
        }

        #endregion

        #region 实现IAttachmentList的方法
        /// <summary>
        /// Static Equals compares the values and allows a null id. Find(217) matches an attachment
        /// whose boxed Id is the int 217, but Find(217L) does not, because an int and a long are
        /// never equal through Equals.
        /// </summary>
        public IAttachment Find(object id)
        {
            foreach (IAttachment attach in this)
            {
                if (Equals(attach.Id, id))
                {
                    return attach;
                }
            }
            return null;
        }

        void IAttachmentList.Clear()
        {
            base.Clear();
        }

        bool IAttachmentList.Remove(IAttachment value)
        {
            return base.Remove(value);
        }

        void IAttachmentList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAttachment IAttachmentList.this[int index]
        {
            get { return this[index]; }
        }

        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }
        #endregion

        #region 实现IAttachmentList的属性
        
        public SmsItem SmsItem
        {
            get { return smsItem; }
        }

        #endregion
        SmsItem smsItem;
        SyncState syncState;
    }

    /// <summary>
    /// Wraps a ThreadRecord. Its constructor builds the whole message list from the record's items,
    /// so the thread is fully populated as soon as it exists.
    /// </summary>
    internal class SmsThread : DataItem<ThreadRecord>, ISmsThread
    {
        public SmsThread(SMSManager owner, ThreadRecord record)
        {
            this.owner = owner;
            Record = record;
            // owner is assigned before this line because the SmsItemList constructor reads
            // thread.Owner.
            items = new SmsItemList(this);
            foreach (SmsRecord sr in record.Items)
            {
                SmsItem item = new SmsItem(this, sr);
                items.Add(item);
            }
            // 短信记录加载完成，设置此列表的状态为已同步
            items.SyncState = SyncState.Synced;
        }

        #region 实现ISmsThread的方法

        #region IMobileItemSync 成员

        /// <summary>
        /// Starts an AsyncTask with the callback and does nothing else, because the messages were
        /// already built from the record.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion
        #endregion
        #region 实现ISmsThread的方法
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region 实现ISmsThread的属性
        #region IIntIdKeyDataItem.Id 成员

        public int Id
        {
            get { return Record.Id; }
        }

        #endregion

        public SMSManager Owner
        {
            get { return owner; }
        }
	      
        /// <summary>
        /// Taken from the record, not from Items.Count, so it can differ from the number of SmsItem
        /// objects. SMSCount sums Items.Count, not this value.
        /// </summary>
        public int MessageCount
        {
            get { return Record.MessageCount; }
        }
	      
        public int UnReadCount
        {
            get { return Record.UnReadCount; }
        }
        
        /// <summary>
        /// Derived only from the record's UnReadCount: 0 gives true. The messages' individual Read
        /// flags are not checked.
        /// </summary>
        public bool AllRead
        {
            get { return UnReadCount == 0; }
        }
	      
        public string Snippet
        {
            get { return Record.Snippet; }
        }
	      
        public DateTime Time
        {
            get { return Record.Time; }
        }
        
        /// <summary>
        /// Returns the record's own array. SmsThreadList.Find(string[]) compares against it entry
        /// by entry.
        /// </summary>
        public string[] Numbers
        {
            get { return Record.Numbers; }
        }

        public string DisplayName
        {
            get { return Record.DisplayName; }
        }

        /// <summary>
        /// Exposed under a different name from the record field it returns, NameArray.
        /// </summary>
        public SmsContactName[] Names
        {
            get { return Record.NameArray; }
        }
	    
        public ISmsItemList Items
        {
            get { return this.items; }
        }
        #endregion
        SMSManager owner;

        SmsItemList items;
    }
}
