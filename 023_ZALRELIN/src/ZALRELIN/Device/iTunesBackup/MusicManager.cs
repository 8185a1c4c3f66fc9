/*
 * Loads music tracks and playlists from an iTunes library file in a device backup and exposes them
 * through IMusicManager. OnLoad parses the library into the private musicList and playlists. It
 * also writes playlist summaries and ids into the static BackupDiretoryManager collections, which
 * the Musics and Playlists getters later read to filter what they return. Those getters build new
 * list objects on every call, sharing the loaded item instances. The library stream stays open in
 * a field after a successful load until DisposeStream is called, while a failed load closes it at
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iPod;

#pragma warning disable 0067


namespace ZALRELIN.Device.iTunesBackup
{
    /// <summary>
    /// a music manager in iTunes backup device.
    /// </summary>
    class MusicManager : ReadSync, IMusicManager
    {
        private iTunesBackupDevice device;
        private MusicList musicList;
        private Playlists playlists;
        /// <summary>
        /// Opened by OnLoad and kept open after a successful load; only DisposeStream or a failed
        /// load close it.
        /// </summary>
        private Stream musicFileStream;

        /// <summary>
        /// Maps a track id to its "Protected" flag, refilled by GetTrackDetailFromXml; tracks
        /// without that key map to false.
        /// </summary>
        private Dictionary<int, bool> musciProtectDic = new Dictionary<int, bool>();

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

        /// <summary>
        /// Copies each loaded playlist whose id is in TransferPlaylistIds into a fresh list marked
        /// Synced; the int id goes through its string to a long, e.g. 3 becomes 3L, to match the
        /// set.
        /// </summary>
        public IPlaylists Playlists
        {
            get
            {
                Playlists playlists = new Playlists(this);
                playlists.SyncState = SyncState.Synced;
                foreach (IPlaylist playlist in this.playlists)
                {
                    if (BackupDiretoryManager.TransferPlaylistIds.Contains(long.Parse(playlist.Id.ToString())))
                        playlists.Add(playlist);
                }
                return playlists;
            }
        }

        /// <summary>
        /// With no TransferMusics entries every loaded track is returned. Otherwise a track is kept
        /// only if an entry has the same id text and a true flag, e.g. entries {12: true, 13:
        /// false} keep only track 12.
        /// </summary>
        public IAudioList Musics
        {
            get
            {
                MusicList musilist = new MusicList(this);
                foreach(IAudio music in musicList)
                {
                    if (BackupDiretoryManager.TransferMusics.Count > 0)
                    {
                        foreach (KeyValuePair<MusicDetail, bool> tranferMusic in BackupDiretoryManager.TransferMusics)
                        {
                            if (tranferMusic.Key.ID.ToString() == music.Id.ToString() && tranferMusic.Value)
                            {
                                musilist.Add(music);
                                break;
                            }
                        }
                    }
                    else
                    {
                        musilist.Add(music);
                    }
                }
                return musilist;
            }
        }

        public IAudioCategoryList Artists
        {
            get { return null; }
        }

        public IAudioCategoryList Albums
        {
            get { return null; }
        }

        public IAudioCategoryList Genres
        {
            get { return null; }
        }

        public string[] SupportFileExtensions
        {
            // The leading "*" entry stands for any extension, beside the real extensions.
            get { return new string[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", "flac", "wav" }; }
        }

        public IEncodeParams EncodeParams
        {
            // Rebuilt on every read from the device's screen size.
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(Device.DeviceInfo.ScreenSize, MediaType.Music, MobilePlatformID.PublicAll); }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.DeleteAudio | MediaCapacitability.DeletePlaylist | MediaCapacitability.AddPlaylist; }
        }

        #region OnLoad
        /// <summary>
        /// Resets musicList, the playlists and the static PlayList before anything else, so a
        /// missing library file leaves everything empty and still returns true.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            musicList.ListClear();
            this.playlists = new Playlists(this);
            BackupDiretoryManager.PlayList.Clear();
            string iTunesLibitunesStr = Device.BackupDiretoryInfo.ITunesMusicLibraryITLPath;
            //if the configure file is non-exsit,return true
            if (!File.Exists(iTunesLibitunesStr))
            {
                return true;
            }
            try
            {
                List<MusicDetail> musics = new List<MusicDetail>();
                // FileShare.Read lets other readers open the library while this stream stays open.
                this.musicFileStream = File.Open(iTunesLibitunesStr, FileMode.Open, FileAccess.Read, FileShare.Read);
                Syromex.iTunes.iTunesLibrary library = Syromex.iTunes.iTunesLibrary.FromStream(this.musicFileStream, string.Empty);
                if (library.Tracks != null && library.Tracks.Count > 0)
                {
                    List<string> musicExtensions = new List<string> { "mp2", "mp3", "m4a", "m4b", "m4r", "aac", "wav", "aif", "aiff" };
                    List<string> videoExtensions = new List<string> { "mp4", "3gp", "m4v", "mov", "m4p" };

                    List<string> supportPhoneExtensions = new List<string>(SupportFileExtensions);

                    // Ids of the tracks in the library's Music playlist; such tracks pass the kind
                    // check below even if their MediaKind is not Music.
                    List<int> trackIds = new List<int>();
                    foreach (Syromex.iTunes.PlaylistItem music in library.Playlists.Music.Items)
                        trackIds.Add(music.TrackId);
                    foreach (Syromex.iTunes.Track track in library.Tracks)
                    {
                        //type or extension is not supported will not add music
                        string mediaExtension = Path.GetExtension(track.Path).Replace(".", string.Empty).ToLower();
                        // Extensions are compared lowercased and without the dot, and a null track
                        // path throws, which fails the whole load. A track is dropped only when
                        // all three hold: its kind is not Music, it is not in the Music playlist,
                        // and its extension is not a music extension. For example, a .mov of
                        // another kind outside the playlist is dropped, while a .m4b passes on its
                        // extension alone.
                        if ((track.MediaKind != Syromex.iTunes.MediaKind.Music && !trackIds.Contains(track.Id)) && (!musicExtensions.Contains(mediaExtension)))
                            continue;
                        // Video extensions are dropped even when the kind test passed, e.g. an
                        // .mp4 marked as Music.
                        if (videoExtensions.Contains(mediaExtension))
                            continue;
                        // After the file-exists test, compilation tracks need a supported
                        // extension. Since SupportFileExtensions contains "*", any non-empty
                        // extension passes, e.g. "aiff", so only extensionless compilations are
                        // dropped.
                        if (!File.Exists(track.Path))
                            continue;
                        //if track is a compilation,check if this music's formate is in the supported format list.
                        if (track.IsCompilation && !supportPhoneExtensions.Contains(mediaExtension)
                            && !(supportPhoneExtensions.Contains("*") && mediaExtension.Length > 0))
                            continue;
                        //add the music to musicList
                        Music audio = new Music(this.musicList, track);
                        // Each accepted track is listed here and also recorded as a MusicDetail of
                        // id and size, and playlist entries are checked against these records
                        // below.
                        musicList.ListAdd(audio);
                        MusicDetail mdChild = new MusicDetail(track.Id, track.Size);
                        musics.Add(mdChild);
                    }
                }
                // The "All" entry, with id -1 and every accepted track, goes in first; later
                // playlist entries are inserted behind it.
                BackupDiretoryManager.PlayList.Add(new PlayListInfo(-1, DORLAVIO.Localization.ML.GetText("INF_AllMusic", "All"), musics.ToArray()));

                if (library.Playlists != null && library.Playlists.Count > 0)
                {
                    // Loaded playlists are numbered 1, 2, 3 in library order, replacing the
                    // library's own ids.
                    int id = 1;
                    foreach (Syromex.iTunes.Playlist list in library.Playlists)
                    {
                        // Library and None kinds are skipped; every other playlist is kept even if
                        // it ends up with no tracks.
                        if (list.Kind != Syromex.iTunes.PlaylistKind.Library && list.Kind != Syromex.iTunes.PlaylistKind.None)
                        {
                            List<MusicDetail> listtrackid = new List<MusicDetail>();
                            if (list.Items != null && list.Items.Count > 0)
                            {
                                List<Syromex.iTunes.PlaylistItem> removelist = new List<Syromex.iTunes.PlaylistItem>();
                                // Entries whose track was not accepted are collected and removed
                                // after the loop so the index walk is not disturbed; kept entries
                                // are inserted at the front, so items A, B, C give C, B, A.
                                for (int i = 0; i < list.Items.Count; i++)
                                {
                                    int trackId = list.Items[i].TrackId;
                                    MusicDetail find = musics.Find(new Predicate<MusicDetail>(t => t.ID == trackId));
                                    if (find != null)
                                        listtrackid.Insert(0, find);
                                    else
                                        removelist.Add(list.Items[i]);
                                }
                                removelist.ForEach(t => { list.Items.Remove(t); });
                            }

                            //add playlist to playlists
                            Playlist playlist = new Playlist(list);
                            // The Playlist was built from the pruned library playlist, so its
                            // items refer only to accepted tracks.
                            playlist.Id = id++;
                            playlists.Add(playlist);
                            PlayListInfo playlistinfo = new PlayListInfo(playlist.Id, list.Name, listtrackid.ToArray());
                            // Inserting at 1 keeps "All" first and puts each new playlist before
                            // earlier ones, e.g. P1 then P2 gives All, P2, P1.
                            BackupDiretoryManager.PlayList.Insert(1, playlistinfo);
                            // This id set is what the Playlists getter filters on.
                            BackupDiretoryManager.TransferPlaylistIds.Add(playlist.Id);

                        }
                    }
                }

                syncState = SyncState.Synced;
            }
            catch (Exception e)
            {
                // Any failure, including a parse error, sets LoadFailure and closes the stream;
                // items added before the failure stay in the lists.
                System.Diagnostics.Trace.WriteLine(e);
                syncState = SyncState.LoadFailure;
                DisposeStream();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills musciProtectDic from the "Tracks" dictionary of the XML library. Each key is
        /// parsed as an int track id and starts as false, then takes the parsed "Protected" value,
        /// e.g. "True" gives true. A non-numeric key or a track entry that is not a dictionary
        /// throws.
        /// </summary>
        private void GetTrackDetailFromXml()
        {
            this.musciProtectDic.Clear();
            ZALRELIN.Serialization.NSDictionary itunesPreferences = ZALRELIN.Serialization.NSDictionary.FromFile(this.Device.BackupDiretoryInfo.ITunesMusicLibraryXMLPath);
            object tracks = itunesPreferences["Tracks"];
            if (tracks != null)
            {
                ZALRELIN.Serialization.NSDictionary trackDic = tracks as ZALRELIN.Serialization.NSDictionary;
                foreach (KeyValuePair<string, object> track in trackDic)
                {
                    this.musciProtectDic.Add(int.Parse(track.Key), false);
                    ZALRELIN.Serialization.NSDictionary trackDetail = track.Value as ZALRELIN.Serialization.NSDictionary;
                    if (trackDetail.ContainsKey("Protected"))
                        this.musciProtectDic[int.Parse(track.Key)] = bool.Parse(trackDetail["Protected"].ToString());
                }
            }
        }
        #endregion

        /// <summary>
        /// Nulls the field after disposing, so a second call does nothing.
        /// </summary>
        public void DisposeStream()
        {
            if (this.musicFileStream != null)
            {
                this.musicFileStream.Dispose();
                this.musicFileStream = null;
            }
        }

        #region IMobileListSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Save | MobileSyncMethods.ClearAll; }
        }

        #endregion

        #region IMobileSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMobileReadSync Members

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMobileWriteSync Members

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion


        internal class iTunesTrackXml
        {
            public int ID { get; set; }
            public bool Protected { get; set; }
        }

        internal class iTunesTrack
        {

        }
    }
}
