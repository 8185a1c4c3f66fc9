/*
 * Presents the SMS threads, messages and attachments stored in a device backup through the device
 * SMS interfaces. SMSManager owns one SmsThreadList. Its OnLoad runs a LoadThreasTask that opens
 * the backup's SMS database and wraps every returned thread in an SmsThread. It fills that
 * thread's SmsItemList with SmsItem wrappers before adding the thread, and SmsItem wraps its
 * attachment records in Attachment objects, which open their content from the same database on
 * demand and cache the stream. Save calls hand back a DummyAsyncTask built with false and do not
 * write anything. StorageSpaceInfos supplies three fixed storage descriptors whose figures stay
 * zero unless StorageSpaceInfo.Load is called.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;
using ZALRELIN.Device.iTunesBackupDevice.Utility;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class SMSManager : ISmsManager, IMobileClearAll
    {
        private iTunesBackupDevice device;
		private const SmsCapacitabilities capacitities = SmsCapacitabilities.All;
        /// <summary>
        /// The single thread list of this manager; it reaches the device back through this
        /// manager's Device property while loading.
        /// </summary>
        private SmsThreadList threads;

        public SMSManager(iTunesBackupDevice device)
        {
            this.device = device;
            // Passing this manager as owner is what lets LoadThreasTask and the thread
            // constructors reach Device, its backup paths and its ContactManager.
            threads = new SmsThreadList(this);
        }

		public iTunesBackupDevice Device
		{
			get { return device; }	
		}
		#region ISmsManager interface

		public ISmsThreadList Threads
        {
        	get { return threads; }
        }

		public ISmsItemList AllSms
		{
			get
			{
				return null;
			}
		}

		public SmsCapacitabilities Capacitabilities
		{
			get { return capacitities; }
		}
				
		public ISmsItem SendSms(string toNumber, string content, SmsType smsType,
			SyncCompletedHandler completed, out IAsyncTask task)
		{
			task = null;
			return null;
		}

		/// <summary>
		/// Sums Items.Count over the threads currently in the list, so threads holding 3 and 5
		/// messages give 8. The result is 0 before the list is loaded or after ClearAll empties it.
		/// </summary>
		public int SMSCount
		{
			get
			{
				int count = 0;
				foreach (SmsThread thread in threads)
				{
					count += thread.Items.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Both accessors discard the handler, so subscribing stores nothing and no handler is ever
		/// called from here.
		/// </summary>
		public event SmsNotificationEventHandler SmsNotification
		{
			add	{ }
			remove { }
		}

		#endregion

		#region IMobileClearAll Members

		/// <summary>
		/// Only the in-memory thread list is emptied, through ListClear; the backup database is not
		/// opened. The returned DummyAsyncTask is built with true and is handed back at once.
		/// </summary>
		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
		{
			threads.ListClear();
			return new DummyAsyncTask(true, callback, userState);
		}

		#endregion
	}

	class SmsThreadList : ReadSyncDataItemList<SmsThread, ISmsThread>, ISmsThreadList
	{
		private const string SMSListName = "Messages.list";

		/// <summary>
		/// A backup's messages are read only, so nothing is saved.
		/// </summary>
		public IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}
		private SMSManager owner;
		/// <summary>
		/// Counter behind the Add overloads. Starting from 0, the first thread added gets Id 1 and
		/// the next gets 2, whatever id the caller passed in.
		/// </summary>
		private int maxId;
		/// <summary>
		/// The load currently running, or null between loads; a second OnLoad made while the state
		/// is Loading waits on this task instead of starting another.
		/// </summary>
		private LoadThreasTask loadTask;
		
		internal SmsThreadList(SMSManager owner)
		{
			this.owner = owner;
		}		
		
		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.None; }
		}
				
		/// <summary>
		/// Runs synchronously for the caller. If a load is already in progress and not cancelled,
		/// it returns that task's WaitDone result. Otherwise it starts a fresh LoadThreasTask,
		/// blocks until it finishes and clears the field again.
		/// </summary>
		protected override bool OnLoad(AsyncTask task, object userState)
		{
			if (syncState == SyncState.Loading && loadTask != null)
			{
				if (!loadTask.IsCancelled)
					return loadTask.WaitDone();
			}
			loadTask = new LoadThreasTask(this);
			bool ret = loadTask.Start();

			// The value from Start is replaced here, so the result is whatever WaitDone reports
			// for the finished work.
			ret = loadTask.WaitDone();
			loadTask = null;
			return ret;
		}
		
        ISmsThread ISmsThreadList.Find(int id)
		{
			return Find(id);
		}
		


		/// <summary>
		/// Linear scan that returns the first thread with a matching Id, or null when none matches;
		/// with duplicate ids, the later threads are never found.
		/// </summary>
		public SmsThread Find(int id)
		{
			foreach (SmsThread thread in this)
			{
				if (thread.Id == id)
					return thread;
			}
			return null;
		}

		ISmsThread ISmsThreadList.Find(string[] numbers)
		{
			return Find(numbers);
		}
		
		/// <summary>
		/// Matches the whole number array through StringUtils.StringArrayEquals and returns the
		/// first equal thread, or null.
		/// </summary>
		public SmsThread Find(string[] numbers)
		{
			foreach (SmsThread thread in this)
			{
				if (StringUtils.StringArrayEquals(thread.Numbers, numbers))
					return thread;
			}
			return null;
		}

		ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime)
		{
			// The id argument reaches the constructor, but the next line overwrites it with the
			// next counter value.
			SmsThread thread = new SmsThread(owner, id, numbers, lastTime);
			thread.Id = ++maxId;
			Add(thread);
			return thread;
		}
		
		ISmsThread ISmsThreadList.Add(int id)
		{
			// With empty number and name, the long constructor skips the contact lookup, so the
			// thread gets no numbers beyond an empty string and an empty display name.
			return this.Add(id, string.Empty, 0, string.Empty, string.Empty, DateTime.Now);
		}

		public SmsThread Add(int id, string number, int contactId, string name, string content, DateTime time)
		{
			SmsThread thread = new SmsThread(owner, id, number, contactId, name, content, time);
			// As in the other Add, the Id comes from ++maxId and not from the id argument.
			thread.Id = ++maxId;
			Add(thread);
			return thread;
		}

		ISmsThread ISmsThreadList.this[int index]
		{
			get { return base[index]; }
		}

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
		
		
		/// <summary>
		/// Background work started by OnLoad; it rebuilds the whole thread list from the backup's
		/// SMS database.
		/// </summary>
		internal class LoadThreasTask : AsyncTask
		{
			private SmsThreadList threads;
			public LoadThreasTask(SmsThreadList threads)
			{
				this.threads = threads;
			}
			protected override bool OnWork(object workUserState)
			{
				bool isSuccess = true;
				threads.SyncState = SyncState.Loading;
				// Clearing first makes a reload replace the list rather than append duplicate
				// threads.
				threads.ListClear();
				// In music mode the task returns true with the list left empty, before the
				// database is opened and without calling base.OnWork.
				if (this.threads.owner.Device.IsMusicMode)
				{
					return true;
				}
				try
				{
					// The database is opened from the backup directory's SMS database path, the
					// device Version and the UUID from the backup status.
					SmartPhone.SMSDB smsDb = new SmartPhone.SMSDB(
						this.threads.owner.Device.BackupDiretoryInfo.SMSDBFullPath,
						this.threads.owner.Device.Version,
						new object(),
						this.threads.owner.Device.BackupDiretoryInfo.Status.UUID);
					SmsDBThread[] smsThreads = smsDb.GetThreads();
					if (smsThreads != null)
					{
						foreach (SmsDBThread smsThread in smsThreads)
						{
							SmsThread dummyThread = new SmsThread(this.threads.owner, smsThread);
							// Messages are fetched per thread using its id, ChatRoomName and
							// service together.
							SmsDBItem[] items = smsDb.GetThreadItems(
								smsThread.id, smsThread.ChatRoomName, smsThread.service);			
							if (items != null)
							{
								foreach (SmsDBItem item in items)
								{
									SmsItem dummyItem = new SmsItem(dummyThread, item);
									dummyThread.Items.Add(dummyItem);
									dummyItem.AcceptChanges();
								}
							}
							// The thread is added only after all of its messages, so it never
							// appears in the list half filled. A null item array still adds the
							// thread, with no messages.
							threads.ListAdd(dummyThread);
						}
					}
				}
				catch
				{
					// Any exception while opening or reading lands here, and the threads added
					// before the failure stay in the list.
					isSuccess = false;
					threads.SyncState = SyncState.LoadFailed;
				}
				if (isSuccess)
				{
					threads.SyncState = SyncState.Loaded;
				}
				// False when base.OnWork reports false; otherwise the outcome of the database
				// read.
				return (!base.OnWork(workUserState) ? false : isSuccess);
			}
		}
	}

	class SmsItemList : ReadWriteSyncItemList<SmsItem, ISmsItem>, ISmsItemList
	{
		private SmsThread thread;
		/// <summary>
		/// Per-list counter; the first message added through Add() in a thread gets Id 1.
		/// </summary>
		private int maxId;
		
		internal SmsItemList(SmsThread thread)
		{
			this.thread = thread;
		}
		
		/// <summary>
		/// Counts messages whose Read flag is false, so four messages with one read give 3.
		/// </summary>
		public int UnreadCount
		{
			get
			{
				int count = 0;
				foreach (ISmsItem item in this)
				{
					if (!item.Read)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// A SetAllValue, Add or Delete on a message marks the owning thread modified. It does this
		/// only while the thread is Unchanged, so a thread already in another state keeps that
		/// state.
		/// </summary>
		protected override void OnItemChanged(DataItemChangeEventArgs e)
		{
			base.OnItemChanged(e);
			DataItemAction action = e.Action;
			if(
				action == DataItemAction.SetAllValue || 
				action == DataItemAction.Add		||
				action == DataItemAction.Delete)
			{
				if(thread.ItemState == DataItemState.Unchanged)
				{
					thread.SetModified();
				}
			}
		}
		/// <summary>
		/// Nothing is read here, because LoadThreasTask fills each item list directly while loading
		/// the threads.
		/// </summary>
		protected override bool OnLoad(AsyncTask task, object userState)
		{
			return true;
		}
		
		protected override bool OnSave(AsyncTask task, object userState)
		{
			return true;
		}

		ISmsItem ISmsItemList.Find(int id)
		{
			return Find(id);
		}
		
		public SmsItem Find(int id)
		{
			foreach (SmsItem item in this)
			{
				if (item.Id == id)
					return item;
			}
			return null;
		}

		public SmsItem Add()
		{
			// The new item's record takes the thread's current Id as its threadId, and the item's
			// own Id comes from ++maxId.
			SmsItem item = new SmsItem(thread);
			item.Id = ++maxId;
			Add(item);
			return item;
		}

		public SmsItem Add(SmsType smsType, string number, string body)
		{
			SmsItem item = this.Add();
			item.SmsType = smsType;
			item.Number = number;
			item.Body = body;
			item.Time = Util.LocalToUtc(DateTime.Now);
			item.SendState = SmsSendState.Successfully;
			return item;
		}
		
		ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
		{
			return Add(smsType, number, body);
		}
		
		ISmsItem ISmsItemList.this[int index]
		{
			get { return base[index]; }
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
	}

	/// <summary>
	/// Wraps one SmsDBItem record. Its properties convert between the record's database forms and
	/// the interface types through Util: UTC against local time, and database against interface
	/// message type and send state.
	/// </summary>
	class SmsItem : DataItem<SmsDBItem>, ISmsItem
	{
		private SmsThread thread;
		private AttachmentList attachmentList;

		internal SmsItem(SmsThread thread)
		{
			this.thread = thread;
			// Only the thread id is set, so the record keeps its default values for everything
			// else until the properties are assigned.
			Record.threadId = thread.Id;
		}
		
		internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
		{
			this.thread = thread;
			Record.number = toNumber;
			Record.body = content;
			Record.smsType = Util.ChangeSmsTypeToDBSmsType(smsType);
			Record.threadId = thread.Id;
		}
		
		/// <summary>
		/// Attachments are built only by this constructor; items made by the other two have a null
		/// Attachments list.
		/// </summary>
		internal SmsItem(SmsThread thread, SmsDBItem record)
		{
			this.thread = thread;
			this.Record = record;
			attachmentList = new AttachmentList(this);
			// Each attachment record becomes an Attachment owned by this item; record.attachments
			// has to be non-null for this loop.
			foreach (AttachmentDBItem attachmentDBItem in record.attachments)
			{
				attachmentList.Add(new Attachment(this, attachmentDBItem));
			}
		}

		public int Id
		{
			get { return Record.id; }
			internal set { Record.id = value; }
		}

		public string Number
		{
			// Trailing semicolons are cut on read only, so "123;" gives "123" and "a;b;" gives
			// "a;b", while the stored value keeps them.
			get { return Record.number.TrimEnd(';'); }
			set { Record.number = value; }
		}

		public string Body
		{
			get { return Record.body; }
			set { Record.body = value; }
		}

		public SmsType SmsType
		{
			get { return Util.ChangeDBSmsTypeToInterfaceSmsType(Record.smsType); }
			set { Record.smsType = Util.ChangeSmsTypeToDBSmsType(value); }
		}

		public DateTime Time
		{
			// The record holds UTC; readers get local time and values assigned in local time are
			// converted back.
			get { return Util.UtcToLocal(Record.time); }
			set { Record.time = Util.LocalToUtc(value); }
		}

		public SmsSendState SendState
		{
			get { return Util.ChangeDBSmsSendStateToInterfaceSmsSendState(Record.sendState); }
			set { Record.sendState = Util.ChangeSmsSendStateToSmsDBSendState(value); }
		}

		/// <summary>
		/// Always reads as an empty string, and the setter ignores what it is given.
		/// </summary>
		public string ContactId
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		/// <summary>
		/// Taken from the thread object rather than from Record.threadId; an item with no thread
		/// reports 0.
		/// </summary>
		public int ThreadId
		{
			get
			{
				if (thread != null)
				{
					return thread.Id;
				}
				return 0;
			}
		}

		public bool Locked
		{
			get { return Record.locked; }
			set { Record.locked = value; }
		}

		public bool Read
		{
			get { return Record.read; }
			set { Record.read = value; }
		}

		public IAttachmentList Attachments
		{
			get { return attachmentList; }
		}

        #region ISmsItem interface

		public SmsThread Thread
		{
			get { return thread; }
			set { thread = value; }
		}

		public string Subject
		{
			get { return Record.subject; }
			set { Record.subject = value; }
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}
#endregion
    }

	class SmsThread : DataItem<SmsDBThread>, ISmsThread
	{
		private SMSManager owner;
		private SmsItemList sms;
		/// <summary>
		/// Set only through the eight-argument constructor; every other constructor leaves it
		/// false.
		/// </summary>
		private	bool isAllThread;

		internal SmsThread(SMSManager owner, SmsDBThread msgThread)
		{
			this.owner = owner;
			sms = new SmsItemList(this);
			// A loaded thread takes its id, numbers, time and display name straight from the
			// database record.
			Record = msgThread;
		}
		
		internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
		{
			this.owner = owner;
			sms = new SmsItemList(this);
			Record.id = id;
			Record.numbers = numbers;
			Record.time = Util.LocalToUtc(lastTime);
		}
		
		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name,
			string content, DateTime time)
			: this(owner, id, number, contactId, name, content, time, false)
		{
		}

		/// <summary>
		/// When no name is given, a contact is looked up by number; the given or found name is
		/// stored as the display name, and the record keeps only the single number.
		/// </summary>
		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name,
			string content, DateTime time, bool isAllThread)
		{
			this.owner = owner;
			this.isAllThread = isAllThread;
			sms = new SmsItemList(this);
			Record.id = id;
			Record.snippet = content;
			Record.time = Util.LocalToUtc(time);
			string ss = name;
			if (String.IsNullOrEmpty(ss))
			{
				if (!string.IsNullOrEmpty(number))
				{
					// The lookup needs owner.Device.ContactManager to be reachable; the first
					// contact found for the number supplies the name.
					IContact contact = owner.Device.ContactManager.Contacts.FindByNumber(number);
					if (contact != null)
					{
						contactId = contact.Id;
						ss = contact.FullName;
					}
				}
			}
			
			Record.numbers = new string[] { number };
			Record.displayName = ss;
		}

		ISmsItemList ISmsThread.Items
		{
			get { return sms; }
		}

		internal SMSManager Owner
		{
			get { return owner; }
		}

        #region ISmsThread interface

		public int Id
		{
			get { return Record.id; }
			internal set { Record.id = value; }
		}

		public int MessageCount
		{
			get { return Record.messageCount; }
			set { Record.messageCount = value; }
		}

		public int UnReadCount
		{
			get { return Record.unReadCount; }
			set { Record.unReadCount = value; }
		}

		public string Snippet
		{
			get { return Record.snippet; }
			set { Record.snippet = value; }
		}

		public DateTime Time
		{
			get { return Util.UtcToLocal(Record.time); }
			set { Record.time = Util.LocalToUtc(value); }
		}

		public bool AllRead
		{
			get { return Record.allRead; }
			set { Record.allRead = value; }
		}

		/// <summary>
		/// Hands out the record's own array rather than a copy.
		/// </summary>
		public string[] Numbers
		{
			get { return Record.numbers; }
		}

		public string DisplayName
		{
			get
			{
				return Record.displayName;
			}
		}

		public SmsItemList Items
		{
			get { return sms; }
		}

		public bool IsAllThread
		{
			get { return isAllThread; }
		}

		public SmsContactName[] Names
		{
			get { return null; }
		}
        #endregion

		/// <summary>
		/// Accepting a thread also accepts every message in its item list.
		/// </summary>
		public override void AcceptChanges()
		{
			base.AcceptChanges ();
			this.Items.AcceptChanges();
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}

		public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
		{
			task = null;
			return null;
		}
	}

	class Attachment : DataItem<Attachment.AttachmentRecord>, IAttachment
	{

		private SmsItem smsItem;
		/// <summary>
		/// Where the content lives. While it still equals the database record's location,
		/// AttachmentStream reads from the SMS database; once Path is set to anything else, that
		/// value is opened as a file.
		/// </summary>
		private string path;
		
		public Attachment(SmsItem smsItem, string title, string fileName, string mimeType, MediaType mediaType)
		{
			// Only the record fields are filled here; attachmentDBItem stays null, so
			// AttachmentStream always takes the file branch for attachments made this way.
			this.smsItem = smsItem;
			Record.text = title;
			Record.fileName = fileName;
			Record.mediaType = mediaType;
			Record.mimeType = mimeType;
			// Missing pieces are derived in order: the MIME type from the file name, then the
			// media type from that MIME type when the given one is Unknown.
			if (string.IsNullOrEmpty(Record.mimeType))
			{
				Record.mimeType = MimeTypes.MimeTypeByFileName(fileName);
			}
			                       
			if (mediaType == MediaType.Unknown)
			{
				Record.mediaType = MimeTypes.MediaTypeByMimeType(Record.mimeType);
			}
		}

		private ZALRELIN.Device.iTunesBackupDevice.Serialization.AttachmentDBItem attachmentDBItem;

		public Attachment(SmsItem smsItem, AttachmentDBItem attachmentDBItem)
		{
			this.smsItem = smsItem;
			this.attachmentDBItem = attachmentDBItem;
			Record = new AttachmentRecord(attachmentDBItem);
			path = attachmentDBItem.location;
		}

		/// <summary>
		/// Database stream cached between calls so that Size and repeated reads reuse one open
		/// stream.
		/// </summary>
		System.IO.Stream originAttaStream = null;
		public System.IO.Stream AttachmentStream
		{
			get
			{
				if (this.attachmentDBItem != null && this.path == this.attachmentDBItem.location)
				{
					try
					{
						// A cached stream that cannot seek is closed and reopened, because it
						// could not be rewound for the next reader. A seekable one is returned as
						// is, at whatever position it was left.
						if (originAttaStream != null && !originAttaStream.CanSeek)
						{
							originAttaStream.Close();
							originAttaStream = null;
						}
						if (originAttaStream == null)
						{
							SmartPhone.SMSDB db = new SmartPhone.SMSDB(smsItem.Thread.Owner.Device.BackupDiretoryInfo.SMSDBFullPath,
								smsItem.Thread.Owner.Device.Version, new object(),
								smsItem.Thread.Owner.Device.BackupDiretoryInfo.Status.UUID);
							originAttaStream = db.GetAttachmentStream(this.attachmentDBItem);
						}
						return originAttaStream;
					}
					catch
					{
						// A failure opening the database or the attachment yields null instead of
						// an exception.
						return null;
					}
				}
				else
				{
					// A new file stream is opened on each call, and the caller is responsible for
					// disposing of it. A null path gives null.
					return this.path == null ? null : File.OpenRead(this.path);
				}
			}
		}

		public ZALRELIN.Device.iTunesBackupDevice.Serialization.AttachmentDBItemType Type
		{
			get { return Record.type; }
		}

		public string MimeType
		{
			get { return Record.mimeType; }
		}

		public string Location
		{
			get { return Record.path; }
		}

		public class AttachmentRecord : DataRecord
		{
			public object id;
			public string path = string.Empty;
			public string fileName = string.Empty;
			public string extension;
			public string mimeType = string.Empty;
			public AttachmentDBItemType type;
			public MediaType mediaType;
			public string text = string.Empty;

			public AttachmentRecord()
			{
			}

			/// <summary>
			/// Copies the database fields and supplies a default MIME type when it is empty. It
			/// normalises the type to trimmed lower case, derives the media type, and adds an
			/// extension to the file name when it has none.
			/// </summary>
			public AttachmentRecord(AttachmentDBItem attachmentDBItem)
			{
				id = attachmentDBItem.id;
				path = attachmentDBItem.location;
				fileName = attachmentDBItem.filename;
				mimeType = attachmentDBItem.mimeType;
				if (string.IsNullOrEmpty(mimeType))
				{
					mimeType = "text/ws";
				}
				text = attachmentDBItem.value;
				
				// After the default above, mimeType is non-empty here, so this block runs for
				// every record.
				if(!string.IsNullOrEmpty(mimeType))
				{
					mimeType = mimeType.Trim().ToLower();
					mediaType = MimeTypes.MediaTypeByMimeType(mimeType);
				}
				
				// For example, the name "photo" with a MIME type that MimeTypes maps to "jpg"
				// becomes "photo.jpg"; an unmapped type leaves the name unchanged.
				if (String.IsNullOrEmpty(System.IO.Path.GetExtension(fileName)))
				{
					string ext = MimeTypes.ExtensionByMimeType(mimeType);
					if (!string.IsNullOrEmpty(ext))
					{
						fileName = fileName + "." + ext;
					}
				}
				
				// Stored without the leading dot, so "photo.jpg" gives "jpg" and a name still
				// lacking an extension gives an empty string.
				extension = System.IO.Path.GetExtension(fileName).TrimStart('.');
			}
		}
		public object Id { get { return Record.id; } }


		public string FileName
		{
			get { return Record.fileName; }
			set { Record.fileName = value; }
		}

		/// <summary>
		/// Changing this away from the database location switches AttachmentStream from the
		/// database to reading the file.
		/// </summary>
		public string Path
		{
			get { return this.path; }
			set {
				this.path = value;
			}
		}
		public string Extension { get { return Record.extension; } }

		public MediaAttributes Attributes { get { return MediaAttributes.None; } }

		public StoreMedium StoreMedium { get { return StoreMedium.Phone; } }
		
		public string Title
		{
			get { return Record.text; }
			// The title comes from the record's text and cannot be set through this property; use
			// Text instead.
			set { throw new InvalidOperationException(); }
		}

		public MediaType MediaType { get { return Record.mediaType; } }

		/// <summary>
		/// With nothing cached, it calls AttachmentStream. A separate file stream is measured and
		/// then disposed, while a database stream gets cached and measured below. It returns 0 when
		/// no stream can be had. An unreadable cached stream is dropped and the property is
		/// retried, which reopens the stream.
		/// </summary>
		public long Size
		{
			get
			{
				if (this.originAttaStream == null)
				{
					Stream stream = this.AttachmentStream;
					if (stream != null && stream != this.originAttaStream)
					{
						using (stream)
						{
							return stream.Length;
						}
					}
				}
				if (this.originAttaStream == null)
				{
					return 0;
				}
				if (originAttaStream.CanRead)
				{
					return originAttaStream.Length;
				}
				else
				{
					this.originAttaStream = null;
					return this.Size;
				}
			}
		}

		/// <summary>
		/// Both added and modified times come from the owning message's local Time.
		/// </summary>
		public DateTime AddedTime { get { return smsItem.Time; } }

		public DateTime ModifiedTime { get { return smsItem.Time; } }

		public string Text
		{
			get { return Record.text; }
			set { Record.text = value; }
		}

		public Image GetThumbnilImage()
		{
			return null;
		}

		private System.Drawing.Image GetImgThum(string thumPath, System.Drawing.Image img)
		{
			return null;
		}

		/// <summary>
		/// Only Read access yields a stream, namely AttachmentStream, and the options argument is
		/// not used. Every other mode gives null.
		/// </summary>
		public Stream Open(FileStreamAccess mode, FileOptions options)
		{
			if (mode == FileStreamAccess.Read)
			{
				return AttachmentStream;
			}
			return null;
		}

		public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
		{
			// Delegates to the device FileManager using Path; the device's FileManager has to be
			// the concrete FileManager type or the cast throws.
			return ((FileManager)smsItem.Thread.Owner.Device.FileManager).ReadFile(this.Path, destStream, completed, userState);
		}

		public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
		{
			return ((FileManager)smsItem.Thread.Owner.Device.FileManager).ReadFile(this.Path, destPath, completed, userState);
		}

		public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
		{
			return ((FileManager)smsItem.Thread.Owner.Device.FileManager).WriteFile(Path, stream, completed, userState);
		}

		#region IMedia interface

		public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Copies the attachment's content (as Open gives it) into the storage.
		/// </summary>
		public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			Stream source = Open(FileStreamAccess.Read, FileOptions.None);
			if (source == null)
			{
				return new DummyAsyncTask(false, completed, userState);
			}
			if (source.CanSeek)
			{
				// Rewinding matters because a cached database stream may already have been read,
				// for instance by an earlier Get.
				source.Position = 0;
			}
			using (Stream dest = storage.Create(FileOptions.None))
			{
				source.CopyTo(dest);
			}
			return new DummyAsyncTask(true, completed, userState);
		}

		public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A backup's messages are read only.
		/// </summary>
		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(false, completed, userState);
		}

		#endregion
	}

	class AttachmentList : DataItemList<Attachment, IAttachment>, IAttachmentList, IMobileReadSync
	{
		private SmsItem smsItem;
		/// <summary>
		/// Plain holder for the state; nothing in this list changes it except the internal setter.
		/// </summary>
		private SyncState syncState;

		public AttachmentList(SmsItem smsItem)
		{
			this.smsItem = smsItem;
		}

		#region IAttachmentList interface

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.None; }
		}

		public SyncState SyncState
		{
			get { return syncState; }
			internal set { syncState = value; }
		}

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.Add; }
		}

		public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
		{
			Attachment attachment = new Attachment(this.smsItem, title, fileName, mimeType, mediaType);
			Add(attachment);
			return attachment;
		}

		/// <summary>
		/// object.Equals compares boxed ids by value, so a stored boxed 5 matches a passed 5, and
		/// two null ids match each other.
		/// </summary>
		public IAttachment Find(object id)
		{
			foreach (IAttachment attachment in this)
			{
				if (object.Equals(attachment.Id, id))
					return attachment;
			}
			return null;
		}

		IAttachment IAttachmentList.this[int index]
		{
			get { return base[index]; }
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
	
		int IMobileReadSync.SyncVersion
		{
			get
			{
				return base.SyncVersion;
			}
		}

		/// <summary>
		/// A message's attachments are read with the message, so there is nothing more to load.
		/// </summary>
		IAsyncTask IMobileReadSync.Load(SyncCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(true, completed, userState);
		}

		#endregion
	}

	class StorageSpaceInfos : IStorageSpaceInfos
	{
		private iTunesBackupDevice device;
		private StorageSpaceInfo memory;
		private StorageSpaceInfo card;
		private StorageSpaceInfo externalCard;
		private int syncVersion;

		public StorageSpaceInfos(iTunesBackupDevice device)
		{
			this.device = device;
			
			// Three fixed descriptors whose root paths are just the medium names, with total,
			// available and used all 0.
			memory = new StorageSpaceInfo(StoreMedium.Phone, "Phone");
			card = new StorageSpaceInfo(StoreMedium.Card, "Card");
			externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
		}

		public IStorageSpaceInfo Memory
		{
			get { return memory; }
		}

		public IStorageSpaceInfo Card
		{
			get { return card; }
		}

		public IStorageSpaceInfo ExternalCard
		{
			get { return externalCard; }
		}

		public event EventHandler MountedChanged;

		private void OnMousetedChanged()
		{
			// Copying the delegate first keeps a handler removed on another thread from turning
			// into a null call between the check and the invocation.
			EventHandler handler = MountedChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public SyncState SyncState
		{
			// Always reports Loaded, since Load has nothing to fetch.
			get { return SyncState.Loaded; }
		}

		/// <summary>
		/// A backup keeps no storage figures, so the descriptors are complete as they are.
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			return new DummyAsyncTask(true, completed, userState);
		}

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.Add; }
		}

		public int SyncVersion
		{
			// Post-increment: each read returns the current number and then advances it, so
			// successive reads give 0, 1, 2.
			get { return syncVersion++; }
		}

		internal void Reset()
		{
		}
	}

	public class StorageSpaceInfo : IStorageSpaceInfo
	{
		private long total;
		private long available;
		private long used;
		private StoreMedium storeMedium;
		private string rootPath = string.Empty;

		public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
		{
			this.storeMedium = storeMedium;
			this.rootPath = rootPath;
		}
		#region IStorageSpaceInfo interface

		public long Total
		{
			get { return total; }
			set { total = value; }
		}
		
		public long Available
		{
			get { return available; }
			set { available = value; }
		}

		public long Used
		{
			get { return used; }
			set { used = value; }
		}

		public StoreMedium StoreMedium
		{
			get { return storeMedium; }
		}

		public string RootPath
		{
			get { return rootPath; }
			set { rootPath = value; }
		}

        /// <summary>
        /// Negative inputs are clamped to 0 before Used is derived as total minus available, so
        /// total 64 and available 10 give Used 54, and a total of -5 is stored as 0.
        /// </summary>
        public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            used = this.total - this.available;
            this.rootPath = rootPath;
        }
		#endregion

	}
}
