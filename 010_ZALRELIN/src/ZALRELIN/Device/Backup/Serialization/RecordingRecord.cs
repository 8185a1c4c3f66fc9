/*
 * Wraps recordings for serialization: RecordingContent holds an array of RecordingMediaRecord,
 * which adds nothing to PlayableMediaRecord.
 */
using System.Reflection;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region RecordingContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class RecordingContent
    {
        public RecordingMediaRecord[] Recordings;
    }
    #endregion

    #region RecordingMediaRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class RecordingMediaRecord : PlayableMediaRecord
    {
    }
    #endregion
}
