/*
 * Represents one message conversation backed by an IOSThreadRecord, owning an SmsItemList of its
 * messages and reporting to an SMSManager. Both constructors create the message list, subscribe to
 * its change event and resolve the thread's numbers to contact names. The record-based constructor
 * also raises the manager's highest thread id and copies the record's account id and login onto
 * the manager. Changes to messages mark the thread modified while it is in the Get state, and
 * deleting the thread clears its messages. Most properties map straight onto the record, while
 * MessageCount, IsMadrid and SmsType derive their values from the loaded messages.
 */
namespace ZALRELIN.Device.iTunesBackup
{
    using System;
    using System.Collections.Generic;
    using ZALRELIN.Device.Base;

    internal class SmsThread : DataItem<IOSThreadRecord>, ISmsThread, IRWIntIdKeyDataItem
    {
        /// <summary>
        /// Supplies the device's contact list to LoadNames and receives the highest thread id and
        /// the account fields.
        /// </summary>
        private SMSManager owner;

        private SmsItemList items;

        internal int autoid;

        internal SmsThread(SMSManager owner)
        {
            this.owner = owner;
            this.items = new SmsItemList(this);
            // This subscription is what makes message changes mark this thread modified.
            this.items.ItemChanged += this.OnSmsItemChanged;
            LoadNames();
        }

        internal SmsThread(SMSManager owner, IOSThreadRecord record)
            : base(record)
        {
            this.owner = owner;
            // Keeps owner.maxThreadId at the largest id seen; loading threads 3, 7 and 5 leaves it
            // at 7.
            if (record.id > owner.maxThreadId)
            {
                owner.maxThreadId = record.id;
            }

            this.items = new SmsItemList(this);
            this.items.ItemChanged += this.OnSmsItemChanged;
            LoadNames();
            if (record != null)
            { // \u76f8\u5e94\u66f4\u65b0\u53d1\u4ef6\u4eba\u7684\u4fe1\u606f\uff0c\u65b9\u4fbf\u53d1\u9001
                // Only non-empty values overwrite the manager's fields, so the last loaded thread
                // of each kind wins and empty values leave earlier ones in place.
                if (record.ismadrid)
                {
                    if (!String.IsNullOrEmpty(record.accountId))
                        owner.giMsgAccount_id = record.accountId;
                    if (!String.IsNullOrEmpty(record.accountLogin))
                        owner.giMsgAccount_login = record.accountLogin;
                }
                else
                { // gsms
                    if (!String.IsNullOrEmpty(record.accountId))
                        owner.gSMSAccount_id = record.accountId;
                    if (!String.IsNullOrEmpty(record.accountLogin))
                        owner.gSMSAccount_login = record.accountLogin;
                }
            }
        }

        #region 内部方法

        /// <summary>
        /// Rebuilds Record.names with one entry per number, in the same order; a number matching a
        /// contact by number or email gets that contact's id and full name, others get id 0 and an
        /// empty name. Repeated calls replace the array, and null numbers give an empty array.
        /// </summary>
        internal void LoadNames()
        {
            List<SmsContactName> lName = new List<SmsContactName>();
            if (this.Record.numbers != null)
            {
                foreach (string s in this.Record.numbers)
                {
                    IContact c = owner.Device.ContactManager.Contacts.FindByNumberOrEmail(s);
                    if (c != null)
                    {
                        lName.Add(new SmsContactName() { ContactId = c.Id, ContactName = c.FullName, Number = s });
                    }
                    else
                    {
                        lName.Add(new SmsContactName() { ContactId = 0, ContactName = String.Empty, Number = s });
                    }
                }
            }

            this.Record.names = lName.ToArray();
        }

        private void OnSmsItemChanged(object sender, DataItemChangeEventArgs e)
        {
            // Only changed messages and messages added without a record mark the thread modified,
            // and only while it is in the Get state; other actions and states leave the thread as
            // it is.
            switch (e.Action)
            {
                case DataItemAction.ItemNoRecordChanged:
                case DataItemAction.ItemChanged:
                case DataItemAction.ItemNoRecordAdded:
                    if (this.ItemState == DataItemState.Get)
                    {
                        base.SetModified();
                    }

                    break;
            }
        }

        protected override void OnItemChanged(DataItemAction action)
        {
            // The base handler runs first; then, if the thread is in the Delete state, its
            // messages are cleared as well.
            base.OnItemChanged(action);
            if (this.ItemState == DataItemState.Delete)
            {
                this.items.Clear();
            }
        }

        #endregion

        #region IDataItem

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Creates and starts a task from the callback and state alone, without reading
            // anything from this thread.
            AsyncTask task = new AsyncTask(completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #region ISmsThread

        public SMSManager Owner
        {
            get { return this.owner; }
        }

        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        public string RoomName
        {
            get { return this.Record.roomName; }
            internal set { this.Record.roomName = value; }
        }

        public string ChatIdentifier
        {
            get { return this.Record.chatId; }
            set { this.Record.chatId = value; }
        }

        public int MessageCount
        {
            get
            {
                // Counts loaded messages once the list is fully synced, and otherwise uses the
                // stored count; a record count of 12 with only 3 messages loaded still reports 12.
                if (this.items.SyncState == SyncState.Full)
                {
                    return this.Items.Count;
                }
                else
                {
                    return this.Record.msgcount;
                }
            }
        }

        public int UnReadCount
        {
            get { return this.Record.unreadcount; }
        }

        public string Snippet
        {
            get { return this.Record.snippet; }
        }

        public DateTime Time
        {
            get { return this.Record.time; }
            internal set { this.Record.time = value; }
        }

        public bool AllRead
        {
            get { return this.Record.read; }
        }

        public bool IsMadrid
        {
            get
            {
                // A stored true returns at once; otherwise the first Data message sets the record
                // flag to true and caches it, so later reads skip the scan.
                bool ret = this.Record.ismadrid;
                if (ret)
                {
                    return ret;
                }

                foreach (var item in this.items)
                {
                    if (item.SmsType == SmsType.Data)
                    {
                        ret = true;
                        this.Record.ismadrid = ret;
                        break;
                    }
                }

                return ret;
            }

            set
            {
                // Setting also converts every loaded message, true to Data and false to Text.
                this.Record.ismadrid = value;
                SmsType smsType = value ? SmsType.Data : SmsType.Text;
                foreach (var item in this.items)
                {
                    item.SmsType = smsType;
                }
            }
        }

        public SmsType SmsType
        {
            get
            {
                // Unknown counts as Text. Example: 2 Data and 1 Text give Mixed, 2 Data alone give
                // Data, and with no messages the record's ismadrid flag decides.
                int countData = 0;
                int countText = 0;
                foreach (var item in this.items)
                {
                    switch (item.SmsType)
                    {
                        case SmsType.Data:
                            countData++;
                            break;
                        case SmsType.Text:
                        case SmsType.Unknown:
                            countText++;
                            break;
                    }
                }

                if (countData == 0 && countText == 0)
                {
                    if (this.Record.ismadrid)
                        return SmsType.Data;
                    else
                        return SmsType.Text;
                }

                if (countData > 0 && countText > 0)
                {
                    return SmsType.Mixed;
                }
                else if (countData > 0)
                {
                    return SmsType.Data;
                }
                else if (countText > 0)
                {
                    return SmsType.Text;
                }
                else
                {
                    return SmsType.Mixed;
                }
            }
        }

        public string[] Numbers
        {
            get { return this.Record.numbers; }
            // Setting numbers does not refresh Names; LoadNames must run again for that.
            set { this.Record.numbers = value; }
        }

        public SmsContactName[] Names
        {
            get { return this.Record.names; }
            internal set { this.Record.names = value; }
        }

        public string DisplayName
        {
            get { return this.Record.displayname; }
            set { this.Record.displayname = value; }
        }

        public SmsSendState LastState
        {
            get { return this.Record.laststate; }
        }

        /// <summary>
        /// SMS表彰的短信集合
        /// </summary>
        public SmsItemList Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// ISMSThread:SMS表彰的短信集合
        /// </summary>
        ISmsItemList ISmsThread.Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// 发送一个短信
        /// </summary>
        /// <param name="toNumber">收件人号码</param>
        /// <param name="content">消息</param>
        /// <param name="smsType">短信类型</param>
        /// <param name="completed">回调函数</param>
        /// <param name="task">任务</param>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType,
            SyncCompletedHandler completed, out IAsyncTask task)
        {
            // Sending is not available on this thread type; every call throws, and task is never
            // assigned.
            throw new NotSupportedException();
        }

        #endregion
    }
}
