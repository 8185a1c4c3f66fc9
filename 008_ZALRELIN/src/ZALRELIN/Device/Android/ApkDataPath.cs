/*
 * Pairs a path on the device with the storage medium it is on, serialized as DevicePath and Kind
 * elements; the empty constructor lets XmlSerializer build it and fill both properties.
 */
namespace ZALRELIN.Device.Android
{
    using System.Xml.Serialization;

    public class ApkDataPath
    {
        private string path;
        private StoreMedium storeKind;

        public ApkDataPath()
        {
        }

        public ApkDataPath(string path, StoreMedium kind)
        {
            this.path = path;
            this.storeKind = kind;
        }

        [XmlElement("DevicePath")]
        public string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }

        [XmlElement("Kind")]
        public StoreMedium Kind
        {
            get { return this.storeKind; }
            set { this.storeKind = value; }
        }
    }
}
