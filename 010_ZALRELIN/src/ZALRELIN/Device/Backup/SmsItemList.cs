using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Sms item list
    /// </summary>
    internal class SmsItemList : ReadWriteSyncItemList<SmsItem, ISmsItem>, ISmsItemList
    {
        /// <summary>
        /// Owning thread; new items take its id, and changes to this list mark it modified.
        /// </summary>
        private SmsThread thread;
        /// <summary>
        /// Per-thread counter for new message ids.
        /// </summary>
        private int maxId;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="thread"></param>
        internal SmsItemList(SmsThread thread)
        {
            this.thread = thread;
        }

        /// <summary>
        /// On item changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Clear:
                    // The thread is marked modified only once it is fully loaded, so the ListAdd
                    // calls made while loading do not flag it.
                    if (thread.ItemState == DataItemState.SuccessLoaded)
                    {
                        thread.SetModified();
                    }
                    break;
            }
        }

        /// <summary>
        /// On load
        /// </summary>
        /// <param name="task"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // The items are filled by SmsThreadList while loading, so there is nothing to read
            // here.
            return true;
        }

        /// <summary>
        /// On save
        /// </summary>
        /// <param name="task"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        protected override bool OnSave(AsyncTask task, object userState)
        {
            // The items are written as part of the thread list file, so there is nothing to save
            // separately.
            return true;
        }
       
        /// <summary>
        /// Find
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ISmsItem ISmsItemList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SmsItem Find(int id)
        {
            foreach (SmsItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <returns></returns>
        public SmsItem Add()
        {
            foreach (SmsItem existing in this)
            {
                if (existing.Id > this.maxId)
                    this.maxId = existing.Id;
            }
            SmsItem item = new SmsItem(this.thread);
            // Id is the next counter value within this thread, above every id already in it.
            item.Id = ++this.maxId;
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="smsType"></param>
        /// <param name="number"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public SmsItem Add(SmsType smsType, string number, string body)
        {
            SmsItem item = this.Add();

            item.SmsType = smsType;
            item.Number = number;
            item.Body = body;
            // Time is set through the property, which converts to UTC again; the value passed in
            // is already UTC.
            item.Time = Util.LocalToUtc(DateTime.Now);
            // Stored as waiting to be sent; nothing here sends it.
            item.SendState = SmsSendState.WaitToSend;

            return item;
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="smsType"></param>
        /// <param name="number"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
        {
            return this.Add(smsType, number, body);
        }

        /// <summary>
        /// Unread count
        /// </summary>
        public int UnreadCount
        {
            get
            {
                // Counts live from the items; the UnReadCount stored on the thread is a separate
                // value.
                int count = 0;
                foreach (ISmsItem item in this)
                {
                    if (!item.Read)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Clear
        /// </summary>
        void ISmsItemList.Clear()
        {
            this.Clear();
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool ISmsItemList.Remove(ISmsItem value)
        {
            return this.Remove(value);
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="index"></param>
        void ISmsItemList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        /// <summary>
        /// This[int index]
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        ISmsItem ISmsItemList.this[int index]
        {
            get { return this[index]; }
        }
    }
}
