/*
 * Declares an XML-serialisable description of an APK: its package name, its version, and its
 * ApkDataPath entries, written as a Paths element of Path items.
 */
namespace ZALRELIN.Device.Android
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    //Apk应用程序内容描述类
    public class ApkConfig
    {
        private string apkPackName;

        private string version;

        private List<ApkDataPath> appDataPathList;

        /// <summary>
        /// Starts with an empty path list so callers and XmlSerializer can add to it straight away.
        /// </summary>
        public ApkConfig()
        {
            this.appDataPathList = new List<ApkDataPath>();
        }

        /// <summary>
        /// Chains to this() so the list is created before the name and version are stored.
        /// </summary>
        public ApkConfig(
            string packageName, 
            string version)
            : this()
        {
            this.apkPackName = packageName;
            this.version = version;
        }

        [XmlElement("ApkPackName")]
        public string ApkPackName
        {
            get { return this.apkPackName; }
            set { this.apkPackName = value; }
        }

        [XmlElement("Version")]
        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        [XmlArray("Paths"), XmlArrayItem("Path")]
        public List<ApkDataPath> AppDataPathList
        {
            get { return this.appDataPathList; }
            // Replacing the list discards any entries that were added before.
            set { this.appDataPathList = value; }
        }
    }
}
