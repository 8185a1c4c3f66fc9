/*
 * Keeps the album, album-artist and genre-album rows of a SQLite track database in step as a track
 * is added, and removes a track id (or, for id 0, every member) from matching playlist XML files.
 * CreateAlbumArtist finds or builds the album artist and writes AlbumArtistId, RealAlbumArtistId
 * and AlbumArtistOrder onto the Track. AddAlbum reads RealAlbumArtistId and AlbumArtistOrder back,
 * so those must be set before it runs; it then reuses or creates an album and sets AlbumId and
 * AlbumOrder. AddGenreAlbum inserts or updates the genre-to-album map for the track's GenreId. All
 * SQL goes through mo, and wherever ms equals 1 the WMD statements and column lists replace the
 * WPD ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Data.SQLite;
using System.Collections;
using System.Xml.Serialization;
using ConnectDevice;

namespace iPodDevice
{
    /// <summary>
    /// 数据库数据管理器
    /// </summary>
    internal partial class SQLiteAccess : DBAccessBase, IDBAccess, IDisposable
    {
        /// <summary>
        /// 专辑管理
        /// </summary>
        private partial class AlbumHelper
        {
            /// <summary>
            /// 播放列表集合
            /// </summary>
            public List<PlaylistItem> Playlists { get; private set; }

            /// <summary>
            /// 需要更新的播放列表ID集合
            /// </summary>
            public List<long> UpdatedPlaylistIds { get; private set; }

            /// <summary>
            /// 是否已更新
            /// </summary>
            public bool IsUpdated { get; private set; }

            /// <summary>
            /// 获取流派序号及专辑数
            /// </summary>
            /// <param name="genreOrder"></param>
            /// <param name="albumCount"></param>
            /// <param name="genreId"></param>
            private void GetGenreCount(ref int genreOrder, ref int albumCount, int genreId)
            {
                // Reads the order and album count for one genre by binding genreId as a single
                // named parameter; the field array tells the reader which two columns to copy into
                // each row dictionary.
                SQLiteParameter[] parameters = SQLHelper.CreateNewSQLParameters(1);
                parameters[0] = new SQLiteParameter(StringTable.Get(19541), genreId);
                string[] fields = new string[2];
                fields[0] = StringTable.Get(20437);
                fields[1] = StringTable.Get(20471);

                List<Dictionary<string, object>> rows = mo.ExecuteReader(SqlCommands.SELECT_GENRE_ORDER, parameters, fields);
                // Exactly one row is required: no row or several rows both fall through to the
                // ArgumentException, and the ref arguments then keep the values the caller passed
                // in.
                if (rows != null && rows.Count == 1)
                {
                    genreOrder = Convert.ToInt32(rows[0][StringTable.Get(20437)]);
                    albumCount = Convert.ToInt32(rows[0][StringTable.Get(20471)]);
                    return;
                }

                throw new ArgumentException(StringTable.Get(20614));
            }

            /// <summary>
            /// 设置流派的专辑标志
            /// </summary>
            /// <param name="albumCount"></param>
            /// <param name="genreId"></param>
            private void SetGenreAlbumFlag(int albumCount, int genreId)
            {
                // The count is reduced to a 0/1 flag before formatting: an albumCount of 3 writes
                // 1, and 0 or any negative count writes 0.
                string sqlString = string.Format(SqlCommands.UPDATE_GENRE_ALBUM_FLAG, albumCount > 0 ? 1 : 0, genreId);
                mo.ExecuteNonQuery(sqlString, false);
            }

            /// <summary>
            /// 添加CHUID索引
            /// </summary>
            /// <param name="i_track"></param>
            private void AddGenreAlbum(Track i_track)
            {
                // GetGenreAlbum can return null; the WPD album index is then not written.
                GenreAlbum2 genreAlbum = GetGenreAlbum(i_track.GenreId);
                // Only albumCount from this first read decides the path; the order, index and
                // CHUID it fills are not used afterwards.
                int genreOrder = 0;
                int albumInGenre = 0;
                long chuid = 0;
                int albumCount = 0;
                GetAlbumGenre(
                    ref genreOrder,
                    ref albumInGenre,
                    ref chuid,
                    ref albumCount,
                    i_track.GenreId,
                    true);
                // A zero count from the album-info statement sends the genre down the insert path;
                // any other count re-reads the genre with the count statement and updates the
                // existing map row.
                if (0 == albumCount)
                {
                    string sqlString = string.Format(SqlCommands.INSERT_GENRE_ALBUM_MAP, i_track.GenreId);
                    mo.ExecuteNonQuery(sqlString, false);
                    // A CHUID equal to 0xffffffff skips the extra WPD album insert, as does a null
                    // genre album.
                    if (genreAlbum != null && genreAlbum.CHUID != 0xffffffff)
                    {
                        InsertAlbumWPD(genreAlbum);
                    }
                    return;
                }

                int genreOrderTemp = 0;
                int albumInGenreTemp = 0;
                long chuidTemp = 0;
                int albumCountTemp = 0;
                // The second read uses SELECT_GENRE_ALBUM_COUNT with the same four fields; its
                // album count output is ignored, and the other three values are passed on to
                // UpdateGenreWPD.
                GetAlbumGenre(
                    ref genreOrderTemp,
                    ref albumInGenreTemp,
                    ref chuidTemp,
                    ref albumCountTemp,
                    i_track.GenreId,
                    false);
                UpdateGenreWPD(genreOrderTemp, albumInGenreTemp, chuidTemp, i_track.GenreId);
            }

            /// <summary>
            /// 获取流派专辑索引信息
            /// </summary>
            private void GetAlbumGenre(ref int genreOrder, ref int albumInGenre, ref long chuid, ref int albumCount, int genreId, bool withAlbumInfo)
            {
                // Both statements are read with the same four-column list, so each must return the
                // order, album-in-genre, album-count and CHUID columns under these names.
                SQLiteParameter[] parameters = SQLHelper.CreateNewSQLParameters(1);
                parameters[0] = new SQLiteParameter(StringTable.Get(19541), genreId);
                string[] fields = new string[4];
                fields[0] = StringTable.Get(20437);
                fields[1] = StringTable.Get(20513);
                fields[2] = StringTable.Get(20471);
                fields[3] = StringTable.Get(20536);

                List<Dictionary<string, object>> rows;
                // withAlbumInfo picks SELECT_GENRE_ALBUM_INFO (used to decide insert versus
                // update) or SELECT_GENRE_ALBUM_COUNT (used to build the update values).
                if (withAlbumInfo)
                {
                    rows = mo.ExecuteReader(SqlCommands.SELECT_GENRE_ALBUM_INFO, parameters, fields);
                }
                else
                {
                    rows = mo.ExecuteReader(SqlCommands.SELECT_GENRE_ALBUM_COUNT, parameters, fields);
                }

                // As in GetGenreCount, anything other than one row throws, so an unknown genre id
                // raises ArgumentException instead of returning zeros.
                if (rows != null && rows.Count == 1)
                {
                    genreOrder = Convert.ToInt32(rows[0][StringTable.Get(20437)]);
                    albumInGenre = Convert.ToInt32(rows[0][StringTable.Get(20513)]);
                    albumCount = Convert.ToInt32(rows[0][StringTable.Get(20471)]);
                    chuid = Convert.ToInt64(rows[0][StringTable.Get(20536)]);
                    return;
                }

                throw new ArgumentException(StringTable.Get(20665));
            }

            /// <summary>
            /// 获取流派专辑信息
            /// </summary>
            /// <param name="genreId"></param>
            /// <returns></returns>
            private GenreAlbum2 GetGenreAlbum(int genreId)
            {
                // The genre id is formatted straight into the SQL text instead of being bound as a
                // parameter, and rows are read with the nc column list.
                string sqlString = string.Format(SqlCommands.SELECT_GENRE_ALBUM, genreId);
                List<Dictionary<string, object>> rows = mo.ExecuteReader(sqlString, nc);
                // Returns null when no row or more than one row matches, which AddGenreAlbum
                // treats as "no WPD album to write".
                if (rows != null && rows.Count == 1)
                {
                    GenreAlbum2 genreAlbum = ReadGenreAlbum(rows[0]);
                    return genreAlbum;
                }

                return null;
            }

            private void UpdateGenreWPD(int genreOrder, int albumInGenre, long chuid, int genreId)
            {
                // genreOrder is turned into a flag: 5 writes 1, while 0 or a negative order writes
                // 0; albumInGenre and chuid are written as read.
                string sqlString = string.Format(
                    SqlCommands.UPDATE_GENRE_ALBUM_MAP,
                    genreOrder > 0 ? 1 : 0,
                    albumInGenre,
                    chuid,
                    genreId);
                mo.ExecuteNonQuery(sqlString, false);
            }

            /// <summary>
            /// 处理Sony专辑播放列表中的音乐信息
            /// </summary>
            private void DealSonyAlbumPlaylistTrack(long trackId)
            {
                // Scans only the top level of the ml directory with a search pattern, then filters
                // each file further by extension and name prefix.
                DirectoryInfo playlistDirectory = new DirectoryInfo(ml);
                FileInfo[] fileInfos = playlistDirectory.GetFiles(StringTable.Get(17564), SearchOption.TopDirectoryOnly);
                foreach (FileInfo playlistFile in fileInfos)
                {
                    // The extension is lower-cased and tested with Contains, not equality, so any
                    // extension whose text includes the string passes.
                    if (playlistFile.Extension.ToLower().Contains(StringTable.Get(20700)))
                    {
                        if (playlistFile.Name.StartsWith(StringTable.Get(17579)))
                        {
                            // 读取播放列表
                            XmlDocument playlistDoc = new XmlDocument();
                            // With no resolver, loading the document does not fetch external DTDs
                            // or entities.
                            playlistDoc.XmlResolver = null;
                            // 装载xml文档
                            playlistDoc.Load(playlistFile.FullName);
                            Sony_PlaylistInfo sonyPlaylist = new Sony_PlaylistInfo(playlistDoc);
                            // The playlist object is used through its dictionary view; both the id
                            // key and the member-list key must be present or the file is skipped.
                            Dictionary<string, object> playlistValues = sonyPlaylist;
                            if (playlistValues.ContainsKey(StringTable.Get(20120)) &&
                                playlistValues.ContainsKey(StringTable.Get(20182)))
                            {
                                ArrayList playlistMemberTrackIds = (ArrayList)playlistValues[StringTable.Get(20182)];

                                // Playlists with an empty member list are never rewritten and
                                // their id is not recorded.
                                if (playlistMemberTrackIds.Count > 0)
                                {
                                    // A trackId of 0 clears every member; any other id is removed
                                    // once if present. ArrayList matching uses object equality, so
                                    // only entries stored as long values equal to trackId are
                                    // found.
                                    if (trackId == 0L)
                                    {
                                        playlistMemberTrackIds.Clear();
                                    }
                                    else if (playlistMemberTrackIds.Contains(trackId))
                                    {
                                        playlistMemberTrackIds.Remove(trackId);
                                    }

                                    // The rebuilt document is written even when trackId was not in
                                    // the list, so every non-empty matching playlist is rewritten
                                    // on each call.
                                    XmlDocument newPlaylistDoc = sonyPlaylist.GetPlaylistDoc();
                                    // Encoding.UTF8.GetBytes emits no byte-order mark, so the file
                                    // holds just the encoded InnerXml text.
                                    byte[] buff = Encoding.UTF8.GetBytes(newPlaylistDoc.InnerXml);

                                    // The using block disposes the stream returned by
                                    // mr.BeginWrite right after the single write.
                                    using (Stream stream = mr.BeginWrite(playlistFile.FullName))
                                    {
                                        stream.Write(buff, 0, buff.Length);
                                    }

                                    // The playlist id is added to ng at most once, however many
                                    // times this method touches the same playlist.
                                    long playlistId = Convert.ToInt64(playlistValues[StringTable.Get(20120)]);
                                    if (false == ng.Contains(playlistId))
                                    {
                                        ng.Add(playlistId);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 创建专辑艺人信息
            /// </summary>
            /// <param name="i_track"></param>
            private void CreateAlbumArtist(Track i_track)
            {
                // An album artist already stored under the track's VirtualAlbumArtist name is
                // reused as both the album artist and the real album artist, and no new artist row
                // is created.
                if (!string.IsNullOrEmpty(i_track.VirtualAlbumArtist))
                {
                    Artist existArtist = GetAlbumArtistInfo(i_track.VirtualAlbumArtist);
                    if (existArtist != null)
                    {
                        i_track.AlbumArtistId = existArtist.Id;
                        i_track.RealAlbumArtistId = existArtist.Id;
                        i_track.AlbumArtistOrder = (int)existArtist.Order;
                        // The condition text is appended to the SET_ARTIST_HAS statements so that
                        // only this artist's row is updated.
                        string condition = string.Format(StringTable.Get(20711), existArtist.Id);
                        // At most one flag is raised and only when it is missing; tracks of any
                        // other content type, AudiovVideo included, change neither flag.
                        if (i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Audio && !existArtist.HasAudio)
                        {
                            mo.ExecuteNonQuery(SqlCommands.SET_ARTIST_HAS_AUDIO + condition, false);
                        }
                        else if (i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Video && !existArtist.HasVideo)
                        {
                            mo.ExecuteNonQuery(SqlCommands.SET_ARTIST_HAS_VIDEO + condition, false);
                        }
                        return;
                    }
                }

                // Looks up the album artist with an empty name. If one exists its row is deleted
                // here, but the object is kept and written back near the end of this method with
                // updated audio and video flags.
                Artist albumArtist = GetAlbumArtistInfo("");
                if (null != albumArtist)
                {
                    mo.ExecuteNonQuery(SqlCommands.DELETE_ALBUMARTIST_INFO_EMPTY, false);
                }

                // The new order is the current maximum plus 100: with a maximum of 700 this gives
                // 800, and the named-artist branch then multiplies it to 80000.
                int newAlbumArtistOrder = GetNewAlbumArtistOrder() + 100;

                Artist artist = null;

                if (string.IsNullOrEmpty(i_track.VirtualAlbumArtist) == true)
                {
                    if (albumArtist != null)
                    {
                        // A track with an album name but no album artist gets a fresh empty-name
                        // artist whose id comes from the low end of the id range.
                        if (string.IsNullOrEmpty(i_track.AlbumName) == false)
                        {
                            artist = GenerateEmptyArtist(albumArtist, artist, newAlbumArtistOrder);
                            i_track.RealAlbumArtistId = artist.Id;
                        }
                        else
                        {
                            // With neither an album name nor an album artist, an existing album is
                            // looked up by content type, the new order and the track's artist. Its
                            // ArtistId is reused when one is found, and a fresh empty artist is
                            // built only when none is found.
                            Album tempAlbum = GetAlbum(
                                i_track.M_ContentTypeFlag,
                                null,
                                newAlbumArtistOrder,
                                i_track.Artist);

                            if (tempAlbum == null)
                            {
                                artist = GenerateEmptyArtist(albumArtist, artist, newAlbumArtistOrder);
                                i_track.RealAlbumArtistId = artist.Id;
                            }
                            else
                            {
                                i_track.RealAlbumArtistId = tempAlbum.ArtistId;
                            }
                        }
                    }
                    else
                    {
                        // 创建独立的专辑艺人
                        artist = new Artist();
                        // The empty artist takes its id from the high end of the range, and the
                        // unknown compilation album artist built below takes that id plus 1.
                        // CreateAlbumArtisInfo keeps the same pairing, with the empty artist's id
                        // one below the unknown artist's.
                        artist.Id = CreateArtistId(true, 0L);
                        artist.Name = "";
                        artist.HasAudio = false;
                        artist.HasVideo = false;
                        artist.IsCompilation = false;
                        artist.SortName = "";
                        artist.Order = newAlbumArtistOrder;

                        albumArtist = new Artist();
                        albumArtist.Name = "unknown";
                        albumArtist.SortName = "unknown";
                        albumArtist.Order = 0xffffffff;
                        albumArtist.IsCompilation = true;
                        albumArtist.Id = artist.Id + 1;
                        i_track.RealAlbumArtistId = artist.Id;
                    }

                    // In every empty-album-artist case, the track's AlbumArtistId is the shared
                    // empty or unknown album artist, while RealAlbumArtistId is the per-track
                    // artist chosen above.
                    i_track.AlbumArtistId = albumArtist.Id;
                    i_track.AlbumArtistOrder = newAlbumArtistOrder;
                }
                else
                {
                    artist = new Artist();
                    artist.Name = i_track.VirtualAlbumArtist;
                    artist.SortName = i_track.VirtualSortAlbumArtist;
                    // If an empty-name album artist was found earlier, its id is passed as the
                    // base; otherwise 0 is passed.
                    artist.Id = CreateArtistId(false, albumArtist == null ? 0 : albumArtist.Id);
                    artist.IsCompilation = false;
                    artist.HasAudio = (i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Audio);
                    artist.HasVideo = (i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Video);

                    i_track.AlbumArtistId = artist.Id;
                    i_track.RealAlbumArtistId = artist.Id;
                    // Named album artists use orders 100 times larger than the empty-name ones: a
                    // new order of 800 gives 80000 for the track, Order and NewNameOrder.
                    i_track.AlbumArtistOrder = newAlbumArtistOrder * 100;
                    artist.Order = newAlbumArtistOrder * 100;
                    artist.NewNameOrder = newAlbumArtistOrder * 100;

                    // Runs the order-shift statements for the new named artist before the artist
                    // row itself is saved below.
                    this.CreateArtist(artist);
                }

                // Saves whichever new artist was built. It stays null when an existing album
                // supplied the real artist id, so nothing is written then.
                if (artist != null)
                {
                    this.ModifyAlbumArtist(artist);
                }

                // Writes the empty or unknown album artist back with its flags OR-ed with this
                // track's content type. This also restores the row deleted earlier in the method.
                if (albumArtist != null)
                {
                    albumArtist.HasAudio |= (i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Audio);
                    albumArtist.HasVideo |= (i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Video);
                    this.ModifyAlbumArtist(albumArtist);
                }
            }

            /// <summary>
            /// 创建空的艺人
            /// </summary>
            private Artist GenerateEmptyArtist(Artist albumArtist, Artist artist, int newAlbumArtistOrder)
            {
                // Builds an empty-name, non-compilation artist with the id taken from the low end
                // of the range and the given value as both Order and NewNameOrder. It only builds
                // the object; CreateAlbumArtist saves it through ModifyAlbumArtist.
                artist = new Artist();
                artist.Id = CreateArtistId(false, albumArtist.Id);
                artist.Name = "";
                artist.HasAudio = false;
                artist.HasVideo = false;
                artist.Order = newAlbumArtistOrder;
                artist.NewNameOrder = newAlbumArtistOrder;
                artist.IsCompilation = false;
                artist.SortName = "";
                return artist;
            }

            /// <summary>
            /// 创建艺人追加艺人信息
            /// </summary>
            /// <param name="i_albumArtist"></param>
            private void CreateArtist(Artist i_albumArtist)
            {
                // Empty-name artists trigger no shift. For a named artist the three
                // SHIFT_ARTIST_ORDER statements run in this fixed order, each formatted with the
                // artist's new order.
                if (string.IsNullOrEmpty(i_albumArtist.Name) == false)
                {
                    long order = i_albumArtist.Order;
                    string sqlString1 = string.Format(SqlCommands.SHIFT_ARTIST_ORDER_1, order);
                    string sqlString2 = string.Format(SqlCommands.SHIFT_ARTIST_ORDER_2, order);
                    string sqlString3 = string.Format(SqlCommands.SHIFT_ARTIST_ORDER_3, order);
                    mo.ExecuteNonQuery(sqlString1, true);
                    mo.ExecuteNonQuery(sqlString2, true);
                    mo.ExecuteNonQuery(sqlString3, true);
                }
            }

            /// <summary>
            /// 更改艺人信息
            /// </summary>
            /// <param name="i_albumArtist"></param>
            private void ModifyAlbumArtist(Artist i_albumArtist)
            {
                // One statement saves both newly built artists and ones read back from the
                // database. The second value is the constant 2, the next two are empty strings,
                // and a null name or sort name is stored as "".
                SQLiteParameter[] parameters = SQLHelper.CreateNewSQLParameters(10);
                parameters[0] = new SQLiteParameter(StringTable.Get(19571), i_albumArtist.Id);
                parameters[1] = new SQLiteParameter(StringTable.Get(20773), (object)2);
                parameters[2] = new SQLiteParameter(StringTable.Get(20784), string.Empty);
                parameters[3] = new SQLiteParameter(StringTable.Get(20815), string.Empty);
                parameters[4] = new SQLiteParameter(StringTable.Get(20271), !string.IsNullOrEmpty(i_albumArtist.Name) ? i_albumArtist.Name : "");
                parameters[5] = new SQLiteParameter(StringTable.Get(20852), i_albumArtist.Order);
                parameters[6] = new SQLiteParameter(StringTable.Get(20875), !string.IsNullOrEmpty(i_albumArtist.SortName) ? i_albumArtist.SortName : "");
                parameters[7] = new SQLiteParameter(StringTable.Get(20896), i_albumArtist.IsCompilation ? 1 : 0);
                parameters[8] = new SQLiteParameter(StringTable.Get(20919), i_albumArtist.HasAudio ? 1 : 0);
                parameters[9] = new SQLiteParameter(StringTable.Get(20940), i_albumArtist.HasVideo ? 1 : 0);

                mo.ExecuteNonQuery(SqlCommands.MODIFY_ALBUMARTIST_INFO, parameters, false);
            }

            /// <summary>
            /// 获取全部艺人信息
            /// </summary>
            /// <returns></returns>
            private List<Artist> GetArtists()
            {
                // Returns an empty list, never null, when the reader yields no rows.
                List<Artist> artists = new List<Artist>();
                List<Dictionary<string, object>> rows = mo.ExecuteReader(SqlCommands.SELECT_ALL_ARTISTS, my);
                if (rows != null)
                {
                    foreach (Dictionary<string, object> row in rows)
                    {
                        Artist artist = ReadArtist(row);
                        artists.Add(artist);
                    }
                }
                return artists;
            }

            /// <summary>
            /// 创建艺人Id
            /// </summary>
            /// <param name="i_isEmpty"></param>
            /// <param name="i_baseId"></param>
            /// <returns></returns>
            private long CreateArtistId(bool i_isEmpty, long i_baseId)
            {
                // Both branches derive the id from a single scalar over the stored ids. A result
                // of exactly 0 is treated as "no ids yet" and replaced by a starting value.
                long artistId = 0L;
                if (i_isEmpty)
                {
                    // Upward branch: a stored maximum of 8788888888888888889 yields
                    // 8788888888888888889 plus 1000. Within 1000 of long.MaxValue the step drops
                    // to 1, and at long.MaxValue the id is returned unchanged.
                    artistId = mo.ExecutesLongScalar(SqlCommands.SELECT_MAX_ARTIST_ID, StringTable.Get(20975), true);
                    if (artistId == 0L)
                    {
                        artistId = 8788888888888888889L;
                    }
                    else if (artistId < long.MaxValue - 1000L)
                    {
                        artistId += 1000L;
                    }
                    else if (artistId < long.MaxValue)
                    {
                        artistId++;
                    }
                }
                else
                {
                    // Downward branch: a stored minimum of 500 yields 498. Ids steps down by 2,
                    // and at long.MinValue + 2 or below the minimum is returned unchanged.
                    artistId = mo.ExecutesLongScalar(SqlCommands.SELECT_MIN_ARTIST_ID, StringTable.Get(20988), true);
                    if (artistId == 0L)
                    {
                        artistId = Math.Abs(IdGenerator.NewId());
                    }
                    else if (artistId > long.MinValue + 2L)
                    {
                        artistId -= 2L;
                    }
                }
                return artistId;
            }

            /// <summary>
            /// 获取专辑艺人信息
            /// </summary>
            /// <param name="i_name"></param>
            /// <returns></returns>
            private Artist GetAlbumArtistInfo(string i_name)
            {
                List<Dictionary<string, object>> paramstemp;

                // An empty or null name uses the dedicated empty-album-artist statement. Any other
                // name is bound as a parameter, so it is matched as a value, not SQL text.
                if (string.IsNullOrEmpty(i_name))
                {
                    paramstemp = mo.ExecuteReader(SqlCommands.SELECT_EMPTY_ALBUMARTIST, my);
                }
                else
                {
                    List<SQLiteParameter> x_parametersTemp = new List<SQLiteParameter>();
                    x_parametersTemp.Add(new SQLiteParameter(StringTable.Get(20271), i_name));
                    paramstemp = mo.ExecuteReader(SqlCommands.SELECT_ALBUMARTIST_BY_NAME,
                        x_parametersTemp.ToArray(), my);
                }

                // A match counts only when exactly one row comes back; no match and duplicate
                // names both return null.
                if (paramstemp != null && paramstemp.Count == 1)
                {
                    return ReadArtist(paramstemp[0]);
                }

                return null;
            }

            /// <summary>
            /// 读取艺人信息
            /// </summary>
            /// <param name="row"></param>
            /// <returns></returns>
            private Artist ReadArtist(Dictionary<string, object> row)
            {
                Artist artist = new Artist();
                // DBNull names and sort names become empty strings. Each flag is true only when
                // its column converts to exactly 1, so 2 or 0 both read as false.
                artist.Id = Convert.ToInt64(row[StringTable.Get(14650)]);
                artist.Name = row[StringTable.Get(20111)] is DBNull ? string.Empty : row[StringTable.Get(20111)].ToString();
                artist.Order = Convert.ToInt64(row[StringTable.Get(21001)]);
                artist.SortName = row[StringTable.Get(21022)] is DBNull ? string.Empty : row[StringTable.Get(21022)].ToString();
                artist.IsCompilation = Convert.ToInt32(row[StringTable.Get(21041)]) == 1;
                artist.HasAudio = Convert.ToInt32(row[StringTable.Get(21062)]) == 1;
                artist.HasVideo = Convert.ToInt32(row[StringTable.Get(21081)]) == 1;
                return artist;
            }

            /// <summary>
            /// 获取一个新的AlbumArtisOrder值
            /// </summary>
            /// <returns></returns>
            private int GetNewAlbumArtistOrder()
            {
                // Returns the raw maximum order; callers add 100 themselves, so an empty table (0)
                // gives a first order of 100.
                return mo.ExecutesScalar(SqlCommands.SELECT_MAX_ARTIST_ORDER, StringTable.Get(20282), true);
            }

            /// <summary>
            /// 添加专辑
            /// </summary>
            /// <param name="i_track"></param>
            private void AddAlbum(Track i_track)
            {
                // Id 0 selects the default album through its own query. When it exists,
                // UPDATE_DEFAULT_ALBUM runs on every call, and the in-memory copy gets SortName
                // set to Name.
                Album defaultAlbum = GetAlbum(0L);
                if (defaultAlbum != null)
                {
                    defaultAlbum.SortName = defaultAlbum.Name;
                    mo.ExecuteNonQuery(SqlCommands.UPDATE_DEFAULT_ALBUM, false);
                }

                // The lookup key is content type, album name, the album-artist order set by
                // CreateAlbumArtist, and the track's artist.
                Album album2 = GetAlbum(i_track.M_ContentTypeFlag, i_track.AlbumName, i_track.AlbumArtistOrder, i_track.Artist);
                // An existing album is reused only for non-compilation tracks; compilation tracks
                // always go on to create a new album.
                if (album2 != null && i_track.Compilation == 0)
                {
                    // A nameless track matched to an existing album is counted against the default
                    // album, not the album that matched.
                    if (string.IsNullOrEmpty(i_track.AlbumName))
                    {
                        i_track.AlbumId = defaultAlbum.Id;
                        i_track.AlbumOrder = defaultAlbum.AlbumOrder;
                        defaultAlbum.TrackCount += 1;
                        // ArtistCount rises only when the album has no track yet for this album
                        // artist, so a second track by the same album artist leaves it unchanged.
                        if (GetAlbumArtistTrackCount(defaultAlbum.Id, i_track.AlbumArtistId) == 0)
                        {
                            defaultAlbum.ArtistCount += 1;
                        }
                        defaultAlbum.HasAudioVideo |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.AudiovVideo;
                        defaultAlbum.HasAudio |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Audio;
                        defaultAlbum.HasVideo |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Video;
                        ModifyAlbum(defaultAlbum);
                    }
                    else
                    {
                        // A named match takes the album's Id and Order. TrackCount and ArtistCount
                        // are raised in memory and the media flags are OR-ed with this track's
                        // type.
                        i_track.AlbumId = album2.Id;
                        i_track.AlbumOrder = (int)album2.Order;
                        album2.TrackCount += 1;
                        if (GetAlbumArtistTrackCount(album2.Id, i_track.AlbumArtistId) == 0)
                        {
                            album2.ArtistCount += 1;
                        }
                        album2.HasAudioVideo |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.AudiovVideo;
                        album2.HasAudio |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Audio;
                        album2.HasVideo |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Video;
                        // The default album is saved too, so the SortName set at the top of the
                        // method is stored.
                        if (defaultAlbum != null)
                        {
                            ModifyAlbum(defaultAlbum);
                        }

                        string sqlString = string.Empty;

                        // Unless ms equals 1, the update writes the three media flags plus track
                        // and artist counts. When ms is 1 the statement writes only the audio and
                        // video flags and the artist count, so the raised TrackCount is not stored
                        // there.
                        if (ms != 1)
                        {
                            sqlString = string.Format(
                                SqlCommands.UPDATE_WPD_ALBUM_COUNTS,
                                (album2.HasAudio ? 1 : 0),
                                (album2.HasVideo ? 1 : 0),
                                (album2.HasAudioVideo ? 1 : 0),
                                album2.TrackCount,
                                album2.ArtistCount,
                                album2.Id);
                        }
                        else
                        {
                            sqlString = string.Format(
                                SqlCommands.UPDATE_WMD_ALBUM_COUNTS,
                                (album2.HasAudio ? 1 : 0),
                                (album2.HasVideo ? 1 : 0),
                                album2.ArtistCount,
                                album2.Id);
                        }

                        mo.ExecuteNonQuery(sqlString, false);
                    }
                    return;
                }

                // A new album starts from the track. A null album name or sort name becomes "",
                // and MediaKind follows ConvertMediaKind.
                Album album = new Album();
                album.Name = !string.IsNullOrEmpty(i_track.AlbumName) ? i_track.AlbumName : "";
                album.SortName = !string.IsNullOrEmpty(i_track.SortAlbumName) ? i_track.SortAlbumName : "";
                album.MediaKind = ConvertMediaKind(i_track.M_ContentTypeFlag);
                // Nameless albums start with zero track and artist counts and all media flags
                // false; named ones start with one track, one artist and the flag for this content
                // type.
                album.ArtistCount = string.IsNullOrEmpty(i_track.AlbumName) ? 0 : 1;
                album.ArtistId = i_track.RealAlbumArtistId;
                album.ArtistOrder = i_track.AlbumArtistOrder;
                // GroupId is kept only for compilation tracks; 0 makes ModifyAlbum store an empty
                // value instead of a number.
                album.GroupId = i_track.Compilation != 0 ? i_track.AlbumGroupId : 0L;
                album.ArtistName = i_track.Artist;
                album.IsCompilation = false;
                album.PlayCount = 0;
                album.VideoCount = 0;
                album.TrackCount = string.IsNullOrEmpty(i_track.AlbumName) ? 0 : 1;
                album.HasAudioVideo |= !string.IsNullOrEmpty(i_track.AlbumName) && i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.AudiovVideo;
                album.HasVideo |= !string.IsNullOrEmpty(i_track.AlbumName) && i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Video;
                album.HasAudio |= !string.IsNullOrEmpty(i_track.AlbumName) && i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Audio;

                // The default album is created or updated only when the album name is empty.
                // Named albums skip this block.
                if (string.IsNullOrEmpty(i_track.AlbumName))
                {
                    // A missing default album is built as a compilation with MediaKind 2, orders
                    // of 0xFFFFFFFF and counts of 1. Its artist is the existing empty artist's id
                    // if an empty album artist is found, and otherwise the new unknown artist's id
                    // from CreateAlbumArtisInfo.
                    if (defaultAlbum == null)
                    {
                        defaultAlbum = new Album();
                        defaultAlbum.MediaKind = 2;
                        if (GetAlbumArtistInfo("") != null)
                        {
                            defaultAlbum.ArtistId = mo.ExecutesLongScalar(SqlCommands.SELECT_EMPTY_ARTIST_ID, StringTable.Get(20975), false);
                        }
                        else
                        {
                            defaultAlbum.ArtistId = CreateAlbumArtisInfo();
                        }
                        defaultAlbum.ArtistOrder = 0xFFFFFFFF;
                        defaultAlbum.GroupId = 0L;
                        defaultAlbum.ArtistName = "";
                        defaultAlbum.Id = CreateAlbumId(true, 0L);
                        defaultAlbum.IsCompilation = true;
                        defaultAlbum.Name = StringTable.Get(21114);
                        defaultAlbum.SortName = StringTable.Get(21114);
                        defaultAlbum.Order = 0xFFFFFFFF;
                        defaultAlbum.PlayCount = 0;
                        defaultAlbum.VideoCount = 0;
                        defaultAlbum.TrackCount = 1;
                        defaultAlbum.ArtistCount = 1;
                    }
                    else
                    {
                        // An existing default album gains one track, and gains one artist only
                        // when the track names a VirtualAlbumArtist.
                        defaultAlbum.TrackCount = defaultAlbum.TrackCount + 1;

                        if (!string.IsNullOrEmpty(i_track.VirtualAlbumArtist))
                        {
                            defaultAlbum.ArtistCount = defaultAlbum.ArtistCount + 1;
                        }
                    }

                    // The nameless track still gets its own album row. Its id comes from
                    // CreateAlbumId given the default album's id, and its order is the maximum
                    // album order plus 100: a maximum of 1200 gives 1300.
                    album.Id = CreateAlbumId(false, defaultAlbum.Id);
                    album.Order = GetNewAlbumOrder();
                    album.NewNameOrder = album.Order;
                    album.AlbumOrder = 0;
                    // The default album's AlbumOrder is set to the new album's order, while the
                    // new album's own AlbumOrder stays 0.
                    defaultAlbum.AlbumOrder = (int)album.Order;

                    defaultAlbum.HasAudioVideo |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.AudiovVideo;
                    defaultAlbum.HasAudio |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Audio;
                    defaultAlbum.HasVideo |= i_track.M_ContentTypeFlag == PublicDefine.ContentTypeFlag.Video;

                    // The track points at the default album, not at the nameless album row created
                    // alongside it.
                    i_track.AlbumId = defaultAlbum.Id;
                    i_track.AlbumOrder = defaultAlbum.AlbumOrder;
                    // Both rows are saved. The nameless album skips CreateAlbum, which would shift
                    // nothing for an empty name anyway.
                    ModifyAlbum(album);
                    ModifyAlbum(defaultAlbum);
                }
                else
                {
                    album.Id = CreateAlbumId(false, defaultAlbum != null ? defaultAlbum.Id : 0L);
                    // The order comes from the album count including the new one: with 4 stored
                    // albums the list holds 5, so Order, NewNameOrder and AlbumOrder are all
                    // (5+1)*100 = 600.
                    List<Album> albums = GetAlbums();
                    albums.Add(album);
                    int albumCount = albums.Count;
                    album.Order = (albumCount + 1) * 100;
                    album.NewNameOrder = (albumCount + 1) * 100;
                    album.AlbumOrder = (albumCount + 1) * 100;
                    i_track.AlbumId = album.Id;
                    i_track.AlbumOrder = album.AlbumOrder;
                    if (defaultAlbum != null)
                    {
                        ModifyAlbum(defaultAlbum);
                    }
                    // CreateAlbum's order-shift statements run before ModifyAlbum saves the new
                    // album row.
                    CreateAlbum(album);
                    ModifyAlbum(album);
                }
            }

            /// <summary>
            /// 获取专辑中该艺人的曲目数
            /// </summary>
            /// <param name="i_albumId"></param>
            /// <param name="i_albumArtistId"></param>
            /// <returns></returns>
            private int GetAlbumArtistTrackCount(long i_albumId, long i_albumArtistId)
            {
                // Both ids are formatted directly into the SQL text; the scalar is read from one
                // named column.
                string sqlString = string.Format(SqlCommands.SELECT_ALBUM_ARTIST_TRACK_COUNT, i_albumId, i_albumArtistId);
                int count = mo.ExecutesScalar(sqlString, StringTable.Get(19367), true);
                return count;
            }

            /// <summary>
            /// 创建默认的艺人信息
            /// </summary>
            /// <returns></returns>
            private long CreateAlbumArtisInfo()
            {
                // Builds the unknown compilation album artist with an id from the high end of the
                // range, and a paired empty artist whose id is one lower and whose order is the
                // maximum plus 100.
                Artist albumArtist = new Artist();
                albumArtist.Name = "unknown";
                albumArtist.SortName = "unknown";
                albumArtist.Order = 0xFFFFFFFF;
                albumArtist.IsCompilation = true;
                albumArtist.HasVideo = false;
                albumArtist.HasAudio = false;
                albumArtist.Id = CreateArtistId(true, 0L);

                Artist artist = new Artist();
                artist.HasVideo = false;
                artist.HasAudio = false;
                artist.Id = albumArtist.Id - 1;
                artist.IsCompilation = false;
                artist.Name = "";
                artist.Order = GetNewAlbumArtistOrder() + 100;
                artist.NewNameOrder = artist.Order;
                artist.SortName = "";
                // Both rows are saved here. The returned id is the unknown artist's, which
                // AddAlbum uses as the default album's ArtistId.
                ModifyAlbumArtist(artist);
                ModifyAlbumArtist(albumArtist);
                return albumArtist.Id;
            }

            /// <summary>
            /// 创建专辑序号
            /// </summary>
            /// <param name="i_album"></param>
            private void CreateAlbum(Album i_album)
            {
                // Only named albums trigger shifts. The first statement's second argument depends
                // on TrackCount being above 0, while the other two always pass true.
                if (!string.IsNullOrEmpty(i_album.Name))
                {
                    string sqlString1 = string.Format(SqlCommands.SHIFT_ALBUM_ORDER_1, i_album.NewNameOrder);
                    string sqlString2 = string.Format(SqlCommands.SHIFT_ALBUM_ORDER_2, i_album.NewNameOrder);
                    string sqlString3 = string.Format(SqlCommands.SHIFT_ALBUM_ORDER_3, i_album.NewNameOrder);
                    mo.ExecuteNonQuery(sqlString1, i_album.TrackCount > 0);
                    mo.ExecuteNonQuery(sqlString2, true);
                    mo.ExecuteNonQuery(sqlString3, true);
                }
            }

            /// <summary>
            /// 更改专辑信息
            /// </summary>
            /// <param name="i_album"></param>
            private void ModifyAlbum(Album i_album)
            {
                SQLiteParameter[] parameters;
                // The WPD save takes 18 parameters and the WMD save 16. Only the WPD one carries
                // the audio-video flag and the track count, added at the end.
                if (ms != 1)
                {
                    parameters = SQLHelper.CreateNewSQLParameters(18);
                }
                else
                {
                    parameters = SQLHelper.CreateNewSQLParameters(16);
                }
                parameters[0] = new SQLiteParameter(StringTable.Get(19571), i_album.Id);
                parameters[1] = new SQLiteParameter(StringTable.Get(20773), i_album.MediaKind);
                parameters[2] = new SQLiteParameter(StringTable.Get(20784), string.Empty);
                // A GroupId of 0 is written as an empty string instead of a number.
                if (i_album.GroupId == 0L)
                {
                    parameters[3] = new SQLiteParameter(StringTable.Get(21141), string.Empty);
                }
                else
                {
                    parameters[3] = new SQLiteParameter(StringTable.Get(21141), i_album.GroupId);
                }
                parameters[4] = new SQLiteParameter(StringTable.Get(21176), i_album.ArtistId);
                parameters[5] = new SQLiteParameter(StringTable.Get(21199), i_album.VideoCount);
                parameters[6] = new SQLiteParameter(StringTable.Get(20271), !string.IsNullOrEmpty(i_album.Name) ? i_album.Name : "");
                parameters[7] = new SQLiteParameter(StringTable.Get(20852), i_album.Order);
                parameters[8] = new SQLiteParameter(StringTable.Get(21224), !string.IsNullOrEmpty(i_album.ArtistName) ? i_album.ArtistName : "");
                parameters[9] = new SQLiteParameter(StringTable.Get(20896), i_album.IsCompilation ? 1 : 0);
                parameters[10] = new SQLiteParameter(StringTable.Get(20919), i_album.HasAudio ? 1 : 0);
                parameters[11] = new SQLiteParameter(StringTable.Get(20940), i_album.HasVideo ? 1 : 0);
                parameters[12] = new SQLiteParameter(StringTable.Get(21243), i_album.AlbumOrder);
                parameters[13] = new SQLiteParameter(StringTable.Get(21266), i_album.ArtistOrder);
                parameters[14] = new SQLiteParameter(StringTable.Get(20875), !string.IsNullOrEmpty(i_album.SortName) ? i_album.SortName : "");
                parameters[15] = new SQLiteParameter(StringTable.Get(21293), i_album.ArtistCount);
                if (ms != 1)
                {
                    parameters[16] = new SQLiteParameter(StringTable.Get(21330), i_album.HasAudioVideo ? 1 : 0);
                    parameters[17] = new SQLiteParameter(StringTable.Get(21353), i_album.TrackCount);
                }

                mo.ExecuteNonQuery(ms == 1 ? SqlCommands.SAVE_WMD_ALBUM : SqlCommands.SAVE_WPD_ALBUM, parameters, false);
            }

            /// <summary>
            /// 获取专辑信息
            /// </summary>
            /// <param name="i_contentType"></param>
            /// <param name="i_name"></param>
            /// <param name="i_artistOrder"></param>
            /// <param name="i_artistName"></param>
            /// <returns></returns>
            private Album GetAlbum(PublicDefine.ContentTypeFlag i_contentType, string i_name, int i_artistOrder, string i_artistName)
            {
                List<Dictionary<string, object>> albumParameters;
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter(StringTable.Get(20773), ConvertMediaKind(i_contentType)));

                string sqlString = string.Empty;
                // Four lookups are possible. Without an album name, the album artist order is the
                // key, with the artist name added when present. With a name, the name is the key,
                // again with the artist name added when present.
                if (string.IsNullOrEmpty(i_name))
                {
                    if (string.IsNullOrEmpty(i_artistName))
                    {
                        sqlString = ms == 1 ? SqlCommands.SELECT_WMD_ALBUM_BY_ORDER : SqlCommands.SELECT_WPD_ALBUM_BY_ORDER;
                        parameters.Add(new SQLiteParameter(StringTable.Get(19513), i_artistOrder));
                    }
                    else
                    {
                        sqlString = ms == 1 ? SqlCommands.SELECT_WMD_ALBUM_BY_ORDER_ARTIST : SqlCommands.SELECT_WPD_ALBUM_BY_ORDER_ARTIST;
                        parameters.Add(new SQLiteParameter(StringTable.Get(19513), i_artistOrder));
                        parameters.Add(new SQLiteParameter(StringTable.Get(21376), i_artistName));
                    }
                }
                else if (string.IsNullOrEmpty(i_artistName))
                {
                    sqlString = ms == 1 ? SqlCommands.SELECT_WMD_ALBUM_BY_NAME : SqlCommands.SELECT_WPD_ALBUM_BY_NAME;
                    parameters.Add(new SQLiteParameter(StringTable.Get(20271), i_name));
                }
                else
                {
                    sqlString = ms == 1 ? SqlCommands.SELECT_WMD_ALBUM_BY_NAME_ARTIST : SqlCommands.SELECT_WPD_ALBUM_BY_NAME_ARTIST;
                    parameters.Add(new SQLiteParameter(StringTable.Get(20271), i_name));
                    parameters.Add(new SQLiteParameter(StringTable.Get(21376), i_artistName));
                }

                // Unlike the by-id lookup, several matching rows are accepted here and the first
                // one returned is used.
                albumParameters = mo.ExecuteReader(sqlString, parameters.ToArray(), ms == 1 ? na : mz);

                if (albumParameters != null && albumParameters.Count > 0)
                {
                    Album album = ReadAlbum(albumParameters[0]);
                    return album;
                }

                return null;
            }

            /// <summary>
            /// 获取一个新的专辑序号
            /// </summary>
            /// <returns></returns>
            private int GetNewAlbumOrder()
            {
                // Adds 100 to the largest stored album order, so a maximum of 1200 gives 1300 and
                // an empty table gives 100.
                int maxOrder = mo.ExecutesScalar(SqlCommands.SELECT_MAX_ALBUM_ORDER, StringTable.Get(20282), true);
                return maxOrder + 100;
            }

            /// <summary>
            /// 转换媒体类型
            /// </summary>
            /// <param name="i_contentType"></param>
            /// <returns></returns>
            private int ConvertMediaKind(PublicDefine.ContentTypeFlag i_contentType)
            {
                // Audio, Ringtone and Video map to 2, Podcast to 3, MusicVideo to 4 and Audiobook
                // to 6. AudiovVideo and any other value fall to the default of 2.
                switch (i_contentType)
                {
                    case PublicDefine.ContentTypeFlag.Audio:
                    case PublicDefine.ContentTypeFlag.Ringtone:
                    case PublicDefine.ContentTypeFlag.Video:
                        return 2;
                    case PublicDefine.ContentTypeFlag.Podcast:
                        return 3;
                    case PublicDefine.ContentTypeFlag.Audiobook:
                        return 6;
                    case PublicDefine.ContentTypeFlag.MusicVideo:
                        return 4;
                    default:
                        return 2;
                }
            }

            /// <summary>
            /// 根据Id获取专辑信息
            /// </summary>
            /// <param name="i_albumId"></param>
            /// <returns></returns>
            private Album GetAlbum(long i_albumId)
            {
                List<Dictionary<string, object>> albumParameters;
                // Id 0 does not look up an album whose id is 0; it selects the default album
                // through its own statement for the WPD or WMD layout.
                if (i_albumId == 0L)
                {
                    if (ms != 1)
                    {
                        albumParameters = mo.ExecuteReader(SqlCommands.SELECT_WPD_DEFAULT_ALBUM, mz);
                    }
                    else
                    {
                        albumParameters = mo.ExecuteReader(SqlCommands.SELECT_WMD_DEFAULT_ALBUM, na);
                    }
                }
                else
                {
                    string sqlFormat = ms == 1 ? SqlCommands.SELECT_WMD_ALBUM_BY_ID : SqlCommands.SELECT_WPD_ALBUM_BY_ID;
                    string sqlString = string.Format(sqlFormat, i_albumId);
                    albumParameters = mo.ExecuteReader(sqlString, ms == 1 ? na : mz);
                }

                // Exactly one row is required; no match or duplicates return null.
                if (albumParameters != null && albumParameters.Count == 1)
                {
                    Album album = ReadAlbum(albumParameters[0]);
                    return album;
                }

                return null;
            }

            /// <summary>
            /// 获取全部专辑信息
            /// </summary>
            /// <returns></returns>
            private List<Album> GetAlbums()
            {
                // Returns an empty list, never null, when nothing is read. The list order is
                // whatever the statement returns.
                string sqlString = ms == 1 ? SqlCommands.SELECT_WMD_ALBUMS : SqlCommands.SELECT_WPD_ALBUMS;
                List<Dictionary<string, object>> albumParameters = mo.ExecuteReader(sqlString, ms == 1 ? na : mz);
                List<Album> albums = new List<Album>();
                if (albumParameters != null && albumParameters.Count != 0)
                {
                    foreach (Dictionary<string, object> row in albumParameters)
                    {
                        Album album = ReadAlbum(row);
                        albums.Add(album);
                    }
                }
                return albums;
            }
        }
    }
}
