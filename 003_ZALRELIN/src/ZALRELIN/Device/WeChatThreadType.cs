namespace ZALRELIN.Device
{
    /// <summary>
    /// Defines types of WeChat's chat thread.
    /// </summary>
    public enum WeChatThreadType
    {
        /// <summary>
        /// Normal chat message.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Group chat message.
        /// </summary>
        Room = 1,

        /// <summary>
        /// Messages from official accounts.
        /// </summary>
        News = 2,

        /// <summary>
        /// Messages from subscription accounts.
        /// </summary>
        Subscription = 3,
    }
}
