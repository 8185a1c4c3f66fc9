/*
 * Numbers data categories for recovery scans, 0 for none through 15 for music; IScanManager and
 * ScanMode key their counts and current type by it.
 */
namespace ZALRELIN.Device
{
    public enum RecoverDataType
    {
        SE_NONE = 0,
        SE_Contact = 1,
        SE_Message = 2,
        SE_CallHistory = 3,
        SE_CalendarReminder = 4,
        SE_Notes = 5,
        SE_SafariBookmark = 6,
        SE_VoiceEmail = 7,
        SE_WhatsappMessage = 8,
        SE_VoiceMemo = 9,
        SE_PhotoStream = 10,
        SE_CameraRoll = 11,
        SE_MsgAttachment = 12,
        SE_WhatsappAttachment = 13,
        SE_Photos = 14,
        SE_Music = 15,
        // Names other versions' files give the members above.
        IDT_CONTACTS = SE_Contact,
        IDT_MESSAGE = SE_Message,
        IDT_RECENTCALL = SE_CallHistory,
        IDT_CALENDAR = SE_CalendarReminder,
        IDT_NOTES = SE_Notes,
        IDT_VOICEMEMO = SE_VoiceMemo,
        IDT_WEBBOOKMARK = SE_SafariBookmark,
        IDT_Photo = SE_Photos,
    }
}
