/*
 * Keeps one shared, lazily created list of APK entries read from an XML file whose root element is
 * AppInfoConfig, and picks an entry for a package name and version. Load first calls
 * TryUpdateConfig. That method parses any local copy and compares its Version with a version
 * string fetched over HTTP, downloading the file when the local copy is missing, unreadable or
 * older. Load then reads the file at the configured path again and sets loaded only on success, so
 * a later call after a failure retries the whole sequence. Search walks the loaded list, and
 * Contains decides whether a shorter version pattern covers a requested version.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Serialization;

    using ZALRELIN.Common;
    using ZALRELIN.Configuration;

    public class ApkConfigs
    {
        /// <summary>
        /// Shape of the XML file: the Version element holds the version string that TryUpdateConfig
        /// compares with the remote one, and each Apk item becomes an ApkConfig in ApkList.
        /// </summary>
        public class TextVersion
        {
            string xmlVersion;
            List<ApkConfig> apkList;

            public TextVersion()
            {
                this.apkList = new List<ApkConfig>();
            }

            public TextVersion(List<ApkConfig> apkList)
                : this()
            {
                this.apkList = apkList;
            }

            [XmlElement("Version")]
            public string Version
            {
                get { return this.xmlVersion; }
                set { this.xmlVersion = value; }
            }

            [XmlArray(""), XmlArrayItem("Apk")]
            public List<ApkConfig> ApkList
            {
                get { return this.apkList; }
                set { this.apkList = value; }
            }
        }

        /// <summary>
        /// Created by the first GetInstance call and returned by every later one; the private
        /// constructor leaves GetInstance as the only way to obtain an instance.
        /// </summary>
        static ApkConfigs instance = null;

        /// <summary>
        /// Becomes true only after Load has read the file successfully; while it is false, each
        /// Load call checks for an update and reads the file again.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Starts with an empty list and a null Version, so Search returns null and Version is null
        /// until a file has been parsed.
        /// </summary>
        private TextVersion textVersion = new TextVersion();

        private ApkConfigs()
        {
        }

        public string Version
        {
            get { return this.textVersion.Version; }
        }

        public static ApkConfigs GetInstance()
        {
            if (instance == null)
            {
                instance = new ApkConfigs();
            }

            return instance;
        }

        public bool Load()
        {
            if (!this.loaded)
            {
                // When TryUpdateConfig returns false, which happens only when a download fails,
                // the file is not read here, although textVersion may already hold the local copy
                // that TryUpdateConfig parsed.
                if (this.TryUpdateConfig())
                {
                    XmlSerializer formatter = new XmlSerializer(typeof(TextVersion), new XmlRootAttribute("AppInfoConfig"));
                    Stream stream = null;

                    try
                    {
                        //这里使用绝对路径保证目标文件是正确的

                        string path = ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath;
                        stream = File.OpenRead(path);
                        // Reading again after TryUpdateConfig picks up a file it has just
                        // downloaded in place of the copy it parsed earlier.
                        this.textVersion = formatter.Deserialize(stream) as TextVersion;

                        this.loaded = true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);

                        this.loaded = false;
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }
                }
            }

            return this.loaded;
        }

        /// <summary>
        /// Returns the entry for packetName (compared case-insensitively) that best fits version.
        /// An entry whose version equals it in all four components ends the search at once.
        /// Otherwise a covering pattern or an entry without a version is kept, and null is returned
        /// when no entry of that package fits.
        /// </summary>
        public ApkConfig Search(string packetName, string version)
        {
            ApkConfig result = null;

            foreach (ApkConfig apk in this.textVersion.ApkList)
            {
                if (string.Equals(apk.ApkPackName, packetName, StringComparison.InvariantCultureIgnoreCase))
                {
                    {
                        // An entry without a version fits any requested version; it replaces any
                        // earlier pick without ending the loop, so a later versioned match still
                        // replaces it.
                        if (string.IsNullOrEmpty(apk.Version))
                        {
                            result = apk;
                        }
                        else
                        {
                            Version symver;
                            Version srcVersion;

                            // System.Version needs two to four dot-separated numbers. A null
                            // requested version raises ArgumentNullException, which the
                            // ArgumentException handler below catches; then the string comparison
                            // fails and the entry is skipped.
                            try
                            {
                                symver = new Version(apk.Version);
                                srcVersion = new Version(version);
                            }
                            catch (FormatException ex)
                            {
                                Trace.WriteLine(string.Format("Search Appdata Exception:{0}, package name :{1} Version:{2}",
                                                              ex,
                                                              packetName,
                                                              version));

                                // When either string will not parse, the entry counts only on an
                                // exact, case-sensitive string match.
                                if (string.Equals(apk.Version, version))
                                {
                                    result = apk;

                                    break;
                                }

                                continue;
                            }
                            catch (ArgumentException ex)
                            {
                                Trace.WriteLine(string.Format("Search Appdata Exception:{0}, package name :{1} Version:{2}",
                                                              ex,
                                                              packetName,
                                                              version));

                                if (string.Equals(apk.Version, version))
                                {
                                    result = apk;

                                    break;
                                }

                                continue;
                            }

                            // Missing components are -1 on both sides, so 2.1 equals 2.1 here, but
                            // 2.1 does not equal 2.1.0.
                            if ((symver.Major == srcVersion.Major) && (symver.Minor == srcVersion.Minor) 
                                && (symver.Build == srcVersion.Build) && (symver.Revision == srcVersion.Revision))
                            {
                                result = apk;
                                break;
                            }
                            else if (this.Contains(symver, srcVersion))
                            {
                                if (result == null)
                                {
                                    result = apk;
                                }
                                else if (!string.IsNullOrEmpty(result.Version))
                                {
                                    // A result with a version only ever comes from this branch
                                    // after a successful parse, so parsing it again here does not
                                    // throw.
                                    if (!this.Contains(symver, new Version(result.Version)))
                                    {
                                        result = apk;
                                    }
                                }
                                else
                                {
                                    result = apk;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        private bool Contains(Version version, Version destVersion)
        {
            //比较主版本
            if (version.Major == destVersion.Major)
            {
                //比较次版本
                if (version.Minor == destVersion.Minor)
                {
                    //比较生成号
                    if (version.Build == destVersion.Build)
                    {
                        //修订号一致
                        if (version.Revision == destVersion.Revision)
                        {
                            return true;
                        }
                        else if (version.Revision == -1)
                        {
                            return true;
                        }
                    }
                    else if (version.Build == -1 && version.Revision == -1)
                    {
                        return true;
                    }
                }
                else if (version.Minor == -1)
                {
                    if (version.Build == -1 && version.Revision == -1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the local file parsed and no newer remote version was found, including
        /// when the remote reply is empty or either version will not parse. Otherwise it returns
        /// the result of DownloadRemote. A successful parse here also fills textVersion.
        /// </summary>
        private bool TryUpdateConfig()
        {
            XmlSerializer formatter = new XmlSerializer(typeof(TextVersion), new XmlRootAttribute("AppInfoConfig"));

            //如果本地不存在，直接从网络下载
            if (File.Exists(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath))
            {
                bool success = true;
                using (Stream stream = File.OpenRead(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath))
                {
                    try
                    {
                        this.textVersion = formatter.Deserialize(stream) as TextVersion;
                    }
                    catch (Exception)
                    {
                        success = false;
                    }
                    finally
                    {
                    }
                }

                //这里要序列化本地文件对象， 判断本地版本号是否是最新版本，如果不是则下载
                if (success)
                {
                    string localVersion = this.textVersion.Version;

                    // The remote reply is expected to be a bare version string such as 1.4.0; an
                    // empty reply keeps the local copy.
                    string networkVersion = HttpHelper.Instance.Get(ZalrelinConfig.AppConfig.Backup.ApksInfoVersionURL, 10000);
                    if (!string.IsNullOrEmpty(networkVersion))
                    {
                        // A local or remote version string that cannot be parsed skips the update,
                        // and the local copy is kept.
                        System.Version localVsn;
                        System.Version netVsn;
                        // The comparison is numeric by component, not textual: local 1.2 and
                        // remote 1.10 compare as minor 2 against minor 10, so the file is
                        // downloaded.
                        if (System.Version.TryParse(localVersion, out localVsn) && System.Version.TryParse(networkVersion, out netVsn)
                            && netVsn > localVsn)
                        {
                            Trace.WriteLine(string.Format("Download Xmlconfig Ok, Version={0}", networkVersion));

                            //下载xml文件到相应位置
                            return this.DownloadRemote(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath);
                        }
                    }
                }
                else
                {
                    // A local file that fails to deserialize is replaced by downloading a fresh
                    // one.
                    return this.DownloadRemote(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath);
                }

                return true;
            }

            return this.DownloadRemote(ZalrelinConfig.AppConfig.Backup.ApksInfoConfigPath);
        }

        /// <summary>
        /// Downloads the file at the ApksInfoURL setting to destPath. The folder to create comes
        /// from the separate ApksInfoConfig setting, and CreateDirectory does nothing if that
        /// folder exists. An exception from creating the folder is outside the try and reaches the
        /// caller. A failed download is written to the console and returns false.
        /// </summary>
        private bool DownloadRemote(string destPath)
        {
            bool result = false;

            string destDir = ZalrelinConfig.AppConfig.Backup.ApksInfoConfig;

            Directory.CreateDirectory(destDir);

            string url = ZalrelinConfig.AppConfig.Backup.ApksInfoURL;
            // construct a web client object

            try
            {
                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    // using the DownloadFile() method we download the file in the destination directory in a single step 
                    webClient.DownloadFile(url, destPath);
                }

                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

                result = false;
            }

            return result;
        }
    }
}
