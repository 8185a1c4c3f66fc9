using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.IOS;
using ZALRELIN;
using ZALRELIN.Serialization;

namespace Tests.Part022
{
    public class MediaLibraryTests
    {
        private class TestConnection : VirtualDeviceConnection
        {
            public TestConnection()
                : base(new DeviceBaseInfo("usb-1", "PSN-1", string.Empty, "Apple", string.Empty, "iPhone", MobilePlatformID.IOS, string.Empty, string.Empty, false), DeviceConnectionMode.USB) { }
            public override DeviceConnectPrepareStatus ConnectPrepareCheck() { return DeviceConnectPrepareStatus.Able; }
            protected override bool DoConnect(IAsyncTaskExecution parentTask, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options) { return true; }
        }

        private class PlayListInfo : IPlayListInfo
        {
            public long Id { get; set; }
            public string Title { get; set; }
            public bool Hidden { get; set; }
            public bool Smart { get { return false; } }
            public byte[] SmartCriteria { get { return null; } }
            public byte[] SmartInfo { get { return null; } }
            public DateTime CreateTime { get { return DateTime.MinValue; } }
            public DateTime ModifiedTime { get { return DateTime.MinValue; } }
            public int PlayOrder { get { return 0; } }
            public bool Shuffled { get { return false; } }
            public bool ShuffleItems { get { return false; } }
            public long StoreCloudId { get { return 0; } }
        }

        // The player's database as the base device gives it: tracks, playlists with their
        // items, and a log of the calls that change it.
        private class TestMediaDB : IMediaDB
        {
            public List<Media> Medias = new List<Media>();
            public List<IPlayListInfo> Playlists = new List<IPlayListInfo>();
            public Dictionary<long, long[]> Items = new Dictionary<long, long[]>();
            public List<string> Log = new List<string>();
            public bool HasOperation { get; set; }
            public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Add | MobileSyncSupports.Remove; } }
            public bool Refresh(IProgress progress) { return true; }
            public bool Refresh(bool forceRefresh, IProgress progress) { return true; }
            public void EndRead() { }
            public void SuspendSync() { Log.Add("suspend"); }
            public void PerformSync() { Log.Add("perform"); }
            public MediaDBCategoryType GetSupportCategory() { return MediaDBCategoryType.All; }
            public Media[] GetMedias(MediaDBCategoryType category) { return Medias.ToArray(); }
            public Media GetMedia(long id) { return Medias.Find(m => m.Id == id); }
            public bool GetMediaCount(out int count, MediaDBCategoryType category) { count = Medias.Count; return true; }
            public bool GetMediaSize(out long size, MediaDBCategoryType category, IProgress progress) { size = Medias.Sum(m => m.FileSize); return true; }
            public bool BeginAddMedia(out long mediaId, MediaDBCategoryType category) { mediaId = -1; return true; }
            public bool UploadMedia(long mediaId, string name, string fileName, string filepath, IFileProvider source, MediaDBCategoryType category, IProgress progress)
            {
                Log.Add("upload " + mediaId + " " + fileName + " " + source.Length);
                Medias.Add(new Media { Id = 77, Name = name, Path = "/iTunes_Control/Music/F00/" + fileName, FileSize = source.Length, Category = category });
                return true;
            }
            public bool EndAddMedia(long uploadId, MediaDBCategoryType category, out long fixedId) { fixedId = 77; return true; }
            public bool EditMedia(Media media, IProgress progress) { Log.Add("edit " + media.Id); return true; }
            public bool DeleteMedia(long id, IProgress progress) { Log.Add("delete " + id); return Medias.RemoveAll(m => m.Id == id) == 1; }
            public bool Clear(MediaDBCategoryType category, IProgress progress) { Medias.Clear(); return true; }
            public bool ReadArtwork(long id, IFileConsumer storage, int height, int width, IProgress progress) { return false; }
            public IPlayListInfo[] GetPlaylists() { return Playlists.ToArray(); }
            public IPlayListInfo GetPlaylist(long id) { return Playlists.Find(p => p.Id == id); }
            public long[] GetPlaylistMedias(long id, MediaDBCategoryType category) { return Items[id]; }
            public bool BeginAddPlaylist(out long id) { id = -1; return true; }
            public bool AddPlaylist(long id, string title, out IPlayListInfo playlist, IProgress progress) { throw new NotSupportedException(); }
            public bool EndAddPlaylist(long id, out long fixedId) { throw new NotSupportedException(); }
            public bool EditPlaylist(long id, string title, IProgress progress) { throw new NotSupportedException(); }
            public bool DeletePlaylist(long id, IProgress progress) { throw new NotSupportedException(); }
            public bool AddMediaToPlaylist(long id, long mediaId, IProgress progress) { throw new NotSupportedException(); }
            public bool RemoveMediaFromPlaylist(long id, long mediaId, IProgress progress) { throw new NotSupportedException(); }
            public void Dispose() { }
        }

        private class TestDevice : IDevice
        {
            public TestMediaDB DB = new TestMediaDB();
            public void BeginCopyValue() { }
            public NSDictionary CopyValue(string domain) { return null; }
            public void EndCopyValue() { }
            public string DeviceName { get; set; }
            public string ProductType { get { return "iPhone5,1"; } }
            public string Product { get { return "iPhone"; } }
            public int ProductMajor { get { return 5; } }
            public int ProductMinor { get { return 1; } }
            public string UDID { get { return "udid"; } }
            public string SerialNumber { get { return "SN"; } }
            public Version OSVersion { get { return new Version(9, 3); } }
            public bool Jailbreaked { get { return false; } }
            public Capacitabilities Capacitabilities { get { return 0; } }
            public IFileSystem FileSystem { get { return null; } }
            public IMediaDB MediaDB { get { return DB; } }
            public void Dispose() { }
        }

        private static IOSMediaManager NewManager(out TestMediaDB db)
        {
            var device = new TestDevice();
            db = device.DB;
            db.Medias.Add(new Media { Id = 10, Name = "One", Path = "/a/one.mp3", Artist = "Ann", Album = "First", Category = MediaDBCategoryType.Music });
            db.Medias.Add(new Media { Id = 11, Name = "Two", Path = "/a/two.mp3", Artist = "Ann", Album = "Second", Category = MediaDBCategoryType.Music });
            db.Medias.Add(new Media { Id = 12, Name = "Clip", Path = "/a/clip.m4v", Artist = "ann", Category = MediaDBCategoryType.Movie });
            return new IOSMediaManager(new PodDevice(new TestConnection(), device));
        }

        private static SyncResult Wait(Func<SyncCompletedHandler, IAsyncTask> start)
        {
            SyncResult? result = null;
            start((sender, e) => result = e.Result);
            Assert.True(SpinWait.SpinUntil(() => result.HasValue, 5000));
            return result.Value;
        }

        [Fact]
        public void LoadListsTheTracksAndTheirArtistsAndAlbums()
        {
            TestMediaDB db;
            IOSMediaManager manager = NewManager(out db);

            Assert.Equal(SyncResult.Success, Wait(done => manager.Load(done, null)));

            Assert.Equal(SyncState.Loaded, manager.SyncState);
            Assert.Equal(3, ((PlayableMediaList)manager.Medias).Count);
            // Names are told apart by case; an empty album is no album.
            Assert.Equal(new[] { "Ann", "ann" }, ((MusicCategoryList)manager.Artists).Select(c => c.Title));
            Assert.Equal(2, ((MusicCategoryList)manager.Albums).Count);
            IPlayableMedia clip = manager.Medias.Find((object)12L);
            Assert.Equal(MediaCategoryType.Movie, clip.Category);
            Assert.Equal("m4v", clip.Extension);

            // While the database holds unsaved edits a load fails and keeps the list.
            db.HasOperation = true;
            db.Medias.Clear();
            Assert.Equal(SyncResult.Failed, Wait(done => manager.Load(done, null)));
            Assert.Equal(3, ((PlayableMediaList)manager.Medias).Count);
        }

        [Fact]
        public void PlaylistsLoadTheVisibleOnesWithTheirTracksInOrder()
        {
            TestMediaDB db;
            IOSMediaManager manager = NewManager(out db);
            db.Playlists.Add(new PlayListInfo { Id = 1, Title = "Library", Hidden = true });
            db.Playlists.Add(new PlayListInfo { Id = 2, Title = "Road" });
            db.Items[1] = new long[] { 10, 11, 12 };
            db.Items[2] = new long[] { 12, 10 };

            Assert.Equal(SyncResult.Success, Wait(done => manager.Playlists.Load(done, null)));

            IPlaylist road = Assert.Single(manager.Playlists);
            Assert.Equal("Road", road.Title);
            Assert.Equal(new object[] { 12L, 10L }, road.Items.Select(i => i.MediaId));
        }

        [Fact]
        public void APutTrackIsUploadedAndADeletedOneRemovedInsideOneDatabaseWrite()
        {
            TestMediaDB db;
            IOSMediaManager manager = NewManager(out db);
            Assert.Equal(SyncResult.Success, Wait(done => manager.Load(done, null)));

            IPlayableMedia song = ((PlayableMediaList)manager.Medias).Add("/music/song.mp3", MediaCategoryType.Music);
            Assert.Equal(SyncResult.Success, Wait(done => song.Put(new StreamProvider(new MemoryStream(new byte[5])), done, null)));
            Assert.Equal(77L, song.Id);
            Assert.Equal("/iTunes_Control/Music/F00/song.mp3", song.Path);

            manager.Medias.Find((object)11L).Delete();
            Assert.Equal(SyncResult.Success, Wait(done => manager.Save(done, null)));
            Assert.True(SpinWait.SpinUntil(() => db.Log.Count(l => l == "perform") == db.Log.Count(l => l == "suspend"), 5000));
            Assert.Equal(new[] { "upload -1 song.mp3 5", "delete 11" }, db.Log.Where(l => l != "suspend" && l != "perform"));
        }

        [Fact]
        public void ClearAllEmptiesTheTrackList()
        {
            TestMediaDB db;
            IOSMediaManager manager = NewManager(out db);
            Assert.Equal(SyncResult.Success, Wait(done => manager.Load(done, null)));

            Assert.Equal(SyncResult.Success, Wait(done => manager.ClearAll(done, null)));

            Assert.Empty(db.Medias);
            Assert.Equal(0, ((PlayableMediaList)manager.Medias).Count);
        }

        [Fact]
        public void AnEditedVideoIsWrittenInsideOneDatabaseWriteAndReportedAsUpdated()
        {
            var device = new TestDevice();
            TestMediaDB db = device.DB;
            db.Medias.Add(new Media { Id = 12, Name = "Clip", Path = "/a/clip.m4v", Category = MediaDBCategoryType.Movie, MediaType = MediaDBType.Video });
            var movies = new IOSMovieManager(new PodDevice(new TestConnection(), device));
            Assert.Equal(SyncResult.Success, Wait(done => movies.Load(done, null)));

            Movie movie = (Movie)movies.Folders[0].Items[0];
            movie.BeginEdit();
            movie.Title = "Renamed";
            movie.EndEdit();
            SyncItemCompletedEventArgs args = null;
            movie.Save((sender, e) => args = (SyncItemCompletedEventArgs)e, null);

            Assert.True(SpinWait.SpinUntil(() => args != null, 5000));
            Assert.Same(movie, args.SyncObject);
            Assert.Equal(SyncItemAction.Update, args.Action);
            Assert.True(SpinWait.SpinUntil(() => db.Log.Count(l => l == "perform") == db.Log.Count(l => l == "suspend"), 5000));
            Assert.Equal(new[] { "edit 12" }, db.Log.Where(l => l != "suspend" && l != "perform"));
        }

        [Fact]
        public void ADeviceInfoLoadAskedForRightAfterTheLastOneEndedStillReportsBack()
        {
            PodDeviceInfo info = new PodDevice(new TestConnection(), new TestDevice()).DeviceInfo;
            Wait(done => info.Load(done, null));

            // Within the refresh gap no new load starts; the caller still gets the last result.
            Wait(done => info.Load(done, null));
        }
    }
}
