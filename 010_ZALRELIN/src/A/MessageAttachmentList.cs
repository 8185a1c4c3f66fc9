/*
 * Holds the attachments of one ThreadMessage. New attachments are created through I, which numbers
 * them from a per-list counter, and OD finds one by comparing ids. The load and save hooks XQ and
 * IR report success without reading or writing anything, and the explicit IEI members forward to
 * the base list.
 */
namespace A
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    
    
    /// <summary>附件列表类</summary>
    internal class MessageAttachmentList : PUB<MessageAttachment, HEI> , IEI, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        
        private ThreadMessage message;
        
        /// <summary>
        /// Last id handed out. It starts at zero, so the first attachment of this list instance
        /// gets 1, the next 2, and so on.
        /// </summary>
        private System.Int32 lastId;

        public MessageAttachmentList(ThreadMessage I)
        {
            message = I;
        }

        /// <summary>
        /// Load hook: does no work and always reports success, as does the save hook IR below.
        /// </summary>
        protected override System.Boolean XQ(ITK I, System.Object Z)
        {
            return true;
        }

        protected override System.Boolean IR(ITK I, System.Object Z)
        {
            return true;
        }
        
        /// <summary>添加</summary>
        public HEI I(System.String I, System.String Z, System.String AB, ZALRELIN.Device.MediaType BB)
        {
            // The attachment is created with the owning message, then given the next id before it
            // is added.
            MessageAttachment attachment = new MessageAttachment(message, I, Z, AB, BB);
            attachment.TB = ++(lastId);
            this.Add(attachment);
            return attachment;
        }
        
        /// <summary>查找对象</summary>
        public HEI OD(System.Object I)
        {
            System.Collections.Generic.IEnumerator<HEI> enumerator = ((System.Collections.Generic.IEnumerable<HEI>)(this)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    HEI attachment = ((HEI)(enumerator.Current));
                    // Object.Equals on the boxed Int64 id: a key of 3L matches an attachment with
                    // id 3, while an Int32 3 does not. The first match is returned, or null after
                    // the whole list is scanned.
                    if (System.Object.Equals(((IObjectIdentifiable)(attachment)).TB, I))
                    {
                        return attachment;
                    }
                }
            }
            finally
            {
                if ((enumerator != null))
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }
        
        void IEI.Clear()
        {
            base.Clear();
        }
        
        Boolean IEI.RN(HEI I)
        {
            return base.Remove(I);
        }
        
        void IEI.RemoveAt(Int32 I)
        {
            base.RemoveAt(I);
        }
        
        HEI IEI.get_SN(Int32 I)
        {
            return base[I];
        }
    }
}
