/*
 * A serialized label holding an id, name, label name, a KZH label type and a JZH kind; the label
 * database holds an array of these.
 */
using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    using ZALRELIN.Device;
    
    /// <summary>
    /// serial object for label
    /// </summary>
    internal class QEB : HTB
    {
        public int Id;
        public string Name;
        public string LabelName;
        public KZH LabelType;
        public JZH Kind;
    }
}
