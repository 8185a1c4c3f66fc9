using System;
using System.IO;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Archive;

namespace Tests.Part010
{
    public class SegmentedFileStreamTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part010-seg-" + Guid.NewGuid().ToString("N"));

        public SegmentedFileStreamTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void PartsAreReadInNumberOrderPastNine()
        {
            string path = Path.Combine(dir, "a.zip");
            var data = new byte[12 * 4];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)i;
            using (var s = new SegmentedFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4))
                s.Write(data, 0, data.Length);
            Assert.True(File.Exists(Path.Combine(dir, "a.z11")));

            using (var s = new SegmentedFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, -1))
            {
                Assert.Equal(data.Length, s.Length);
                var back = new byte[data.Length];
                Assert.Equal(data.Length, s.Read(back, 0, back.Length));
                Assert.Equal(data, back);
            }
        }

        [Fact]
        public void SeekingBeforeTheStartAndCreatingOverAnExistingArchiveFail()
        {
            string path = Path.Combine(dir, "b.zip");
            using (var s = new SegmentedFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 0))
            {
                s.Write(new byte[] { 1 }, 0, 1);
                Assert.Throws<MobileIOException>(() => s.Seek(-2, SeekOrigin.Current));
            }
            Assert.Throws<MobileIOException>(() => new SegmentedFileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None, 0));
        }
    }
}
