/*
 * Exposes a Symbian phone's text messages as conversation threads. SMSManager owns two
 * collections: a list of threads grouped by number, and one all-messages thread. Each fills itself
 * by reading records through MessageSDK inside an AsyncTask. The thread list reads the phone
 * store, groups messages by number into SymbianSmsThread objects and copies each message into that
 * thread's SymbianSmsItemList, then computes per-thread counts, newest time and snippet and sorts
 * threads newest first. An item list can also load on its own, reading the phone store and then
 * the SIM store and keeping either every message or only its thread's. SmsItem wraps a SmsRecord
 * built from native message structures or as a new outgoing message, and sending writes it into
 * the folder named predefoutbox; loads swallow exceptions and report them only through SyncState
 * and the task's bool result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device;
using ZALRELIN.Device.Symbian;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Symbian
{
    #region SymbianSMSThreadList
    /// <summary>
    /// SMS线程列表
    /// </summary>
    class SymbianSmsThreadList : DataItemList<SymbianSmsThread, ISmsThread>,
        ISmsThreadList, IMobileReadSync
    {
        /// <summary>
        /// Orders threads by Time descending, so ListSort with it puts the newest conversation
        /// first; the item lists use the opposite order.
        /// </summary>
        public class TimeComparer : IComparer<SymbianSmsThread>
        {
            #region IComparer<SymbianSmsThread> Members

            /// <summary>
            /// Compares b to a, reversing the natural DateTime order: a thread at 10:00 sorts
            /// before one at 09:00.
            /// </summary>
            public int Compare(SymbianSmsThread a, SymbianSmsThread b)
            {
                return b.Time.CompareTo(a.Time);
            }

            #endregion
        }

        /// <summary>
        /// Manager handed to every thread this list creates, which is how threads reach the device
        /// and its contacts.
        /// </summary>
        SMSManager owner;
        
        /// <summary>
        /// Set to Running by Load and to Complete or Error at the end of LoadSMS; read through
        /// SyncState.
        /// </summary>
        SyncState syncState;

        internal SymbianSmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }

        #region ISmsThreadList Members

        /// <summary>
        /// Creates a thread with several numbers and a last-message time, appends it through the
        /// base Add and returns it as the interface type.
        /// </summary>
        public ISmsThread Add(int id, string[] numbers, DateTime lastTime)
        {
            SymbianSmsThread thread = new SymbianSmsThread(this.owner, id, numbers, lastTime);
            Add(thread);
            return thread;
        }

        /// <summary>
        /// Single-number form; LoadSMS uses it with id 0 and an empty number for messages that
        /// carry no number.
        /// </summary>
        public SymbianSmsThread Add(int id, string number)
        {
            SymbianSmsThread thread = new SymbianSmsThread(this.owner, id, number);
            Add(thread);
            return thread;
        }

        /// <summary>
        /// Marks the list Running before the task starts, so SyncState already reads Running when
        /// this returns; LoadSMS does the work, and its bool result reaches the callback through
        /// AsyncTask.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Running;
            AsyncTask task = new AsyncTask(LoadSMS, null, callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Rebuilds the whole list from the phone store: clear, read all messages, group them by
        /// number, fill each thread, compute counts and snippets, then sort. Only the phone store
        /// is read here; SIM messages are loaded only by the item lists.
        /// </summary>
        private bool LoadSMS(AsyncTask task, object userState)
        {
            // Starts from an empty list, so a reload discards threads from any earlier load.
            base.ListClear();

            MessageSDK message = new MessageSDK(this.owner, SmsType.Phone);

            try
            {
                // The reader reports its own progress within the 0 to 50 range given to LoadItems;
                // the grouping below covers 50 to 100.
                message.ProgressChanged = task.OnProgress;
                List<SmsItem> list = message.LoadItems(0, 50);

                // Reports 50 once reading has ended, where the grouping range begins.
                task.OnProgress(50);

                // index is the 1-based position of the message and serves twice: as the progress
                // numerator and as the id of each new thread, so a thread's id is the position of
                // its first message. Example: messages from A, B, A give A id 1 and B id 2, and a
                // third number first seen at position 4 gets id 4. Because index starts at 1, no
                // numbered thread gets id 0.
                int index = 1;
                //按电话号码分组, 得到所有的线程
                int count = list.Count;
                // Maps each number seen so far to its thread, so later messages from the same
                // number join it; keys compare with the default case-sensitive ordinal comparer.
                Dictionary<string, SymbianSmsThread> dic = new Dictionary<string, SymbianSmsThread>();
                SymbianSmsThread thread;
                int oldProgress = 0;
                foreach (SmsItem sms in list)
                {
                    // All messages without a number share one thread with id 0, found through Find
                    // rather than the dictionary and created the first time it is needed.
                    if (string.IsNullOrEmpty(sms.Number))
                    {
                        //处理没有号码的情况
                        thread = this.Find(0);
                        if (thread == null)
                        {
                            thread = Add(0, string.Empty);
                            thread.AcceptChanges();
                        }
                    }
                    else if(!dic.TryGetValue(sms.Number, out thread))
                    {
                        // New thread for an unseen number, with its id taken from the current
                        // index; AcceptChanges runs right after creation, before any message is
                        // added.
                        thread = new SymbianSmsThread(owner, index, sms.Number);
                        ListAdd(thread);
                        thread.AcceptChanges();
                        dic.Add(sms.Number, thread);
                    }

                    // AddSms copies the message into a new SmsItem bound to this thread rather
                    // than storing sms itself.
                    thread.Items.AddSms(sms);

                    // Maps position into 50..100; count is at least 1 whenever the loop body runs.
                    // For count 4: index 1 gives 50 + 50/4 = 62, then 75, 87 and 100.
                    int progress = 50 + (index * 50 / count);

                    // Reports only when the integer percentage changes, so long lists do not send
                    // the task repeated values.
                    if (progress != oldProgress)
                    {
                        task.OnProgress(progress);
                        oldProgress = progress;
                    }
                    index++;
                }

                //计算线程的未读数, 总数
                foreach (SymbianSmsThread item in this)
                {
                    //排序
                    item.Items.SortByTime();
                    // Items were just sorted oldest first, so the last item is the newest;
                    // msgcount takes the item count before the edit begins.
                    item.Record.msgcount = item.Items.Count;

                    // Unread count, newest time and snippet are written between BeginEdit and
                    // EndEdit and then accepted.
                    item.BeginEdit();
                    int unread = 0;
                    foreach (SmsItem sms in item.Items)
                    {
                        if (!sms.Read)
                            unread++;
                    }

                    item.Record.unreadcount = unread;
                    
                    // Every thread built in the first loop holds at least one message, so each of
                    // them gets Time and Snippet here.
                    if (item.Items.Count > 0)
                    {
                        // With ascending order the last entry is the newest message; its time and
                        // body become the thread's Time and Snippet.
                        SmsItem last = (SmsItem)item.Items[item.Items.Count - 1];//最后一个
                        item.Time = last.Time;
                        item.Snippet = last.Body;
                    }

                    // Marks each thread's item list loaded, since it was filled here instead of
                    // through its own Load.
                    item.Items.SyncState = SyncState.Complete;

                    item.EndEdit();
                    item.AcceptChanges();
                }

                //排序
                SortByTime();

                // Complete is set only after sorting. An exception anywhere above leaves Error
                // instead, and the list then holds whatever threads had been added so far.
                this.syncState = SyncState.Complete;
            }
            catch
            {
                this.syncState = SyncState.Error;
            }
            finally
            {
                message.Dispose();
            }

            // AsyncTask receives true only for a complete load.
            return this.syncState == SyncState.Complete;          
        }

        private void SortByTime()
        {
            // Newest thread first through TimeComparer.
            base.ListSort(new TimeComparer());
        }

        /// <summary>
        /// The list is read-only: both Save overloads throw NotSupportedException, matching
        /// SyncSupports of Read.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Explicit interface members forward to the typed methods, so ISmsThreadList callers get
        /// the same objects.
        /// </summary>
        ISmsThread ISmsThreadList.Find(int id)
        {
            return this.Find(id);
        }

        ISmsThread ISmsThreadList.Add(int id)
        {
            // Through the interface a thread is added with an empty number.
            return this.Add(id, string.Empty);
        }

        /// <summary>
        /// Linear search returning the first thread with the id, or null; nothing here enforces
        /// unique ids.
        /// </summary>
        public SymbianSmsThread Find(int id)
        {
            foreach (SymbianSmsThread thread in this)
            {
                if (thread.Id == id)
                    return thread;
            }
            return null;
        }

        ISmsThread ISmsThreadList.Find(string[] numbers)
        {
            return this.Find(numbers);
        }

        /// <summary>
        /// Returns the first thread whose number array matches through StringArrayEquals, or null.
        /// </summary>
        public SymbianSmsThread Find(string[] numbers)
        {
            foreach (SymbianSmsThread thread in this)
            {
                if (thread.Numbers.StringArrayEquals(numbers))
                    return thread;
            }
            return null;
        }

        #endregion

        #region IMobileResource Members

        /// <summary>
        /// No sync methods are advertised, and SyncSupports reports reading only.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        #endregion

        #region ISmsThreadList Members

        void ISmsThreadList.Clear()
        {
            this.Clear();
        }

        bool ISmsThreadList.Remove(ISmsThread item)
        {
            return this.Remove(item);
        }

        void ISmsThreadList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        ISmsThread ISmsThreadList.this[int index]
        {
            get { return this[index]; }
        }
        #endregion

        #region ISmsThreadList Members

        /// <summary>
        /// Exposes the base list's SyncVersion through IMobileReadSync.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        #endregion
    }
    #endregion

    #region SymbianSmsItemList

    /// <summary>
    /// 字符线程中包括着所有的SMS
    /// </summary>
    class SymbianSmsItemList : DataItemList<SmsItem, ISmsItem>,
        ISmsItemList, IMobileReadSync
    {
        /// <summary>
        /// Orders messages by Time ascending, oldest first; the thread list's LoadSMS relies on
        /// this to find the newest message at the end.
        /// </summary>
        public class SmsTimeComparer : IComparer<SmsItem>
        {
            #region IComparer<SmsItem> Members

            public int Compare(SmsItem a, SmsItem b)
            {
                return a.Time.CompareTo(b.Time);
            }

            #endregion
        }

        /// <summary>
        /// Owning thread: new items take its Id as threadid, and its IsAllThread, Id and Number
        /// decide which messages Load keeps.
        /// </summary>
        SymbianSmsThread thread;
        SyncState syncState;

        internal SymbianSmsItemList(SymbianSmsThread thread)
        {
            this.thread = thread;
        }

        #region IDataItemList Members

        ISmsItem ISmsItemList.Add(SmsType SmsType, string numbers, string body)
        {
            return this.Add(SmsType, numbers, body);
        }

        /// <summary>
        /// Builds a new message bound to the owning thread, stamped with DateTime.Now and SendState
        /// None, and appends it; the item gets a random Id from the SmsItem constructor.
        /// </summary>
        public SmsItem Add(SmsType SmsType, string numbers, string body)
        {
            SmsItem sms = new SmsItem(thread);
            sms.SmsType = SmsType;
            sms.Number = numbers;
            sms.Body = body;
            sms.Time = DateTime.Now;
            sms.SendState = SmsSendState.None;

            Add(sms);

            return sms;
        }

        /// <summary>
        /// Copies a message read from the device into this list. The new item keeps type, number,
        /// body, read flag and time and is tied to this thread's Id; the source's Id, FolderId and
        /// ItemUID are not carried over.
        /// </summary>
        internal SmsItem AddSms(SmsItem item)
        {
            SmsItem sms = Add(item.SmsType, item.Number, item.Body);
           
            sms.Read = item.Read;
            // The source SendState is replaced by the folder mapping: folder 3 gives Sent, 2
            // Failed, 5 Queue, any other None.
            sms.SendState = SmsItem.FolderIdToState(item.FolderId);
            sms.Time = item.Time;
            sms.Record.threadid = this.thread.Id;
            sms.AcceptChanges();

            return sms;
        }

        internal void SortByTime()
        {
            base.ListSort(new SmsTimeComparer());
        }

        /// <summary>
        /// Linear search by Id returning the first match, or null.
        /// </summary>
        public ISmsItem Find(int id)
        {
            foreach (SmsItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        ISmsItem ISmsItemList.Find(int id)
        {
            return this.Find(id);
        }

        #endregion

        #region IMobileListSync Members

        /// <summary>
        /// Same pattern as the thread list's Load: Running is set before the task starts and
        /// LoadSMS decides the final state.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Running;
            AsyncTask task = new AsyncTask(LoadSMS, null, callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// The all-messages thread keeps every message; any other thread keeps only its own.
        /// </summary>
        private bool LoadSMS(AsyncTask task, object userState)
        {
            if (thread.IsAllThread)
                return LoadAllSMS(task, userState);
            else
                return LoadThreadSMS(task, userState);
        }

        /// <summary>
        /// Clears the list and refills it with every phone and SIM message in the order read,
        /// without sorting and without touching the thread's counts.
        /// </summary>
        internal bool LoadAllSMS(AsyncTask task, object userState)
        {
            base.ListClear();

            MessageSDK message = null;
            try
            {
                message = new MessageSDK(thread.Owner, SmsType.Phone);

                message.ProgressChanged = task.OnProgress;
                // The phone pass reports progress from 0 to 25 and the SIM pass from 25 to 50.
                // LoadItems keeps its items across passes, so the list the SIM pass returns holds
                // the messages of both passes.
                message.LoadItems(0, 25);
                
                // Switches the same reader to the SIM store before the second pass.
                message.Init(SmsType.Sim);
                List<SmsItem> list = message.LoadItems(25, 50);

                task.OnProgress(50);

                // Same 50..100 progress mapping as the thread list; for 3 messages it reports 66,
                // 83 and 100.
                int index = 1;
                int count = list.Count;
                int oldProgress = 0;
                foreach (SmsItem sms in list)
                {
                    //添加记录
                    AddSms(sms);

                    int progress = 50 + (index * 50 / count);

                    if (progress != oldProgress)
                    {
                        task.OnProgress(progress);
                        oldProgress = progress;
                    }
                    index++;
                }

                this.syncState = SyncState.Complete;
            }
            catch
            {
                this.syncState = SyncState.Error;
            }
            finally
            {
                if (message != null)
                    message.Dispose();
            }

            return this.syncState == SyncState.Complete;          
        }

        /// <summary>
        /// Loads both stores like LoadAllSMS but keeps only messages that belong to this thread,
        /// then recomputes the thread's message and unread counts. Unlike the thread-list load, it
        /// does not sort the items or update Time and Snippet.
        /// </summary>
        internal bool LoadThreadSMS(AsyncTask task, object userState)
        {
            base.ListClear();

            MessageSDK message = null;
            try
            {
                message = new MessageSDK(thread.Owner, SmsType.Phone);

                message.ProgressChanged = task.OnProgress;

                message.LoadItems(0, 25);
                
                // Same two-pass load as LoadAllSMS. The list from the SIM pass holds both passes.
                message.Init(SmsType.Sim);
                List<SmsItem> list = message.LoadItems(25, 50);

                task.OnProgress(50);

                int index = 1;
                int count = list.Count;
                int oldProgress = 0;
 
                foreach (SmsItem sms in list)
                {
                    // Number-less messages go only to the thread with id 0, the one the thread
                    // list uses for them.
                    if (string.IsNullOrEmpty(sms.Number))
                    {
                        if (thread.Id == 0)
                            AddSms(sms);
                    }
                    else if (string.Equals(sms.Number, thread.Number, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Matches on the thread's first number only, ignoring case under the
                        // current culture; other numbers of a multi-number thread are not
                        // compared.
                        AddSms(sms);
                    }

                    int progress = 50 + (index * 50 / count);

                    if (progress != oldProgress)
                    {
                        task.OnProgress(progress);
                        oldProgress = progress;
                    }
                    index++;
                }


                //计算线程的未读数, 总数
                thread.BeginEdit();
                // Counts come from what was kept, so a thread whose number matches nothing ends
                // with both counts at 0.
                thread.Record.msgcount = base.Count;
                thread.Record.unreadcount = 0;
                foreach (SmsItem item in this)
                {
                    if (!item.Read)
                        thread.Record.unreadcount++;
                }
                thread.EndEdit();
                thread.AcceptChanges();

                this.syncState = SyncState.Complete;
            }
            catch
            {
                this.syncState = SyncState.Error;
            }
            finally
            {
                if (message != null)
                    message.Dispose();
            }

            return this.syncState == SyncState.Complete;          
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            //此项不会被使用
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            //此项不会被使用
            return null;
        }
        #endregion

        #region IMobileResource Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        /// <summary>
        /// The internal setter lets the thread list mark this list Complete after filling it
        /// directly.
        /// </summary>
        public SyncState SyncState
        {
            get { return this.syncState; }
            internal set { this.syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read ; }
        }
        #endregion

        #region ISmsItemList Members

        void ISmsItemList.Clear()
        {
            this.Clear();
        }

        /// <summary>
        /// Interface members forward to the base list's Clear, Remove and RemoveAt.
        /// </summary>
        bool ISmsItemList.Remove(ISmsItem item)
        {
            return this.Remove(item);
        }

        void ISmsItemList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        ISmsItem ISmsItemList.this[int index]
        {
            get { return this[index]; }
        }
        #endregion

        #region ISmsItemList Members

        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        #endregion
    }

    #endregion

    #region SmsItem
    /// <summary>
    /// SMS条目
    /// </summary>
    partial class SmsItem : DataItem<SmsItem.SmsRecord>, ISmsItem, IPIMItem
    {
        /// <summary>
        /// Field bag behind SmsItem; each property reads or writes one of these fields.
        /// </summary>
        public class SmsRecord : DataRecord
        {
            /// <summary>
            /// SMS的ID
            /// </summary>
            public int id;
            /// <summary>
            /// 正文
            /// </summary>
            public string content;
            /// <summary>
            /// 号码
            /// </summary>
            public string number;
            /// <summary>
            /// SMS类型
            /// </summary>
            public SmsType smstype;
            /// <summary>
            /// 时间
            /// </summary>
            public DateTime time;
            /// <summary>
            /// 发送状态
            /// </summary>
            public SmsSendState sendstate;
            /// <summary>
            /// 联系人ID
            /// </summary>
            public string contactid;
            /// <summary>
            /// 线程ID
            /// </summary>
            public int threadid;
            /// <summary>
            /// 是否锁定
            /// </summary>
            public bool locked;
            /// <summary>
            /// 是否已读
            /// </summary>
            public bool read;
            /// <summary>
            /// 文件夹的ID
            /// </summary>
            public int folderid;
            /// <summary>
            /// Bytes copied from CA_ITEM_ID when the item is read from the device, exposed as
            /// ItemUID.
            /// </summary>
            public byte[] itemUid;
        }

        /// <summary>
        /// Owning thread, set only by the constructors that create new messages; sending uses it to
        /// reach the device.
        /// </summary>
        SymbianSmsThread thread;

        /// <summary>
        /// Builds an item from a CA_MMS_DATA record: addresses through ParseAddrs, raw data copied
        /// into MMSData, then time, status, type and ids.
        /// </summary>
        internal SmsItem(ThirdParty.Nokia.CA_MMS_DATA caMsg, ThirdParty.Nokia.CA_ITEM_ID caId)
        {
            this.ParseAddrs(caMsg.pAddress, caMsg.bAddressCount);

            //解析出binary数据, 用于后面发送
            this.MMSData = new byte[caMsg.iDataLength];
            // Copies iDataLength bytes from the native pointer into a managed array, so the item
            // no longer depends on that memory.
            Marshal.Copy(caMsg.pbData, this.MMSData, 0, caMsg.iDataLength);

            this.Time = PCSuitFormat.ConvertPIMDataDate(caMsg.messageDate); 
            // Each status sets either Read or SendState, never both; a status not listed leaves
            // both at their defaults. Here both a new delivery report and sent give Sent.
            switch (ThirdParty.Nokia.CADataDefinitions.CA_GET_MESSAGE_STATUS(caMsg.iInfoField))
            {
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_NEW_DELIVERY_REPORT:
                case  ThirdParty.Nokia.CA_Msg_State.CA_MSG_SENT:
                    this.SendState = SmsSendState.Sent;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_UNREAD:
                    this.Read = false;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_READ:
                    this.Read = true;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_DELIVERED:
                    this.SendState = SmsSendState.Queue;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_NOT_DELIVERED:
                    this.SendState = SmsSendState.Failed;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_NEW_NOTIFICATION:
                    this.SendState = SmsSendState.Unsent;
                    break;
            }

            //设置SMS类型
            SmsType = SmsType.Sim;
            // Type is fixed to Sim for this overload; folder, temporary id and uid all come from
            // caId.
            FolderId = caId.iFolderId;

            ItemId = caId.iTemporaryID;
            ItemUID = new byte[caId.iUidLen];
            // Copied byte for byte from unmanaged memory; an iUidLen of 0 gives an empty array.
            Marshal.Copy(caId.pbUid,  ItemUID, 0, caId.iUidLen);
        }

        /// <summary>
        /// Builds an item from a CA_DATA_MSG record. The body is read only when the data is
        /// non-empty, Unicode and has a non-null pointer; otherwise Body is not set.
        /// </summary>
        public SmsItem(ThirdParty.Nokia.CA_DATA_MSG caMsg, ThirdParty.Nokia.CA_ITEM_ID caId)
        {
            ParseAddrs(caMsg.pAddress, caMsg.bAddressCount);

            if (caMsg.iDataLength > 0 && 
                ThirdParty.Nokia.CADataDefinitions.CA_GET_DATA_FORMAT(caMsg.iInfoField) == ThirdParty.Nokia.CA_Data_Format.CA_DATA_FORMAT_UNICODE)
            {
                // PtrToStringUni takes a character count, so a 10-byte body reads as 5 UTF-16
                // characters.
                if (caMsg.pbData != IntPtr.Zero)
                {
                    //ItemDataLength 是以byte为单位的长度, 读取时需要变换为以2bytes为单位
                    string body = Marshal.PtrToStringUni(caMsg.pbData, caMsg.iDataLength / 2);
                    Body = body;
                }
            }

            Time = PCSuitFormat.ConvertPIMDataDate(caMsg.messageDate); 
            // Same status mapping as the other overload, with sent listed as its own case.
            switch (ThirdParty.Nokia.CADataDefinitions.CA_GET_MESSAGE_STATUS(caMsg.iInfoField))
            {
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_NEW_DELIVERY_REPORT:
                    this.SendState = SmsSendState.Sent;
                    break;
                case  ThirdParty.Nokia.CA_Msg_State.CA_MSG_UNREAD:
                    this.Read = false;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_READ:
                    this.Read = true;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_DELIVERED:
                    this.SendState = SmsSendState.Queue;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_NOT_DELIVERED:
                    this.SendState = SmsSendState.Failed;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_SENT:
                    this.SendState = SmsSendState.Sent;
                    break;
                case ThirdParty.Nokia.CA_Msg_State.CA_MSG_NEW_NOTIFICATION:
                    this.SendState = SmsSendState.Unsent;
                    break;

            }

            //设置SMS类型
            SmsType = SmsType.Phone;
            // After the type is set to Phone, folder and ids are copied from caId as in the other
            // overload.
            FolderId = caId.iFolderId;

            ItemId = caId.iTemporaryID;
            ItemUID = new byte[caId.iUidLen];
            Marshal.Copy(caId.pbUid, ItemUID, 0, caId.iUidLen);
        }


        /// <summary>
        /// 构造一个空的SMS
        /// </summary>
        internal SmsItem(SymbianSmsThread thread)
        {
            this.thread = thread;
            // Random is seeded from a fresh Guid's hash, so each item gets its own seed; Next
            // gives a non-negative int, and the value is not checked against other items.
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.threadid = thread.Id;
        }

        /// <summary>
        /// Same as the empty form, but also fills number, content and type.
        /// </summary>
        internal SmsItem(SymbianSmsThread thread, string toNumber, string content, SmsType smstype)
        {
            this.thread = thread;
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.number = toNumber;
            Record.content = content;
            Record.smstype = smstype;
            Record.threadid = thread.Id;
        }

        /// <summary>
        /// Maps a device folder id to a send state: 3 gives Sent, 2 Failed, 5 Queue, and 1, 4 or
        /// any other id give None. Example: FolderIdToState(5) returns Queue.
        /// </summary>
        internal static SmsSendState FolderIdToState(int folderId)
        {
            switch (folderId)
            {
                case 1:
                case 4:
                    return SmsSendState.None;
                case 2:
                    return SmsSendState.Failed;
                case 3:
                    return SmsSendState.Sent;
                case 5:
                    return SmsSendState.Queue;
                default: 
                    return SmsSendState.None;
            }
        }

        #region ISmsItem Members

        /// <summary>
        /// Runs OnSendSms on an AsyncTask; the completion handler learns success from its bool
        /// result.
        /// </summary>
        internal IAsyncTask Send(SyncCompletedHandler completed, object userState)
        {
            //直接添加到Outbox就可以了
            AsyncTask task = new AsyncTask(this.OnSendSms, null, completed, userState);
            task.Start();

            return task;
        }

        /// <summary>
        /// Steps: mark Unsent, find the outbox folder id, write the item through MessageSDK, then
        /// mark Sent, reporting progress 0, 20 and 100.
        /// </summary>
        private bool OnSendSms(AsyncTask task, object userState)
        {
            task.OnProgress(0);
            
            this.SendState = SmsSendState.Unsent;

            List<PIMFolder> folders;
            // The folder list is read for the connected device's PSN inside a using block, so the
            // content reader is released before the write begins.
            using (PIMContentSDK content = new PIMContentSDK(thread.Owner.Device.Connection.DeviceInfo.PSN, PIMContentSDK.PIM_TYPE.SMS))
            {
                content.TraverseFolder(0, 20);
                folders = content.Folders;
            }

            foreach (PIMFolder folder in folders)
            {
                // The folder is chosen by the exact name predefoutbox; if none matches, FolderId
                // keeps its current value.
                if (folder.Name == "predefoutbox")
                {
                    this.FolderId = folder.Id;
                    break;
                }
            }

            task.OnProgress(20);
            // On a failed write the method returns false with SendState still Unsent and progress
            // stopped at 20.
            using (MessageSDK message = new MessageSDK(thread.Owner, this.SmsType))
            {
                // Sending means placing the item in the chosen folder. The state becomes Sent as
                // soon as AddSMS succeeds, not when the network delivers it.
                if (!message.AddSMS(this))
                    return false;
            }

            // Reached only after a successful write.
            this.AcceptChanges();

            task.OnProgress(100);

            this.SendState = SmsSendState.Sent;

            return true;
        }

        #endregion

        #region IDataItem Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

         #region ISmsItem Members

        /// <summary>
        /// Always null: no attachments are exposed.
        /// </summary>
        public IAttachmentList Attachments
        {
            get { return null; }
        }

        /// <summary>
        /// Raw bytes copied from a CA_MMS_DATA record; the other constructors leave it unset.
        /// </summary>
        internal byte[] MMSData { get; set; }

        public string Body
        {
            get 
            { 
                return Record.content; 
            }
            set 
            {
                Record.content = value; 
            }
        }

        public string ContactId
        {
            get
            {
                return Record.contactid;
            }
            set
            {
                Record.contactid = value;
            }
        }

        public int Id
        {
            get 
            {
                return Record.id; 
            }
        }

        public bool Locked
        {
            get
            {
                return Record.locked;
            }
            set
            {
                Record.locked = value;
            }
        }

        public string Number
        {
            get 
            { 
                return Record.number;
            }
            set
            {
                Record.number = value;
            }
        }

        public bool Read
        {
            get 
            { 
                return Record.read; 
            }
            set 
            {
                Record.read = value; 
            }
        }

        public SmsSendState SendState
        {
            get
            {
                return Record.sendstate;
            }
            set
            {
                Record.sendstate = value;
            }
        }

        public SmsType SmsType
        {
            get 
            { 
                return Record.smstype; 
            }
            set
            {
                Record.smstype = value;
            }
        }

        public int ThreadId
        {
            get 
            { 
                return Record.threadid; 
            }
        }

        public DateTime Time
        {
            get
            {
                return Record.time;
            }
            set
            {
                Record.time = value;
            }
        }

        #endregion

        #region IPIMItem Members

        /// <summary>
        /// ItemId and Id share Record.id, so the temporary id set by the native constructors is
        /// also the item's Id, and setting ItemId changes Id.
        /// </summary>
        public int ItemId
        {
            get
            {
                return Record.id;
            }
            set
            {
                Record.id = value;
            }
        }

        public int FolderId
        {
            get
            {
                return Record.folderid;
            }
            set
            {
                Record.folderid = value;
            }
        }

        public byte[] ItemUID
        {
            get
            {
                return Record.itemUid;
            }
            set
            {
                Record.itemUid = value;
            }
        }

        /// <summary>
        /// Always empty, and the setter discards any value.
        /// </summary>
        public string Subject
        {
            get
            {
                //Symbian平台上, MM支持的SMSType不支持Subject, 但是需要接口
                return string.Empty;
            }
            set
            {

            }
        }

        #endregion

    }

    #endregion

    #region SymbianSmsThread
    /// <summary>
    /// 短信线程
    /// </summary>
    class SymbianSmsThread : DataItem<SymbianSmsThread.ThreadRecord>, 
        ISmsThread
    {
        /// <summary>
        /// Fields behind SymbianSmsThread properties: counts, time and snippet are filled by the
        /// load methods, and names are filled on demand from the device's contacts.
        /// </summary>
        public class ThreadRecord : DataRecord
        {
            /// <summary>
            /// 线程ID
            /// </summary>
            public int id;
            /// <summary>
            /// 消息的条数
            /// </summary>
            public int msgcount;
            /// <summary>
            /// 未读条数
            /// </summary>
            public int unreadcount;
            /// <summary>
            /// 简介
            /// </summary>
            public string snippet;
            /// <summary>
            /// 时间
            /// </summary>
            public DateTime time;
            /// <summary>
            /// 是否已读
            /// </summary>
            public bool read;
            /// <summary>
            /// 联系人的号码
            /// </summary>
            public string[] numbers;
            /// <summary>
            /// 联系人的名称
            /// </summary>
            public SmsContactName[] names;

            /// <summary>
            /// Starts numbers as a ten-slot array; each thread constructor shown replaces it.
            /// </summary>
            public ThreadRecord()
            {
                this.numbers = new string[10];
            }
        }

        SMSManager owner;
        /// <summary>
        /// 正文
        /// </summary>
        SymbianSmsItemList sms;

        /// <summary>
        /// True only for the manager's all-messages thread, which makes its item list keep every
        /// message on Load.
        /// </summary>
        bool isAllThread;

        /// <summary>
        /// Multi-number thread with a last time; its item list is created bound to this thread.
        /// </summary>
        internal SymbianSmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
        {
            this.owner = owner;
            this.sms = new SymbianSmsItemList(this);
            Record.id = id;
            Record.numbers = numbers;
            Record.time = lastTime;
        }

        internal SymbianSmsThread(SMSManager owner, int id, string number)
            : this(owner, id, number, false)
        {
        }

        /// <summary>
        /// Stores the single number as a one-element array and records whether this is the
        /// all-messages thread.
        /// </summary>
        internal SymbianSmsThread(SMSManager owner, int id, string number, bool isAllThread)
        {
            this.owner = owner;
            this.isAllThread = isAllThread;
            this.sms = new SymbianSmsItemList(this);
            Record.id = id;
            Record.numbers = new string[] { number };
        }

        #region ISmsThread Members
        /// <summary>
        /// 发送SMS 
        /// </summary>
        /// <param name="task">返回task, 可以用来取消操作</param>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            // An empty number or content returns null with a null task and adds nothing; otherwise
            // the message is added to this thread's list before sending starts.
            if (!string.IsNullOrEmpty(toNumber) && !string.IsNullOrEmpty(content))
            {
                SmsItem sms = Items.Add(smsType, toNumber, content);
                task = sms.Send(completed, null);
                return sms;
            }
            else
            {
                task = null;
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Looks up each number in the device contact list through FindByNumber. Numbers without a
        /// contact get an entry holding only the number, so names has one entry per number in the
        /// same order. When numbers is null or empty, names is left as it was.
        /// </summary>
        private void GetContactNames()
        {
            //需要取得线程中所有号码所对应的联系人的姓名
            if (Record.numbers != null && Record.numbers.Length > 0)
            {
                IContactList contacts = owner.Device.ContactManager.Contacts;
                List<SmsContactName> list = new List<SmsContactName>();

                foreach (string number in Record.numbers)
                {
                    IContact contact = contacts.FindByNumber(number);
                    SmsContactName info;
                    if (contact != null)
                    {
                        info = new SmsContactName()
                        {
                            Number = number,
                            ContactId = contact.Id,
                            ContactName = contact.FullName,
                        };
                    }
                    else
                    {
                        info = new SmsContactName() { Number = number };
                    }
                    list.Add(info);
                }
                Record.names = list.ToArray();
            }
        }

        /// <summary>
        /// Save and Load return null; a thread's content is filled through its item list and the
        /// thread list.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #region ISmsThread Members
        public bool IsAllThread
        {
            get { return this.isAllThread; }
        }

        internal SMSManager Owner
        {
            get { return this.owner; }
        }

        public bool AllRead
        {
            get
            {
                return Record.read;
            }
        }

        /// <summary>
        /// Names are looked up on first access and kept in Record.names. The result is the name of
        /// the first number, which carries no contact name when that number matched no contact.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (this.Record.names == null || this.Record.names.Length == 0)
                {
                    GetContactNames();
                }

                //显示名称是根据线程中所有号码与当前设备的联系人进行对比所得出来的
                if (this.Record.names != null && this.Record.names.Length > 0)
                    return this.Record.names[0].ContactName;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Same on-demand lookup as DisplayName; when the thread has no numbers, names stays
        /// unfilled and this returns it unchanged.
        /// </summary>
        public SmsContactName[] Names
        {
            get
            {
                if (this.Record.names == null || this.Record.names.Length == 0)
                {
                    GetContactNames();
                }
                return this.Record.names;
            }
        }
        /// <summary>
        /// 线程的ID
        /// </summary>
        public int Id
        {
            get
            {
                return Record.id;
            }
            internal set
            {
                Record.id = value;
            }
        }

        ISmsItemList ISmsThread.Items
        {
            get { return this.sms; }
        }

        /// <summary>
        /// Typed view of the same list the interface property returns.
        /// </summary>
        public SymbianSmsItemList Items
        {
            get { return this.sms; }
        }
        /// <summary>
        /// 没有阅读的SMS条数
        /// </summary>
        public int UnReadCount
        {
            get
            {
                return Record.unreadcount;
            }
        }
        /// <summary>
        /// SMS的总条数
        /// </summary>
        public int MessageCount
        {
            get
            {
                return Record.msgcount;
            }
        }

        public string[] Numbers
        {
            get
            {
                return this.Record.numbers;
            }
        }
        /// <summary>
        /// 线程的第一个号码
        /// </summary>
        public string Number
        {
            get
            {
                // Returns an empty string when the thread has no numbers.
                if(Record.numbers.Length > 0)
                    return Record.numbers[0];
                return string.Empty;
            }
        }

        public string Snippet  
        {
            get
            {
                return Record.snippet;
            }
            internal set
            {
                Record.snippet = value;
            }
        }

        public DateTime Time
        {
            get
            {
                return Record.time;
            }
            internal set
            {
                Record.time = value;
            }
        }

        #endregion
    }
    #endregion

    #region SMSManager
    /// <summary>
    /// SMS管理器
    /// </summary>
    class SMSManager : ISmsManager, IMobileResManager
    {
        SymbianDevice device;

        /// <summary>
        /// Fixed value returned unchanged by Capacitabilities.
        /// </summary>
        const SmsCapacitabilities capacitities = (SmsCapacitabilities)50;

        /// <summary>
        /// Threads grouped by number, filled when Threads.Load runs.
        /// </summary>
        SymbianSmsThreadList threads;

        /// <summary>
        /// 包含所有SMS的线程, 发送的SMS也加入其中
        /// </summary>
        SymbianSmsThread sendingThread;

        public SMSManager(SymbianDevice device)
        {
            this.device = device;
            this.threads = new SymbianSmsThreadList(this);
            // The all-messages thread has id 0 and an empty number, like the number-less thread of
            // the thread list, but isAllThread makes its Load keep every message.
            this.sendingThread = new SymbianSmsThread(this, 0, string.Empty, true);
        }

        #region ISmsManager Members

        /// <summary>
        /// Manager-level sends go into the all-messages thread rather than a numbered thread, with
        /// the same checks for empty input.
        /// </summary>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            if (!string.IsNullOrEmpty(toNumber) && !string.IsNullOrEmpty(content))
            {
                SmsItem sms = sendingThread.Items.Add(smsType, toNumber, content);
                task = sms.Send(completed, null);
                return sms;
            }
            else
            {
                task = null;
                return null;
            }
        }

        /// <summary>
        /// ClearAll, PrepareSave and CheckSave return null without doing anything.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        private void OnSmsNotification(SmsNotificationEventArgs e)
        {
            // Copies the event to a local before the null check, so a handler removed between the
            // check and the call does not cause a null reference.
            SmsNotificationEventHandler handler = SmsNotification;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Uses the all-messages list once it has loaded, since it holds both phone and SIM
        /// messages; otherwise it sums the threads' items, which come only from the phone store.
        /// Example: threads with 3 and 2 messages give 5 until AllSms finishes loading.
        /// </summary>
        public int SMSCount
        {
            get
            {
                if (sendingThread.Items.SyncState == SyncState.Complete)
                    return sendingThread.Items.Count;

                int count = 0;
                foreach (SymbianSmsThread thread in threads)
                {
                    count += thread.Items.Count;
                }
                return count;
            }
        }

        public SymbianDevice Device
        {
            get { return this.device; }
        }

        public ISmsThreadList Threads
        {
            get { return this.threads; }
        }

        ISmsThreadList ISmsManager.Threads
        {
            get { return this.threads; }
        }

        ISmsItemList ISmsManager.AllSms
        {
            // AllSms is the sending thread's item list, so messages sent through the manager
            // appear in it.
            get { return sendingThread.Items; }
        }

        public SymbianSmsItemList AllSms
        {
            get { return sendingThread.Items; }
        }

        public SmsCapacitabilities Capacitabilities
        {
            get { return capacitities; }
        }

        public event SmsNotificationEventHandler SmsNotification;

        #endregion
    }
    #endregion

}
