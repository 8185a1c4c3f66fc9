namespace ZALRELIN.Device
{
    /// <summary>
    /// Defines the properties of a WeChat's contacts and groups.
    /// </summary>
    public interface IWeChatContactItemProperty
    {
        /// <summary>
        /// Each stored field is exposed as raw bytes rather than parsed values, and is read or
        /// replaced as a whole array.
        /// </summary>
        byte[] DBContactLocal { get; set; }
        byte[] DBContactOther { get; set; }
        byte[] DBContactRemark { get; set; }
        byte[] DBContactHeadImage { get; set; }
        byte[] DBContactProfile { get; set; }
        byte[] DBContactSocial { get; set; }
        byte[] DBContactChatRoom { get; set; }
        byte[] DBContactBrand { get; set; }
    }
}
