/*
 * Adds a track's artist, genre and composer to a SQLite music library, giving each new row an id
 * and a sort order, and also records the track's file format and physical order. Each Update
 * method looks up an existing row by name through a Find method. It then either reuses that row
 * and bumps its counters, or builds a new record and writes it through a Save method that binds
 * named parameters to an insert statement. The placeholder "unknown" artist, genre and composer
 * rows are deleted before named rows are added, and in the named paths they are saved again
 * afterwards under a new id. Several paths renumber the rows that follow and then run a shift
 * statement formatted with the new id. The Update methods also fill the id and order fields of the
 * TrackInfo they are given.
 */
namespace iPodDevice
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;

    internal partial class ShuffleDatabase : DatabaseBase, IDatabase, IDisposable
    {
        // Nested Types
        private partial class LibraryWriter
        {
            // Methods
            private ShuffleDatabase.AlbumRecord ReadAlbum(Dictionary<string, object> row) => 
                new ShuffleDatabase.AlbumRecord { 
                    AlbumType = Convert.ToInt32(row[StringTable.Get(20262)]), ArtistCount = Convert.ToInt32(row[StringTable.Get(20513)]), AlbumArtistId = DbValue.Missing(row[StringTable.Get(21385)]) == null ? Convert.ToInt64(row[StringTable.Get(21385)]) : -1L, ArtistOrder = DbValue.Missing(row[StringTable.Get(21402)]) == null ? Convert.ToInt64(row[StringTable.Get(21402)]) : -1L, PersistentId = Convert.ToInt64(row[StringTable.Get(21427)]), AlbumKey = DbValue.Missing(row[StringTable.Get(21446)]) == null ? row[StringTable.Get(21446)].ToString() : string.Empty, HasMusicVideos = Convert.ToInt32(row[StringTable.Get(21081)]) == 1, HasSongs = Convert.ToInt32(row[StringTable.Get(21062)]) == 1, Id = Convert.ToInt64(row[StringTable.Get(14650)]), IsUnknown = Convert.ToInt32(row[StringTable.Get(21041)]) == 1, IsCompilation = (this.ms != 1) ? (Convert.ToInt32(row[StringTable.Get(21463)]) == 1) : false, Year = (this.ms != 1) ? Convert.ToInt32(row[StringTable.Get(18661)]) : 0, 
                    Name = DbValue.Missing(row[StringTable.Get(20111)]) == null ? row[StringTable.Get(20111)].ToString() : string.Empty, SortName = DbValue.Missing(row[StringTable.Get(21022)]) == null ? row[StringTable.Get(21022)].ToString() : string.Empty, NameOrder = DbValue.Missing(row[StringTable.Get(21001)]) == null ? Convert.ToInt64(row[StringTable.Get(21001)]) : 0L, TrackCount = DbValue.Missing(row[StringTable.Get(21484)]) == null ? Convert.ToInt32(row[StringTable.Get(21484)]) : 0, DiscCount = DbValue.Missing(row[StringTable.Get(21511)]) == null ? Convert.ToInt32(row[StringTable.Get(21511)]) : 0, Rating = DbValue.Missing(row[StringTable.Get(21532)]) == null ? Convert.ToInt32(row[StringTable.Get(21532)]) : 0
                 };

            /// <summary>
            /// Picks a persistent id just past the current maximum or just below the current
            /// minimum. When the max/min query returns 0, it falls back to a fixed start value
            /// (ascending) or a random one (descending).
            /// </summary>
            private long NextPersistentId(bool ascending, long seed)
            {
                long persistentId = 0L;
                if (ascending)
                {
                    persistentId = DbHelper.ScalarLong(this.mo, ShuffleDatabase.Sql.SelectMaxPid, StringTable.Get(20975), true);
                    if (persistentId == 0L)
                    {
                        // A query result of 0 is treated as an empty table, so ascending ids start
                        // from this fixed value.
                        persistentId = 8888888888888888889L;
                    }
                    else if (persistentId < 9223372036854774807L)
                    {
                        // Below the threshold, ids step by 1000, leaving 999 unused values between
                        // ids; e.g. a maximum of 4000 gives 5000.
                        persistentId += 1000L;
                    }
                    else
                    {
                        // The threshold is long.MaxValue minus 1000, so adding 1000 below it
                        // cannot overflow; at or above it the step drops to 1.
                        persistentId += 1L;
                    }
                }
                else
                {
                    persistentId = DbHelper.ScalarLong(this.mo, ShuffleDatabase.Sql.SelectMinPid, StringTable.Get(20988), true);
                    if (persistentId == 0L)
                    {
                        // With no minimum available, the start is the absolute value of a random
                        // number, so it is not negative.
                        persistentId = Math.Abs(RandomId.Next());
                    }
                    else
                    {
                        // Descending ids step down by 2 from the current minimum, e.g. 500 gives
                        // 498.
                        persistentId -= 2L;
                    }
                }
                return persistentId;
            }

            /// <summary>
            /// Sets the track's artist id and order. If exactly one artist already has the track's
            /// name, that row's counts are updated in place and the method returns. Otherwise the
            /// unknown artist row (and, for compilations, every name-only row) is deleted and then
            /// re-inserted around the new entry. Finally a shift statement keeps the related ids in
            /// step with the renumbered artists.
            /// </summary>
            public void UpdateArtist(TrackInfo track)
            {
                string cmd;
                if (!string.IsNullOrEmpty(track.VirtualArtist))
                {
                    // FindArtist returns null both when no row matches and when several do, so
                    // duplicate names fall through to the insert path.
                    ShuffleDatabase.ArtistRecord artist = this.FindArtist(false, track.VirtualArtist);
                    if (artist != null)
                    {
                        // A compilation track keeps its current artist id here; it is pointed at
                        // the new name-only row further down instead.
                        if (track.Kind != MediaKind.Compilation)
                        {
                            track.TrackArtistId = artist.Id;
                        }
                        track.TrackArtistOrder = (int) artist.NameOrder;
                        artist.HasMusicVideos |= track.Kind == MediaKind.MusicVideo;
                        artist.HasSongs |= track.Kind == MediaKind.Song;
                        // The album count only grows when no row yet links this artist to the
                        // track's album; e.g. an artist with 3 albums gets 4 on its first track
                        // from a new album.
                        if (this.CountArtistAlbum(artist.Id, track.AlbumId) == 0)
                        {
                            artist.AlbumCount += 1;
                        }
                        // The existing row is updated with a formatted statement rather than
                        // re-inserted, so its id and name order stay as they are.
                        cmd = string.Format(ShuffleDatabase.Sql.UpdateArtistCounts, artist.AlbumCount, artist.HasSongs ? 1 : 0, artist.HasMusicVideos ? 1 : 0, artist.Id);
                        DbHelper.Execute(this.mo, cmd, false);
                        if (track.Kind == MediaKind.Compilation)
                        {
                            // For compilations, a separate name-only artist row is added with the
                            // id one past the current maximum, and the track's artist id is moved
                            // to it. Because IsNameOnly is set, SaveArtist uses the name-only
                            // insert with no order or count values.
                            ShuffleDatabase.ArtistRecord compilationArtist = new ShuffleDatabase.ArtistRecord();
                            compilationArtist.Id = this.MaxArtistId() + 1;
                            compilationArtist.NewId = compilationArtist.Id;
                            compilationArtist.IsNameOnly = true;
                            compilationArtist.Name = track.VirtualArtist;
                            compilationArtist.SortName = track.VirtualSortArtist;
                            track.TrackArtistId = compilationArtist.Id;
                            this.SaveArtist(compilationArtist);
                        }
                        // Returning here skips the delete-and-rebuild path below, which only runs
                        // when no single artist matched by name.
                        return;
                    }
                }
                // The maximum id is taken before any rows are deleted; later ids count up from it.
                int lastId = this.MaxArtistId();
                List<ShuffleDatabase.ArtistRecord> nameOnlyArtists = new List<ShuffleDatabase.ArtistRecord>();
                ShuffleDatabase.ArtistRecord newArtist = new ShuffleDatabase.ArtistRecord();
                if (track.Kind == MediaKind.Compilation)
                {
                    // With startId 0 and nameOnly true, ReadArtists selects every name-only row.
                    // They are removed here so they can be inserted again after the new artist.
                    nameOnlyArtists = this.ReadArtists(true, 0);
                    if (nameOnlyArtists.Count != 0)
                    {
                        DbHelper.Execute(this.mo, ShuffleDatabase.Sql.DeleteNameOnlyArtists, false);
                    }
                }
                // The unknown artist is kept in memory while its row is deleted, so it can be
                // written back with a new id or order.
                ShuffleDatabase.ArtistRecord unknownArtist = this.FindArtist(true, string.Empty);
                if (unknownArtist != null)
                {
                    DbHelper.Execute(this.mo, ShuffleDatabase.Sql.DeleteUnknownArtist, false);
                }
                if (string.IsNullOrEmpty(track.VirtualArtist))
                {
                    bool created = false;
                    if (unknownArtist != null)
                    {
                        track.TrackArtistId = unknownArtist.Id;
                        // The order is one step of 100 past the highest remaining order, read
                        // after the unknown row was deleted.
                        track.TrackArtistOrder = this.MaxArtistNameOrder() + 100;
                        unknownArtist.NewId = unknownArtist.Id;
                        if (this.CountArtistAlbum(unknownArtist.Id, track.AlbumId) == 0)
                        {
                            unknownArtist.AlbumCount += 1;
                        }
                        unknownArtist.HasMusicVideos |= track.Kind == MediaKind.MusicVideo;
                        unknownArtist.HasSongs |= track.Kind == MediaKind.Song;
                        unknownArtist.NewNameOrder = unknownArtist.NameOrder;
                        this.SaveArtist(unknownArtist);
                    }
                    else
                    {
                        // With no unknown artist yet, a placeholder artist is built from the next
                        // id and order, and a new unknown artist takes the id one above it. E.g.
                        // with a maximum id of 4, the placeholder is 5 and the unknown artist is
                        // 6.
                        this.InitArtist(newArtist);
                        unknownArtist = new ShuffleDatabase.ArtistRecord();
                        unknownArtist.AlbumCount = 1;
                        unknownArtist.HasMusicVideos |= track.Kind == MediaKind.MusicVideo;
                        unknownArtist.ItemCount = 1;
                        unknownArtist.HasSongs |= track.Kind == MediaKind.Song;
                        unknownArtist.Id = newArtist.Id + 1;
                        unknownArtist.NewId = unknownArtist.Id;
                        unknownArtist.IsUnknown = true;
                        unknownArtist.Name = StringTable.Get(20744);
                        unknownArtist.SortName = StringTable.Get(20744);
                        // The unknown artist's order is set to the largest uint value, above every
                        // order built from id times 100.
                        unknownArtist.NameOrder = uint.MaxValue;
                        unknownArtist.NewNameOrder = uint.MaxValue;
                        track.TrackArtistId = unknownArtist.Id;
                        track.TrackArtistOrder = (int) newArtist.NameOrder;
                        this.SaveArtist(newArtist);
                        this.SaveArtist(unknownArtist);
                        created = true;
                    }
                    // Name-only rows that were deleted above are saved again with consecutive ids
                    // counted up from the maximum taken at the start.
                    foreach (ShuffleDatabase.ArtistRecord nameOnlyArtist in nameOnlyArtists)
                    {
                        lastId++;
                        nameOnlyArtist.Id = lastId;
                        nameOnlyArtist.NewId = lastId;
                        this.SaveArtist(nameOnlyArtist);
                    }
                    if (created)
                    {
                        // The statement is formatted with the unknown artist's id minus one, which
                        // is the placeholder artist's id.
                        string shiftCmd = string.Format(ShuffleDatabase.Sql.UpdateTrackArtistIds, unknownArtist.Id - 1);
                        DbHelper.Execute(this.mo, shiftCmd, true);
                    }
                }
                else
                {
                    // A new named artist starts with one album and an item count of 0; the flags
                    // record whether this track is a song or a music video.
                    newArtist.AlbumCount = 1;
                    newArtist.ItemCount = 0;
                    newArtist.HasMusicVideos |= track.Kind == MediaKind.MusicVideo;
                    newArtist.HasSongs |= track.Kind == MediaKind.Song;
                    // The id is advanced twice. For example, with a maximum id of 7 the record
                    // gets Id 8, NewId 9 and name order 900; unknownOrder becomes 1000, and the
                    // unknown artist's NewId becomes 11.
                    lastId++;
                    newArtist.Id = lastId;
                    newArtist.IsUnknown = false;
                    newArtist.Name = track.VirtualArtist;
                    newArtist.SortName = track.VirtualSortArtist;
                    if (track.Kind == MediaKind.Compilation)
                    {
                        // The name-only record gets Id -1 for now; it is appended last to the list
                        // so it is inserted after any existing name-only rows, with its real id.
                        ShuffleDatabase.ArtistRecord nameOnlyArtist = new ShuffleDatabase.ArtistRecord();
                        nameOnlyArtist.Id = -1;
                        nameOnlyArtist.IsNameOnly = true;
                        nameOnlyArtist.Name = track.VirtualArtist;
                        nameOnlyArtist.SortName = track.VirtualSortArtist;
                        nameOnlyArtists.Add(nameOnlyArtist);
                    }
                    lastId++;
                    newArtist.NewId = lastId;
                    newArtist.NameOrder = lastId * 100;
                    newArtist.NewNameOrder = lastId * 100;
                    this.SaveArtist(newArtist);
                    lastId++;
                    int unknownOrder = lastId * 100;
                    bool commit = true;
                    if (track.Kind != MediaKind.Compilation)
                    {
                        // Only non-compilation tracks point at the new artist; compilation tracks
                        // are set to a name-only id below.
                        track.TrackArtistId = newArtist.NewId;
                    }
                    track.TrackArtistOrder = (int) newArtist.NewNameOrder;
                    if (unknownArtist != null)
                    {
                        // The unknown artist gets the id one past the slot held by unknownOrder,
                        // so it follows the new artist; its previous name order is kept.
                        unknownArtist.NewId = (unknownOrder / 100) + 1;
                        lastId++;
                        unknownArtist.NewNameOrder = unknownArtist.NameOrder;
                        this.SaveArtist(unknownArtist);
                    }
                    // The shift is formatted with the new artist's NewId and runs with its final
                    // argument set to true.
                    string shiftCmd = string.Format(ShuffleDatabase.Sql.ShiftArtistIds, newArtist.NewId);
                    DbHelper.Execute(this.mo, shiftCmd, commit);
                    if (track.Kind == MediaKind.Compilation)
                    {
                        foreach (ShuffleDatabase.ArtistRecord nameOnlyArtist in nameOnlyArtists)
                        {
                            lastId++;
                            nameOnlyArtist.Id = lastId;
                            nameOnlyArtist.NewId = lastId;
                            this.SaveArtist(nameOnlyArtist);
                        }
                        // The track's own name-only record was appended last, so the last id
                        // handed out in the loop is its id.
                        track.TrackArtistId = lastId;
                    }
                }
            }

            /// <summary>
            /// Inserts an artist using NewId, not Id, as the row id. An empty name or sort name is
            /// bound as NullParameter.Value. Name-only records bind only the id, name and sort name
            /// and use the name-only insert statement.
            /// </summary>
            public void SaveArtist(ShuffleDatabase.ArtistRecord artist)
            {
                List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                paramList.Add(new SQLiteParameter(StringTable.Get(19571), artist.NewId));
                paramList.Add(new SQLiteParameter(StringTable.Get(20271), string.IsNullOrEmpty(artist.Name) ? NullParameter.Value : artist.Name));
                if (!artist.IsNameOnly)
                {
                    paramList.Add(new SQLiteParameter(StringTable.Get(20852), artist.NewNameOrder));
                }
                paramList.Add(new SQLiteParameter(StringTable.Get(20875), string.IsNullOrEmpty(artist.SortName) ? NullParameter.Value : artist.SortName));
                if (!artist.IsNameOnly)
                {
                    paramList.Add(new SQLiteParameter(StringTable.Get(20919), artist.HasSongs ? 1 : 0));
                    paramList.Add(new SQLiteParameter(StringTable.Get(20940), artist.HasMusicVideos ? 1 : 0));
                    paramList.Add(new SQLiteParameter(StringTable.Get(21545), artist.ItemCount));
                    paramList.Add(new SQLiteParameter(StringTable.Get(20896), artist.IsUnknown ? 1 : 0));
                    paramList.Add(new SQLiteParameter(StringTable.Get(21600), artist.AlbumCount));
                }
                string cmd = !artist.IsNameOnly ? ShuffleDatabase.Sql.InsertArtist : ShuffleDatabase.Sql.InsertArtistName;
                DbHelper.Execute(this.mo, cmd, paramList.ToArray(), false);
            }

            /// <summary>
            /// A nonzero startId selects the artists from that id onward and ignores nameOnly. A
            /// null query result gives an empty list.
            /// </summary>
            private List<ShuffleDatabase.ArtistRecord> ReadArtists(bool nameOnly, int startId)
            {
                List<ShuffleDatabase.ArtistRecord> list = new List<ShuffleDatabase.ArtistRecord>();
                string cmd = string.Empty;
                if (startId == 0)
                {
                    cmd = nameOnly ? ShuffleDatabase.Sql.SelectNameOnlyArtists : ShuffleDatabase.Sql.SelectArtists;
                }
                else
                {
                    cmd = string.Format(ShuffleDatabase.Sql.SelectArtistsFrom, startId);
                }
                List<Dictionary<string, object>> rows = DbHelper.Query(this.mo, cmd, this.nb);
                if (rows != null)
                {
                    if (rows.Count > 0)
                    {
                        foreach (Dictionary<string, object> row in rows)
                        {
                            ShuffleDatabase.ArtistRecord item = this.ToArtist(row);
                            list.Add(item);
                        }
                    }
                }
                return list;
            }

            /// <summary>
            /// Fills the given record in place as a placeholder artist. Its id is the current
            /// maximum plus one, and its order is the highest name order plus 100; e.g. a maximum
            /// order of 1500 gives 1600.
            /// </summary>
            private void InitArtist(ShuffleDatabase.ArtistRecord artist)
            {
                artist.AlbumCount = 0;
                artist.HasMusicVideos = false;
                artist.ItemCount = 0;
                artist.HasSongs = false;
                artist.Id = this.MaxArtistId() + 1;
                artist.NewId = artist.Id;
                artist.IsUnknown = false;
                artist.Name = ArtistNames.Placeholder;
                artist.SortName = ArtistNames.Placeholder;
                artist.NameOrder = this.MaxArtistNameOrder() + 100;
                artist.NewNameOrder = artist.NameOrder;
            }

            /// <summary>
            /// When unknown is true the name is ignored. The result is null unless the query
            /// returns exactly one row.
            /// </summary>
            private ShuffleDatabase.ArtistRecord FindArtist(bool unknown, string name)
            {
                List<Dictionary<string, object>> dataList = QueryResult.Empty;
                if (unknown)
                {
                    string cmd = ShuffleDatabase.Sql.SelectUnknownArtist;
                    dataList = DbHelper.Query(this.mo, cmd, this.nb);
                }
                else
                {
                    List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                    paramList.Add(new SQLiteParameter(StringTable.Get(20271), name));
                    dataList = DbHelper.Query(this.mo, ShuffleDatabase.Sql.SelectArtistByName, paramList.ToArray(), this.nb);
                }
                if (dataList != null)
                {
                    if (dataList.Count == 1)
                    {
                        ShuffleDatabase.ArtistRecord item = this.ToArtist(dataList[0]);
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Both ids are formatted into the statement text rather than bound as parameters; the
            /// result is the count that query returns.
            /// </summary>
            private int CountArtistAlbum(int artistId, long albumId)
            {
                string cmd = string.Format(ShuffleDatabase.Sql.CountArtistAlbum, artistId, albumId);
                int count = DbHelper.ScalarInt(this.mo, cmd, StringTable.Get(19367), true);
                return count;
            }

            /// <summary>
            /// A row with no name order is read as a name-only artist, with a NameOrder of 0. A
            /// missing name or sort name becomes an empty string.
            /// </summary>
            private ShuffleDatabase.ArtistRecord ToArtist(Dictionary<string, object> row)
            {
                ShuffleDatabase.ArtistRecord artist = new ShuffleDatabase.ArtistRecord();
                artist.AlbumCount = Convert.ToInt32(row[StringTable.Get(21625)]);
                artist.HasMusicVideos = Convert.ToInt32(row[StringTable.Get(21648)]) == 1;
                artist.ItemCount = Convert.ToInt32(row[StringTable.Get(21659)]);
                artist.HasSongs = Convert.ToInt32(row[StringTable.Get(21062)]) == 1;
                artist.Id = Convert.ToInt32(row[StringTable.Get(14650)]);
                artist.IsUnknown = Convert.ToInt32(row[StringTable.Get(21041)]) == 1;
                artist.Name = DbValue.Missing(row[StringTable.Get(20111)]) == null ? row[StringTable.Get(20111)].ToString() : string.Empty;
                artist.SortName = DbValue.Missing(row[StringTable.Get(21022)]) == null ? row[StringTable.Get(21022)].ToString() : string.Empty;
                artist.IsNameOnly = DbValue.Missing(row[StringTable.Get(21001)]) != null;
                artist.NameOrder = DbValue.Missing(row[StringTable.Get(21001)]) == null ? Convert.ToInt64(row[StringTable.Get(21001)]) : 0L;
                return artist;
            }

            /// <summary>
            /// Returns the highest artist name order as an int; UpdateArtist and InitArtist add 100
            /// to it for the next order.
            /// </summary>
            private int MaxArtistNameOrder()
            {
                int nameOrder = DbHelper.ScalarInt(this.mo, ShuffleDatabase.Sql.SelectMaxArtistNameOrder, StringTable.Get(20282), true);
                return nameOrder;
            }

            /// <summary>
            /// Returns the highest artist id as an int; new artist ids are built from this value
            /// plus one.
            /// </summary>
            private int MaxArtistId()
            {
                int id = DbHelper.ScalarInt(this.mo, ShuffleDatabase.Sql.SelectMaxArtistId, StringTable.Get(20975), true);
                return id;
            }

            /// <summary>
            /// Sets the track's genre id and order. The unknown genre row is always deleted first.
            /// An empty genre reuses or creates the unknown genre and saves it back. A named genre
            /// either updates the matching row's counts or inserts a new genre, after which the
            /// unknown genre is saved again with the next id.
            /// </summary>
            private void UpdateGenre(TrackInfo track)
            {
                string cmd;
                ShuffleDatabase.GenreRecord unknownGenre = this.FindGenre(true, string.Empty);
                if (unknownGenre != null)
                {
                    DbHelper.Execute(this.mo, ShuffleDatabase.Sql.DeleteUnknownGenre, false);
                }
                ShuffleDatabase.GenreRecord newGenre = new ShuffleDatabase.GenreRecord();
                if (string.IsNullOrEmpty(track.Genre))
                {
                    if (unknownGenre != null)
                    {
                        if (!this.IsNonMusic(track))
                        {
                            int artistCount = 0;
                            int albumCount = 0;
                            // Each count is the number of rows already linking this genre to the
                            // album artist or album; a zero means this track adds a new one.
                            this.CountGenreUsage(ref artistCount, ref albumCount, unknownGenre.Id, track.AlbumId, track.AlbumArtistId);
                            if (artistCount == 0)
                            {
                                unknownGenre.ArtistCount += 1;
                            }
                            if (albumCount == 0)
                            {
                                unknownGenre.AlbumCount += 1;
                            }
                        }
                    }
                    else
                    {
                        unknownGenre = new ShuffleDatabase.GenreRecord();
                        unknownGenre.AlbumCount = this.IsNonMusic(track) ? 0 : 1;
                        unknownGenre.ArtistCount = this.IsNonMusic(track) ? 0 : 1;
                        // The unknown genre's order is the largest uint value, placing it above
                        // the counted orders of named genres.
                        unknownGenre.GenreOrder = uint.MaxValue;
                        unknownGenre.Id = this.MaxGenreId() + 1;
                        unknownGenre.IsUnknown = true;
                        unknownGenre.Name = StringTable.Get(21678);
                    }
                    unknownGenre.HasSongs |= track.Kind == MediaKind.Song;
                    unknownGenre.NewGenreOrder = unknownGenre.GenreOrder;
                    track.GenreId = unknownGenre.Id;
                    // In this path the track order is built from the genre id, e.g. id 6 gives
                    // 600. The named path below builds it from the genre order instead.
                    track.GenreOrder = unknownGenre.Id * 100;
                    this.SaveGenre(unknownGenre);
                }
                else
                {
                    ShuffleDatabase.GenreRecord genre = this.FindGenre(false, track.Genre);
                    if (genre != null)
                    {
                        track.GenreId = genre.Id;
                        // The order is cast to int before being multiplied by 100.
                        track.GenreOrder = (int) genre.GenreOrder * 100;
                        if (!this.IsNonMusic(track))
                        {
                            int artistCount = 0;
                            int albumCount = 0;
                            this.CountGenreUsage(ref artistCount, ref albumCount, genre.Id, track.AlbumId, track.AlbumArtistId);
                            if (artistCount == 0)
                            {
                                genre.ArtistCount += 1;
                            }
                            if (albumCount == 0)
                            {
                                genre.AlbumCount += 1;
                            }
                            // Counts are written back only for music tracks; for other kinds the
                            // existing row is left unchanged.
                            cmd = string.Format(ShuffleDatabase.Sql.UpdateGenreCounts, genre.AlbumCount, genre.ArtistCount, genre.Id);
                            DbHelper.Execute(this.mo, cmd, false);
                        }
                    }
                    else
                    {
                        newGenre.AlbumCount = this.IsNonMusic(track) ? 0 : 1;
                        newGenre.ArtistCount = this.IsNonMusic(track) ? 0 : 1;
                        newGenre.HasSongs |= track.Kind == MediaKind.Song;
                        newGenre.Id = this.MaxGenreId() + 1;
                        newGenre.IsUnknown = false;
                        newGenre.Name = track.Genre;
                        newGenre.SortName = newGenre.Name;
                        // The new genre's order is one past the number of genres this query
                        // returns, read after the unknown genre was deleted. E.g. 3 genres give
                        // order 4 and a track order of 400.
                        List<ShuffleDatabase.GenreRecord> list = this.ReadGenres(false);
                        int count = list.Count;
                        newGenre.GenreOrder = count + 1;
                        newGenre.NewGenreOrder = count + 1;
                        track.GenreOrder = (count + 1) * 100;
                        track.GenreId = newGenre.Id;
                        this.SaveGenre(newGenre);
                    }
                    if (unknownGenre != null)
                    {
                        // The maximum is read after the new genre was saved, so the unknown
                        // genre's id lands one past it.
                        unknownGenre.Id = this.MaxGenreId() + 1;
                        unknownGenre.NewGenreOrder = unknownGenre.GenreOrder;
                        this.SaveGenre(unknownGenre);
                    }
                }
            }

            /// <summary>
            /// Everything except songs and music videos counts as non-music, so a Compilation track
            /// does not add to genre album or artist counts.
            /// </summary>
            private bool IsNonMusic(TrackInfo track) => 
                ((track.Kind != MediaKind.Song) && (track.Kind != MediaKind.MusicVideo));

            /// <summary>
            /// Deletes the genres, then saves each one again closing the gap left by the removed
            /// genre: ids above its id, and orders above its order, drop by one. The unknown order
            /// (largest uint value) is not moved. E.g. when removing id 2 with order 2, a genre
            /// with id 3 and order 5 becomes id 2 and order 4. Then order and id shift statements
            /// run, formatted with the removed order times 100 and with the removed id.
            /// </summary>
            private void DeleteGenre(ShuffleDatabase.GenreRecord removed)
            {
                List<ShuffleDatabase.GenreRecord> list = this.ReadGenres(false);
                // The final argument is true only when more than one genre was read.
                DbHelper.Execute(this.mo, ShuffleDatabase.Sql.DeleteGenres, list.Count > 1);
                for (int i = 0; i < list.Count; i++)
                {
                    ShuffleDatabase.GenreRecord genre = list[i];
                    if (genre.Id > removed.Id)
                    {
                        genre.Id -= 1;
                    }
                    if ((genre.GenreOrder > removed.GenreOrder) && (genre.GenreOrder != uint.MaxValue))
                    {
                        genre.GenreOrder -= 1L;
                    }
                    genre.NewGenreOrder = genre.GenreOrder;
                    this.SaveGenre(genre);
                }
                string orderCmd = string.Format(ShuffleDatabase.Sql.ShiftGenreOrders, removed.GenreOrder * 100L);
                string idCmd = string.Format(ShuffleDatabase.Sql.ShiftGenreIds, removed.Id);
                DbHelper.Execute(this.mo, orderCmd, true);
                DbHelper.Execute(this.mo, idCmd, true);
            }

            /// <summary>
            /// The flag chooses between the statement for all genres and the statement for genres
            /// only; a null result gives an empty list.
            /// </summary>
            private List<ShuffleDatabase.GenreRecord> ReadGenres(bool all)
            {
                List<ShuffleDatabase.GenreRecord> list = new List<ShuffleDatabase.GenreRecord>();
                string cmd = string.Empty;
                cmd = all ? ShuffleDatabase.Sql.SelectAllGenres : ShuffleDatabase.Sql.SelectGenres;
                List<Dictionary<string, object>> rows = DbHelper.Query(this.mo, cmd, this.nc);
                if (rows != null)
                {
                    if (rows.Count > 0)
                    {
                        for (int i = 0; i < rows.Count; i++)
                        {
                            ShuffleDatabase.GenreRecord item = this.ToGenre(rows[i]);
                            list.Add(item);
                        }
                    }
                }
                return list;
            }

            /// <summary>
            /// Genres have no separate sort name, so the sort name is copied from the name; a
            /// missing name becomes an empty string.
            /// </summary>
            private ShuffleDatabase.GenreRecord ToGenre(Dictionary<string, object> row)
            {
                ShuffleDatabase.GenreRecord genre = new ShuffleDatabase.GenreRecord();
                genre.AlbumCount = Convert.ToInt32(row[StringTable.Get(20536)]);
                genre.ArtistCount = Convert.ToInt32(row[StringTable.Get(20513)]);
                genre.GenreOrder = Convert.ToInt64(row[StringTable.Get(21705)]);
                genre.HasSongs = Convert.ToInt32(row[StringTable.Get(21728)]) == 1;
                genre.Id = Convert.ToInt32(row[StringTable.Get(21747)]);
                genre.IsUnknown = Convert.ToInt32(row[StringTable.Get(21041)]) == 1;
                genre.Name = DbValue.Missing(row[StringTable.Get(21752)]) == null ? row[StringTable.Get(21752)].ToString() : string.Empty;
                genre.SortName = genre.Name;
                return genre;
            }

            /// <summary>
            /// Works like FindArtist: when unknown is true the name is ignored, and the result is
            /// null unless exactly one row matches.
            /// </summary>
            private ShuffleDatabase.GenreRecord FindGenre(bool unknown, string name)
            {
                List<Dictionary<string, object>> dataList = QueryResult.Empty;
                if (unknown)
                {
                    string cmd = ShuffleDatabase.Sql.SelectUnknownGenre;
                    dataList = DbHelper.Query(this.mo, cmd, this.nc);
                }
                else
                {
                    List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                    paramList.Add(new SQLiteParameter(StringTable.Get(21763), name));
                    dataList = DbHelper.Query(this.mo, ShuffleDatabase.Sql.SelectGenreByName, paramList.ToArray(), this.nc);
                }
                if (dataList != null)
                {
                    if (dataList.Count == 1)
                    {
                        ShuffleDatabase.GenreRecord item = this.ToGenre(dataList[0]);
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Both counts are returned through the ref parameters, and each is overwritten by its
            /// own scalar query.
            /// </summary>
            private void CountGenreUsage(ref int artistCount, ref int albumCount, int genreId, long albumId, long albumArtistId)
            {
                string artistCmd = string.Format(ShuffleDatabase.Sql.CountGenreArtist, genreId, albumArtistId);
                string albumCmd = string.Format(ShuffleDatabase.Sql.CountGenreAlbum, genreId, albumId);
                artistCount = DbHelper.ScalarInt(this.mo, artistCmd, StringTable.Get(19367), true);
                albumCount = DbHelper.ScalarInt(this.mo, albumCmd, StringTable.Get(19367), true);
            }

            /// <summary>
            /// Each value is unboxed as a long and then narrowed to int. Unboxing throws
            /// InvalidCastException if the value is boxed as any other type.
            /// </summary>
            private List<int> ReadGenreIds()
            {
                List<int> list = new List<int>();
                List<object> values = DbHelper.QueryColumn(this.mo, ShuffleDatabase.Sql.SelectGenreIds, StringTable.Get(21776));
                if (values != null)
                {
                    foreach (object value in values)
                    {
                        long id = (long) value;
                        list.Add((int) id);
                    }
                }
                return list;
            }

            /// <summary>
            /// Returns the highest genre id; new and re-saved genres take this value plus one.
            /// </summary>
            private int MaxGenreId()
            {
                int id = DbHelper.ScalarInt(this.mo, ShuffleDatabase.Sql.SelectMaxGenreId, StringTable.Get(20282), true);
                return id;
            }

            /// <summary>
            /// Genres are written with Id as the row id and NewGenreOrder as the order. The legacy
            /// insert statement is used when ms equals 1.
            /// </summary>
            private void SaveGenre(ShuffleDatabase.GenreRecord genre)
            {
                List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                paramList.Add(new SQLiteParameter(StringTable.Get(19541), genre.Id));
                paramList.Add(new SQLiteParameter(StringTable.Get(21763), genre.Name));
                paramList.Add(new SQLiteParameter(StringTable.Get(19513), genre.NewGenreOrder));
                paramList.Add(new SQLiteParameter(StringTable.Get(21793), genre.IsUnknown ? 1 : 0));
                paramList.Add(new SQLiteParameter(StringTable.Get(21810), genre.HasSongs ? 1 : 0));
                paramList.Add(new SQLiteParameter(StringTable.Get(21829), genre.ArtistCount));
                paramList.Add(new SQLiteParameter(StringTable.Get(21854), genre.AlbumCount));
                string cmd = (this.ms == 1) ? ShuffleDatabase.Sql.InsertGenreLegacy : ShuffleDatabase.Sql.InsertGenre;
                DbHelper.Execute(this.mo, cmd, paramList.ToArray(), false);
            }

            /// <summary>
            /// Inserts a physical order row for the track's persistent id under the next location
            /// id. The value used is the current maximum physical order, which is also stored on
            /// the track.
            /// </summary>
            private void AssignPhysicalOrder(TrackInfo track)
            {
                long locationId = this.NextLocationId();
                int physicalOrder = this.MaxPhysicalOrder();
                string cmd = string.Format(ShuffleDatabase.Sql.InsertPhysicalOrder, track.Pid, locationId, physicalOrder);
                DbHelper.Execute(this.mo, cmd, false);
                track.PhysicalOrder = physicalOrder;
            }

            private int MaxPhysicalOrder()
            {
                int physicalOrder = DbHelper.ScalarInt(this.mo, ShuffleDatabase.Sql.SelectMaxPhysicalOrder, StringTable.Get(20282), true);
                return physicalOrder;
            }

            /// <summary>
            /// Sets the track's composer id and order. The unknown composer row is deleted first.
            /// An empty composer reuses or creates the unknown composer. A name with no exact match
            /// is placed by sorting all composers, and every composer after its position is
            /// renumbered. In the named paths the unknown composer is saved again last, with the id
            /// after the highest order.
            /// </summary>
            private void UpdateComposer(TrackInfo track)
            {
                ShuffleDatabase.ComposerRecord unknownComposer = this.FindComposer(true, string.Empty);
                if (unknownComposer != null)
                {
                    DbHelper.Execute(this.mo, ShuffleDatabase.Sql.DeleteUnknownComposer, false);
                }
                if (string.IsNullOrEmpty(track.Composer))
                {
                    if (unknownComposer == null)
                    {
                        unknownComposer = new ShuffleDatabase.ComposerRecord();
                        // The id is derived from the order scale: one step past the highest order,
                        // divided by 100. E.g. a maximum order of 1200 gives id 13.
                        unknownComposer.Id = (this.MaxComposerNameOrder() + 100) / 100;
                        unknownComposer.IsUnknown = true;
                        unknownComposer.Name = StringTable.Get(21877);
                        unknownComposer.SortName = StringTable.Get(21877);
                        unknownComposer.NameOrder = uint.MaxValue;
                    }
                    track.ComposerId = unknownComposer.Id;
                    // The track order is one step past the highest order, read after the unknown
                    // row was deleted.
                    track.ComposerOrder = this.MaxComposerNameOrder() + 100;
                    unknownComposer.NewId = unknownComposer.Id;
                    unknownComposer.NewNameOrder = unknownComposer.NameOrder;
                    unknownComposer.HasSongs |= track.Kind == MediaKind.Song;
                    this.SaveComposer(unknownComposer);
                }
                else
                {
                    ShuffleDatabase.ComposerRecord composer = this.FindComposer(false, track.Composer);
                    if (composer != null)
                    {
                        track.ComposerId = composer.Id;
                        track.ComposerOrder = (int) composer.NameOrder;
                        // HasSongs is only ever switched on here, never cleared.
                        if (!composer.HasSongs && (track.Kind == MediaKind.Song))
                        {
                            composer.HasSongs = true;
                            string cmd = string.Format(ShuffleDatabase.Sql.SetComposerHasSongs, 1, composer.Id);
                            DbHelper.Execute(this.mo, cmd, false);
                        }
                    }
                    else
                    {
                        ShuffleDatabase.LibraryWriter.ComposerMatch match = new ShuffleDatabase.LibraryWriter.ComposerMatch();
                        match.Composer = new ShuffleDatabase.ComposerRecord();
                        match.Composer.HasSongs = track.Kind == MediaKind.Song;
                        match.Composer.Id = (this.MaxComposerNameOrder() + 100) / 100;
                        match.Composer.IsUnknown = false;
                        match.Composer.Name = track.Composer;
                        match.Composer.SortName = track.SortComposer;
                        List<ShuffleDatabase.ComposerRecord> list = this.ReadComposers();
                        // The converter delegate is created on first use and kept in nm for later
                        // calls.
                        if (nm == null)
                        {
                            nm = new Converter<ShuffleDatabase.ComposerRecord, NamedItem>(ShuffleDatabase.LibraryWriter.ToNamedItem);
                        }
                        List<NamedItem> range = list.ConvertAll<NamedItem>(nm);
                        range.Add((NamedItem) match.Composer);
                        range.Sort(new NamedItemComparer());
                        // The new composer's position in the sorted list sets its id and order;
                        // e.g. index 2 gives id 3 and order 300. An index of -1 throws
                        // ArgumentException before any row is deleted.
                        int index = range.FindIndex(new Predicate<NamedItem>(match.Matches));
                        if (index != -1)
                        {
                            match.Composer.NewId = index + 1;
                            match.Composer.Id = index + 1;
                            match.Composer.NameOrder = (index + 1) * 100;
                            match.Composer.NewNameOrder = (index + 1) * 100;
                            track.ComposerId = match.Composer.NewId;
                            track.ComposerOrder = (int) match.Composer.NewNameOrder;
                        }
                        else
                        {
                            throw new ArgumentException(StringTable.Get(21910));
                        }
                        // Every composer row from the new id onward is deleted, so those rows can
                        // be written again in their new positions.
                        string cmd = string.Format(ShuffleDatabase.Sql.DeleteComposersFrom, match.Composer.Id);
                        DbHelper.Execute(this.mo, cmd, true);
                        // The list from ReadComposers has one entry fewer than the sorted list, so
                        // an index of Id - 1 is never past its end.
                        list.Insert(match.Composer.Id - 1, match.Composer);
                        bool unchanged = true;
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Entries before the new position are left untouched. The new composer
                            // is saved with its own values, and each entry after it gets id i + 1
                            // and order (i + 1) * 100; e.g. the entry at index 3 becomes id 4 with
                            // order 400.
                            if (i >= (match.Composer.Id - 1))
                            {
                                ShuffleDatabase.ComposerRecord following = list[i];
                                if (i > (match.Composer.Id - 1))
                                {
                                    following.NewId = i + 1;
                                    following.NewNameOrder = (i + 1) * 100;
                                    unchanged = false;
                                }
                                this.SaveComposer(following);
                            }
                        }
                        string idCmd = string.Format(ShuffleDatabase.Sql.UpdateComposerIds, match.Composer.NewId);
                        // The final argument is true only when no existing composer was renumbered
                        // in the loop.
                        DbHelper.Execute(this.mo, idCmd, unchanged);
                    }
                    if (unknownComposer != null)
                    {
                        // The highest order is read after the renumbered composers were saved, so
                        // the unknown composer's id follows them all.
                        unknownComposer.NewId = (this.MaxComposerNameOrder() + 100) / 100;
                        unknownComposer.NewNameOrder = unknownComposer.NameOrder;
                        this.SaveComposer(unknownComposer);
                    }
                }
            }

            /// <summary>
            /// Inserts a composer using NewId and NewNameOrder. Unlike SaveArtist, an empty name is
            /// not replaced with a null parameter.
            /// </summary>
            private void SaveComposer(ShuffleDatabase.ComposerRecord composer)
            {
                List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                paramList.Add(new SQLiteParameter(StringTable.Get(19541), composer.NewId));
                paramList.Add(new SQLiteParameter(StringTable.Get(20271), composer.Name));
                paramList.Add(new SQLiteParameter(StringTable.Get(19513), composer.NewNameOrder));
                paramList.Add(new SQLiteParameter(StringTable.Get(21925), composer.SortName));
                paramList.Add(new SQLiteParameter(StringTable.Get(21793), composer.IsUnknown ? 1 : 0));
                paramList.Add(new SQLiteParameter(StringTable.Get(21810), composer.HasSongs ? 1 : 0));
                string cmd = ShuffleDatabase.Sql.InsertComposer;
                DbHelper.Execute(this.mo, cmd, paramList.ToArray(), false);
            }

            /// <summary>
            /// Works like FindArtist: when unknown is true the name is ignored, and the result is
            /// null unless exactly one row matches.
            /// </summary>
            private ShuffleDatabase.ComposerRecord FindComposer(bool unknown, string name)
            {
                List<Dictionary<string, object>> dataList = QueryResult.Empty;
                if (unknown)
                {
                    string cmd = ShuffleDatabase.Sql.SelectUnknownComposer;
                    dataList = DbHelper.Query(this.mo, cmd, this.nd);
                }
                else
                {
                    List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                    paramList.Add(new SQLiteParameter(StringTable.Get(20271), name));
                    dataList = DbHelper.Query(this.mo, ShuffleDatabase.Sql.SelectComposerByName, paramList.ToArray(), this.nd);
                }
                if (dataList != null)
                {
                    if (dataList.Count == 1)
                    {
                        ShuffleDatabase.ComposerRecord item = this.ToComposer(dataList[0]);
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Converts every returned row in query order; a null result gives an empty list.
            /// </summary>
            private List<ShuffleDatabase.ComposerRecord> ReadComposers()
            {
                List<Dictionary<string, object>> rows = DbHelper.Query(this.mo, ShuffleDatabase.Sql.SelectComposers, this.nd);
                List<ShuffleDatabase.ComposerRecord> list = new List<ShuffleDatabase.ComposerRecord>();
                if (rows != null)
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        ShuffleDatabase.ComposerRecord item = this.ToComposer(rows[i]);
                        list.Add(item);
                    }
                }
                return list;
            }

            /// <summary>
            /// Name, sort name and order are read directly, with none of the DbValue.Missing checks
            /// used for artists and genres.
            /// </summary>
            private ShuffleDatabase.ComposerRecord ToComposer(Dictionary<string, object> row)
            {
                ShuffleDatabase.ComposerRecord composer = new ShuffleDatabase.ComposerRecord();
                composer.HasSongs = Convert.ToInt32(row[StringTable.Get(21728)]) == 1;
                composer.Id = Convert.ToInt32(row[StringTable.Get(14650)]);
                composer.IsUnknown = Convert.ToInt32(row[StringTable.Get(21041)]) == 1;
                composer.Name = row[StringTable.Get(20111)].ToString();
                composer.NameOrder = Convert.ToInt64(row[StringTable.Get(21001)]);
                composer.SortName = row[StringTable.Get(21022)].ToString();
                return composer;
            }

            /// <summary>
            /// Returns the highest composer name order; composer ids and orders are derived from it
            /// on a scale of 100 per step.
            /// </summary>
            private int MaxComposerNameOrder()
            {
                int nameOrder = DbHelper.ScalarInt(this.mo, ShuffleDatabase.Sql.SelectMaxComposerNameOrder, StringTable.Get(20282), true);
                return nameOrder;
            }

            /// <summary>
            /// Maps the track format to one of four update statements: AppleLossless shares the AAC
            /// statement, Aiff shares the Wave statement, and the four MPEG-4 formats share one
            /// statement. Any other format throws ArgumentException before any SQL runs.
            /// </summary>
            private void UpdateFormat(TrackInfo track)
            {
                string cmd = string.Empty;
                if (track.Format == AudioFormat.Mp3)
                {
                    cmd = string.Format(ShuffleDatabase.Sql.SetFormatMp3, track.ItemId);
                }
                else if ((track.Format == AudioFormat.Aac) || (track.Format == AudioFormat.AppleLossless))
                {
                    cmd = string.Format(ShuffleDatabase.Sql.SetFormatAac, track.ItemId);
                }
                else if ((track.Format == AudioFormat.Wave) || (track.Format == AudioFormat.Aiff))
                {
                    cmd = string.Format(ShuffleDatabase.Sql.SetFormatWave, track.ItemId);
                }
                else
                {
                    if ((track.Format != AudioFormat.Mp4) && (track.Format != AudioFormat.M4a) && (track.Format != AudioFormat.M4b) && (track.Format != AudioFormat.M4p))
                    {
                        throw new ArgumentException(StringTable.Get(20299));
                    }
                    cmd = string.Format(ShuffleDatabase.Sql.SetFormatMpeg4, track.ItemId);
                }
                DbHelper.Execute(this.mo, cmd, false);
            }

            // Properties
            public List<ShuffleDatabase.TrackRecord> Tracks { get; }

            /// <summary>
            /// Get-only auto-property, so it can only be assigned in a constructor.
            /// </summary>
            public List<long> DeletedIds { get; }

            /// <summary>
            /// Get-only auto-property, so its value can only be set in a constructor.
            /// </summary>
            public bool HasChanges { get; }
        }
    }
}
