using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.IOS.Protocols;

namespace Tests.Part021
{
    /// <summary>
    /// Backup manifests (Manifest.mbdb records, Manifest.db rows) the test writes, read back.
    /// </summary>
    public class ManifestTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part021-" + Guid.NewGuid().ToString("N"));

        public ManifestTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }

        private static string Key(string domain, string path)
        {
            using (SHA1 sha1 = SHA1.Create())
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(domain + "-" + path)).ToHexString(false);
        }

        private static void String(BinaryWriter w, byte[] value)
        {
            if (value == null) { w.Write((byte)0xFF); w.Write((byte)0xFF); return; }
            w.Write(BEBitConverter.GetBytes((ushort)value.Length));
            w.Write(value);
        }

        private static void Record(BinaryWriter w, string domain, string path, byte[] hash, ushort mode, long size, uint mtime, params string[] properties)
        {
            String(w, Encoding.UTF8.GetBytes(domain));
            String(w, Encoding.UTF8.GetBytes(path));
            String(w, null);
            String(w, hash);
            String(w, null);
            w.Write(BEBitConverter.GetBytes(mode));
            w.Write(new byte[4]);
            w.Write(BEBitConverter.GetBytes(7u));
            w.Write(BEBitConverter.GetBytes(501u));
            w.Write(BEBitConverter.GetBytes(501u));
            w.Write(BEBitConverter.GetBytes(mtime));
            w.Write(BEBitConverter.GetBytes(mtime));
            w.Write(BEBitConverter.GetBytes(mtime));
            w.Write(BEBitConverter.GetBytes((ulong)size));
            w.Write((byte)3);
            w.Write((byte)(properties.Length / 2));
            for (int i = 0; i < properties.Length; i++)
                String(w, Encoding.UTF8.GetBytes(properties[i]));
        }

        [Fact]
        public void MbdbRecordsAreKeyedByDomainAndPath()
        {
            string file = Path.Combine(dir, "Manifest.mbdb");
            byte[] hash = new byte[20];
            hash[0] = 0xAB;
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write(new byte[] { 0x6D, 0x62, 0x64, 0x62, 0x05, 0x00 });
                Record(w, "CameraRollDomain", "Media/DCIM", null, 0x41ED, 0, 1000);
                Record(w, "CameraRollDomain", "Media/DCIM/a.jpg", hash, 0x81A4, 9, 2000, "com.apple.assetsd.UUID", "u");
            }

            Dictionary<string, MBFileRecord> files = new MbdbFileParser(file).Files;
            Assert.Equal(2, files.Count);
            MBFileRecord photo = files[Key("CameraRollDomain", "Media/DCIM/a.jpg")];
            Assert.Equal(MbdbFileType.File, photo.FileType);
            Assert.Equal(9, photo.FileLength);
            Assert.Equal(40, photo.DataHash.Length);
            Assert.Equal("com.apple.assetsd.UUID", photo.Properties[0].Name);
            Assert.Equal(MbdbProtectionClass.Protection3, photo.ProtectionClass);
            Assert.Equal(new DateTime(1970, 1, 1, 0, 33, 20), photo.TimeModified.ToUniversalTime());
            Assert.Equal(MbdbFileType.Folder, files[Key("CameraRollDomain", "Media/DCIM")].FileType);
        }

        [Fact]
        public void BadSignatureIsRejected()
        {
            string file = Path.Combine(dir, "Manifest.mbdb");
            File.WriteAllBytes(file, new byte[] { 0x6D, 0x62, 0x64, 0x62, 0x04, 0x00 });
            Assert.Throws<Exception>(() => new MbdbFileParser(file));
        }

        [Fact]
        public void DatabaseRowsReadTheirArchivedProperties()
        {
            string file = Path.Combine(dir, "Manifest.db");
            MBFileRecord made = MBFileRecord.CreateFile("HomeDomain", "Library/x.db",
                DateTime.UtcNow, new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc), DateTime.UtcNow, 4096, MbdbProtectionClass.Protection3, 0);
            made.DataHash = "00112233445566778899aabbccddeeff00112233";
            using (SqliteHelper db = new SqliteHelper(file))
            {
                db.ExecuteNonQuery("create table Files (fileID text primary key, domain text, relativePath text, flags integer, file blob)");
                db.ExecuteNonQuery("insert into Files values (@k, @d, @p, 1, @f)",
                    new SQLiteParameter("@k", made.Key), new SQLiteParameter("@d", made.Domain),
                    new SQLiteParameter("@p", made.Path), new SQLiteParameter("@f", made.GetProperties()));
            }

            MBFileRecord read = new MbdbFileParser(file).Files[Key("HomeDomain", "Library/x.db")];
            Assert.Equal(4096, read.FileLength);
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), read.TimeModified.ToUniversalTime());
            Assert.Equal(33188, read.Mode);
            Assert.Equal("00112233445566778899aabbccddeeff00112233", read.DataHash.ToLowerInvariant());
        }
    }
}
