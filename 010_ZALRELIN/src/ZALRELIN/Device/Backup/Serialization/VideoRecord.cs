/*
 * Shapes video data for serialization as VideoContent, then folders built on MediaFolderRecord,
 * then VideoRecord items built on PlayableMediaRecord.
 */
using System.Reflection;
using System.Drawing;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region VideoContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class VideoContent
    {
        public VideoFolderRecord[] Folders;
    }
    #endregion

    #region VideoFolderRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class VideoFolderRecord : MediaFolderRecord
    {
        public VideoRecord[] Items;
    }
    #endregion

    #region VideoRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class VideoRecord : PlayableMediaRecord
    {
        /// <summary>
        /// Uses System.Drawing.Size and, unlike PhotoRecord.Resolution, carries no DefaultValue
        /// attribute.
        /// </summary>
        public Size Resolution;
    }
    #endregion
}
