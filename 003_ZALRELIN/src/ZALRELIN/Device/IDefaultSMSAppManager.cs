namespace ZALRELIN.Device
{
    /// <summary>
    /// A message manager of a phone where only the default messaging app may write messages.
    /// </summary>
    public interface IDefaultSMSAppManager
    {
        bool SupportDefaultSmsApp { get; }
        /// <summary>
        /// Package name of the phone's default messaging app; setting it asks the phone to switch.
        /// </summary>
        string DefaultSmsApp { get; set; }
        /// <summary>
        /// Whether the app on the phone that serves this program is the default one; setting it
        /// asks the phone to make it so.
        /// </summary>
        bool IsDefaultSmsApp { get; set; }
    }
}
