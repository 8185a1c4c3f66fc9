/*
 * Single-bit categories for a partial wipe, combined with |, e.g. Contacts|Messages = 2|4 = 6;
 * without [Flags], ToString of a combination prints the number.
 */
namespace ZALRELIN.Device
{
    public enum WipeSomeCategory
    {
        None = 0,
        BackupEncry = 1 << 0,
        Contacts = 1 << 1,
        Messages = 1 << 2,
        CallHistory = 1<<3,
        CalendarAndReminder = 1 << 4,
        Notes = 1 << 5,
        VoiceMemo = 1 << 6,
        SafariBookmark = 1 << 7,
        Photo = 1 << 8,
        App = 1<<9,
        RestoreiDevice =1<<10 ,
        WipeData = 1 << 11,
        RebootEfficient = 1 << 12,
        iTunesBackup = 1<<13, 

        OpenFindMyiPhone = 1 << 14,    //is lost phone
        // Names other versions' files give the members above.
        CalendarandReminder = CalendarAndReminder,
        FindMyiPhone = OpenFindMyiPhone,


    }
}
