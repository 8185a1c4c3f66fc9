using System;
using System.IO;
using MobileTrans;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;

namespace Tests.Part010
{
    public class BackupDeviceTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part010-dev-" + Guid.NewGuid().ToString("N"));

        public BackupDeviceTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void ABackupInTheProgramsFormatReadsBackThroughTheBackupDevice()
        {
            string path = Path.Combine(dir, "Phone_20240101_093000.bak");
            var device = (BackupDevice)BackupFileManager.CreateDevice(path, "key", BackupRestoreMode.Backup);
            Assert.True(device.Connect());
            device.DeviceInfo.DisplayName = "Phone";
            Assert.True(((IMobileWriteSync)device.DeviceInfo).Save(null, null).WaitDone());
            // Written as the program's transfer writes a backup: its list saves, in its forms.
            IContactList contacts = device.ContactManager.Contacts;
            IContact contact = contacts.Add("Ann", null, null);
            contact.PhoneNumbers.Add("mobile", "+1 555-0100");
            Assert.Equal(MobileSyncMethods.List, ((IMobileSync)contacts).SupportSyncMethods & MobileSyncMethods.List);
            Assert.True(((IMobileListSync)contacts).Save(null, null, null).WaitDone());
            ISmsThreadList threads = device.SmsManager.Threads;
            threads.Add(0, new[] { "5550100" }, DateTime.Now).Items.Add(SmsType.Inbox, "5550100", "hi");
            Assert.Equal(MobileSyncMethods.Save, threads.SupportSyncMethods & (MobileSyncMethods.Save | MobileSyncMethods.Add));
            Assert.True(threads.Save(null, null).WaitDone());
            ICallItemList calls = device.CallManager.CallLog;
            calls.Add("5550100", DateTime.Now, TimeSpan.FromSeconds(12), CallType.ConnectIn);
            Assert.Equal(MobileSyncMethods.Save, calls.SupportSyncMethods & (MobileSyncMethods.Save | MobileSyncMethods.Add));
            Assert.True(calls.Save(null, null).WaitDone());
            device.DisConnect();
            device.Dispose();

            IBackupFileInfo file = BackupFileManager.GetFiles(dir, "key")[0];
            Assert.Equal("Phone_20240101_093000.bak", file.Name);
            var restore = (BackupDevice)file.Device;
            Assert.True(restore.Connect());
            // The program's restore page counts what the backup holds.
            Assert.Equal(1, Count(new ContactStatisticsItem(), restore));
            Assert.Equal(1, Count(new SmsStatisticsItem(), restore));
            Assert.Equal(1, Count(new CalllogStatisticsItem(), restore));
            Assert.Equal("Phone", restore.DeviceInfo.DisplayName);
            Assert.True(((IMobileReadSync)restore.ContactManager).Load(null, null).WaitDone());
            Assert.Equal("Ann", restore.ContactManager.Contacts[0].GivenName);
            Assert.Equal("+1 555-0100", restore.ContactManager.Contacts[0].PhoneNumbers[0].Value);
            Assert.True(((IMobileReadSync)restore.SmsManager.Threads).Load(null, null).WaitDone());
            Assert.Equal("hi", restore.SmsManager.Threads[0].Items[0].Body);
            Assert.True(((IMobileReadSync)restore.CallManager.CallLog).Load(null, null).WaitDone());
            Assert.Equal(1, restore.CallManager.CallLog.Count);
            file.Delete();
            Assert.Empty(BackupFileManager.GetFiles(dir, "key"));
        }

        [Fact]
        public void ClearingABackupsCallLogAndMusicFinishes()
        {
            var device = (BackupDevice)BackupFileManager.CreateDevice(Path.Combine(dir, "Phone_20240101_093000.bak"), "", BackupRestoreMode.Backup);
            Assert.True(device.Connect());
            device.CallManager.CallLog.Add("5550100", DateTime.Now, TimeSpan.FromSeconds(12), CallType.ConnectIn);
            // The transfer clears a destination this way and waits for it before copying.
            Assert.True(device.CallManager.ClearAll().WaitDone(10000));
            Assert.Equal(0, device.CallManager.CallLog.Count);
            Assert.True(device.MusicManager.ClearAll().WaitDone(10000));
            device.DisConnect();
            device.Dispose();
        }

        private static int Count(TransferStatisticsItem item, IMobileDevice source)
        {
            var loaded = new System.Threading.ManualResetEvent(false);
            item.itemLoaded += (sender, e) => loaded.Set();
            item.LoadStat(source, null, false);
            Assert.True(loaded.WaitOne(10000));
            Assert.False(item.NotSupport);
            return item.TotalCount;
        }

        private static byte[] Read(IFileMedia media)
        {
            var m = new MemoryStream();
            Assert.True(media.Read(m, null, null).WaitDone());
            return m.ToArray();
        }

        [Fact]
        public void PhotosMusicAndVideosOfABackupReadBackAfterTheListSavesTheProgramMakes()
        {
            string path = Path.Combine(dir, "Phone_20240101_093000.bak");
            var device = (BackupDevice)BackupFileManager.CreateDevice(path, "", BackupRestoreMode.Backup);
            Assert.True(device.Connect());
            Assert.True(((IMobileWriteSync)device.DeviceInfo).Save(null, null).WaitDone());
            IPhotoManager photos = device.PhotoManager;
            IPhotoFolder folder = photos.Folders.Add("DCIM/100APPLE", MediaFolderCategory.CameraRoll);
            Assert.True(folder.Save().WaitDone());
            Assert.True(((IFileMedia)folder.Items.Add("a.jpg", MediaType.Image, DateTime.Now, DateTime.Now)).Write(new MemoryStream(new byte[] { 1, 2, 3 }), null, null).WaitDone());
            // The program saves a photo list only for these methods, through IMobileListSync.
            Assert.Equal(MobileSyncMethods.Batch, photos.SupportSyncMethods & (MobileSyncMethods.Batch | MobileSyncMethods.Transaction));
            Assert.True((photos as IMobileListSync).Save(null).WaitDone());
            IMusicManager music = device.MusicManager;
            Assert.True(((IFileMedia)music.Musics.Add("b.mp3", MediaCategoryType.Song)).Write(new MemoryStream(new byte[] { 4 }), null, null).WaitDone());
            Assert.Equal(MobileSyncMethods.SaveAll, music.SupportSyncMethods & (MobileSyncMethods.SaveAll | MobileSyncMethods.WriteItem));
            Assert.True(music.Save(null, null, null).WaitDone());
            IVideoManager videos = device.VideoManager;
            IVideoFolder videoFolder = videos.Folders.Add("Movies", MediaFolderCategory.Library);
            Assert.True(((IFileMedia)videoFolder.Items.Add("c.mp4", MediaCategoryType.Video)).Write(new MemoryStream(new byte[] { 5, 6 }), null, null).WaitDone());
            Assert.Equal(MobileSyncMethods.List, videos.SupportSyncMethods & MobileSyncMethods.ListOrBatch);
            Assert.True(videos.Save(null, null, null).WaitDone());
            device.DisConnect();
            device.Dispose();

            var restore = (BackupDevice)BackupFileManager.GetFiles(dir, "")[0].Device;
            Assert.True(restore.Connect());
            Assert.Equal(1, Count(new PhotoStatisticsItem(), restore));
            Assert.Equal(1, Count(new MusicStatisticsItem(), restore));
            Assert.Equal(1, Count(new VideoStatisticsItem(), restore));
            Assert.Equal(new byte[] { 1, 2, 3 }, Read(restore.PhotoManager.Folders[0].Items[0]));
            Assert.True(restore.MusicManager.Load(null, null).WaitDone());
            Assert.Equal(new byte[] { 4 }, Read(restore.MusicManager.Musics[0]));
            Assert.True(restore.VideoManager.Load(null, null).WaitDone());
            Assert.Equal(new byte[] { 5, 6 }, Read(restore.VideoManager.Folders[0].Items[0]));
            restore.DisConnect();
            restore.Dispose();
        }

        [Fact]
        public void FoldersPhotosAndVideosAddedToALoadedBackupTakeIdsNoLoadedItemHolds()
        {
            var device = (BackupDevice)BackupFileManager.CreateDevice(Path.Combine(dir, "Phone_20240101_093000.bak"), "", BackupRestoreMode.Backup);
            Assert.True(device.Connect());
            Assert.True(((IMobileWriteSync)device.DeviceInfo).Save(null, null).WaitDone());
            device.PhotoManager.Folders.Add("DCIM/100APPLE", MediaFolderCategory.CameraRoll).Items.Add("a.jpg", MediaType.Image, DateTime.Now, DateTime.Now);
            Assert.True((device.PhotoManager as IMobileListSync).Save(null).WaitDone());
            device.VideoManager.Folders.Add("Movies", MediaFolderCategory.Library).Items.Add("c.mp4", MediaCategoryType.Video);
            Assert.True(device.VideoManager.Save(null, null, null).WaitDone());
            device.DisConnect();
            device.Dispose();

            var restore = (BackupDevice)BackupFileManager.GetFiles(dir, "")[0].Device;
            Assert.True(restore.Connect());
            Assert.True(((IMobileReadSync)restore.PhotoManager).Load(null, null).WaitDone());
            Assert.True(restore.VideoManager.Load(null, null).WaitDone());
            IPhotoFolder photos = restore.PhotoManager.Folders[0];
            Assert.NotEqual(photos.Id, restore.PhotoManager.Folders.Add("DCIM/101APPLE", MediaFolderCategory.CameraRoll).Id);
            Assert.NotEqual(photos.Items[0].Id, photos.Items.Add("b.jpg", MediaType.Image, DateTime.Now, DateTime.Now).Id);
            IVideoFolder videos = restore.VideoManager.Folders[0];
            Assert.NotEqual(((VideoFolder)videos).Id, ((VideoFolder)restore.VideoManager.Folders.Add("Clips", MediaFolderCategory.Library)).Id);
            Assert.NotEqual(videos.Items[0].Id, videos.Items.Add("d.mp4", MediaCategoryType.Video).Id);
            restore.DisConnect();
            restore.Dispose();
        }
    }
}
