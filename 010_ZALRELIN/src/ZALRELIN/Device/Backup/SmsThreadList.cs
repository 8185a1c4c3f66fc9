/*
 * Keeps the SMS threads of a backup and moves them to and from the "Messages.list" property list
 * through the device's FileManager. Loading rebuilds SmsThread and SmsItem objects from the stored
 * records and tracks the highest thread Id, and adding a thread assigns the next Id above it.
 * Saving turns threads, items and attachments back into records, refreshes each thread's message
 * count and read flag, and accepts changes only when the write succeeds. Statistics count the
 * messages and add up attachment sizes.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Sms thread list
    /// </summary>
    internal class SmsThreadList : ReadWriteSyncItemList<SmsThread, ISmsThread>, ISmsThreadList,
        IMobileStatistics
    {
        private const string SMSListName = "Messages.list";

        private SMSManager owner;
        /// <summary>
        /// The highest thread Id seen so far. Each Add raises it by one and uses the result, so
        /// with loaded Ids 4 and 9 the next added thread gets 10.
        /// </summary>
        private int maxId;
        
        internal SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }

        private void LoadContent(Serialization.MessageContent content)
        {
            // Clears the list before filling it so that a reload does not duplicate threads; null
            // content just leaves the list empty.
            this.ListClear();
            if (content != null)
            {
                foreach (Serialization.MsgThreadRecord msgThread in content.Threads)
                {
                    SmsThread thread = new SmsThread(this.owner, msgThread);
                    if (thread.Id > this.maxId)
                        this.maxId = thread.Id;
                    this.ListAdd(thread);
                    // The thread is accepted right after being added, and each of its items is
                    // then added and accepted the same way, so freshly loaded entries start
                    // accepted.
                    thread.AcceptChanges();
                    // Items is iterated without a null check, so every stored thread record must
                    // carry an Items array, just as content must carry Threads.
                    foreach (Serialization.MsgItemRecord msgItem in msgThread.Items)
                    {
                        SmsItem item = new SmsItem(thread, msgItem);
                        thread.Items.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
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
            // If LoadPList returns null, LoadContent leaves the list empty and the load still
            // reports true.
            Serialization.MessageContent content = this.owner.Device.FileManager.LoadPList<Serialization.MessageContent>(SMSListName);
            this.LoadContent(content);
            return true;
        }
        
        /// <summary>
        /// On stat loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="stateInfo"></param>
        protected override void OnStatLoaded(object sender, SyncCompletedEventArgs stateInfo)
        {
            // Base handling runs first. Count and size are written only when the statistics load
            // succeeded; otherwise statItem keeps its earlier values.
            base.OnStatLoaded(sender, stateInfo);
            int count = 0;
            long length = 0;
            if (stateInfo.IsSuccessCompleted)
            {
                foreach (ISmsThread thread in this)
                {
                    count += thread.Items.Count;
                    foreach (ISmsItem item in thread.Items)
                    {
                        // Size counts attachments only and message bodies add nothing, so two
                        // messages with attachments of 100 and 250 give Count 2 and Size 350.
                        foreach (IAttachment att in item.Attachments)
                            length += att.Size;
                    }
                }
                statItem.Count = count;
                statItem.Size = length;
            }
        }

        /// <summary>
        /// On save
        /// </summary>
        /// <param name="task"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        protected override bool OnSave(AsyncTask task, object userState)
        {
            Serialization.MessageContent content = new Serialization.MessageContent();
            content.Threads = this.GetRecords<Serialization.MsgThreadRecord>();

            foreach (SmsThread thread in this)
            {
                Serialization.MsgThreadRecord msgThread = thread.Record;
                // Item records are collected per thread, and attachment records are set one level
                // further down, matching the nesting that LoadContent reads back.
                msgThread.Items = thread.Items.GetRecords<Serialization.MsgItemRecord>();
               
                foreach (SmsItem item in thread.Items)
                {
                    Serialization.MsgItemRecord msgItem = item.Record;
                    msgItem.Attachments = item.Attachments.GetRecords<Serialization.MsgAttachmentRecord>();
                }
                // MessageCount and AllRead are recomputed from the current items and UnReadCount
                // instead of being taken from the record, so an UnReadCount of 0 writes AllRead as
                // true.
                msgThread.MessageCount = thread.Items.Count;
                msgThread.AllRead = thread.UnReadCount == 0;
            }
            // AcceptChanges runs only after a successful write, so a failed save leaves changes
            // pending and returns false.
            bool bSuccess = this.owner.Device.FileManager.SavePList(SMSListName, content);
            if (bSuccess)
            {
                this.AcceptChanges();
            }
            return bSuccess;
        }
        
        /// <summary>
        /// Find
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ISmsThread ISmsThreadList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SmsThread Find(int id)
        {
            // A linear search that returns the first thread with a matching Id, or null when none
            // matches.
            foreach (SmsThread thread in this)
            {
                if (thread.Id == id)
                    return thread;
            }
            return null;
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="numbers"></param>
        /// <returns></returns>
        ISmsThread ISmsThreadList.Find(string[] numbers)
        {
            return this.Find(numbers);
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="numbers"></param>
        /// <returns></returns>
        public SmsThread Find(string[] numbers)
        {
            foreach (SmsThread thread in this)
            {
                // Compares the whole Numbers array through StringUtils.StringArrayEquals; the
                // first match wins, and the result is null when none matches.
                if (StringUtils.StringArrayEquals(thread.Numbers, numbers))
                    return thread;
            }
            return null;
        }
       
        ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime)
        {
            SmsThread thread = new SmsThread(this.owner, id, numbers, lastTime);
            // The id argument is not used; the thread gets ++maxId, so its Id stays above every
            // loaded or previously added one.
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }

        ISmsThread ISmsThreadList.Add(int id)
        {
            // Creates a thread with an empty number, name and content and the current time.
            // Because the number is empty, the SmsThread constructor skips the contact lookup.
            return this.Add(id, string.Empty, 0, string.Empty, string.Empty, DateTime.Now);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="id"></param>
        /// <param name="number"></param>
        /// <param name="contactId"></param>
        /// <param name="name"></param>
        /// <param name="content"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public SmsThread Add(int id, string number, int contactId, string name, string content, DateTime time)
        {
            // With an empty name and a non-empty number, the SmsThread constructor looks the
            // number up in the device's contacts to fill in the display name, and the id passed
            // here is again replaced by ++maxId.
            SmsThread thread = new SmsThread(this.owner, id, number, contactId, name, content, time);
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }

        /// <summary>
        /// Clear
        /// </summary>
        void ISmsThreadList.Clear()
        {
            this.Clear();
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool ISmsThreadList.Remove(ISmsThread value)
        {
            return this.Remove(value);
        }

        /// <summary>
        /// Remove at
        /// </summary>
        /// <param name="index"></param>
        void ISmsThreadList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        /// <summary>
        /// This[int index]
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        ISmsThread ISmsThreadList.this[int index]
        {
            get { return this[index]; }
        }
    }
}
