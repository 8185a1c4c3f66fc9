/*
 * Describes an APK for XML serialisation: its package name, its version, and a list of ApkDataPath
 * entries. Each entry pairs a device path with a CJH kind.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Android 
{
	public class ApkConfig
	{
        private string apkPackName;

        private string version;

        private List<ApkDataPath> appDataPathList;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It starts the list empty, so items
        /// can be added without a null check.
        /// </summary>
        public ApkConfig()
        {
            appDataPathList = new List<ApkDataPath>();
        }

        /// <summary>
        /// Chains to this() so the path list exists before the two fields are set.
        /// </summary>
        public ApkConfig(string packageName,string version)
            :this()
        {
            this.apkPackName = packageName;
            this.version = version;
        }

        [System.Xml.Serialization.XmlElement("ApkPackName")]
        public string ApkPackName
        {
            get { return apkPackName; }
            set { apkPackName = value; }
        }

        [System.Xml.Serialization.XmlElement("Version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Serialised as a Paths element with one Path child per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArray("Paths")]
        [System.Xml.Serialization.XmlArrayItem("Path")]
        public List<ApkDataPath> AppDataPathList
        {
            // The setter replaces the whole list and accepts any value, including null.
            get { return appDataPathList; }
            set { appDataPathList = value; }
        }
    }

    public class ApkDataPath
    {
        private string path;

        private A.CJH storeKind;

        /// <summary>
        /// Exists for XmlSerializer; path and kind keep their default values until they are set.
        /// </summary>
        public ApkDataPath()
        {
        }

        public ApkDataPath(string path, A.CJH kind)
        {
            this.path = path;
            this.storeKind = kind;
        }

        [System.Xml.Serialization.XmlElement("DevicePath")]
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Written as a Kind element next to DevicePath.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Kind")]
        public A.CJH Kind
        {
            get { return storeKind; }
            set { storeKind = value; }
        }
    }
}
