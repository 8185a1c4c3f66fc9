using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// One file of a backup as Manifest.mbdb lists it: its path inside its domain and the key,
    /// the file's name in the backup folder.
    /// </summary>
    public struct MBFileRecord
    {
        public string key;
        public string Path;
    }

    /// <summary>
    /// Reads a backup's Manifest.mbdb: after the "mbdb" 5.0 header, one record per file with
    /// big-endian fields (domain, path, link target, data hash, encryption key, then 40 bytes of
    /// mode, inode, ids, times, size, protection class and property count, then the properties).
    /// A file's key is the SHA-1 of "domain-path" in lower-case hex.
    /// </summary>
    public class Manifest
    {
        private static readonly byte[] header = { (byte)'m', (byte)'b', (byte)'d', (byte)'b', 5, 0 };

        private string path;

        public Manifest(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// A missing file or another header throws; a record cut short ends the list.
        /// </summary>
        public List<MBFileRecord> ReadMBFileRecordList()
        {
            List<MBFileRecord> list = new List<MBFileRecord>();
            using (Stream stream = File.OpenRead(path))
            {
                byte[] head = ReadBytes(stream, header.Length);
                for (int i = 0; i < header.Length; i++)
                {
                    if (head[i] != header[i])
                    {
                        throw new InvalidDataException("bad .mbdb file: " + path);
                    }
                }

                try
                {
                    while (stream.Position < stream.Length)
                    {
                        string domain = ReadString(stream);
                        MBFileRecord record = new MBFileRecord();
                        record.Path = ReadString(stream);
                        ReadString(stream);                     // link target
                        ReadData(stream);                       // data hash
                        ReadData(stream);                       // encryption key
                        byte[] fixedPart = ReadBytes(stream, 40);
                        int propertyCount = fixedPart[39];
                        for (int i = 0; i < propertyCount; i++)
                        {
                            ReadString(stream);
                            ReadData(stream);
                        }
                        record.key = GetKey(domain, record.Path);
                        list.Add(record);
                    }
                }
                catch (EndOfStreamException)
                {
                }
            }
            return list;
        }

        private static string GetKey(string domain, string path)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(domain + "-" + path));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        private static string ReadString(Stream stream)
        {
            byte[] data = ReadData(stream);
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// A length of 0xFFFF marks a missing value.
        /// </summary>
        private static byte[] ReadData(Stream stream)
        {
            byte[] len = ReadBytes(stream, 2);
            int length = (len[0] << 8) | len[1];
            if (length == 0xFFFF)
            {
                return null;
            }
            return ReadBytes(stream, length);
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }
    }
}
