/*
 * Shapes photo data for serialization in three levels: PhotoContent, then folders built on
 * MediaFolderRecord, then PhotoRecord items built on MediaRecord.
 */
using System.Reflection;
using System.ComponentModel;
using System.Drawing;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region PhotoContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class PhotoContent
    {
        public PhotoFolderRecord[] Folders;
    }
    #endregion

    #region PhotoFolderRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class PhotoFolderRecord : MediaFolderRecord
    {
        public PhotoRecord[] Items;
    }
    #endregion

    #region PhotoRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class PhotoRecord : MediaRecord
    {
        public long Id;
        /// <summary>
        /// Orientation, Longitude, Latitude and Resolution each carry a DefaultValue attribute. The
        /// declared defaults for the first three are Rotate0 and 0.
        /// </summary>
        [DefaultValue(PhotoOrientation.Rotate0)]
        public PhotoOrientation Orientation;
        [DefaultValue(0d)]
        public double Longitude;
        [DefaultValue(0d)]
        public double Latitude;
        [DefaultValue(typeof(Size), "")]
        public Size Resolution;
    }
    #endregion
}
