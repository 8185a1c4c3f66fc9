namespace ZALRELIN.Device
{
    /// <summary>
    /// Each category is its own bit, so several can be ORed into one full wipe request.
    /// </summary>
    public enum WipeCategory
    {
        None = 0,
        
        /// <summary>
        /// 擦除备份加密
        /// </summary>
        BackupEncry =1 <<0,

        /// <summary>
        /// 擦除应用
        /// </summary>
        App = 1 << 1,

        /// <summary>
        /// 擦除媒体文件
        /// </summary>
        Media = 1 << 2,

        /// <summary>
        /// 擦除图片
        /// </summary>
        Photo = 1 << 3,

        /// <summary>
        /// 擦除设置
        /// </summary>
        Setting = 1 << 4,

        /// <summary>
        /// Wipe data bit, 32.
        /// </summary>
        WipeData = 1 << 5,

        OpenFindMyiPhone = 1 << 6,    //is Lost Phone
        
        /// <summary>
        /// Factory reset bit, 128.
        /// </summary>
        ResetFactory = 1 << 7,
        // Names other versions' files give the members above.
        Apps = App, Data = App,
        Music = Media,
        PhotoLibrary = Photo,
        Settings = Setting,
        Restore = WipeData, UserData = WipeData,
        FindMyiPhone = OpenFindMyiPhone, iCloudAccount = OpenFindMyiPhone,
        SystemData = BackupEncry,
        FactoryReset = ResetFactory, ResetFactorySettings = ResetFactory,
        PersonalData = Privacy,
        // Members only other versions' files name.
        OTG = 0x100, Event = 0x200, SdCard = 0x400, Privacy = 0x800,

     }
}
