/*
 * Decompresses a gzip stream or file into one output file and can report percent progress through
 * a ProgressChangedEventHandler. Every public overload ends in the four-argument UnZipStream,
 * which uses a 65536-byte buffer unless the caller gives a size. The path overload opens the
 * source file itself and closes it once decompression returns. A null stream or an empty target
 * path gives false. File and directory errors are not caught and reach the caller.
 */
using System.IO;
using System.IO.Compression;
using System.ComponentModel;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// GZip基础
    /// </summary>
    public static class GZipHelper
    {
        /// <summary>
        /// 默认的缓冲区大小
        /// </summary>
        private const int DEFAULT_BUFFER_SIZE = 65536; //64下面的尺寸

        public static bool UnZipFile(string sourceZipFile, string unZipFile, ProgressChangedEventHandler progressEvent)
        {
            // The using block closes the source file even when UnZipStream throws.
            using (Stream stream = File.OpenRead(sourceZipFile))
            {
                return UnZipStream(stream, unZipFile, progressEvent);
            }
        }

        public static bool UnZipFile(Stream sourceStream, string unZipFile, ProgressChangedEventHandler progressEvent)
        {
            return UnZipStream(sourceStream, unZipFile, DEFAULT_BUFFER_SIZE, progressEvent);
        }

        public static bool UnZipFile(Stream sourceStream, string unZipFile, int bufferSize, ProgressChangedEventHandler progressEvent)
        {
            return UnZipStream(sourceStream, unZipFile, bufferSize, progressEvent);
        }
        /// <summary>
        /// 对压缩流解压缩
        /// </summary>
        /// <param name="inStream"></param>
        /// <param name="UnZipPath"></param>
        /// <returns></returns>
        public static bool UnZipStream(Stream inStream, string UnZipPath, ProgressChangedEventHandler progressEvent)
        {
            return UnZipStream(inStream, UnZipPath, DEFAULT_BUFFER_SIZE, progressEvent);
        }

        /// <summary>
        /// 对压缩流解压缩数据
        /// </summary>
        /// <returns></returns>
        public static bool UnZipStream(Stream inStream, string UnZipPath, int bufferSize, ProgressChangedEventHandler progressEvent)
        {
            // This check runs before any directory or file is touched, so a false here means
            // nothing was created.
            if (inStream == null || string.IsNullOrEmpty(UnZipPath))
            {
                return false;
            }
            bool result = false;
            // The GZipStream is built without leaveOpen, so disposing it also closes inStream;
            // callers that pass their own stream get it back closed.
            using (GZipStream gzip = new GZipStream(inStream, CompressionMode.Decompress))
            {
                byte[] data = new byte[bufferSize];
                // 创建解压缩文件的存储目录
                string dirPath = Path.GetDirectoryName(UnZipPath);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                // 对gzip流解压缩
                if (!string.IsNullOrEmpty(UnZipPath))
                {
                    // FileMode.Create truncates an existing file of that name, so a failed run
                    // leaves a partial output file, not the old contents.
                    using (FileStream fs = new FileStream(UnZipPath, FileMode.Create))
                    {
                        int count = 0;
                        long streamLen = 0;
                        long currLen = 0;
                        // Length is read only when the stream reports that it can seek, and any
                        // exception is swallowed, so streamLen stays 0 when no length is known.
                        try
                        {
                            if (gzip.CanSeek)
                            {
                                streamLen = gzip.Length;
                            }
                        }
                        catch { }
                        while ((count = gzip.Read(data, 0, data.Length)) > 0)
                        {
                            currLen += count;
                            fs.Write(data, 0, count);
                            // Progress is raised only when a positive total is known; for example,
                            // 32768 of 65536 bytes gives (int)(0.5 * 100) = 50. The sender passed
                            // to the handler is null.
                            if (progressEvent != null && streamLen > 0)
                            {
                                int curPercent = (int)(((double)currLen / (double)streamLen) * 100);
                                ProgressChangedEventArgs e = new ProgressChangedEventArgs(curPercent, null);
                                progressEvent.Invoke(null, e);
                            }
                        }
                        // When streamLen is still 0, any loop that finishes gives true; otherwise
                        // every expected byte must have been written.
                        result = currLen >= streamLen;
                    }
                }
            }
            return result;
        }
    }
}
