/*
 * Keeps SMS threads and their messages in memory for a device and moves them to and from a ZEB
 * record tree. MessageStore owns one MessageThreadList. The list's XQ reads a ZEB from the device
 * and wraps each AFB in a MessageThread and each BFB in a ThreadMessage. Its IR copies the records
 * back into a fresh ZEB, writes it under the same key and accepts changes only on success.
 * ThreadMessage maps its properties onto its BFB record (BT), and ids for new threads and messages
 * come from counters kept per list.
 */
using System;
using System.Threading;
 
namespace A
{
    internal class MessageStore : WDI, NBI, IDeviceModule
    {
		public MessageStore(XZ device) {
			this.device = device;
			this.threadList = new MessageThreadList(this);
		}
 
		internal void NHB() {
			this.threadList.NHB();
		}
 
		/// <summary>
		/// Always throws NotSupportedException, so callers cannot create a message through this
		/// store.
		/// </summary>
		public IThreadMessage LO(string number, string content, GEI type, ZALRELIN.Device.SyncCompletedHandler handler, out IDeviceTask result) { throw new NotSupportedException(); }
 
		/// <summary>
		/// The handler field is copied to a local first, so a concurrent removal between the null
		/// check and the call cannot leave a null delegate to invoke.
		/// </summary>
		internal void NHB(MessageEventArgs args) {
			XDI handler = this.eventHandlers;
			if (handler != null) {
				handler(this, args);
			}
		}
 
		/// <summary>
		/// Empties the thread list through ListClear and hands back a TTK built with true; YB
		/// routes the All selection here.
		/// </summary>
		public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler handler, object state) {
			threadList.ListClear();
			return new TTK(true, handler, state);
		}
 
		/// <summary>
		/// Add gets a TTK built with true and no work. Changed gets the same when SyncState is
		/// NotSupported and otherwise runs threadList.Z. All clears the list through XB. Any other
		/// value throws ArgumentOutOfRangeException naming "syncItem".
		/// </summary>
		public IDeviceTask YB(OBI selection, ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			switch (selection)
			{
				case OBI.Add:
					return new TTK(true, handler, state);
				case OBI.Changed:
					if (threadList.SyncState == ZGK.NotSupported)
						return new TTK(true, handler, state);
					return threadList.Z(handler, state);
				case OBI.All:
					return XB(handler, state);
				default:
					throw new ArgumentOutOfRangeException("syncItem");
			}
		}
 
		public IDeviceTask ZB(OBI selection, ZALRELIN.Device.SyncCompletedHandler handler, object state) { return null; }
 
		/// <summary>
		/// Counts messages across threads: when NHB, read through the OUB cast, is NotSupported the
		/// count comes from threadList.WO.Z, otherwise each thread's HBB.Count is summed, so
		/// threads with 3 and 4 messages give 7.
		/// </summary>
		public int PO {
			get {
				int cnt = 0;
				if (((OUB<MessageThread, IMessageThread>)threadList).NHB == ZGK.NotSupported)
				{
					cnt = threadList.WO.Z;
				}
				else
				{
					foreach (MessageThread folder in threadList)
						cnt += folder.HBB.Count;
				}
				return cnt;
			}
		}
 
		public XZ PS {
			get { return device; }
		}
 
		IMessageThreadCollection WDI.DBB {
			get { return this.threadList; }
		}
 
		public MessageThreadList DBB {
			get { return this.threadList; }
		}
 
		IThreadMessageCollection WDI.EBB {
			get { return null; }
		}
 
		public CEI IC {
			get { return CEI.Messages; }
		}

		/// <summary>
		/// Lock-free add and remove: each pass builds a new delegate from the value read, and
		/// CompareExchange stores it only if the field still holds that value; otherwise the loop
		/// retries with the newer one.
		/// </summary>
		public event XDI TO {
			add
			{
				XDI xHandler = this.eventHandlers;
				XDI xHandler2;
				do
				{
					xHandler2 = xHandler;
					xHandler = Interlocked.CompareExchange<XDI>(ref this.eventHandlers, (XDI)Delegate.Combine(xHandler2, value), xHandler);
				}
				while (xHandler != xHandler2);
			}
			remove
			{
				XDI xHandler = eventHandlers;
				XDI xHandler2;
				do
				{
					xHandler2 = xHandler;
					xHandler = Interlocked.CompareExchange<XDI>(ref eventHandlers, (XDI)Delegate.Remove(xHandler2, value), xHandler);
				}
				while (xHandler != xHandler2);
			}
		}
 
		private XZ device;
		private MessageThreadList threadList;
		private XDI eventHandlers;
 
		const CEI dataClass = CEI.Messages;
    }
 
 
    /// <summary>
    /// Thread list that loads and saves the whole message tree for its owning store; messages
    /// inside each thread are filled in here, not by ThreadMessageList.
    /// </summary>
    internal class MessageThreadList : PUB<MessageThread, IMessageThread>, IMessageThreadCollection
    {
        internal MessageThreadList(MessageStore owner)
		{
            this.owner = owner;
        }
 
        /// <summary>
        /// Clears first, so a reload replaces threads rather than appending; a null root leaves the
        /// list empty. Each thread is added and marked with AU before its messages, and each
        /// message is marked with AU after it is added.
        /// </summary>
        private void LoadThreads(ZEB data)
        {
            this.ListClear();
 
			if (data != null)
			{
				foreach (AFB thread in data.Threads)
				{
					MessageThread folder = new MessageThread(owner, thread);
					base.ListAdd(folder);
					// Keeps lastId at the highest loaded id; loading ids 3, 9 and 5 leaves it at
					// 9, so the next new thread gets 10.
					if (folder.TB > lastId)
						lastId = folder.TB;
					folder.AU();
					foreach (BFB msg in thread.Items)
					{
						ThreadMessage item = new ThreadMessage(folder, msg);
						folder.HBB.ListAdd(item);
						item.AU();
					}
				}
			}
        }
 
        /// <summary>
        /// Reads the root through the device under the key from KHB.I(1493) and returns true
        /// whatever comes back, including null.
        /// </summary>
        protected override bool XQ(ITK operation, object state)
        {
            ZEB o = owner.PS.RC.NHB<ZEB>(KHB.I(1493));
            this.LoadThreads(o);
            return true;
        }
 
        /// <summary>
        /// Builds a fresh root for saving; for each thread the BT record gets Items from HBB, each
        /// message record gets Attachments from FBB, and MessageCount and AllRead are recomputed
        /// from the lists as they are at save time.
        /// </summary>
        protected override bool IR(ITK operation, object state)
        {
            ZEB o = new ZEB();
            o.Threads = base.GetRecords<AFB>();
 
            foreach (MessageThread folder in this)
            {
                AFB thread = folder.BT;
                thread.Items = folder.HBB.GetRecords<BFB>();
 
                foreach (ThreadMessage entry in folder.HBB) 
                {
                    BFB msg = entry.BT;
                    msg.Attachments = entry.FBB.GetRecords<DFB>();
                }
 
                thread.MessageCount = folder.HBB.Count;
                thread.AllRead = (folder.YP == 0);
            }
 
            // AcceptChanges runs only after a successful write, so a failed save leaves the list's
            // pending changes in place for a later attempt.
            bool succeeded = owner.PS.RC.NHB(KHB.I(1493), o);
            if (succeeded)
            {
                base.AcceptChanges();
            }
            return succeeded;
        }
 
		IMessageThread IMessageThreadCollection.OD(int id)
		{
			return OD(id);
		}
		public MessageThread OD(int id)
        {
            foreach (MessageThread folder in this)
            {
                if (folder.TB == id)
                    return folder;
            }
            return null;
        }
 
		IMessageThread IMessageThreadCollection.OD(string[] numbers)
		{
			return OD(numbers);
		}
		public MessageThread OD(string[] numbers)
        {
			foreach (MessageThread folder in this)
			{
				if (CVK.I(folder.BQ, numbers))
					return folder;
			}
            return null;
        }
 
		IMessageThread IMessageThreadCollection.I(int kind, string[] numbers, DateTime time)
        {
            MessageThread folder = new MessageThread(owner, kind, numbers, time);
            // New ids come from a counter that is raised past every loaded id, so they do not
            // repeat ids already in the list.
            folder.TB = ++lastId;
            this.Add(folder);
            return folder;
        }
 
		/// <summary>
		/// Creates a thread with an empty number, name and text, count 0 and the current local
		/// time.
		/// </summary>
		IMessageThread IMessageThreadCollection.I(int kind)
		{
			return this.I(kind, string.Empty, 0, string.Empty, string.Empty, DateTime.Now);
		}
		public MessageThread I(int kind, string number, int count, string name, string text, DateTime time)
        {
            MessageThread folder = new MessageThread(owner, 
                kind, 
                number,
                count,
                name,
                text,
                time);
            folder.TB = ++lastId;            
            this.Add(folder);
            return folder;
        }
 
		void IMessageThreadCollection.Clear()
		{
			base.Clear();
		}
 
		bool IMessageThreadCollection.RN(IMessageThread item) {
			return base.Remove(item);
		}
 
		void IMessageThreadCollection.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
 
		IMessageThread IMessageThreadCollection.get_SN(int index)
		{
			return base[index];
		}
 
        private const string hu = "Messages.list";
        private MessageStore owner;
        private int lastId;
    }
 
 
 
	/// <summary>
	/// Messages of one thread; it tells the thread when its membership changes and hands out
	/// message ids.
	/// </summary>
	internal class ThreadMessageList : PUB<ThreadMessage, IThreadMessage>, IThreadMessageCollection
	{
		internal ThreadMessageList(MessageThread thread)
		{
			this.thread = thread;
		}
 
		/// <summary>
		/// After the base handling, Add, AddRange and Remove call thread.BAB(), but only when the
		/// thread's FAB is IWH.Device; other change kinds do nothing extra.
		/// </summary>
		protected override void OL(NWH args) {
			base.OL(args);
			switch (args.I) {
				case JWH.Add:
				case JWH.AddRange:
				case JWH.Remove:
					if (thread.FAB == IWH.Device)
						thread.BAB();
					break;
				default:
					break;
			}
		}
 
		/// <summary>
		/// Messages are loaded and saved together with their thread by MessageThreadList, so this list does
		/// nothing on its own.
		/// </summary>
		protected override bool XQ(ITK operation, object state) {
			return true;
		}
 
		protected override bool IR(ITK operation, object state) {
			return true;
		}
 
		IThreadMessage IThreadMessageCollection.OD(int id)
		{
			return OD(id);
		}
		public ThreadMessage OD(int id)
		{
			foreach (ThreadMessage entry in this)
			{
				if (entry.TB == id)
					return entry;
			}
			return null;
		}
 
		/// <summary>
		/// Rescans every entry before taking an id, because messages added during loading go
		/// through ListAdd and never touch lastId; ids 4 and 7 give 8, and an empty list with
		/// lastId 0 gives 1.
		/// </summary>
		public ThreadMessage I() {
			foreach (ThreadMessage existing in this)
			{
				if (existing.TB > lastId)
					lastId = existing.TB;
			}
			ThreadMessage entry = new ThreadMessage(thread);
			entry.TB = ++lastId;
			this.Add(entry);
			return entry;
		}
 
		/// <summary>
		/// Builds a message through I(), so it already has an id and is in the list, then fills
		/// type, number and content and marks it Sent.
		/// </summary>
		public ThreadMessage I(GEI type, string number, string content)
		{
			ThreadMessage entry = this.I();
			entry.NP = type;
			entry.JP = number;
			entry.MP = content;
			// The time goes through Util.I before it is stored, the same form the OP setter writes.
			entry.OP = Util.I(DateTime.Now);
			entry.PP = KEI.Sent;
			return entry;
		}
		IThreadMessage IThreadMessageCollection.I(GEI type, string number, string content)
		{
			return this.I(type, number, content);
		}

		public int NHB {
			get {
				int cnt = 0;
				foreach (IThreadMessage entry in this) {
					if (!entry.UP)
						cnt++;
				}
				return cnt;
			}
		}
 
		void IThreadMessageCollection.Clear()
		{
			base.Clear();
		}
 
		bool IThreadMessageCollection.RN(IThreadMessage item) {
			return this.Remove(item);
		}
		
		void IThreadMessageCollection.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
 
		IThreadMessage IThreadMessageCollection.get_SN(int index)
		{
			return base[index];
		}
 
	    private MessageThread thread;
		private int lastId;
	}
 
 
    /// <summary>
    /// Wraps one BFB record, held as BT, and maps each property onto a record field.
    /// </summary>
    internal class ThreadMessage : GTB<BFB>, IThreadMessage, FEI, IIntIdentifiable
    {
        /// <summary>
        /// Copies the thread's TB into the record once; a later change to the thread's id is not
        /// carried over, while SP reads it live.
        /// </summary>
        internal ThreadMessage(MessageThread thread)
        {
            this.thread = thread;
            this.attachments = new MessageAttachmentList(this);
            this.BT.ThreadId = thread.TB;
        }
 
		internal ThreadMessage(MessageThread thread, string number, string content, GEI type) : this(thread) {
			this.BT.Number = number;
			this.BT.Content = content;
			this.BT.SmsType = type;
		}
 
        internal ThreadMessage(MessageThread thread, BFB record) : this(thread)
        {
            // Replacing BT discards the record on which the chained constructor set ThreadId, so a
            // loaded message keeps its stored ThreadId.
            this.BT = record;
            // The loaded time is kept in its stored form; the OP getter applies Util.Z on each
            // read.
            this.BT.Time = record.Time;
 
            if (record.Attachments != null)
            {
                foreach (DFB att in record.Attachments)
                {
                    MessageAttachment entry = new MessageAttachment(this, att);
                    attachments.ListAdd(entry);
                    entry.AU();
                }
            }
        }
 
        #region Implementation of FEI
        /// <summary>
        /// Copies the common message fields from any IThreadMessage, and MIME type and payload only when the
        /// source is also FEI; any other source leaves this message unchanged.
        /// </summary>
        public void ND(object source) { // transfer extended message properties 
            IThreadMessage oMessage = source as IThreadMessage;
            if(oMessage!=null) {
                this.JP = oMessage.JP;
                this.MP = oMessage.MP;
                this.OP = oMessage.OP;
                this.LP = oMessage.LP;
                this.NP = oMessage.NP;
                this.PP = oMessage.PP;
                this.UP = oMessage.UP;
                this.TP = oMessage.TP;
            }
            FEI o = source as FEI;
            if(o!=null) {
                this.NB = o.NB;
                this.CX = o.CX;
            }
        }
        #endregion
 
		public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state) {
			return new TTK(false, handler, state);
		}
 
		public int TB {
			get { return BT.Id; }
			internal set { BT.Id = value; }
		}
 
		public MessageThread NHB {
			get { return this.thread; }
		}
 
        public string JP {
            get { return BT.Number; }
            set { BT.Number = value; }
		}

		public string MP {
            get { return BT.Content; }
            set { BT.Content = value; }
		}
 
		public GEI NP {
            get { return BT.SmsType; }
            set { BT.SmsType = value; }
		}

		/// <summary>
		/// When ND copies OP, the value passes through Util.Z on the source and Util.I on this
		/// message.
		/// </summary>
		public DateTime OP {
            get { return Util.Z(BT.Time); }
            set { BT.Time = Util.I(value); }
		}

		public KEI PP {
            get { return BT.SendState; }
            set { BT.SendState = value; }
		}

		public string RP {
            get { return BT.ContactId; }
            set { BT.ContactId = value; }
		}

		/// <summary>
		/// Reads the thread's TB on each call and gives 0 with no thread; BT.ThreadId is a separate
		/// copy taken at construction.
		/// </summary>
		public int SP {
			get {
				if (this.thread != null)
					return this.thread.TB;
				return 0;
			}
		}

		public bool TP {
            get { return BT.Locked; }
            set { BT.Locked = value; }
		}

		public bool UP {
            get { return BT.Read; }
            set { BT.Read = value; }
		}
 
		IEI IThreadMessage.FBB {
			get { return this.attachments; }
		}
 
		public MessageAttachmentList FBB {
			get { return this.attachments; }
		}
 
        public string LP {
            get { return BT.Subject; }
            set { BT.Subject = value; }
        }
 
        #region Implementation of FEI
        public string NB {
            get { return BT.MimeType; }
            set { BT.MimeType = value; }
        }

        public byte[] CX {
            get { return BT.Payload; }
            set { BT.Payload = value; }
        }
        #endregion
 
        private MessageThread thread;
        private MessageAttachmentList attachments;
    }
}
