/*
 * Fills a SQLite command's named parameters from a track object and resolves the genre,
 * track-artist, album-artist and album ids that the command needs through get-or-create helpers.
 * Each helper searches an in-memory list first. On a miss it inserts a row over the connection in
 * mo.I, caches a matching entry, and uses a running counter as the new id before incrementing it.
 * LoadLookupTables creates these lists from database queries and sets each counter to one past the
 * last id it read. RenumberSortOrder rewrites an order column in steps of 100, and the remaining
 * members expose pending-change lists and small node adapters.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;

    internal partial class WOG : VMG, HMG, IDisposable
    {
        private partial class JOG
        {
            /// <summary>
            /// Only sets values: the command must already hold a parameter under every name used
            /// here. Binding also has side effects, because the genre, artist and album lookups
            /// below may insert rows and advance their id counters.
            /// </summary>
            public void BindTrackParameters(SQLiteCommand command, OLG track)
            {
                command.Parameters[MRG.I(19571)].Value = track.TB;
                // Boolean conditions are bound as the integers 1 and 0 rather than as bool values.
                command.Parameters[MRG.I(28067)].Value = (track.PB == QMG.Z) ? 1 : 0;
                // Each of these parameters is 1 only when RM equals its own PMG value, so at most
                // one of them is 1 for a given track; the two parameters bound on the next lines
                // are always 0.
                command.Parameters[MRG.I(28084)].Value = (track.RM == PMG.DB) ? 1 : 0;
                command.Parameters[MRG.I(28113)].Value = (track.RM == PMG.FB) ? 1 : 0;
                command.Parameters[MRG.I(28144)].Value = (track.RM == PMG.BB) ? 1 : 0;
                command.Parameters[MRG.I(28163)].Value = (track.RM == PMG.GB) ? 1 : 0;
                command.Parameters[MRG.I(28186)].Value = 0;
                command.Parameters[MRG.I(28211)].Value = 0;
                command.Parameters[MRG.I(28228)].Value = (track.RM == PMG.EB) ? 1 : 0;
                command.Parameters[MRG.I(28253)].Value = (track.RM == PMG.CB) ? 1 : 0;
                // A negative result from YNK.HB is replaced by the same conversion applied to
                // DateTime.Now, so the bound value comes from the current local time.
                var addedTime = (long)YNK.HB(track.SB); if (addedTime < 0) { addedTime = (long)YNK.HB(DateTime.Now); }
                command.Parameters[MRG.I(28276)].Value = addedTime;
                command.Parameters[MRG.I(28305)].Value = 0;
                // Any nonzero QHB, including a negative one, binds 1 here, while the raw QHB value
                // is bound separately on the next line.
                command.Parameters[MRG.I(20784)].Value = (track.QHB == 0) ? 0 : 1;
                command.Parameters[MRG.I(28342)].Value = track.QHB;
                command.Parameters[MRG.I(22022)].Value = track.WM;
                command.Parameters[MRG.I(28377)].Value = (!track.DDB) ? 0 : 1;
                command.Parameters[MRG.I(28408)].Value = track.YCB;
                command.Parameters[MRG.I(28435)].Value = track.EDB;
                // Resolving the genre id can insert a new genre row before the track itself is
                // written.
                command.Parameters[MRG.I(28460)].Value = GetOrCreateGenreId(track.UM);
                var trackArtistId = GetOrCreateTrackArtistId(track.SM, track);
                // The album-artist id is resolved before the album id because GetOrCreateAlbumId
                // stores it in any album row it creates.
                var albumArtistId = GetOrCreateAlbumArtistId(track.BDB, track);
                command.Parameters[MRG.I(21176)].Value = trackArtistId;
                command.Parameters[MRG.I(28598)].Value = albumArtistId;
                command.Parameters[MRG.I(28479)].Value = GetOrCreateAlbumId(track, albumArtistId);
                command.Parameters[MRG.I(19354)].Value = track.BE;
                command.Parameters[MRG.I(28500)].Value = track.SortName;
                command.Parameters[MRG.I(28523)].Value = track.OHB;
                command.Parameters[MRG.I(28548)].Value = track.PHB;
                command.Parameters[MRG.I(22322)].Value = track.SM;
                command.Parameters[MRG.I(22337)].Value = track.TM;
                command.Parameters[MRG.I(28571)].Value = track.BDB;
                command.Parameters[MRG.I(28633)].Value = (int)track.NHB;
                command.Parameters[MRG.I(28656)].Value = track.PM;
                command.Parameters[MRG.I(28685)].Value = 0;
                command.Parameters[MRG.I(28710)].Value = track.FDB;
                command.Parameters[MRG.I(28733)].Value = 0;
                command.Parameters[MRG.I(22375)].Value = BUG.I;
                command.Parameters[MRG.I(22702)].Value = ((SMG)track).NHB;
                command.Parameters[MRG.I(22738)].Value = track.CT;
                command.Parameters[MRG.I(22519)].Value = track.TitleOrder;
                command.Parameters[MRG.I(22542)].Value = track.TrackArtistOrder;
                command.Parameters[MRG.I(22567)].Value = track.AlbumOrder;
                command.Parameters[MRG.I(22590)].Value = track.GenreOrder;
                command.Parameters[MRG.I(22613)].Value = track.ComposerOrder;
                command.Parameters[MRG.I(22642)].Value = track.AlbumArtistOrder;
                command.Parameters[MRG.I(22677)].Value = track.SeriesNameOrder;

                // Parameter 28795 is 1 for both DB and CB tracks and 0 for every other RM value.
                switch (track.RM)
                {
                    case PMG.DB:
                    case PMG.CB: { command.Parameters[MRG.I(28795)].Value = 1; } break;
                    default: { command.Parameters[MRG.I(28795)].Value = 0; } break;
                }

                command.Parameters[MRG.I(28838)].Value = track.XCB;
                command.Parameters[MRG.I(28857)].Value = track.VCB;
            }

            /// <summary>
            /// An empty or null name always resolves to one shared unknown entry in ls, created on
            /// first use. Any other name is matched exactly and inserted if missing. Example: if lz
            /// is 7 when a new name arrives, the row is inserted with id 7, the cached entry gets
            /// Id 7, and lz becomes 8.
            /// </summary>
            protected long GetOrCreateAlbumArtistId(string name, OLG track)
            {
                if (string.IsNullOrEmpty(name))
                {
                    var unknownArtist =
                        ls.Find(
                            delegate(LOG item)
                            {
                                return item.IsUnknown;
                            }
                        );

                    if (unknownArtist == null)
                    {
                        // The insert uses lz as the row id before the cached entry takes the same
                        // value through lz++, which keeps the database id and the cached id equal.
                        using (SQLiteCommand command = new SQLiteCommand(MRG.I(29765), mo.I))
                        {
                            command.Parameters.AddWithValue(MRG.I(19571), lz);
                            command.Parameters.AddWithValue(MRG.I(20773), 2);
                            // The unknown entry's value and sort parameters both get the same
                            // MRG.I(20744) string.
                            command.Parameters.AddWithValue(MRG.I(20271), MRG.I(20744));
                            command.Parameters.AddWithValue(MRG.I(20875), MRG.I(20744));
                            switch (track.RM)
                            {
                                case PMG.FB: { command.Parameters.AddWithValue(MRG.I(20940), true); } break;
                                default: { command.Parameters.AddWithValue(MRG.I(20940), false); } break;
                            }
                            command.ExecuteNonQuery();
                        }
                        // The cached unknown artist is marked as having songs, and as having music
                        // videos only when the current track is an FB track.
                        unknownArtist = new LOG { Value = MRG.I(20744), Id = lz++, IsUnknown = true, HasSongs = true, HasMusicVideos = track.RM.Equals(PMG.FB) };
                        ls.Add(unknownArtist);
                    }
                    else
                    {
                        // The music-video flag is only ever raised, never cleared. Once it is
                        // true, later FB tracks skip both the update command and the flag change.
                        if (!unknownArtist.HasMusicVideos)
                        {
                            switch (track.RM)
                            {
                                case PMG.FB:
                                    {
                                        using (SQLiteCommand command = new SQLiteCommand(MRG.I(30099), mo.I))
                                        {
                                            command.Parameters.AddWithValue(MRG.I(19571), unknownArtist.Id);
                                            command.ExecuteNonQuery();
                                        }
                                        unknownArtist.HasMusicVideos = true;
                                    }
                                    break;
                                default: { } break;
                            }
                        }
                    }
                    return unknownArtist.Id;
                }

                {
                    var artist =
                        ls.Find(
                            delegate(LOG item)
                            {
                                // The == operator on strings compares ordinally and
                                // case-sensitively, so names that differ only in case become
                                // separate entries.
                                return item.Value == name;
                            }
                        );

                    if (artist == null)
                    {
                        {
                            using (SQLiteCommand command = new SQLiteCommand(MRG.I(30210), mo.I))
                            {
                                command.Parameters.AddWithValue(MRG.I(19571), lz);
                                command.Parameters.AddWithValue(MRG.I(20773), 2);
                                command.Parameters.AddWithValue(MRG.I(20271), name);
                                switch (track.RM)
                                {
                                    case PMG.FB: { command.Parameters.AddWithValue(MRG.I(20940), true); } break;
                                    default: { command.Parameters.AddWithValue(MRG.I(20940), false); } break;
                                }
                                command.ExecuteNonQuery();
                            }
                        }

                        // HasMusicVideos is taken from the track that created the entry. In this
                        // branch, later tracks with the same name do not change it.
                        artist = new LOG { Value = name, Id = lz++, HasMusicVideos = track.RM.Equals(PMG.FB) };
                        ls.Add(artist);
                    }

                    return artist.Id;
                }
            }


            /// <summary>
            /// Follows the same pattern as the album-artist lookup but is keyed on the track's TM.
            /// artistId and track.TB are written only when a new album row is inserted.
            /// </summary>
            protected long GetOrCreateAlbumId(OLG track, long artistId)
            {
                if (string.IsNullOrEmpty(track.TM))
                {
                    var unknownAlbum =
                        lr.Find(
                            delegate(KOG item)
                            {
                                return item.IsUnknown;
                            }
                        );

                    if (unknownAlbum == null)
                    {
                        // The unknown album gets an extra parameter, 20852, bound to a fixed
                        // 4294967295L, which the named-album insert below does not set.
                        using (SQLiteCommand command = new SQLiteCommand(MRG.I(30432), mo.I))
                        {
                            command.Parameters.AddWithValue(MRG.I(19571), ly);
                            command.Parameters.AddWithValue(MRG.I(20773), 2);
                            command.Parameters.AddWithValue(MRG.I(20271), MRG.I(21114));
                            command.Parameters.AddWithValue(MRG.I(20875), MRG.I(21114));
                            command.Parameters.AddWithValue(MRG.I(21176), artistId);
                            command.Parameters.AddWithValue(MRG.I(21141), track.TB);
                            switch (track.RM)
                            {
                                case PMG.FB: { command.Parameters.AddWithValue(MRG.I(20940), true); } break;
                                default: { command.Parameters.AddWithValue(MRG.I(20940), false); } break;
                            }

                            command.Parameters.AddWithValue(MRG.I(20852), 4294967295L);
                            command.ExecuteNonQuery();
                        }

                        unknownAlbum = new KOG { Id = ly++, ArtistId = artistId, Value = MRG.I(21114), IsUnknown = true, HasSongs = true, HasMusicVideos = track.RM.Equals(PMG.FB) };
                        lr.Add(unknownAlbum);
                    }
                    else
                    {
                        // As with the unknown album artist, the music-video flag can go from false
                        // to true through a database update but is never reset.
                        if (!unknownAlbum.HasMusicVideos)
                        {
                            switch (track.RM)
                            {
                                case PMG.FB:
                                    {
                                        using (SQLiteCommand command = new SQLiteCommand(MRG.I(30934), mo.I))
                                        {
                                            command.Parameters.AddWithValue(MRG.I(19571), unknownAlbum.Id);
                                            command.ExecuteNonQuery();
                                        }
                                        unknownAlbum.HasMusicVideos = true;
                                    }
                                    break;
                                default: { } break;
                            }
                        }
                    }
                    return unknownAlbum.Id;
                }

                {
                    var album =
                        lr.Find(
                            delegate(KOG item)
                            {
                                // The lookup compares only the title, so an existing album with
                                // this title is returned whatever artistId is passed in.
                                return item.Value == track.TM;
                            }
                        );

                    if (album == null)
                    {
                        {
                            using (SQLiteCommand command = new SQLiteCommand(MRG.I(31043), mo.I))
                            {
                                command.Parameters.AddWithValue(MRG.I(19571), ly);
                                command.Parameters.AddWithValue(MRG.I(20773), 2);
                                command.Parameters.AddWithValue(MRG.I(20271), track.TM);
                                // TM is non-empty here, so GetSortName receives a non-null string.
                                command.Parameters.AddWithValue(MRG.I(20875), GetSortName(track.TM));
                                command.Parameters.AddWithValue(MRG.I(21176), artistId);
                                command.Parameters.AddWithValue(MRG.I(21141), track.TB);
                                switch (track.RM)
                                {
                                    case PMG.FB: { command.Parameters.AddWithValue(MRG.I(20940), true); } break;
                                    default: { command.Parameters.AddWithValue(MRG.I(20940), false); } break;
                                }

                                command.ExecuteNonQuery();
                            }
                        }

                        // Unlike the unknown album, a newly created named album is cached without
                        // HasSongs or HasMusicVideos set.
                        album = new KOG { Id = ly++, ArtistId = artistId, Value = track.TM };
                        lr.Add(album);
                    }

                    return album.Id;
                }
            }

            /// <summary>
            /// Uses the same get-or-create pattern over mc, counting ids with mb. Its inserts take
            /// only an id, a value and a sort value, and the track's RM plays no part.
            /// </summary>
            protected long GetOrCreateTrackArtistId(string name, OLG track)
            {
                if (string.IsNullOrEmpty(name))
                {
                    var unknownArtist =
                        mc.Find(
                            delegate(LOG item)
                            {
                                return item.IsUnknown;
                            }
                        );

                    if (unknownArtist == null)
                    {
                        {
                            using (SQLiteCommand command = new SQLiteCommand(MRG.I(31475), mo.I))
                            {
                                command.Parameters.AddWithValue(MRG.I(19571), mb);
                                command.Parameters.AddWithValue(MRG.I(20271), MRG.I(20744));
                                command.Parameters.AddWithValue(MRG.I(20875), MRG.I(20744));
                                command.ExecuteNonQuery();
                            }
                        }

                        // Id = mb++ gives the cached entry the same id that was just inserted and
                        // then advances mb for the next new artist.
                        unknownArtist = new LOG { Id = mb++, Value = MRG.I(20744), HasSongs = true, IsUnknown = true };
                        mc.Add(unknownArtist);
                    }
                    return unknownArtist.Id;
                }

                {
                    var artist =
                        mc.Find(
                            delegate(LOG item)
                            {
                                return item.Value == name;
                            }
                        );

                    if (artist == null)
                    {
                        {
                            using (SQLiteCommand command = new SQLiteCommand(MRG.I(31797), mo.I))
                            {
                                command.Parameters.AddWithValue(MRG.I(19571), mb);
                                command.Parameters.AddWithValue(MRG.I(20271), name);
                                // The sort value is derived from the name through GetSortName,
                                // while the unknown entry above uses the same literal for both
                                // value and sort.
                                command.Parameters.AddWithValue(MRG.I(20875), GetSortName(name));
                                command.ExecuteNonQuery();
                            }
                        }

                        artist = new LOG { Id = mb++, Value = name };
                        mc.Add(artist);
                    }

                    return artist.Id;
                }
            }

            /// <summary>
            /// Resolves genre ids against lu and counts new ids with lx. Its parameter names, 19541
            /// and 21763, differ from those used by the artist and album inserts.
            /// </summary>
            protected long GetOrCreateGenreId(string name)
            {
                if (string.IsNullOrEmpty(name))
                {
                    var unknownGenre =
                        lu.Find(
                            delegate(LOG item)
                            {
                                return item.IsUnknown;
                            }
                        );

                    if (unknownGenre == null)
                    {
                        using (SQLiteCommand command = new SQLiteCommand(MRG.I(32047), mo.I))
                        {
                            command.Parameters.AddWithValue(MRG.I(19541), lx);
                            command.Parameters.AddWithValue(MRG.I(21763), MRG.I(21678));
                            command.ExecuteNonQuery();
                        }
                        // The unknown genre is cached with HasMusic set, while new named genres
                        // get only Id and Value.
                        unknownGenre = new LOG { Id = lx++, Value = MRG.I(21678), IsUnknown = true, HasMusic = true };
                        lu.Add(unknownGenre);
                    }
                    return unknownGenre.Id;
                }

                {
                    var genre =
                        lu.Find(
                            delegate(LOG item)
                            {
                                return item.Value == name;
                            }
                        );

                    if (genre == null)
                    {
                        using (SQLiteCommand command = new SQLiteCommand(MRG.I(32261), mo.I))
                        {
                            command.Parameters.AddWithValue(MRG.I(19541), lx);
                            command.Parameters.AddWithValue(MRG.I(21763), name);
                            command.ExecuteNonQuery();
                        }
                        genre = new LOG
                        {
                            Id = lx++,
                            Value = name
                        };
                        lu.Add(genre);
                    }
                    return genre.Id;
                }
            }

            /// <summary>
            /// Removes one of two leading prefixes: the first takes off 4 characters and the second
            /// takes off 2. The first prefix is checked first. Example: a 10-character name that
            /// starts with the first prefix returns its last 6 characters. A null name throws,
            /// because StartsWith is called on it.
            /// </summary>
            protected string GetSortName(string name)
            {
                // String.StartsWith(string) compares using the current culture.
                if (name.StartsWith(MRG.I(32427))) { return name.Substring(4); }
                if (name.StartsWith(MRG.I(32436))) { return name.Substring(2); }
                return name;
            }

            /// <summary>
            /// Returns a command that has text but no connection or parameters. The caller must
            /// assign a connection and add the parameters before executing it, for example before
            /// passing it to BindTrackParameters.
            /// </summary>
            public SQLiteCommand CreatePrimaryCommand()
            {
                return new SQLiteCommand { CommandText = MRG.I(32441) };
            }

            public SQLiteCommand CreateSecondaryCommand()
            {
                return new SQLiteCommand { CommandText = MRG.I(35091) };
            }

            /// <summary>
            /// Rebuilds the caches from the database and sets each id counter to one past the id of
            /// the last row read. A counter is higher than every loaded id only if its query
            /// returns rows in ascending id order. If a table is empty, its counter keeps its
            /// previous value.
            /// </summary>
            protected void LoadLookupTables()
            {
                try
                {
                    // These four lists are replaced at the start, while lv is only added to here,
                    // so entries from an earlier call stay in it.
                    lt = new List<LOG>();
                    lu = new List<LOG>();
                    lr = new List<KOG>();
                    ls = new List<LOG>();

                    // This first query runs over mp.I, while all the later queries use mo.I.
                    using (SQLiteCommand command = new SQLiteCommand(MRG.I(36373), mp.I))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(0);
                            if (!reader.IsDBNull(1))
                            {
                                lt.Add(new LOG { Id = id, Value = reader.GetString(1) });
                                // lw advances only for rows with a non-null value, whereas lx, lz,
                                // ly and ma below advance for every row read.
                                lw = id + 1;
                            }
                        }
                    }

                    using (SQLiteCommand command = new SQLiteCommand(MRG.I(36466), mo.I))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(0);
                            if (!reader.IsDBNull(1))
                            {
                                // The flags are read with GetBoolean from columns 2 and 3, so the
                                // query must return them in that order after id and name.
                                lu.Add(new LOG
                                {
                                    Id = id,
                                    Value = reader.GetString(1),
                                    IsUnknown = reader.GetBoolean(2),
                                    HasMusic = reader.GetBoolean(3)
                                });
                            }
                            lx = id + 1;
                        }
                    }

                    using (SQLiteCommand command = new SQLiteCommand(MRG.I(36596), mo.I))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            long id = reader.GetInt64(0);
                            if (!reader.IsDBNull(1))
                            {
                                ls.Add(new LOG
                                {
                                    Id = id,
                                    Value = reader.GetString(1),
                                    IsUnknown = reader.GetBoolean(2),
                                    HasSongs = reader.GetBoolean(3),
                                    HasMusicVideos = reader.GetBoolean(4)
                                });
                            }
                            lz = id + 1;
                        }
                    }

                    using (SQLiteCommand command = new SQLiteCommand(MRG.I(36756), mo.I))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            long id = reader.GetInt64(0);
                            // For albums the name is column 2, since column 1 holds the artist id,
                            // and the null check is made on that column.
                            if (!reader.IsDBNull(2))
                            {
                                lr.Add(new KOG
                                {
                                    Id = id,
                                    ArtistId = reader.GetInt64(1),
                                    Value = reader.GetString(2),
                                    IsUnknown = reader.GetBoolean(3),
                                    HasSongs = reader.GetBoolean(4),
                                    HasMusicVideos = reader.GetBoolean(5)
                                });
                            }
                            ly = id + 1;
                        }
                    }

                    using (SQLiteCommand command = new SQLiteCommand(MRG.I(36958), mo.I))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(0);
                            if (!reader.IsDBNull(1))
                            {
                                string name = reader.GetString(1);
                                // When names repeat, the first id read is kept and later rows with
                                // that name are skipped, but ma still advances past them.
                                if (!lv.ContainsKey(name))
                                {
                                    lv.Add(reader.GetString(1), id);
                                }
                            }
                            ma = id + 1;
                        }
                    }

                    // mc is created only here, after the other queries, so if an earlier query
                    // throws, mc keeps whatever it held before.
                    mc = new List<LOG>();
                    using (SQLiteCommand command = new SQLiteCommand(MRG.I(37059), mo.I))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            long id = reader.GetInt64(0);
                            if (!reader.IsDBNull(1))
                            {
                                mc.Add(new LOG
                                {
                                    Id = id,
                                    Value = reader.GetString(1),
                                    IsUnknown = reader.GetBoolean(2),
                                    HasSongs = reader.GetBoolean(3),
                                    HasMusicVideos = reader.GetBoolean(4)
                                });
                                // As with lw, mb advances only for rows whose name is not null.
                                mb = id + 1;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is handed to VPK.I with UPK.F and then swallowed. The lists and
                    // counters keep whatever was loaded before the exception.
                    VPK.I(ASG.I(MRG.I(37231), ex), UPK.F);
                }
            }

            /// <summary>
            /// Rewrites orderColumn for every row of table in the order given by sortColumn and
            /// sortSuffix. The identifiers are joined into the SQL text by AUG.I, so they cannot be
            /// bound as parameters. Example: three ids read in order are given 100, 200 and 300.
            /// </summary>
            private void RenumberSortOrder(string table, string idColumn, string sortSuffix, string orderColumn, string sortColumn)
            {
                List<long> ids = new List<long>();
                // All ids are read into memory and the reader is closed before any update runs, so
                // the updates never execute while the select's reader is still open.
                using (SQLiteCommand selectCommand = new SQLiteCommand(AUG.I(MRG.I(37282), idColumn, MRG.I(37297), table, MRG.I(681), sortColumn, MRG.I(37310), sortSuffix), mo.I))
                    using (SQLiteDataReader reader = selectCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ids.Add(reader.GetInt64(0));
                        }
                    }

                {
                    long order = 100;
                    // A single update command is prepared once and its two parameters are reset
                    // for each id rather than building a new command per row.
                    using (SQLiteCommand updateCommand = new SQLiteCommand(AUG.I(MRG.I(37331), table, MRG.I(37346), orderColumn, MRG.I(37357), idColumn, MRG.I(37390)), mo.I))
                    {
                        updateCommand.Parameters.Add(new SQLiteParameter(MRG.I(19571)));
                        updateCommand.Parameters.Add(new SQLiteParameter(MRG.I(19513)));

                        foreach (long id in ids)
                        {
                            updateCommand.Parameters[MRG.I(19571)].Value = id;
                            updateCommand.Parameters[MRG.I(19513)].Value = order;
                            // Consecutive rows end up 100 apart, leaving 99 unused values between
                            // neighbours.
                            order += 100;

                            updateCommand.ExecuteNonQuery();
                        }
                    }
                }
            }

            /// <summary>
            /// Each of these properties returns the field's own list rather than a copy, so callers
            /// that change the result change the stored list.
            /// </summary>
            public List<TOG> AddedItems
            {
                get
                {
                    return ne;
                }
            }

            public List<UOG> UpdatedItems
            {
                get
                {
                    return nf;
                }
            }

            public List<long> RemovedIds
            {
                get
                {
                    return ng;
                }
            }

            public List<VOG> LinkedItems
            {
                get
                {
                    return nh;
                }
            }

            /// <summary>
            /// Reports nk directly; nothing in this file sets it.
            /// </summary>
            public bool HasPendingChanges
            {
                get
                {
                    return nk;
                }
            }


            /// <summary>
            /// The return compiles because OLG converts to NNG. Nothing is allocated for the
            /// conversion unless OLG's conversion to NNG is user-defined.
            /// </summary>
            private static NNG TrackAsNode(OLG track)
            {
                return track;
            }

            private static NNG ItemAsNode(POG item)
            {
                return item;
            }

            /// <summary>
            /// Unlike TrackAsNode, this allocates a new ONG around the track's SortName on every
            /// call.
            /// </summary>
            private static NNG SortNameAsNode(OLG track)
            {
                return new ONG(track.SortName);
            }

            private static NNG TrackAsSortNode(OLG track)
            {
                return track;
            }

            private class NameIdPair
            {
                public string Name;
                public long Id;
                /// <summary>
                /// Starts from an empty name and id 0, so a new instance never holds a null Name.
                /// </summary>
                public NameIdPair()
                {
                    Name = string.Empty;
                    Id = 0;
                }
            }

            /// <summary>
            /// Track must be assigned before Matches is called, because Matches reads Track.TB.
            /// </summary>
            private sealed class TrackIdMatcher
            {
                internal SMG Track;
                public TrackIdMatcher()
                {
                }

                internal bool Matches(NNG node)
                {
                    // Equality is checked on TB alone, after passing the node through FVG.I.
                    return (FVG.I(node).TB == this.Track.TB);
                }
            }
        }
    }
}
