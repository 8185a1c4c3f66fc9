using System;

namespace ZALRELIN.Device
{
    public interface ISmsItem
    {
        IAttachmentList Attachments { get; }
        bool Read { get; }
        string Number { get; }
        string Body { get; }
        DateTime Time { get; }
        string Subject { get; }
        SmsType SmsType { get; set; }
        SmsSendState SendState { get; }
        int Id { get; }
    }
}
