using System;
using System.IO;

namespace ZALRELIN.Device.iTunesBackupDevice.Serialization
{
    /// <summary>
    /// Disposable, so callers should dispose it when done.
    /// </summary>
    public interface ISMSDB
        :IBatchDB,IDisposable
    {
        string GetTempPath { get; }
        bool GetCount(out int count);
        bool GetSize(out long size);

        SmsDBThread[] GetThreads();
        /// <summary>
        /// A thread is identified by the combination of id, room name and service type, not by the
        /// id alone.
        /// </summary>
        SmsDBThread GetThread(int threadId, string roomname, SmsDBServiceType threadType);

        SmsDBItem[] GetThreadItems(int threadId, string roomname, SmsDBServiceType threadType);
        /// <summary>
        /// Reads attachment content as a stream; callers are responsible for disposing it.
        /// </summary>
        Stream GetAttachmentStream(AttachmentDBItem attachmentDBItem);

        SmsDBItem[] GetItems();
    }

    /// <summary>
    /// Service of a thread; numbered differently from SmsDBType, where 1 means MMS rather than
    /// iMessage.
    /// </summary>
    public enum SmsDBServiceType
    {
        /// <summary>
        /// 文字短信
        /// </summary>
        SMS = 0,
        /// <summary>
        /// iMessage
        /// </summary>
        IMeassage = 1,
    }

    public enum SmsDBType
    {
        /// <summary>
        /// 文字短信
        /// </summary>
        SMS =0,
        /// <summary>
        /// 彩信
        /// </summary>
        MMS =1,
        /// <summary>
        /// iMessage
        /// </summary>
        IMessage =2,
    }

    public enum SmsDBDirection
    {
        Inbox,
        Outbox,
    }

    /// <summary>
    /// InBox marks received messages; the other values track the sending state of outgoing ones.
    /// </summary>
    public enum SmsDBSendState
    {
        /// <summary>
        /// 空状态
        /// </summary>
        None,
        InBox,
        /// <summary>
        /// 已发送
        /// </summary>
        Sent,
        /// <summary>
        /// 草稿
        /// </summary>
        Draft,
        /// <summary>
        /// 待发送
        /// </summary>
        Pending,
        /// <summary>
        /// 失败
        /// </summary>
        Fail,
        /// <summary>
        /// 发送中
        /// </summary>
        Sending,
    }

    public enum SmsDBChatType
    {
        /// <summary>
        ///  点对点
        /// </summary>
        Chat,
        /// <summary>
        /// 群聊
        /// </summary>
        GroupChat,
    }
}
