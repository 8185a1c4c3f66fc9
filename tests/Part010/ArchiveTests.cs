using System;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Archive;

namespace Tests.Part010
{
    public class ArchiveTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part010-" + Guid.NewGuid().ToString("N"));

        public ArchiveTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private static void Write(IArchiveFileInfo file, byte[] data)
        {
            using (Stream s = file.Create())
                s.Write(data, 0, data.Length);
        }

        private static byte[] Read(IArchiveFileInfo file)
        {
            using (Stream s = file.OpenRead())
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        [Fact]
        public void EntriesWrittenToABackupArchiveReadBackAfterReopening()
        {
            string path = Path.Combine(dir, "Phone_20240101_093000.bak");
            using (var archive = new ArchiveInfo(path, FileAccess.ReadWrite))
            {
                archive.Create();
                Write(archive.GetFileInfo("Contacts.plist"), new byte[] { 1, 2, 3 });
                archive.GetDirectoryInfo("DCIM").Create();
                using (Stream s = archive.Create("DCIM/a.jpg", new DateTime(2020, 5, 6, 7, 8, 10)))
                    s.Write(new byte[] { 9 }, 0, 1);
            }

            using (var archive = new ArchiveInfo(path, FileAccess.Read))
            {
                Assert.Equal(new byte[] { 1, 2, 3 }, Read(archive.GetFileInfo("contacts.plist")));
                Assert.Equal(3, archive.GetFileInfo("Contacts.plist").Length);
                Assert.Equal(-1, archive.GetFileInfo("Missing.plist").Length);
                IArchiveFileInfo photo = archive.GetFiles("DCIM", SearchOption.TopDirectoryOnly).Single();
                Assert.Equal("a.jpg", photo.Name);
                Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 10), photo.CreationTime);
                Assert.Equal("DCIM", photo.DirectoryName);
                Assert.Equal("a.jpg", photo.Directory.GetFiles(SearchOption.TopDirectoryOnly).Single().Name);
                Assert.Equal(new[] { "Contacts.plist" }, archive.GetFiles(SearchOption.TopDirectoryOnly).Select(f => f.Name));
                Assert.Equal(2, archive.GetFiles(SearchOption.AllDirectories).Length);
                Assert.Equal("DCIM", archive.GetDirectories(SearchOption.TopDirectoryOnly).Single().Name);
                Assert.Empty(archive.GetFiles("Music", SearchOption.TopDirectoryOnly));
            }
        }

        [Fact]
        public void ASegmentedArchiveSpreadsOverNumberedPartsAndDeleteRemovesThemAll()
        {
            string path = Path.Combine(dir, "big.bak");
            var data = new byte[5000];
            new Random(1).NextBytes(data);
            using (var archive = new ArchiveInfo(path, FileAccess.ReadWrite, string.Empty, 0, 2048))
            {
                Write(archive.GetFileInfo("Music/song.mp3"), data);
            }
            Assert.True(File.Exists(Path.Combine(dir, "big.b01")));
            Assert.True(File.Exists(Path.Combine(dir, "big.b02")));
            Assert.Equal(2048, new FileInfo(path).Length);

            using (var archive = new ArchiveInfo(path, FileAccess.Read))
            {
                Assert.Equal(data, Read(archive.GetFileInfo("Music/song.mp3")));
                archive.Delete();
            }
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void AnEncryptedArchiveReadsOnlyWithItsPassword()
        {
            string path = Path.Combine(dir, "secret.bak");
            using (var archive = new ArchiveInfo(path, FileAccess.ReadWrite, "key"))
                Write(archive.GetFileInfo("Sms.plist"), new byte[] { 4, 5, 6 });

            using (var archive = new ArchiveInfo(path, FileAccess.Read, "key"))
                Assert.Equal(new byte[] { 4, 5, 6 }, Read(archive.GetFileInfo("Sms.plist")));
            using (var archive = new ArchiveInfo(path, FileAccess.Read))
                Assert.ThrowsAny<Exception>(() => Read(archive.GetFileInfo("Sms.plist")));
        }

        [Fact]
        public void ADeletedEntryIsGoneAfterReopening()
        {
            string path = Path.Combine(dir, "del.bak");
            using (var archive = new ArchiveInfo(path, FileAccess.ReadWrite))
            {
                Write(archive.GetFileInfo("Calllogs.list"), new byte[] { 1 });
                Write(archive.GetFileInfo("Messages.list"), new byte[] { 2 });
            }
            using (var archive = new ArchiveInfo(path, FileAccess.ReadWrite))
            {
                archive.GetFileInfo("Calllogs.list").Delete();
                archive.GetFileInfo("Missing.list").Delete();
            }
            using (var archive = new ArchiveInfo(path, FileAccess.Read))
            {
                Assert.False(archive.GetFileInfo("Calllogs.list").Exists);
                Assert.Equal(new byte[] { 2 }, Read(archive.GetFileInfo("Messages.list")));
            }
        }

        [Fact]
        public void OpeningAMissingEntryOrAMissingArchiveThrowsFileNotFound()
        {
            string path = Path.Combine(dir, "one.bak");
            using (var archive = new ArchiveInfo(path, FileAccess.Read))
                Assert.Throws<MobileFileNotFoundException>(() => archive.OpenRead("Contacts.plist"));

            using (var archive = new ArchiveInfo(path, FileAccess.ReadWrite))
                Write(archive.GetFileInfo("Calllog.plist"), new byte[] { 1 });
            using (var archive = new ArchiveInfo(path, FileAccess.Read))
                Assert.Throws<MobileFileNotFoundException>(() => archive.OpenRead("Contacts.plist"));
        }
    }
}
