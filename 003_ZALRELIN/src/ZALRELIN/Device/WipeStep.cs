namespace ZALRELIN.Device
{
    /// <summary>
    /// 表示执行完全或部分清除中的过程中的步骤。
    /// </summary>
    public enum WipeStep
    {
        /// <summary>
        /// Steps are in sequence from 0; inserting a step renumbers the ones after it.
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
        /// Steps for partial wipe data types follow the full wipe steps.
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
        /// Steps for erasing photos and iTunes backups, then reboot and data wipe.
        /// </summary>
        EraserPhoto,
        EraseriTunesBackup,
        Reboot,
        WipeData,


        /// <summary>
        /// Backup and restore of the device around the wipe.
        /// </summary>
        BackupiDevice,
        RestoreiDevice,
        RebootEfficient,

    }
}
