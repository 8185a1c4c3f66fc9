namespace ZALRELIN.Device
{
    /// <summary>
    /// A voicemail's state, the flags value the phone's voicemail table stores (read and written as
    /// that number; part 003's obfuscated A.FFI is its twin).
    /// </summary>
    public enum VoicemailState
    {
    }
}
