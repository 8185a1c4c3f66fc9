namespace ZALRELIN.Device
{
    /// <summary>
    /// Defines types of WeChat's message attachment type.
    /// </summary>
    public enum WeChatAttachmentType
    {
        /// <summary>
        /// Unknown attachment type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Plain text.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Image.
        /// </summary>
        Image = 2,

        /// <summary>
        /// Audio.
        /// </summary>
        Audio = 3,

        /// <summary>
        /// Video.
        /// </summary>
        Video = 4,

        /// <summary>
        /// GIF picture.
        /// </summary>
        Gif = 5,

        /// <summary>
        /// Contact card.
        /// </summary>
        ContactCard = 6,

        /// <summary>
        /// Location card.
        /// </summary>
        Location = 7,

        /// <summary>
        /// Realtime location.
        /// </summary>
        RealtimeLocation = 8,

        /// <summary>
        /// Attached file.
        /// </summary>
        File = 9,

        /// <summary>
        /// Red-packet.
        /// </summary>
        RedPack = 10,

        /// <summary>
        /// Public news.
        /// </summary>
        PublicNews = 11,

        /// <summary>
        /// Notice.
        /// </summary>
        Notice = 12,

        /// <summary>
        /// User notice.
        /// </summary>
        UserNotice = 13,

        /// <summary>
        /// Announcement.
        /// </summary>
        Announcement = 14,

        /// <summary>
        /// Video message.
        /// </summary>
        VideoMsg = 15,

        /// <summary>
        /// Audio message.
        /// </summary>
        AudioMsg = 16,

        /// <summary>
        /// Forwarded video.
        /// </summary>
        ForwardVideo = 17,

        /// <summary>
        /// Forwarded public news.
        /// </summary>
        ForwardPublicNews = 18,

        /// <summary>
        /// Transfer money.
        /// </summary>
        TransferMoney = 19,
    }
}
