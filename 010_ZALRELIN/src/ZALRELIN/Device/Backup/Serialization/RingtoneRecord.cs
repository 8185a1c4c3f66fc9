/*
 * Wraps ringtones for serialization: RingtoneContent holds RingtoneRecord entries, each a
 * PlayableMediaRecord plus a RingtoneType value.
 */
using System;
using System.Reflection;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region RingtoneContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class RingtoneContent
    {
        public RingtoneRecord[] Ringtones;
    }
    #endregion

    #region RingtoneRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class RingtoneRecord : PlayableMediaRecord
    {
        public RingtoneType Type;
    }
    #endregion
}
