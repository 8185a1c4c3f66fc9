namespace ZALRELIN.Device
{
    /// <summary>
    /// Values are powers of two so they can be combined, as Media does, even though the enum has no
    /// [Flags].
    /// </summary>
    public enum MediaType
    {
        /// <summary>
        /// 未知类型
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 音频数据
        /// </summary>
        Audio = 1,

        /// <summary>
        /// 视频数据
        /// </summary>
        Video = 2,

        /// <summary>
        /// 图像数据
        /// </summary>
        Image = 4,

        /// <summary>
        /// 应用APP;
        /// </summary>
        App = 8,

        /// <summary>
        /// 文本文件。
        /// </summary>
        Text = 16,

        /// <summary>
        /// 某电子书
        /// </summary>
        Book = 32,

        /// <summary>
        /// 某一播放列表
        /// </summary>
        Playlist = 64,
        
        /// <summary>
        /// Archive takes the bit after Playlist, 128.
        /// </summary>
        Archive = 128,

        /// <summary>
        /// 按位或了 <see cref="Audio"/> 和 <see cref="Video"/>。
        /// </summary>
        Media = Audio|Video,

        /// <summary>
        /// *.vcf
        /// </summary>
        vCard = 256,

        /// <summary>
        /// *.txt
        /// </summary>
        TextFile = 512,
        // Names other versions' files give the members above.
        Music = Audio, Song = Audio, Voice = Audio, Sound = Audio, Ringtone = Audio,
        Picture = Image, Photo = Image, Pictures = Image, CameraRollPhoto = Image, AppIcon = Image,
        Any = Image,
        Movie = Video, Mpeg4 = Video,
        Undefined = Unknown, Unknow = Unknown, None = Unknown, Default = Unknown, File = Unknown,
        VCard = vCard, Contacts = vCard,
        SMSText = Text, TextText = Text, Message = Text,
        Apk = App, Application = App,
        // Members only other versions' files name.
        HEIF = 0x400, Camera = 0x800,
    }

}
