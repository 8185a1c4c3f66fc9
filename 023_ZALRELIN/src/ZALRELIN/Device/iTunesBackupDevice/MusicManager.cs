/*
 * Loads the music tracks and playlists of an iTunes library found in a device backup and serves
 * them filtered by selections held in BackupDiretoryManager. OnLoad parses the library file and
 * fills musicList and playlists. It also writes an "All" entry and one PlayListInfo per kept
 * playlist into the shared BackupDiretoryManager.PlayList, and records each kept playlist id in
 * TransferPlaylistIds. Musics and Playlists build new lists on every read, keeping only items
 * selected in TransferMusics or TransferPlaylistIds. The library file stream opened by OnLoad
 * stays open until DisposeStream is called.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Diagnostics;
    using System.Linq;
    using Syromex.iTunes;
    using ZALRELIN.Conversion;
    using ZALRELIN.Device.Backup;
    using ZALRELIN.Device.IOS;
    using System.Xml.Serialization;
    using ZALRELIN.Serialization;
    using DORLAVIO.Localization;

    class MusicManager : ReadSync,
        IMusicManager,
        IPlaylistManager, IMediaCategoryManager, IMediaCapacitability
    {
        private iTunesBackupDevice device;
        private MusicList musicList;
        private Playlists playlists;
        /// <summary>
        /// Holds the library file opened by OnLoad with FileShare.None; it stays open after a
        /// successful load and is released only by DisposeStream.
        /// </summary>
        Stream musicFileStream;
        /// <summary>
        /// Maps a track id to its protected flag and is filled by GetTrackDetailFromXml.
        /// </summary>
        Dictionary<int, bool> musciProtectDic = new Dictionary<int, bool>();
 
        public MusicManager(iTunesBackupDevice device)
        {
            this.device = device;

            this.musicList = new MusicList(this);
            this.playlists = new Playlists(this);
        }

        public iTunesBackupDevice Device
        {
            get { return this.device; }
        }

        public IPlaylists Playlists
        {
            get {
                 
                // A new collection is built on each read, so adding to or removing from the result
                // leaves the loaded playlists unchanged.
                Playlists Playlists1 = new Playlists(this); 
                Playlists1.SyncState = SyncState.Synchronized; 
                foreach (IPlaylist p in this.playlists)
                {
                    
                    // Keeps a playlist only if its id, widened to long through its string form, is
                    // in TransferPlaylistIds; OnLoad adds every kept playlist's id there.
                    if (BackupDiretoryManager.TransferPlaylistIds.Contains(long.Parse(p.Id.ToString())))
                    { 
                        Playlists1.Add(p);
                    }

                }
                return Playlists1;
            }
        }

        public IAudioList Musics
        {
            get { 
                // Like Playlists, this builds a new list on every read.
                MusicList musics = new MusicList(this);  
                foreach (IAudio p in this.musicList)
                {
                    // An empty TransferMusics means no selection, so every loaded track is
                    // returned. Otherwise a track is kept only when an entry with the same id has
                    // the value true, e.g. entries (5, true) and (7, false) return just track 5.
                    if (BackupDiretoryManager.TransferMusics.Count >0)
                    {
                        foreach (KeyValuePair<MusicDetail, bool> music in BackupDiretoryManager.TransferMusics)
                        {
                            // Ids are compared as strings, so an entry and a track match when
                            // their ids print the same.
                            if (music.Key.ID.ToString() == p.Id.ToString())
                            {
                                if (music.Value) { 
                                    // Stops at the first true match so each track is added once.
                                    musics.Add(p); break;
                                }
                            }
                        }
                    }
                    else
                    {
                        musics.Add(p);
                    }
                }
                return musics;
            }
        }

        public IAudioCategoryList Artists
        {
            get {
                return null;
            }

        }

        public IAudioCategoryList Albums
        {
            get { return null; }
        }

        public IAudioCategoryList Genres
        {
            get { return null; }
        }

        #region ImediaManager Membe
        /// <summary>
        /// A new array is returned on each call; OnLoad reads its "*" entry as accepting any
        /// non-empty extension for compilation tracks.
        /// </summary>
        public string[] SupportFileExtensions { get { return new string[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", "flac", "wav" }; } }

        public IEncodeParams EncodeParams
        {
            get { return EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Music, MobilePlatformID.iTunes); }
        }

        public MediaCapacitability Capacitabilities
        {
            get {
                return MediaCapacitability.Music | MediaCapacitability.PlayInformation | MediaCapacitability.PlaylistGroup;
            }
            
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.WriteOnly | MobileSyncMethods.ReadOnly; }
        }

        #endregion
        #region Task
        /// <summary>
        /// Rebuilds all music state from the library file. musicList, playlists and the shared
        /// BackupDiretoryManager.PlayList are emptied first so a reload does not add to earlier
        /// entries.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            musicList.ListClear();
            this.playlists = new Playlists(this);
            BackupDiretoryManager.PlayList.Clear(); 
     
            string plistPath = Device.BackupDiretoryInfo.ITunesMusicLibraryITLPath;

            // A missing library file is not an error: state becomes Synchronized and the lists
            // stay empty, with no All entry in PlayList.
            if (File.Exists(plistPath))
            {
                try
                { 
                    List<MusicDetail> AllMusicTrackIds = new List<MusicDetail>();
                    // FileShare.None keeps others from opening the file while the stream is held;
                    // after a successful load the stream is not closed here.
                    musicFileStream = File.Open(plistPath, FileMode.Open, FileAccess.Read, FileShare.None);
                    var library = iTunesLibrary.FromStream(musicFileStream);
                    if (library.Tracks != null)
                    {
                        if (library.Tracks.Count >0)
                        { 
                            // The music and movie extension lists drive the filter below;
                            // ffmpegSupportextensions copies SupportFileExtensions, including its
                            // "*" entry.
                            List<string> SupportMusicextensions = new List<string>() {  "mp2", "mp3", "m4a", "m4b", "m4r", "aac", "wav", "aif", "aiff" };
                            List<string> SupportMovieextensions = new List<string>() { "mp4", "3gp", "m4v", "mov", "m4p" };
                            List<string> ffmpegSupportextensions = new List<string>(SupportFileExtensions);
                          
                            List<int> OldPlayListIds = new List<int>();  
                            // Collects the track ids in the library's music playlist; these count
                            // as music whatever their kind or extension.
                            foreach (Syromex.iTunes.PlaylistItem playlistitem in library.Playlists.Music.Items)
                            {
                                OldPlayListIds.Add(playlistitem.TrackId);
                            }
                            foreach (Track track in library.Tracks)
                            {
                                string MusicPath = track.Path;
                                // The extension is lower-cased and stripped of its dot before
                                // comparison, e.g. "Song.MP3" gives "mp3".
                                string extension = Path.GetExtension(MusicPath).Replace(".", string.Empty).ToLower();
                                // A track is a candidate if its MediaKind is 1, it is in the music
                                // playlist, or its extension is a music one. For example, a .flac
                                // track of kind 1 passes, while a .m4v track of kind 1 is then
                                // dropped by the movie check.
                                if (track.MediaKind == 1
                                    ||
                                    (OldPlayListIds.Contains(track.Id) ||
                                    SupportMusicextensions.Contains(extension)))
                                {
                                    if (!SupportMovieextensions.Contains(extension)) //过滤电影
                                    {
                                        // Tracks whose file is not on disk are skipped, so every
                                        // loaded Music had an existing Path at load time.
                                        if (!File.Exists(MusicPath))
                                            continue;
                                        // Because SupportFileExtensions contains "*", a
                                        // compilation track is skipped only when its extension is
                                        // empty.
                                        if (track.IsCompilation && !ffmpegSupportextensions.Contains(extension)
                                            && !(ffmpegSupportextensions.Contains("*") && extension.Length > 0))
                                            continue;
                                        Music d = new Music(track);
                                        musicList.ListAdd(d);
                                        // MusicDetail pairs the track id with its size; it is used
                                        // both for the All entry and to match playlist members
                                        // below.
                                        MusicDetail m = new MusicDetail(track.Id, track.Size);
                                        AllMusicTrackIds.Add(m);
                                    }
                                }
                            }
                        }
                    }
                    // The All entry, with id -1, is added even when no tracks were kept, and it is
                    // the first entry of PlayList.
                    BackupDiretoryManager.PlayList.Add(new PlayListInfo(-1, ML.GetText("INF_AllMusic", "All"), AllMusicTrackIds.ToArray()));
                    if (library.Playlists != null)
                    {
                        if (library.Playlists.Count >0)
                        {
                            // Kept playlists get ids 1, 2, 3 in library order, replacing their
                            // library ids.
                            int id = 1;
                            foreach (Syromex.iTunes.Playlist item in library.Playlists)
                            { 
                                // Smart and basic playlists are skipped; only other kinds become
                                // Playlist objects.
                                if (item.Kind == Syromex.iTunes.PlaylistKind.SmartPlaylist || item.Kind == Syromex.iTunes.PlaylistKind.BasicPlaylist)
                                {
                                    continue; 
                                }
                                else
                                {
                                    List<MusicDetail> PlayMusicIds = new List<MusicDetail>();
                                    if (item.Items != null)
                                    {
                                        if (item.Items.Count > 0)
                                        {
                                            List<Syromex.iTunes.PlaylistItem> notExitMusics = new List<Syromex.iTunes.PlaylistItem>();
                                            for (int j = 0; j < item.Items.Count; j++)
                                            {
                                                int trackId = item.Items[j].TrackId;
                                                // Members not among the loaded tracks are collected
                                                // and removed from the library playlist after the
                                                // loop. This leaves the index-based loop
                                                // undisturbed, and the Playlist built next holds
                                                // only loaded tracks.
                                                MusicDetail songExit = AllMusicTrackIds.Find(t => t.ID == trackId);
                                                if (songExit != null)
                                                {
                                                    // Inserting at 0 reverses the order: members a, b, c
                                                    // become c, b, a in PlayMusicIds.
                                                    PlayMusicIds.Insert(0, songExit);;
                                                }
                                                else
                                                {
                                                    notExitMusics.Add(item.Items[j]);
                                                }
                                            }
                                            notExitMusics.ForEach(t => item.Items.Remove(t));
                                        }
                                    }
                                    Playlist p = new Playlist(item);
                                    p.Id = id++;
                                    playlists.Add(p);
                                    PlayListInfo pl = new PlayListInfo(p.Id, item.Name, PlayMusicIds.ToArray());
                                    // Inserting at 1 keeps All first and puts later playlists
                                    // before earlier ones, e.g. playlists 1 then 2 give [All, 2,
                                    // 1].
                                    BackupDiretoryManager.PlayList.Insert(1, pl);
                                    // Ids are appended, and this method does not clear
                                    // TransferPlaylistIds.
                                    BackupDiretoryManager.TransferPlaylistIds.Add(p.Id);
                                }
                            }

                        }
                    }
         
                    syncState = SyncState.Synchronized;
                }
                catch (Exception e)
                {

                    // Any failure marks the load failed, logs the exception and closes the stream;
                    // items already added to musicList stay there.
                    syncState = SyncState.SynchronizingFailed;
                    Trace.WriteLine(e);
                    DisposeStream(); 
                    return false;
                }
            }
            else
            {
                this.syncState = SyncState.Synchronized;
            }

            return true;
        }

        void GetTrackDetailFromXml()
        {
            // Cleared first because the Add calls below would throw on ids kept from an earlier
            // call.
            musciProtectDic.Clear();  

            #region plist方式
            // Reads the XML form of the library as a property list; each key of its Tracks
            // dictionary is parsed as an int track id.
            NSDictionary plist = NSDictionary.FromFile(Device.BackupDiretoryInfo.ITunesMusicLibraryXMLPath);
            var e = plist["Tracks"];
            if (e != null)
            {
                NSDictionary tracks = e as ZALRELIN.Serialization.NSDictionary;
                foreach (var item in tracks)
                {
                    // Each track starts unprotected and takes its Protected value when the entry
                    // has one.
                    musciProtectDic.Add(int.Parse(item.Key), false);
                    ZALRELIN.Serialization.NSDictionary dic = item.Value as ZALRELIN.Serialization.NSDictionary;
                    if (dic.ContainsKey("Protected"))
                        musciProtectDic[int.Parse(item.Key)] = bool.Parse(dic["Protected"].ToString());
                }
            }
            #endregion
        }

        #endregion
        #region IMusicManager Members
        public void DisposeStream()
        {
            // Setting the field to null makes a second call do nothing.
            if (null != musicFileStream)
            {
                musicFileStream.Dispose();
                musicFileStream = null;
            }
        }

        #endregion

        #region IMobileListSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        } 
        #endregion
        #region class iTunesTrackXml
        internal class iTunesTrackXml
        {
            public int ID { get; set; }
            public bool Protected { get; set; }
        }
        internal class iTunesTrack
        {

        }

        #endregion
    }
}
