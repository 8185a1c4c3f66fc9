/*
 * Holds the messages of one SmsThread and hands out ids to new ones. Adding, removing or changing
 * a value of an item marks the owning thread as modified, so a save of the thread picks up edits
 * to its messages. Loading and saving the list itself report success at once, with no device work.
 * The explicit interface members forward to the typed base list.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;
    using System.Collections.Generic;

    using ZALRELIN.Device.Backup;

    internal class SmsItemList :
        ReadWriteSyncItemList<SmsItem, ISmsItem>, ISmsItemList, IMobileSync
    {
        private SmsThread thread;

        /// <summary>
        /// Highest id handed out by Add. It starts at 0, so the first added message gets id 1 and
        /// the next gets 2. Items that join the list by other paths do not raise it.
        /// </summary>
        int maxId;

        internal SmsItemList(SmsThread thread)
        {
            this.thread = thread;
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
            // Any other action leaves the thread's state alone.
            var action = e.Action;
            if (action != DataItemAction.Added &&
                action != DataItemAction.Removed &&
                action != DataItemAction.ValueChanged)
            {
                return;
            }

            // Only an Unchanged thread is switched. A New thread stays New, and a thread already
            // modified needs no change.
            if (this.thread.ItemState == DataItemState.Unchanged)
            {
                this.thread.SetModified();
            }
        }

        /// <summary>
        /// Reports success with no device work; the messages are not read here.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        #region ISmsItemList Members

        ISmsItem ISmsItemList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Linear search by Id. With duplicate ids the first in list order wins, and no match
        /// returns null.
        /// </summary>
        public SmsItem Find(int id)
        {
            foreach (SmsItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }

            return null;
        }

        public SmsItem Add()
        {
            var smsItem = new SmsItem(this.thread);
            // The id is assigned before the item joins the list.
            smsItem.Id = ++this.maxId;
            this.Add(smsItem);
            return smsItem;
        }

        public SmsItem Add(SmsType smsType, string number, string body)
        {
            var smsItem = this.Add();
            smsItem.SmsType = smsType;
            smsItem.Number = number;
            smsItem.Body = body;
            smsItem.Time = DateTime.Now.LocalToUtc();
            // New messages start with SendState None.
            smsItem.SendState = SmsSendState.None;
            return smsItem;
        }

        ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
        {
            return this.Add(smsType, number, body);
        }

        public int UnreadCount
        {
            get
            {
                // Counts by scanning every item on each read; nothing is cached.
                var unreadCount = 0;
                foreach (var item in this)
                {
                    if (!item.Read)
                    {
                        unreadCount++;
                    }
                }

                return unreadCount;
            }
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
            get
            {
                return base[index];
            }
        }
        #endregion
    }
}
