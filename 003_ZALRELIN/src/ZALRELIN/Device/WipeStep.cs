/*
 * Steps a wipe reports through WipeStepChangedEventArgs. Values are implicit positions, None 0
 * through RebootEfficient 20, so inserting a member renumbers everything after it, and the
 * explicit values from Completed = 21 onward continue that sequence.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 表示执行完全或部分清除中的过程中的步骤。
    /// </summary>
    public enum WipeStep
    {
        /// <summary>
        /// None, the zero value, is also named Start and WipeStart.
        /// </summary>
        None,

        /// <summary>
        /// 备份中
        /// </summary>
        Backup,

        /// <summary>
        /// 关闭查找我的iphone
        /// </summary>
        OpenFindMyiPhone,


        /// <summary>
        /// 清除应用
        /// </summary>
        App,

        /// <summary>
        /// 清除媒体文件
        /// </summary>
        Media,

        /// <summary>
        /// 清除图片
        /// </summary>
        Photo,

        /// <summary>
        /// 清除设置
        /// </summary>
        Setting,





        /// <summary>
        /// Contacts through SafariBookmark (7 to 13) mirror the WipeSomeCategory names of the same
        /// items.
        /// </summary>
        Contacts,
        Messages,

        /// <summary>
        /// 通话记录
        /// </summary>
        CallHistory,

        CalendarAndReminder,

        Notes,
        VoiceMemo,
        SafariBookmark,


        /// <summary>
        /// EraserPhoto is 14, separate from Photo (5); the WipeSomePhoto alias points here.
        /// </summary>
        EraserPhoto,
        EraseriTunesBackup,
        /// <summary>
        /// Reboot is 16 and WipeData 17.
        /// </summary>
        Reboot,
        WipeData,


        /// <summary>
        /// BackupiDevice is 18, RestoreiDevice 19, RebootEfficient 20.
        /// </summary>
        BackupiDevice,
        RestoreiDevice,
        RebootEfficient,
        // Names other versions' files give the members above.
        Start = None, WipeStart = None, WipeStepFirst = None,
        WipeAppStep = App, Apps = App, WipeAppData = App, WipeStepInstallApp = App,
        WipeMedia = Media, WipeMeida = Media, Music = Media, FormatMusic = Media, WipeStepVideos = Media,
        WipeStepVideoLib = Media,
        WipePhotoLibraryStep = Photo, WipePhoto = Photo, WipeStepPhotos = Photo,
        WipeSomePhoto = EraserPhoto, WipeStepPhotoLib = EraserPhoto,
        FindMyiPhone = OpenFindMyiPhone,
        WipeSomeContacts = Contacts, WipeContact = Contacts, WipeStepContact = Contacts,
        WipeSomeMessages = Messages, WipeStepSMS = Messages,
        WipeSomeCallHistory = CallHistory, WipeStepCall = CallHistory,
        WipeSomeCalendarandReminder = CalendarAndReminder, WipeStepCalendar = CalendarAndReminder,
        WipeStepReminders = CalendarAndReminder,
        WipeSomeNotes = Notes, WipeStepNotepad = Notes, WipeStepNotesLib = Notes,
        WipeSomeVoiceMemo = VoiceMemo, WipeStepMemos = VoiceMemo,
        WipeAppSafariBookmarkHistory = SafariBookmark, WipeStepBookMark = SafariBookmark,
        WipeItunesbackup = EraseriTunesBackup,
        WipeSomeRestoreiDevice = RestoreiDevice,
        WipeRebootEfficient = RebootEfficient,
        /// <summary>
        /// WipeResetAllSettings maps to Setting (6).
        /// </summary>
        WipeResetAllSettings = Setting,
        WipeRestore = WipeData, WipeStepData = WipeData,
        // Members only other versions' files name.
        Completed = 21, OTG = 22, Event = 23, FormatStorageCard = 24, WipeStepPreCheck = 25,
        /// <summary>
        /// WipeStepEmail (26) and WipeStepVoiceMail (27) extend the explicit range that begins at
        /// Completed = 21.
        /// </summary>
        WipeStepEmail = 26, WipeStepVoiceMail = 27,

    }
}
