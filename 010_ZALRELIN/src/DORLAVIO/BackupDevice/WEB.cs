using System.ComponentModel;
using System.Xml.Serialization;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Playlist serial object
    /// </summary>
    internal class WEB : HTB
    {
        /// <summary>
        /// Playlist name
        /// </summary>
        public string Title;
        public EYH Category;
        
        /// <summary>
        /// Flags; a smart playlist has the IsSmart bit set.
        /// </summary>
        public BYH Kind;     

        /// <summary>
        /// item's file's format
        /// </summary>
        [XmlIgnore]
        public ZALRELIN.Device.QXH Format;
    }
}
