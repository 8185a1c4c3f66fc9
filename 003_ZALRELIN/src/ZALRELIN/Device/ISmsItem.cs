using System;

namespace ZALRELIN.Device
{
    public interface ISmsItem : IMobileItemSync
    {
        IAttachmentList Attachments { get; }
        bool Read { get; set; }
        string Number { get; }
        string Body { get; }
        DateTime Time { get; set; }
        string Subject { get; set; }
        SmsType SmsType { get; set; }
        SmsSendState SendState { get; set; }
        void Delete();
        int Id { get; }
    }
}
