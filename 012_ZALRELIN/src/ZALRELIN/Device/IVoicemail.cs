namespace ZALRELIN.Device
{
    /// <summary>
    /// A voicemail of a device: its caller's name, the number to call back and its state
    /// (part 003's obfuscated A.EFI is its twin).
    /// </summary>
    public interface IVoicemail : IPlayableMedia, IDataItem
    {
        string Name { get; set; }
        string Number { get; set; }
        VoicemailState State { get; set; }
    }
}
