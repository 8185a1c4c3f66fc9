/*
 * Wraps voicemails for serialization: VoicemailContent holds VoicemailRecord entries, each a
 * PlayableMediaRecord plus Name, Number and a VoicemailState.
 */
using System.Reflection;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region VoicemailContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class VoicemailContent
    {
        public VoicemailRecord[] Voicemails;
    }
    #endregion

    #region VoicemailRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class VoicemailRecord : PlayableMediaRecord
    {
        public string Name;
        public string Number;
        public VoicemailState State;
    }
    #endregion
}
