using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace DORLAVIO.BackupDevice
{
    using ZALRELIN.Device;

    /// <summary>
    /// serial base object
    /// </summary>
    internal class SEB : REB
    {
        /// <summary>
        /// item name
        /// </summary>
        public string Title;

        /// <summary>
        /// type of the object
        /// </summary>
        public MediaType MediaType;
        /// <summary>
        /// size of the file
        /// </summary>
        public long Size;
        /// <summary>
        /// creation date
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        public DateTime AddedTime;
        /// <summary>
        /// Has the same default as AddedTime.
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        public DateTime ModifiedTime;

        /// <summary>
        /// storage type
        /// </summary>
        public PXH StoreMedium;

        /// <summary>
        /// items format
        /// </summary>
        [XmlIgnore]
        public QXH Format;
    }
}
