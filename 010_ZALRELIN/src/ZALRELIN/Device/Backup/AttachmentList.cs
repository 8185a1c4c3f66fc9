/*
 * Keeps the attachments of one SMS item in memory. OnLoad and OnSave report success without doing
 * any work. Add builds an Attachment for the item and gives it the next id from a counter kept by
 * this list, and Find walks the list to match an id.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    internal class AttachmentList : ReadWriteSyncItemList<Attachment, IAttachment>,
        IAttachmentList
    {
        private SmsItem smsItem;
        /// <summary>
        /// Starts at 0, so the first Add assigns id 1. The counter is not raised past the ids of
        /// attachments added in any other way.
        /// </summary>
        private int maxId = 0;

        public AttachmentList(SmsItem smsItem)
        {
            this.smsItem = smsItem;
        }

        /// <summary>
        /// Returns true without reading anything, so loading the list succeeds and leaves its
        /// contents unchanged.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            var attachment = new Attachment(smsItem, title, fileName, mimeType, mediaType);
            // The pre-increment means ids run 1, 2, 3 and so on within this list.
            attachment.Id = ++maxId;
            switch (attachment.MimeType)
            {
                case "text/plain":
                        base.Add(attachment);
                    break;
                default:
                    base.Add(attachment);
                    break;
            }
            return attachment;
        }

        /// <summary>
        /// object.Equals compares both the boxed type and the value, so the id passed in must have
        /// the same type as attachment.Id: a boxed int 1 does not equal a boxed long 1. Returns the
        /// first match, or null if nothing matches.
        /// </summary>
        public IAttachment Find(object id)
        {
            foreach (IAttachment attachment in this)
            {
                if (object.Equals(attachment.Id, id))
                {
                    return attachment;
                }
            }
            return null;
        }

        #region IAttachmentList 成员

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
            get { return base[index]; }
        }

        #endregion
    }
}
