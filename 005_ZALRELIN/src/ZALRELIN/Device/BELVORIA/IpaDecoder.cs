/*
 * Reads an app package, which is a zip archive, to pull out the app's Info.plist and its
 * iTunesArtwork image, and exposes the bundle identifier, display name, version and icon bytes.
 * Decode drives the work. UnZipDataAndArtwork scans the archive in one forward pass, Plist2XML
 * turns the list into XML, and the parsed dictionary is kept in dataDic for the property getters.
 * The decoder disposes the source stream, including a stream passed in by the caller. Before a
 * successful Decode, dataDic is null and the getters pass null to NSDictionary.TryGetString.
 */
using System;
using WUL.Zip;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using ZALRELIN.Serialization;
using ZALRELIN.Device.BELVORIA.COM;

namespace ZALRELIN.Device.BELVORIA
{
    public class IpaDecoder : IDisposable
    {
        private const string DATA_FILENAME = "Info.plist";
        private const string ARTWORK_FILENAME = "iTunesArtwork";

        /// <summary>
        /// Dispose closes this stream even when it came from the caller, so callers should not
        /// reuse a stream after disposing the decoder.
        /// </summary>
        private Stream source;
        private long packageSize;
        private NSDictionary dataDic;
        private byte[] artwork;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filePath">ipa包的路径</param>
        public IpaDecoder(string filePath)
        {
            // A missing file is reported as ArgumentNullException as well, not as a file-not-found
            // error.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                throw new ArgumentNullException("filePath");
            // FileShare.ReadWrite lets others keep the package open for reading and writing while
            // it is decoded.
            source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            packageSize = source.Length;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stream">ipa包的数据流</param>
        public IpaDecoder(Stream stream)
        {
            if (stream == null || !stream.CanRead)
                throw new ArgumentNullException("stream");
            source = stream;
            packageSize = source.Length;
        }

        ~IpaDecoder()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (source != null)
                source.Dispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <returns>如果成功，返回true，否则返回false</returns>
        public bool Decode()
        {
            byte[] dataBuffer;
            // Both files must be found; the artwork field is still written even when the method
            // returns false.
            if (this.UnZipDataAndArtwork(out dataBuffer, out artwork))
            {
                //解压成功后，进行数据转换并分析
                byte[] xmlBuffer;
                byte[] xmlBufferOut = new byte[dataBuffer.Length];
                // Any parse failure on the list bytes ends Decode with false instead of an
                // exception.
                try
                {
                    PListHelper.Plist2XML(dataBuffer, out xmlBuffer);
                }
                catch
                {
					return false;
                }

                using (MemoryStream ms = new MemoryStream(xmlBuffer))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(ms);
                    // dataDic is assigned only here, and the property getters read it.
                    dataDic = NSPropertyList.FromData(xmlBuffer).ContentDict;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 从压缩包中解压数据
        /// </summary>
        private bool UnZipDataAndArtwork(out byte[] data, out byte[] artwork)
        {
            data = null;
            artwork = null;
            // Entries are read in archive order in one forward pass, without a central-directory
            // lookup.
            ZipInputStream zis = new ZipInputStream(source);
            ZipEntry entry;
            Byte[] dataBuffer = new Byte[2048];
            while ((entry = zis.GetNextEntry()) != null)
            {
                // Stops once both files are in hand, so any later entry with either name is never
                // read.
                if (data != null && artwork != null)
                    break;
                // Matching uses the file name; Info.plist must also lie at the app's own level.
                string zipName = Path.GetFileName(entry.Name);
                if (zipName == DATA_FILENAME || zipName == ARTWORK_FILENAME)
                {
                    MemoryStream mStream = new MemoryStream();

                    // Copies the current entry in 2048-byte chunks until Read returns 0 at the
                    // entry's end.
                    while (true)
                    {
                        int size = zis.Read(dataBuffer, 0, dataBuffer.Length);
                        if (size > 0)
                            mStream.Write(dataBuffer, 0, size);
                        else
                            break;
                    }

                    // Example: Payload/Demo.app/Info.plist splits into 3 parts and is kept, while
                    // Payload/Demo.app/Frameworks/Kit.framework/Info.plist splits into 5 and is
                    // skipped. Artwork has no depth check, so a later iTunesArtwork read before
                    // the loop stops replaces an earlier one.
                    if (zipName == DATA_FILENAME)
                    {
                        // Only the app's own list (Payload/<name>.app/Info.plist) is taken; nested
                        // frameworks and plugins lie deeper, whatever their order in the package.
                        if (entry.Name.Split('/').Length <= 3)
                            data = mStream.ToArray();
                    }
                    else
                        artwork = mStream.ToArray();

                    mStream.Close();
                }
            }
            zis.Close();

            // True only when both were found; missing artwork fails Decode just as a missing list
            // does.
            return data != null && artwork != null;
        }

        public string PackageName
        {
            get { return NSDictionary.TryGetString(dataDic, "CFBundleIdentifier"); }
        }

        public string AppName
        {
            get { return NSDictionary.TryGetString(dataDic, "CFBundleDisplayName"); }
        }

        public byte[] DefaultAppIcon
        {
            get { return artwork; }
        }

        public string VersionName
        {
            get { return NSDictionary.TryGetString(dataDic, "CFBundleVersion"); }
        }

        public long PackageSize
        {
            get { return 0L; }
        }
    }
}
