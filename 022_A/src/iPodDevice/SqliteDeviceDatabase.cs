/*
 * Reads and writes track and playlist data in a SQLite media database. Loading fills MEDIAINFO
 * objects from album, video, store, location and statistics rows, maps device media kinds, and
 * builds PlaylistInfo objects from database rows and from plist XML files in a folder. SaveChanges
 * runs the sequence: PrepareSave, then one transaction in which each entry in mh is inserted if
 * its PID is absent and always updated, the entries in mg are deleted, two fixed statements run,
 * and everything commits. InsertTrack builds the md, me and mf commands lazily on its first call,
 * and SaveChanges disposes them after a commit. GetAlbumID and GetPath cache their rows in lv and
 * lt and number new rows from the counters ma and lw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data.SQLite;
using System.IO;
using System.Xml;
using System.ComponentModel;

namespace iPodDevice
{
    internal partial class SqliteDeviceDatabase : DeviceDatabase, IDeviceDatabase, IDisposable
    {
        private partial class MediaLibrary
        {
            /// <summary>
            /// Adds album, album artist, video and store details to an already loaded MEDIAINFO,
            /// using info.PID and info.AlbumId as query keys. Podcast, video and store values go
            /// into Tags or properties only when the matching rows exist, so a plain song gets just
            /// the album fields.
            /// </summary>
            private void LoadExtendedInfo(MEDIAINFO info)
            {
                string feed;
                // The feed lookup runs only for podcasts, so other media types never get a
                // PodcastUrl tag.
                if (info.MediaType == MediaType.Podcast)
                {
                    feed = Convert.ToString(mo.ExecuteScalar(string.Format(Queries.SelectPodcastFeed, info.PID)));
                    info.Tags.Add(TagField.PodcastUrl, feed);
                }
                info.Album = Convert.ToString(mo.ExecuteScalar(string.Format(Queries.SelectAlbumName, info.AlbumId)));
                info.AlbumArtist = SqlHelper.ExecuteScalar(mo, string.Format(Queries.SelectAlbumArtist, info.AlbumId), string.Empty, true);
                string videoQuery = string.Format(Queries.SelectVideoInfo, info.PID);
                List<Dictionary<string, object>> videoRows = SqlHelper.Query(mo, videoQuery, ni);
                // The video fields are applied only when exactly one row comes back; zero rows,
                // several rows or a null result leave SeasonNumber and VideoSize as they were and
                // add no TV tags.
                if (videoRows != null && videoRows.Count == 1)
                {
                    Dictionary<string, object> row = videoRows[0];
                    // Each nullable column is tested for DBNull first, because Convert.ToInt32 on
                    // DBNull throws; a null falls back to 0 or an empty string.
                    info.SeasonNumber = row[StringTable.Get(21484)] is DBNull ? 0 : Convert.ToInt32(row[StringTable.Get(21484)]);
                    info.Tags.Add(TagField.TvShow, row[StringTable.Get(25046)] is DBNull ? string.Empty : row[StringTable.Get(25046)].ToString());
                    info.Tags.Add(TagField.EpisodeId, row[StringTable.Get(25067)] is DBNull ? string.Empty : row[StringTable.Get(25067)].ToString());
                    info.Tags.Add(TagField.Network, row[StringTable.Get(25090)] is DBNull ? string.Empty : row[StringTable.Get(25090)].ToString());
                    int width = row[StringTable.Get(25123)] is DBNull ? 0 : Convert.ToInt32(row[StringTable.Get(25123)]);
                    int height = row[StringTable.Get(25134)] is DBNull ? 0 : Convert.ToInt32(row[StringTable.Get(25134)]);
                    // A missing dimension becomes 0 without discarding the other, so width 640
                    // with a null height gives Size(640, 0).
                    info.VideoSize = new Size(width, height);
                }
                string storeQuery = string.Format(Queries.SelectStoreInfo, info.PID);
                List<Dictionary<string, object>> storeRows = SqlHelper.Query(mo, storeQuery, nj);
                // As with the video row, store details are used only when exactly one row matches
                // the PID.
                if (storeRows != null && storeRows.Count == 1)
                {
                    Dictionary<string, object> row = storeRows[0];
                    info.Tags.Add(TagField.Description, row[StringTable.Get(25147)] is DBNull ? string.Empty : row[StringTable.Get(25147)].ToString());
                    long releaseDate = row[StringTable.Get(25160)] is DBNull ? 0L : Convert.ToInt64(row[StringTable.Get(25160)]);
                    // A null or zero release date becomes DateTime.MinValue rather than being
                    // passed through device-time conversion.
                    info.ReleaseDate = releaseDate == 0L ? DateTime.MinValue : TimeHelper.FromDeviceTime(releaseDate);
                }
            }

            /// <summary>
            /// Copies file location and play statistics from two already fetched rows; either
            /// dictionary may be null, and that whole section is then skipped, leaving those fields
            /// of info unchanged.
            /// </summary>
            private void LoadLocationAndStatistics(MEDIAINFO info, Dictionary<string, object> location, Dictionary<string, object> statistics)
            {
                if (location != null)
                {
                    string basePath = location[StringTable.Get(25189)].ToString();
                    info.Location = location[StringTable.Get(25206)].ToString();
                    // The device root mn, the row's base path and the relative location are
                    // combined, then forward slashes become the platform separator, so on Windows
                    // "a/b.m4a" ends as "a\b.m4a".
                    info.LocalPath = PathHelper.Combine(mn, basePath, info.Location).Replace('/', Path.DirectorySeparatorChar);
                    info.FileSize = location[StringTable.Get(25223)] is DBNull ? 0L : Convert.ToInt64(location[StringTable.Get(25223)]);
                    info.FileModified = location[StringTable.Get(25240)] is DBNull ? DateTime.MinValue : TimeHelper.FromDeviceTime(Convert.ToInt64(location[StringTable.Get(25240)]));
                    // LocationKindId has to be set here, before the statistics block, because the
                    // Kind tag lookup below uses it; with a null location it keeps whatever value
                    // it had.
                    info.LocationKindId = Convert.ToInt32(location[StringTable.Get(25255)]);
                }
                if (statistics != null)
                {
                    // Play count, last played time and rating are read without a DBNull check, so
                    // Convert raises an InvalidCastException if any of these columns is null.
                    info.PlayCount = Convert.ToInt32(statistics[StringTable.Get(25268)]);
                    long lastPlayed = Convert.ToInt64(statistics[StringTable.Get(25287)]);
                    info.LastPlayTime = TimeHelper.FromDeviceTime(lastPlayed);
                    info.Rating = Convert.ToInt32(statistics[StringTable.Get(21532)]);
                    info.Tags.Add(TagField.Kind, Convert.ToString(mo.ExecuteScalar(string.Format(Queries.SelectLocationKind, info.LocationKindId))));
                    info.SkipCount = statistics[StringTable.Get(25308)] is DBNull ? 0 : Convert.ToInt32(statistics[StringTable.Get(25308)]);
                    info.LastSkipTime = statistics[StringTable.Get(25329)] is DBNull ? DateTime.MinValue : TimeHelper.FromDeviceTime(Convert.ToInt64(statistics[StringTable.Get(25329)]));
                    info.RecentPlayCount = statistics[StringTable.Get(25354)] is DBNull ? 0 : Convert.ToInt32(statistics[StringTable.Get(25354)]);
                    info.RecentSkipCount = statistics[StringTable.Get(25385)] is DBNull ? 0 : Convert.ToInt32(statistics[StringTable.Get(25385)]);
                }
            }

            /// <summary>
            /// Converts the database media kind to the library's MediaType; several device kinds
            /// fold into one type, such as TvShow and TvEpisode into TvShow.
            /// </summary>
            private MediaType ToMediaType(DeviceMediaKind kind)
            {
                switch (kind)
                {
                    case DeviceMediaKind.Movie:
                        return MediaType.Movie;
                    case DeviceMediaKind.TvShow:
                    case DeviceMediaKind.TvEpisode:
                        return MediaType.TvShow;
                    case DeviceMediaKind.AudioPodcast:
                    case DeviceMediaKind.VideoPodcast:
                        return MediaType.Podcast;
                    case DeviceMediaKind.Song:
                    case DeviceMediaKind.Ringtone:
                        return MediaType.Music;
                    case DeviceMediaKind.Audiobook:
                    case DeviceMediaKind.SpokenWord:
                        return MediaType.Audiobook;
                    case DeviceMediaKind.MusicVideo:
                        return MediaType.MusicVideo;
                    case DeviceMediaKind.ITunesU:
                        return MediaType.ITunesU;
                    // Any kind not listed is logged as an error and treated as Music, so an
                    // unknown kind never stops a load.
                    default:
                        Logger.Write(StringTable.Get(25420) + kind, LogLevel.Error);
                        return MediaType.Music;
                }
            }

            /// <summary>
            /// Builds the playlist list from database rows; includeAll picks between the two
            /// playlist queries. A query failure yields an empty list, while an exception from
            /// CreatePlaylist for any row is rethrown and ends the whole load.
            /// </summary>
            private List<PlaylistInfo> LoadPlaylists(bool includeAll)
            {
                List<PlaylistInfo> playlists = new List<PlaylistInfo>();
                string sql = !includeAll ? Queries.SelectPlaylists : Queries.SelectAllPlaylists;
                List<Dictionary<string, object>> rows = QueryPlaylists(sql);
                if (rows != null && rows.Count > 0)
                {
                    foreach (Dictionary<string, object> row in rows)
                    {
                        try
                        {
                            PlaylistInfo playlist = CreatePlaylist(row);
                            playlists.Add(playlist);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
                return playlists;
            }

            /// <summary>
            /// Runs the playlist query; on an exception it logs the failing SQL and returns an
            /// empty list, so callers never get null from here.
            /// </summary>
            private List<Dictionary<string, object>> QueryPlaylists(string sql)
            {
                try
                {
                    return SqlHelper.Query(mo, sql, mx);
                }
                catch (Exception ex)
                {
                    Logger.Write(StringTable.Get(25473) + sql, ex);
                    return new List<Dictionary<string, object>>();
                }
            }

            /// <summary>
            /// Turns one playlist row into a PlaylistInfo, marking it IsFromDatabase so it can be
            /// told apart from file-based playlists.
            /// </summary>
            private PlaylistInfo CreatePlaylist(Dictionary<string, object> row)
            {
                // The value is read with Convert.ToInt32 and then widened to long; a null or 0
                // ends as DateTime.MinValue at the next line.
                long created = row[StringTable.Get(25518)] is DBNull ? 0 : Convert.ToInt32(row[StringTable.Get(25518)]);
                DateTime createdDate = created != 0L ? TimeHelper.FromDeviceTime(created) : DateTime.MinValue;
                string description = row[StringTable.Get(24582)] is DBNull ? string.Empty : row[StringTable.Get(24582)].ToString();
                bool isSmart = Convert.ToInt32(row[StringTable.Get(25541)]) == 1;
                long id = Convert.ToInt64(row[StringTable.Get(21747)]);
                string name = row[StringTable.Get(24662)] is DBNull ? string.Empty : row[StringTable.Get(24662)].ToString();
                bool hasCriteria;
                // hasCriteria is false only when the criteria column is null and the playlist is
                // not smart; a smart playlist with a null column still counts as having criteria.
                if (row[StringTable.Get(25554)] is DBNull && !isSmart)
                {
                    hasCriteria = false;
                }
                else
                {
                    hasCriteria = true;
                }
                // The library-playlist flag is true only for the row whose id equals
                // GetLibraryPlaylistId().
                PlaylistInfo playlist = new PlaylistInfo(id, name, description, createdDate, hasCriteria, GetLibraryPlaylistId() == id, Convert.ToInt32(row[StringTable.Get(20262)]), isSmart, false);
                // Hidden only when the column is non-null and exactly 1; a null column or any
                // other value leaves it visible.
                playlist.IsHidden = !(row[StringTable.Get(25587)] is DBNull) && Convert.ToInt32(row[StringTable.Get(25587)]) == 1;
                long modified = row[StringTable.Get(24707)] is DBNull ? 0 : Convert.ToInt32(row[StringTable.Get(24707)]);
                playlist.ModifiedDate = modified != 0L ? TimeHelper.FromDeviceTime(modified) : DateTime.MinValue;
                playlist.ParentId = Convert.ToInt64(row[StringTable.Get(25604)]);
                playlist.NameOrder = Convert.ToInt32(row[StringTable.Get(25621)]);
                playlist.MediaKind = Convert.ToInt32(row[StringTable.Get(25640)]);
                // Criteria keeps the raw blob bytes, or null when the column is null.
                playlist.Criteria = row[StringTable.Get(25659)] is DBNull ? null : (byte[])row[StringTable.Get(25659)];
                playlist.IsFromDatabase = true;
                return playlist;
            }

            /// <summary>
            /// Loads playlists stored as files in the top level of Path.Combine(mn, mt), keeping
            /// only files that match the search pattern and whose names start with the required
            /// prefix. DirectoryInfo.GetFiles throws if the folder does not exist, and a null
            /// result from LoadPlaylistFile is skipped.
            /// </summary>
            private List<PlaylistInfo> LoadPlaylistFiles()
            {
                List<PlaylistInfo> playlists = new List<PlaylistInfo>();
                string folder = Path.Combine(mn, mt);
                DirectoryInfo directory = new DirectoryInfo(folder);
                FileInfo[] files = directory.GetFiles(StringTable.Get(17564), SearchOption.TopDirectoryOnly);
                foreach (FileInfo file in files)
                {
                    if (file.Name.StartsWith(StringTable.Get(17579)))
                    {
                        PlaylistInfo playlist = LoadPlaylistFile(file);
                        if (playlist != null)
                        {
                            playlists.Add(playlist);
                        }
                    }
                }
                return playlists;
            }

            private PlaylistInfo LoadPlaylistFile(FileInfo file)
            {
                // XmlResolver is set to null before Load so the document does not fetch external
                // DTDs or entities while parsing.
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(file.FullName);
                PlistDictionary plist = new PlistDictionary(document);
                PlaylistInfo playlist = CreatePlaylistFromFile(file, plist);
                return playlist;
            }

            /// <summary>
            /// Builds a PlaylistInfo from the plist's id and name keys, with creation and
            /// modification times taken from the file's UTC timestamps and fixed defaults for the
            /// fields a file does not carry.
            /// </summary>
            private static PlaylistInfo CreatePlaylistFromFile(FileInfo file, PlistDictionary plist)
            {
                PlaylistInfo playlist = new PlaylistInfo(Convert.ToInt64(plist[StringTable.Get(20120)]), plist[StringTable.Get(20111)].ToString(), string.Empty, file.CreationTimeUtc, false, false, 0, false, false);
                playlist.ModifiedDate = file.LastWriteTimeUtc;
                playlist.ParentId = 0L;
                playlist.Comment = string.Empty;
                playlist.IsHidden = false;
                playlist.MediaKind = -1;
                // If reading or converting the name-order key throws, NameOrder falls back to -1
                // rather than failing the playlist.
                try
                {
                    playlist.NameOrder = Convert.ToInt32(plist[StringTable.Get(20161)]);
                }
                catch
                {
                    playlist.NameOrder = -1;
                }
                playlist.IsFromDatabase = false;
                // File playlists get a 10-byte zero-filled Criteria array instead of null.
                playlist.Criteria = new byte[10];
                return playlist;
            }

            /// <summary>
            /// Clears mg together with mi; ClearAddedTracks below also clears mi, so either call
            /// empties that shared collection.
            /// </summary>
            public void ClearRemovedTracks()
            {
                mg.Clear();
                mi.Clear();
            }

            public void ClearAddedTracks()
            {
                mh.Clear();
                mi.Clear();
            }

            /// <summary>
            /// Saves pending changes and returns true on commit, false on any exception, which is
            /// logged. Because the transaction is disposed without Commit when an exception escapes
            /// its block, SQLite rolls back every insert, update and delete made in it.
            /// </summary>
            public bool SaveChanges()
            {
                Logger.Write(StringTable.Get(25688), LogLevel.Info);
                try
                {
                    // PrepareSave runs before any command is built or any transaction starts.
                    PrepareSave();
                    SQLiteCommand updateCommand = GetUpdateCommand();
                    // pDBCommand_Params returns new parameter objects on each call, so this update
                    // command gets its own set, separate from the insert command built in
                    // InsertTrack.
                    updateCommand.Parameters.AddRange(pDBCommand_Params().ToArray());
                    updateCommand.Connection = mo.Connection;
                    using (SQLiteTransaction transaction = mo.Connection.BeginTransaction())
                    {
                        if (mh != null && mh.Count > 0)
                        {
                            SQLiteCommand existsCommand = new SQLiteCommand(StringTable.Get(25765), mo.Connection);
                            existsCommand.Parameters.Add(new SQLiteParameter(StringTable.Get(19571)));
                            foreach (MEDIAINFO track in mh)
                            {
                                existsCommand.Parameters[StringTable.Get(19571)].Value = track.PID;
                                // The scalar is cast straight to long, so the existence query must
                                // return an integer count; a count of 0 or less means the PID is
                                // new and gets inserted before it is updated.
                                if ((long)existsCommand.ExecuteScalar() <= 0L)
                                {
                                    InsertTrack(track);
                                }
                                // The update runs for every entry in mh, including ones just
                                // inserted, so fields the insert left unset are written in the
                                // same pass.
                                FillTrackParameters(updateCommand, track);
                                updateCommand.ExecuteNonQuery();
                            }
                            existsCommand.Dispose();
                        }
                        // Deletions and the post-update statements run after all inserts and
                        // updates, inside the same transaction.
                        DeleteRemovedTracks();
                        RunPostUpdateQueries();
                        transaction.Commit();
                    }
                    updateCommand.Dispose();
                    // Only md is tested because InsertTrack creates md, me and mf together;
                    // nulling them makes the next InsertTrack rebuild fresh commands.
                    if (md != null)
                    {
                        md.Dispose();
                        md = null;
                        me.Dispose();
                        me = null;
                        mf.Dispose();
                        mf = null;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Write(StringTable.Get(25850) + ex, LogLevel.Error);
                    return false;
                }
            }

            /// <summary>
            /// Runs two fixed statements in order on mo's connection; when called from SaveChanges
            /// they fall inside its open transaction and commit or roll back with it.
            /// </summary>
            public void RunPostUpdateQueries()
            {
                string sql = StringTable.Get(25893);
                SQLiteCommand command = new SQLiteCommand(sql, mo.Connection);
                command.ExecuteNonQuery();
                command.Dispose();
                sql = StringTable.Get(26020);
                command = new SQLiteCommand(sql, mo.Connection);
                command.ExecuteNonQuery();
                command.Dispose();
            }

            /// <summary>
            /// For each entry in mg, deletes its item row and location row by PID, then the
            /// title-order row by TitleOrder; with a null or empty mg it logs the start message and
            /// returns without running anything.
            /// </summary>
            private void DeleteRemovedTracks()
            {
                Logger.Write(StringTable.Get(26152), LogLevel.Info);
                if (mg == null || mg.Count <= 0)
                {
                    return;
                }
                // The location delete uses mp's connection while the item delete from
                // GetDeleteCommand uses mo's.
                SQLiteCommand locationDelete = new SQLiteCommand(StringTable.Get(26233), mp.Connection);
                SQLiteCommand itemDelete = GetDeleteCommand();
                locationDelete.Parameters.Add(new SQLiteParameter(StringTable.Get(19571)));
                itemDelete.Parameters.Add(new SQLiteParameter(StringTable.Get(19571)));
                foreach (MEDIAINFO track in mg)
                {
                    itemDelete.Parameters[StringTable.Get(19571)].Value = track.PID;
                    locationDelete.Parameters[StringTable.Get(19571)].Value = track.PID;
                    itemDelete.ExecuteNonQuery();
                    locationDelete.ExecuteNonQuery();
                    string sql = string.Format(Queries.DeleteTitleOrder, track.TitleOrder);
                    // The title-order delete is built with string.Format rather than a parameter,
                    // so TitleOrder is written straight into the SQL text.
                    SqlHelper.ExecuteNonQuery(mo, sql, true);
                }
                itemDelete.Dispose();
                locationDelete.Dispose();
                Logger.Write(StringTable.Get(26314), LogLevel.Info);
            }

            /// <summary>
            /// Virtual so a derived class can supply a different item delete statement; the caller
            /// adds the PID parameter itself.
            /// </summary>
            protected virtual SQLiteCommand GetDeleteCommand()
            {
                return new SQLiteCommand(StringTable.Get(26399), mo.Connection);
            }

            /// <summary>
            /// Inserts one new track: an item row through md, a location row through me, an extra
            /// row through mf for movies, and play data through UpdateMeida when the track has
            /// plays or a rating.
            /// </summary>
            private void InsertTrack(MEDIAINFO info)
            {
                // The three commands are built only on the first insert of a save and reused for
                // the rest; SaveChanges disposes them afterwards.
                if (md == null)
                {
                    md = Get_DBCommand();
                    md.Connection = mo.Connection;
                    md.Parameters.AddRange(pDBCommand_Params().ToArray());
                    me = new SQLiteCommand(mp.Connection);
                    me.CommandText = StringTable.Get(26765);
                    me.Parameters.Add(new SQLiteParameter(StringTable.Get(27195)));
                    me.Parameters.Add(new SQLiteParameter(StringTable.Get(27214)));
                    me.Parameters.Add(new SQLiteParameter(StringTable.Get(27249)));
                    me.Parameters.Add(new SQLiteParameter(StringTable.Get(27278)));
                    me.Parameters.Add(new SQLiteParameter(StringTable.Get(27297)));
                    me.Parameters.Add(new SQLiteParameter(StringTable.Get(27318)));
                    me.Parameters.Add(new SQLiteParameter(StringTable.Get(27335)));
                    mf = new SQLiteCommand(StringTable.Get(27356), mo.Connection);
                    mf.Parameters.Add(new SQLiteParameter(StringTable.Get(27195)));
                }
                FillTrackParameters(md, info);
                md.ExecuteNonQuery();
                me.Parameters[StringTable.Get(27195)].Value = info.PID;
                // A leading slash is removed from info.LocalPath itself, so the caller's object
                // changes, and the path used below is relative.
                if (info.LocalPath.StartsWith(@"/"))
                {
                    info.LocalPath = info.LocalPath.Substring(1);
                }
                me.Parameters[StringTable.Get(27214)].Value = GetPath(info.LocalPath).Id;
                me.Parameters[StringTable.Get(27249)].Value = 1179208773;
                // This second GetPath call for the same path finds the entry the previous line
                // created or found, so no second path row is inserted.
                LocationEntry entry = GetPath(info.LocalPath);
                // The stored location is the part after the entry's value and one separator, with
                // backslashes turned into slashes; for a value of length 3 and LocalPath
                // "abc/x/y.mp3" the result is "x/y.mp3". A LocalPath shorter than value length
                // plus one makes Substring throw.
                me.Parameters[StringTable.Get(27278)].Value = info.LocalPath.Substring(entry.Value.Length + 1).Replace(@"\", @"/");
                me.Parameters[StringTable.Get(27297)].Value = GetMediaFormat(info.LocalPath);
                me.Parameters[StringTable.Get(27318)].Value = (int)info.FileKind;
                me.Parameters[StringTable.Get(27335)].Value = info.FileSize;
                me.ExecuteNonQuery();
                if (info.IsMovie)
                {
                    mf.Parameters[StringTable.Get(27195)].Value = info.PID;
                    mf.ExecuteNonQuery();
                }
                // Play data is written only when the track has been played or rated; otherwise the
                // extra row keeps its inserted defaults.
                if (info.PlayCount > 0 || info.Rating > 0)
                {
                    UpdateMeida(info);
                }
            }

            /// <summary>
            /// Creates the 48 named parameters shared by the item insert and update commands; each
            /// call builds new objects, and the method is virtual so a derived class can change the
            /// set.
            /// </summary>
            public virtual List<SQLiteParameter> pDBCommand_Params()
            {
                List<SQLiteParameter> params_list = new List<SQLiteParameter>();
                params_list.Add(new SQLiteParameter(StringTable.Get(19571)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28067)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28084)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28113)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28144)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28163)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28186)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28211)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28228)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28253)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28276)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28305)));
                params_list.Add(new SQLiteParameter(StringTable.Get(20784)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28342)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22022)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28377)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28408)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28435)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28460)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28479)));
                params_list.Add(new SQLiteParameter(StringTable.Get(21176)));
                params_list.Add(new SQLiteParameter(StringTable.Get(19354)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28500)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22322)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28523)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22337)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28548)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28571)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28598)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28633)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28656)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28685)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28710)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28733)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22375)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22702)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22738)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28760)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28795)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28838)));
                params_list.Add(new SQLiteParameter(StringTable.Get(28857)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22519)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22542)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22567)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22590)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22613)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22642)));
                params_list.Add(new SQLiteParameter(StringTable.Get(22677)));
                return params_list;

            }

            /// <summary>
            /// Returns the cached id for an album, inserting a new album_map row on a miss. With ma
            /// at 5 and a new album "X", row (5, "X") is inserted, lv maps "X" to 5 and ma becomes
            /// 6; later calls for "X" return 5 with no insert. A null album makes ContainsKey
            /// throw.
            /// </summary>
            private int GetAlbumID(string album)
            {
                if (!lv.ContainsKey(album))
                {
                    // The statement uses positional "?" placeholders, so the values bind in the
                    // order they are added and the names passed to AddWithValue play no part.
                    using (SQLiteCommand album_insert = new SQLiteCommand(
                        @"insert  into album_map (map_id,album) 
values(?,?)", mo.Connection))
                    {
                        album_insert.Parameters.AddWithValue("mapid", ma);
                        SQLiteParameter album_param = album_insert.Parameters.AddWithValue("album", album);
                        album_insert.ExecuteNonQuery();

                    }
                    if (!lv.ContainsKey(album))
                    {
                        lv.Add(album, ma);
                    }
                    ma++;
                }
                return lv[album];
            }
            /// <summary>
            /// Finds a location entry in lt for the path after turning backslashes into slashes; on
            /// a miss it inserts a path_map row numbered from lw, increments lw and adds the new
            /// entry to lt so later lookups hit the cache.
            /// </summary>
            protected LocationEntry GetPath(string path)
            {
                LocationEntry result;
                LocationSearch tmpSearch = new LocationSearch();
                tmpSearch.value = path;
                tmpSearch.value = tmpSearch.value.Replace(@"\", @"/");
                result = lt.Find(new Predicate<LocationEntry>(tmpSearch.Search));
                if (result == null)//还没有，需要创建
                {
                    string needMD5 = @"<file id='com.apple.m4a'>.*</file>";
                    string noMD5 = @"<name kind='Exclusive'>";
                    using (SQLiteCommand path_insert = new SQLiteCommand(
                       @"insert  into path_map(map_id,path) 
values(?,?)", mp.Connection))
                    {
                        path_insert.Parameters.AddWithValue("mapid", lw);
                        if (tmpSearch.value.ToLower().Contains(needMD5))
                        {
                            SQLiteParameter path_param = path_insert.Parameters.AddWithValue("path", needMD5);
                            result = new LocationEntry();
                            result.Id = lw++;
                            result.Value = needMD5;
                        }
                        else
                        {
                            SQLiteParameter path_param = path_insert.Parameters.AddWithValue("path", noMD5);
                            result = new LocationEntry();
                            result.Id = lw++;
                            result.Value = noMD5;
                        }
                        path_insert.ExecuteNonQuery();
                    }
                    lt.Add(result);
                }
                return result;
            }
            /// <summary>
            /// Returns a fixed numeric code for the file extension; the match is case-sensitive, so
            /// ".MP3" or a path with no extension falls through to the same code as ".mp3".
            /// </summary>
            private int GetMediaFormat(string path)
            {
                string format = Path.GetExtension(path);
                if (format != null)
                {
                    switch (format)
                    {
                        case @".mp3": return 1297101600;
                        case @".m4a": return 1297101856;
                        case @".wav": return 1295270176;
                        case @".aac": return 1295274528;
                        case @".aa": return 1295275552;
                        case @".m4p": return 1463899680;
                        case @".aif": return 1095321120;
                        default:
                            break;
                    }
                }
                return 1297101600;
            }
            /// <summary>
            /// Writes play-related columns of the item_extra row for info.PID. When PlayCount is
            /// zero, zeros and false are written instead of the track's values. Exceptions are
            /// logged and not rethrown, so a failure here does not stop InsertTrack or the save.
            /// </summary>
            protected virtual void UpdateMeida(MEDIAINFO info)
            {
                try
                {
                    using (SQLiteCommand fruitUpdate = new SQLiteCommand(
                        @" update item_extra set media_type=@media_type,time_played=@time_played,play_count_recent=@play_count_recent,skip_count=@skip_count,skip_count_recent=@skip_count_recent where item_pid=@item_pid", mq.Connection))
                    {
                        fruitUpdate.Parameters.AddWithValue("item_pid", info.PID);
                        if (info.PlayCount > 0)
                        {
                            SQLiteParameter pfp6 = fruitUpdate.Parameters.AddWithValue("media_type", true);
                            SQLiteParameter pfp7 = fruitUpdate.Parameters.AddWithValue("time_played", info.LastPlayTime);
                            SQLiteParameter pfp8 = fruitUpdate.Parameters.AddWithValue("play_count_recent", info.PlayCount);
                            SQLiteParameter pfp9 = fruitUpdate.Parameters.AddWithValue("skip_count", info.SkipCount);
                        }
                        else
                        {
                            SQLiteParameter pfp6 = fruitUpdate.Parameters.AddWithValue("media_type", false);
                            SQLiteParameter pfp7 = fruitUpdate.Parameters.AddWithValue("time_played", 0);
                            SQLiteParameter pfp8 = fruitUpdate.Parameters.AddWithValue("play_count_recent", 0);
                            SQLiteParameter pfp9 = fruitUpdate.Parameters.AddWithValue("skip_count", 0);
                        }

                        if (info.Rating > 0)
                        {
                            SQLiteParameter pfp10 = fruitUpdate.Parameters.AddWithValue("bpme", info.Rating);
                        }
                        else
                        {
                            SQLiteParameter pfp10 = fruitUpdate.Parameters.AddWithValue("bpme", 0);
                        }

                        fruitUpdate.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("UpdateMeida(MEDIAINFO info) false!" + ex, LogLevel.Error);
                }

            }
        }
    }
}
