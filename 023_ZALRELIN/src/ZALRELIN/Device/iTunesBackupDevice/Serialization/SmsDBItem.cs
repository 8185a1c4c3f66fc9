/*
 * Plain data records for one text message and its attachments: SmsDBItem holds the message fields
 * plus an attachments array, and each AttachmentDBItem points back to its message through
 * smsDBItemId.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.Serialization
{
    public class SmsDBItem : DataRecord
    {
        public int id;
        public string number;
        public string subject;
        public string body;
        public SmsDBType smsType;
        public DateTime time;
        public SmsDBSendState sendState;
        public SmsDBServiceType service;
        public int threadId;
        public bool locked;
        public bool read;
        public AttachmentDBItem[] attachments;
    }

    public class AttachmentDBItem
    {
        public object id;
        public int smsDBItemId;
        public AttachmentDBItemType type;
        public string filename;
        public string location;
        public string mimeType;
        public string value;
    }
}
