/*
 * Two kinds of conversion for the iTunes backup code. One shifts DateTime values between local
 * time and UTC while leaving DateTime.MinValue untouched. The other translates SMS type and
 * send-state enums between the Serialization layer's database form and the device interface form.
 * Each enum mapping has a reverse that pairs the same named members, and any value without a case
 * falls back to a default (Text or SMS for types, None for states), so unknown values never throw.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.Utility
{
    internal static class Util
    {
        /// <summary>
        /// DateTime.MinValue is the no-date sentinel used by the IOSUtils converters; it is
        /// returned as is so a time-zone shift cannot move it off that value.
        /// </summary>
        public static DateTime LocalToUtc(DateTime value)
        {
            return value == DateTime.MinValue ? value : value.ToUniversalTime();
        }

        /// <summary>
        /// Same pass-through of DateTime.MinValue as LocalToUtc.
        /// </summary>
        public static DateTime UtcToLocal(DateTime value)
        {
            return value == DateTime.MinValue ? value : value.ToLocalTime();
        }

        /// <summary>
        /// SMS, MMS and IMessage map to Text, MMS and iMessage; anything else becomes Text, so an
        /// unknown database type reads as a plain text message.
        /// </summary>
        public static SmsType ChangeDBSmsTypeToInterfaceSmsType(Serialization.SmsDBType smsDBType)
        {
            switch (smsDBType)
            {
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType.SMS:
                    return SmsType.Text;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType.MMS:
                    return SmsType.MMS;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType.IMessage:
                    return SmsType.iMessage;
                default:
                    return SmsType.Text;
            }
        }

        /// <summary>
        /// Reverse of the mapping above; values without a case are stored as SMS.
        /// </summary>
        public static ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType ChangeSmsTypeToDBSmsType(SmsType smsType)
        {
            switch (smsType)
            {
                case SmsType.Text:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType.SMS;
                case SmsType.MMS:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType.MMS;
                case SmsType.iMessage:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType.IMessage;
                default:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBType.SMS;
            }
        }

        /// <summary>
        /// Seven named states map one to one (Fail to Failed, InBox to Inbox); an unlisted value
        /// becomes None.
        /// </summary>
        public static SmsSendState ChangeDBSmsSendStateToInterfaceSmsSendState(Serialization.SmsDBSendState state)
        {
            switch (state)
            {
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Draft:
                    return SmsSendState.Draft;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Fail:
                    return SmsSendState.Failed;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.InBox:
                    return SmsSendState.Inbox;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.None:
                    return SmsSendState.None;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Pending:
                    return SmsSendState.Pending;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Sending:
                    return SmsSendState.Sending;
                case ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Sent:
                    return SmsSendState.Sent;
                default:
                    return SmsSendState.None;
            }
        }

        /// <summary>
        /// Reverse of the send-state mapping; unlisted values become None.
        /// </summary>
        public static ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState ChangeSmsSendStateToSmsDBSendState(SmsSendState state)
        {
            switch (state)
            {
                case SmsSendState.Sent:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Sent;
                case SmsSendState.Sending:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Sending;
                case SmsSendState.Pending:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Pending;
                case SmsSendState.None:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.None;
                case SmsSendState.Inbox:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.InBox;
                case SmsSendState.Failed:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Fail;
                case SmsSendState.Draft:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.Draft;
                default:
                    return ZALRELIN.Device.iTunesBackupDevice.Serialization.SmsDBSendState.None;
            }
        }
    }
}
