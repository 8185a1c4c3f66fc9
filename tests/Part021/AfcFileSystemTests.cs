using System;
using System.IO;
using System.Linq;
using System.Text;
using IPhone;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS.Protocols;

namespace Tests.Part021
{
    /// <summary>
    /// The phone's files through its file service (started through a lockdown session under the
    /// pair record the daemon keeps) on the peer phone.
    /// </summary>
    [Collection("iPhone peer")]
    public class AfcFileSystemTests : IDisposable
    {
        private const string Photo = "/DCIM/100APPLE/IMG_0001.JPG";
        private readonly IPhonePeer peer;
        private readonly AMDevice device;
        private readonly string local = Path.Combine(Path.GetTempPath(), "part021-" + Guid.NewGuid().ToString("N"));

        public AfcFileSystemTests(IPhonePeer peer)
        {
            this.peer = peer;
            peer.Plug(IPhonePeerCollection.Udid, new ZALRELIN.Serialization.NSDictionary());
            Assert.True(DeviceListener.PullDevices(null, null).WaitDone());
            peer.Lockdown = r => r.TryGetString("Request") == "StartService" ? IPhonePeer.Dict("Port", IPhonePeer.AfcPort) : null;
            device = new AMDevice(IPhonePeerCollection.Udid);
        }

        public void Dispose()
        {
            device.Dispose();
            File.Delete(local);
        }

        [Fact]
        public void FilesAreWrittenListedAndReadBack()
        {
            AFCFileService files = device.FileService;
            using (Stream stream = files.Create(Photo))
                stream.Write(Encoding.ASCII.GetBytes("jpeg data"), 0, 9);
            Assert.Equal("jpeg data", Encoding.ASCII.GetString(peer.Files[Photo]));

            File.WriteAllText(local, "song");
            DateTime time = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(local, time);
            Assert.True(files.PutFile("/Music/a.mp3", local, null, null).WaitDone());

            Assert.Equal(new[] { "/DCIM", "/DCIM/100APPLE", Photo, "/Music", "/Music/a.mp3" },
                files.GetFilesInfo(null, "/", AFCFileType.All, true).Select(i => i.FullName).OrderBy(n => n, StringComparer.Ordinal));
            AFCFileInfo song = files.GetFileInfo("/Music/a.mp3");
            Assert.Equal(4, song.Length);
            Assert.Equal(time, song.LastWriteTime.ToUniversalTime());

            Assert.True(files.GetFile(Photo, local, null, null).WaitDone());
            Assert.Equal("jpeg data", File.ReadAllText(local));
            using (IOSFileStream part = files.Open(Photo, AFCFileMode.ReadOnly, 5, 4))
                Assert.Equal("data", new StreamReader(part).ReadToEnd());
        }

        [Fact]
        public void DeviceSideCopyAndMoveCarryTheDataAndTime()
        {
            peer.Files["/Music/a.mp3"] = Encoding.ASCII.GetBytes("song");
            peer.ModTimes["/Music/a.mp3"] = 1577934245000000000;
            try
            {
                AFCFileService files = device.FileService;
                Assert.True(files.MoveFile("/Music/a.mp3", "/Music/b.mp3", true, null, null).WaitDone());
                Assert.Equal("song", Encoding.ASCII.GetString(peer.Files["/Music/b.mp3"]));
                Assert.Equal(1577934245000000000, peer.ModTimes["/Music/b.mp3"]);

                Assert.True(files.MoveFile("/Music/b.mp3", "/Music/c.mp3", false, null, null).WaitDone());
                Assert.False(peer.Files.ContainsKey("/Music/b.mp3"));
                Assert.Equal("song", Encoding.ASCII.GetString(peer.Files["/Music/c.mp3"]));
            }
            finally
            {
                foreach (string name in new[] { "a", "b", "c" })
                {
                    peer.Files.Remove("/Music/" + name + ".mp3");
                    peer.ModTimes.Remove("/Music/" + name + ".mp3");
                }
            }
        }

        [Fact]
        public void RefusedServiceGivesTheDevicesError()
        {
            peer.Lockdown = r => r.TryGetString("Request") == "StartService" ? IPhonePeer.Dict("Error", "ServiceProhibited") : null;
            using (Service service = new Service(device, AFCFileService.ServiceName))
            {
                Assert.Equal(LockdownErrorCode.ServiceProhibited, service.StartInternal(true, true));
                Assert.False(service.Started);
            }
        }

        [Fact]
        public void MissingFileFailsTheCopyAndLeavesNothing()
        {
            Assert.False(device.FileService.FileExists("/none"));
            Assert.False(device.FileService.GetFile("/none", local, null, null).WaitDone());
            Assert.False(File.Exists(local));
        }

        [Fact]
        public void ForcedPhotoDatabaseReloadDropsTheEarlierLog()
        {
            string dir = Path.Combine(ZALRELIN.Configuration.BaseConfig.Instance.WorkingDirectory.iOSCachePath, IPhonePeerCollection.Udid, "Photo");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Photos.sqlite-wal"), "old log");
            peer.Files["/PhotoData/Photos.sqlite"] = Encoding.ASCII.GetBytes("new database");
            try
            {
                Assert.True(new CameraDBLoadTask(device, true, null, null).Run());
                Assert.Equal("new database", File.ReadAllText(Path.Combine(dir, "Photos.sqlite")));
                Assert.False(File.Exists(Path.Combine(dir, "Photos.sqlite-wal")));
            }
            finally
            {
                peer.Files.Remove("/PhotoData/Photos.sqlite");
                Directory.Delete(dir, true);
            }
        }
    }
}
