/*
 * Parses one file record from a backup block and copies the file's bytes into a new folder under
 * the transfer cache. The base class reads the record header first. LoadPhotoBlock then walks
 * length-key-value fields until TotalRecordLength is used up, filling a FileRecord that Data hands
 * out. The data field relies on size, which must already have been read from an earlier field with
 * the same key that carries an 8-byte size.
 */
using System;
using System.Text;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    internal class LoadPhotoBlock<T> : BaseLoadBlock<T>
        where T : class
    {
        private FileRecord fileContent = null;


        public LoadPhotoBlock(string databaseName)
            : base(databaseName)
        { }

        internal override T Data
        {
            get { return fileContent as T; ; }
        }

        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {
                start = base.ParseBlock(datas, start);

                // Bytes of the record counted as used so far, compared with TotalRecordLength;
                // starting at 7 counts 7 bytes as consumed before the first field.
                int lengths = 7; //长度+内容
                int leng;
                long size = 0;
                fileContent = new FileRecord();

                while (lengths < TotalRecordLength)
                {
                    // Each field is a 2-byte length in BitConverter byte order, a 1-byte key and
                    // then the value. A length of -1 (bytes FF FF) marks the data field, whose
                    // length comes from size instead.
                    leng = BitConverter.ToInt16(datas, start);
                    start += 2;
                    byte key = datas[start];
                    start++;

                    switch (key)
                    {
                        case 0x01:
                            fileContent.Path = Encoding.UTF8.GetString(datas, start, leng).Trim('\0');
                            break;
                        case 0x03:
                            fileContent.Size = BitConverter.ToInt32(datas, start);
                            break;
                        case 0x05:
                            fileContent.PathType = Encoding.UTF8.GetString(datas, start, leng);
                            break;
                        case 0x06:
                            break;
                        case 0x07:
                            // With length -1 the file bytes start here. When no path was read,
                            // nothing is written, but the bytes are still skipped below.
                            if (leng == -1)
                            {
                                if (!string.IsNullOrEmpty(fileContent.Path))
                                {
                                    // A new GUID folder, with its dashes removed, per file keeps
                                    // same-named files from different records apart.
                                    string pt = ZALRELIN.Common.PathUtils.Combine(ZALRELIN.Configuration.ZalrelinConfig.AppConfig.WorkingDirectory.TransferCachePath, "BlackBerryFile", Guid.NewGuid().ToString().Replace("-", string.Empty));
                                    if (!System.IO.Directory.Exists(pt))
                                    {
                                        System.IO.DirectoryInfo dr = System.IO.Directory.CreateDirectory(pt);
                                    }
                                    string n = System.IO.Path.Combine(pt, System.IO.Path.GetFileName(fileContent.Path));
                                    if (System.IO.File.Exists(n))
                                    {
                                        System.IO.File.Delete(n);
                                    }
                                    using (System.IO.FileStream fs = new System.IO.FileStream(n, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                                    {
                                        // The size must fit in the rest of the buffer. Otherwise
                                        // the exception is caught below and logged, and the
                                        // position reached is returned with no LocalPath set.
                                        if (size < 0 || size > datas.Length - start)
                                        {
                                            throw new ArgumentOutOfRangeException("size", size, "File size exceeds the remaining block data.");
                                        }
                                        byte[] bt = new byte[size];
                                        Array.Copy(datas, start, bt, 0, bt.Length);
                                        fs.Write(bt, 0, bt.Length);
                                        fileContent.Size = size;
                                        fileContent.LocalPath = n;
                                    }
                                }
                            }
                            else
                            {
                                // With a real length this key carries the 8-byte size that a later
                                // -1 field of the same key uses.
                                size = BitConverter.ToInt64(datas, start);
                            }
                            break;
                    }
                    // A field with a positive length moves both counters past its header and
                    // value. Any other field, except the data field, moves start only past its
                    // 3-byte header.
                    if (leng > 0)
                    {
                        lengths += 3 + leng;
                        start += leng;
                    }
                    else if (key == 0x07)
                    {
                        lengths += 3 + (int)size;
                        // After the file bytes, start jumps to the end of the record and lengths
                        // is pinned so the loop stops. Example: TotalRecordLength 100, lengths 40,
                        // size 50 gives lengths 93, start moving 50 + 7 bytes, then lengths set to
                        // 100.
                        start += (int)size + (TotalRecordLength - lengths);
                        lengths = TotalRecordLength;
                    }
                }

                return start;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Parse BBB Contact error:" + ex.Message);
                return start;
            }

        }
    }

    /// <summary>
    /// Holds one parsed file: its device path, size, path type text, and LocalPath, the cache copy
    /// written during parsing.
    /// </summary>
    internal class FileRecord
    {
        private string path;

        private Int64 size;

        private string pathType;

        private string localPath;

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public Int64 Size
        {
            get { return size; }
            set { size = value; }
        }

        public string PathType
        {
            get { return pathType; }
            set { pathType = value; }
        }

        public string LocalPath
        {
            get { return localPath; }
            set { localPath = value; }
        }
    }
}
