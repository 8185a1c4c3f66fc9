/*
 * Message data shapes nested three levels deep: MessageContent holds thread records, each thread
 * holds its message items, and each item holds its attachments. Attachments extend
 * FileMediaRecord, so they carry file name, path, MIME type, size and thumbnail alongside their
 * own id and type.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;

namespace ZALRELIN.Device.WinPhone.Serialization {
    #region ThreadRecords
    [Obfuscation]
    internal class MessageContent {
        public MsgThreadRecord[] Threads;
    }

    /// <summary>
    /// MessageCount, UnReadCount and Snippet are stored values and are not derived from Items.
    /// </summary>
    [Obfuscation]
    internal class MsgThreadRecord : DataRecord {
        public int Id;
        public int MessageCount;
        public int UnReadCount;
        public bool AllRead;
        public String Snippet;
        public DateTime Time;
        public String[] Numbers;
        public String DisplayName;
        public MsgItemRecord[] Items;
    }
    #endregion

    #region MsgItemRecords
    [Obfuscation]
    internal class MsgItemRecord : DataRecord {
        public int Id;
        public String Content;
        public String Number;
        public SmsType SmsType;
        public DateTime Time;
        public SmsSendState SendState;
        public String ContactId;
        public int ThreadId;
        public bool Locked;
        public bool Read;
        public SmsAttachmentRecord[] Attachments;
    }
    #endregion

    #region SmsAttachmentRecord
    [Obfuscation]
    internal class SmsAttachmentRecord : FileMediaRecord {
        public long Id;
        public String Type;
    }
    #endregion
}
