/*
 * Plain data holders that SimSmsDB fills for conversations, messages and their attachments.
 * SmsLoadTask wraps them into SmsThread and SmsItem objects.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.BlackBerry
{
    /// <summary>
    /// One conversation. MessageCount counts database rows and can be larger than Items.Length. Ids
    /// is null when no message parsed, and DisplayName is null when there are no contacts and no
    /// conversation name.
    /// </summary>
    public class ThreadRecord : DataRecord
    {
        public int Id;
        public int MessageCount;
        public int UnReadCount;
        public bool AllRead;
        public string Snippet;
        public DateTime Time;
        public string[] Numbers;
        public string DisplayName;
        public SmsRecord[] Items;
        public SmsContactName[] NameArray;

        public string AccountId;
        public List<int> Ids;

        public override string ToString()
        {
            return string.Format("{0}: Id-{1}, MessageCount-{2}, UnReadCount-{3}， Snippet-{4}", this.DisplayName, this.Id, this.MessageCount, this.UnReadCount, this.Snippet);
        }
    }

    /// <summary>
    /// Data definition
    /// </summary>
    [System.Reflection.Obfuscation]
    public class SmsRecord : DataRecord
    {
        public int Id;   
        public string Subject;
        public string Content;    
        public string Number;    
        public SmsType SmsType;       
        public DateTime Time;
        public SmsSendState SendState;
        public string ContactId;
        public int ThreadId;
        public bool Locked;
        public bool Read;

        /// <summary>
        /// Starts as an empty array, so Attachments.Length in ToString works even when no
        /// attachment list was set.
        /// </summary>
        public BB10SmsAttachRecord[] Attachments = new BB10SmsAttachRecord[0];

        public override string ToString()
        {
            return string.Format("{0}: Id-{1}, AttachCount-{2}", this.Content, this.Id, Attachments.Length);
        }
    }

    [System.Reflection.Obfuscation]
    public class BB10SmsAttachRecord : DataRecord
    {
        /// <summary>
        /// Holds the Attachments rowId, which also names the subfolder for files written under
        /// NewAttachFiles.
        /// </summary>
        public long Id;
        public string Type;
        public string FileName;
        public string Extension;
        public string Path;
        public string MimeType;
        /// <summary>
        /// SimSmsDB always leaves this null.
        /// </summary>
        public byte[] Thumbnail;
        public string Title;
        public MediaType MediaType;
        public long Size;
        public DateTime AddedTime;
        public DateTime ModifiedTime;
        public StoreMedium StoreMedium;
    }
}
