/*
 * Folder records for media. BaseFolderRecord carries title and category, MediaFolderRecord adds an
 * id and a path, and Attributes is left out of XML serialization.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

namespace ZALRELIN.Device.WinPhone.Serialization {
    #region Folder Media Records
    [Obfuscation]
    internal class BaseFolderRecord : DataRecord {
        [XmlIgnore]
        public MediaAttributes Attributes;

        public String Title;
        public MediaFolderCategory Category;
    }

    [Obfuscation]
    internal class MediaFolderRecord : BaseFolderRecord {
        public long Id;
        public String Path;
    }
    #endregion
}
