/*
 * Parses one file entry from a BlackBerry backup buffer into a FileRecord and writes the file's
 * content to a new folder under the transfer cache. base.ParseBlock reads the record header and
 * sets TotalRecordLength. Fields with a 2-byte length and a 1-byte key then supply path, size and
 * path type. Key 0x07 first carries the content length as an Int64. When key 0x07 appears again
 * with length -1, the raw content bytes follow and are written to disk. Data exposes the
 * FileRecord.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.IO;

    using ZALRELIN.Configuration;

    class LoadPhotoBlock<T> : BaseLoadBlock<T> where T : class
    {
        private FileRecord fileContent;

        public LoadPhotoBlock(string databaseName)
            : base(databaseName)
        {
        }

        public override int ParseBlock(byte[] datas, int start)
        {
            try
            {
                start = base.ParseBlock(datas, start);
                // total counts 3 header bytes plus each field's length, starting from 7, and the
                // loop runs until it reaches TotalRecordLength.
                int total = 7;
                long tempL = 0;
                this.fileContent = new FileRecord();
                while (total < this.TotalRecordLength)
                {
                    int length = BitConverter.ToInt16(datas, start);
                    start += 2;
                    byte key1 = datas[start];
                    start++;

                    switch (key1)
                    {
                        case 0x01:
                            this.fileContent.Path = System.Text.Encoding.UTF8.GetString(datas, start, length).Trim('\0');
                            break;

                        case 0x03:
                            // This 4-byte size is replaced by the Int64 content length once the
                            // content is written.
                            this.fileContent.Size = BitConverter.ToInt32(datas, start);
                            break;

                        case 0x05:
                            this.fileContent.PathType = System.Text.Encoding.UTF8.GetString(datas, start, length);
                            break;

                        case 0x06:
                            break;

                        case 0x07:
                            // A length of -1 marks the content itself. It relies on an earlier
                            // key-0x07 field having stored the length in tempL; without one, tempL
                            // is 0 and an empty file is written. Content is written only when a
                            // Path was read before it.
                            if (length == -1)
                            {
                                if (!string.IsNullOrEmpty(this.fileContent.Path))
                                {
                                    string dir = BaseConfig.Instance.WorkingDirectory.TransferCachePath;
                                    const string guid = "BlackBerryFile";
                                    // Each file goes into its own new folder named by a GUID with
                                    // the dashes removed. Records with the same file name
                                    // therefore do not overwrite each other.
                                    string path = System.IO.PathUtils.Combine(dir, guid, Guid.NewGuid().ToString().Replace("-", string.Empty));
                                    if (!Directory.Exists(path))
                                    {
                                        Directory.CreateDirectory(path);
                                    }

                                    string tempFile = Path.Combine(path, Path.GetFileName(this.fileContent.Path));
                                    if (File.Exists(tempFile))
                                    {
                                        File.Delete(tempFile);
                                    }

                                    using (FileStream stream = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        byte[] buffer = new byte[tempL];
                                        // Copies tempL bytes from the current offset. If fewer
                                        // bytes remain, Array.Copy throws and the catch returns
                                        // the current offset.
                                        Array.Copy(datas, start, buffer, 0, buffer.Length);
                                        stream.Write(buffer, 0, buffer.Length);
                                        this.fileContent.Size = tempL;
                                        this.fileContent.LocalPath = tempFile;
                                    }
                                }
                            }
                            else
                            {
                                tempL = BitConverter.ToInt64(datas, start);
                            }

                            break;
                    }

                    if (length > 0)
                    {
                        total += 3 + length;
                        start += length;
                    }
                    else if (key1 == 0x07)
                    {
                        // After the content, start skips the content and any unread bytes left in
                        // the record, and total is pinned to the end so the loop exits. For
                        // example, with TotalRecordLength 200, total 60 and tempL 100, total
                        // becomes 163, start moves by 100 + 37, and total is set to 200.
                        total += 3 + (int)tempL;
                        start += (int)tempL + (this.TotalRecordLength - total);
                        total = this.TotalRecordLength;
                    }
                }

                return start;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Parse BBB Contact error:" + ex.Message);
                // On error the partly filled FileRecord stays in place, so Data still returns it.
                return start;
            }
        }

        internal override T Data
        {
            get
            {
                return this.fileContent as T;
            }
        }
    }

    class FileRecord
    {
        public FileRecord()
        {
        }

        public string Path
        {
            get;
            set;
        }

        public long Size
        {
            get;
            set;
        }

        public string PathType
        {
            get;
            set;
        }

        public string LocalPath
        {
            get;
            set;
        }
    }
}
