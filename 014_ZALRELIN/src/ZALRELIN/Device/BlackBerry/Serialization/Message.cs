/*
 * Declares serialized SMS data. A content wrapper holds an array of threads, each with its counts,
 * snippet, numbers and an array of messages. Each message has its text, type, send state, link
 * fields and attachments. SmsThreadList.OnLoad reads MsgThreadRecord arrays and walks each
 * thread's Items.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;

namespace ZALRELIN.Device.BlackBerry.Serialization
{
    [Obfuscation]
    internal class MessageContent
    {
        public MsgThreadRecord[] Threads;
    }

    [Obfuscation]
    internal class MsgThreadRecord : DataRecord
    {
        public int Id;
        public int MessageCount;
        public int UnReadCount;
        public bool AllRead;
        public string Snippet;
        public DateTime Time;
        public string[] Numbers;
        public string DisplayName;
        public MsgItemRecord[] Items;
    }

    [Obfuscation]
    internal class MsgItemRecord : DataRecord
    {
        public int Id;
        public string Content;
        public string Number;
        public SmsType SmsType;
        public DateTime Time;
        public SmsSendState SendState;
        public string ContactId;
        public int ThreadId;
        public bool Locked;
        public bool Read;
        public SmsAttachmentRecord[] Attachments;
    }

    /// <summary>
    /// Attachments reuse every file media field and add a long id and a Type string.
    /// </summary>
    [Obfuscation]
    internal class SmsAttachmentRecord : FileMediaRecord
    {
        public long Id;
        public string Type;
    }
}
