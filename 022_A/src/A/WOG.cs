/*
 * Reads and changes a set of SQLite files through three ZKK handles: libraryDb, locationsDb and
 * dynamicDb. The constructor opens them, first copying seed files from a folder under deviceRoot
 * when the file at databaseFiles[3] is missing; Close releases them. Track reads build SQL from
 * MOG templates and turn each row into an OLG, filling it from one row of the other two databases.
 * Adds, removals, deletions and title and playlist changes run some SQL at once and also queue the
 * track or a TOG, UOG or VOG task in this object's lists. Most failures are logged through VPK and
 * reported as false, zero or an empty list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;

namespace A
{
    internal partial class WOG : VMG, HMG, IDisposable
    {
        private partial class JOG
        {
            protected List<KOG> groups;
            protected List<LOG> entries;
            protected List<LOG> addedEntries;
            protected List<LOG> removedEntries;
            protected Dictionary<string, int> nameIndex = new Dictionary<string, int>();
            protected int nextIndex = 1;
            protected int nextOrder = 1;
            protected long nextId = 1L;
            protected long nextPersistentId = 1L;
            protected int nextSequence = 1;
            private long lastId;
            protected List<LOG> changedEntries;
            protected SQLiteCommand insertCommand;
            protected SQLiteCommand updateCommand;
            protected SQLiteCommand deleteCommand;
            /// <summary>
            /// RemoveTrack appends each track it handles here and AddTrack appends to addedTracks;
            /// nothing in this class removes items from either list.
            /// </summary>
            private List<OLG> removedTracks = new List<OLG>();
            private List<OLG> addedTracks = new List<OLG>();
            private List<OLG> updatedTracks = new List<OLG>();
            /// <summary>
            /// Highest artwork id seen so far by AddTrack. It is only ever raised, so ids handed
            /// out in one session keep growing even if stored rows are later deleted.
            /// </summary>
            public int maxArtworkId;
            public long storedSize;
            private string databaseFolder;
            private string[] databaseFiles;
            private string deviceRoot;
            private ZKK libraryDb;
            private ZKK locationsDb;
            private ZKK dynamicDb;
            private NMG fileSystem;
            private int formatVersion;
            private string baseQuery = MRG.I(18550);

            /// <summary>
            /// Column names read for each row in LoadTracks; every track row must supply each of
            /// these columns.
            /// </summary>
            private string[] trackColumns = new string[]
            {
                MRG.I(14650), MRG.I(20262), MRG.I(24707), MRG.I(24822), MRG.I(21427),
                MRG.I(24645), MRG.I(24778), MRG.I(24801), MRG.I(22932), MRG.I(24624),
                MRG.I(24605), MRG.I(24690), MRG.I(24256), MRG.I(24220), MRG.I(24193),
                MRG.I(24235), MRG.I(22978), MRG.I(22909), MRG.I(24662), MRG.I(24522),
                MRG.I(24486), MRG.I(24497), MRG.I(24565), MRG.I(19548), MRG.I(21402),
                MRG.I(24331), MRG.I(24308), MRG.I(24271), MRG.I(24360), MRG.I(24550),
                MRG.I(24673), MRG.I(24451), MRG.I(24582), MRG.I(21385), MRG.I(24395),
                MRG.I(24732), MRG.I(24535), MRG.I(24757), MRG.I(21752), MRG.I(24422),
                MRG.I(19477), MRG.I(24831), MRG.I(24854), MRG.I(24956), MRG.I(24987),
                MRG.I(24875), MRG.I(24910), MRG.I(24937), MRG.I(25039), MRG.I(37401),
                MRG.I(37444), MRG.I(25016), MRG.I(22949)
            };

            /// <summary>
            /// Columns read from locationsDb and statsColumns below from dynamicDb, one row of each
            /// per track in LoadTracks.
            /// </summary>
            private string[] locationColumns = new string[]
            {
                MRG.I(25206), MRG.I(25240), MRG.I(25223), MRG.I(25189), MRG.I(25255)
            };

            private string[] statsColumns = new string[]
            {
                MRG.I(25268), MRG.I(25287), MRG.I(21532), MRG.I(25308), MRG.I(25329),
                MRG.I(25354), MRG.I(25385)
            };

            private string[] extendedColumns = new string[]
            {
                MRG.I(21747), MRG.I(20262), MRG.I(24662), MRG.I(24582), MRG.I(25518),
                MRG.I(24707), MRG.I(25541), MRG.I(25659), MRG.I(25604), MRG.I(25640),
                MRG.I(25587), MRG.I(37485), MRG.I(37502), MRG.I(25621), MRG.I(25554)
            };

            private string[] playlistColumns = new string[]
            {
                MRG.I(14650), MRG.I(20111), MRG.I(21001), MRG.I(21022), MRG.I(21041),
                MRG.I(21062), MRG.I(21081)
            };

            /// <summary>
            /// Holds the same sixteen names as containerBaseColumns, in the same order, plus two
            /// more at the end.
            /// </summary>
            private string[] containerColumns = new string[]
            {
                MRG.I(14650), MRG.I(20262), MRG.I(21427), MRG.I(21385), MRG.I(21532),
                MRG.I(20111), MRG.I(21001), MRG.I(21022), MRG.I(21446), MRG.I(21484),
                MRG.I(21041), MRG.I(21062), MRG.I(21081), MRG.I(21511), MRG.I(21402),
                MRG.I(20513), MRG.I(21463), MRG.I(18661)
            };

            private string[] containerBaseColumns = new string[]
            {
                MRG.I(14650), MRG.I(20262), MRG.I(21427), MRG.I(21385), MRG.I(21532),
                MRG.I(20111), MRG.I(21001), MRG.I(21022), MRG.I(21446), MRG.I(21484),
                MRG.I(21041), MRG.I(21062), MRG.I(21081), MRG.I(21511), MRG.I(21402),
                MRG.I(20513)
            };

            private string[] containerItemColumns = new string[]
            {
                MRG.I(14650), MRG.I(20111), MRG.I(21001), MRG.I(21022), MRG.I(21062),
                MRG.I(21648), MRG.I(21659), MRG.I(21041), MRG.I(21625)
            };

            private string[] albumColumns = new string[]
            {
                MRG.I(21747), MRG.I(21752), MRG.I(21705), MRG.I(21041), MRG.I(21728),
                MRG.I(20513), MRG.I(20536)
            };

            private string[] folderColumns = new string[]
            {
                MRG.I(14650), MRG.I(20111), MRG.I(21001), MRG.I(21041), MRG.I(21728),
                MRG.I(21022)
            };

            /// <summary>
            /// Filled by UpdateTitle and CreatePlaylist with one TOG per successful call, wrapping
            /// the JKG task passed in.
            /// </summary>
            private List<TOG> pendingTasks = new List<TOG>();
            private List<UOG> updateTasks = new List<UOG>();
            /// <summary>
            /// Ids of playlists that CreatePlaylist wrote out as separate files rather than through
            /// SQL.
            /// </summary>
            private List<long> createdPlaylistIds = new List<long>();
            /// <summary>
            /// DeleteTrack and DeleteTracks each add one VOG here, holding every track removed in
            /// that call.
            /// </summary>
            private List<VOG> deleteTasks = new List<VOG>();

            private string[] propertyColumns = new string[]
            {
                MRG.I(21484), MRG.I(25067), MRG.I(25090), MRG.I(25046), MRG.I(25123),
                MRG.I(25134)
            };

            private string[] keyColumns = new string[]
            {
                MRG.I(25147), MRG.I(25160)
            };

            /// <summary>
            /// Starts true, is set false by Close and true again once Open has created all three
            /// handles.
            /// </summary>
            private bool isOpen = true;

            /// <summary>
            /// Returns the live list, not a copy, so items a caller adds or removes change this
            /// object's queue.
            /// </summary>
            public List<TOG> PendingTasks
            {
                get { return pendingTasks; }
            }

            /// <summary>
            /// The three path fields are assigned before Open because Open reads all of them;
            /// fileSystem and formatVersion are set only after Open returns, and Open's result is
            /// not checked here.
            /// </summary>
            public JOG(string databaseFolder, string[] databaseFiles, string deviceRoot, NMG fileSystem, int formatVersion)
            {
                this.databaseFolder = databaseFolder;
                this.databaseFiles = databaseFiles;
                this.deviceRoot = deviceRoot;
                Open();
                this.fileSystem = fileSystem;
                this.formatVersion = formatVersion;
            }

            /// <summary>
            /// Builds the query through BB from the filter and three MOG templates. An empty query
            /// leaves count at 0, and a failed query also yields 0 through ExecuteScalar. The
            /// method returns true whenever it returns at all.
            /// </summary>
            public bool GetTrackCount(out int count, PMG filter)
            {
                string query = BB(filter, MOG.I, MOG.Z, MOG.AB);
                count = 0;
                if (!string.IsNullOrEmpty(query))
                {
                    count = ExecuteScalar(libraryDb, query, MRG.I(18661));
                }
                return true;
            }

            /// <summary>
            /// Turns any exception from XOG.I into a log entry plus the value 0, so callers cannot
            /// tell a failed query from a real zero.
            /// </summary>
            private int ExecuteScalar(ZKK database, string query, string column)
            {
                try
                {
                    return XOG.I(database, query, column, true);
                }
                catch (Exception ex)
                {
                    VPK.I(string.Concat(MRG.I(18680), query), ex);
                    return 0;
                }
            }

            /// <summary>
            /// Adds up a per-track value from locationsDb for every id the filter selects,
            /// reporting progress from 10 to 30 after the id query and spreading the remaining 70
            /// over the ids. Returns false if the progress object asks to stop or an exception
            /// occurs; size then keeps whatever was summed so far.
            /// </summary>
            public bool GetTotalSize(out long size, PMG filter, JKG progress)
            {
                size = 0L;
                try
                {
                    string query = BB(filter, MOG.BB, MOG.CB, MOG.DB);
                    if (!string.IsNullOrEmpty(query))
                    {
                        List<object> ids = QueryColumn(libraryDb, query, MRG.I(14650));
                        if (!QLG.I(progress, 10, 30))
                        {
                            return false;
                        }
                        // Integer division: with 7 ids step is 10 and progress ends at exactly
                        // 100, but with 3 ids step is 23 and progress ends at 30 + 69 = 99. With
                        // more than 70 ids step is 0 and progress stays at 30.
                        int step = ids.Count > 0 ? 70 / ids.Count : 0;
                        for (int i = 0; i < ids.Count; i++)
                        {
                            if (!LKG.I(progress, 30 + step * (i + 1)))
                            {
                                return false;
                            }
                            // The cast unboxes, so each id must come back from the query boxed as
                            // a long; a boxed int would throw InvalidCastException, which the
                            // catch below turns into false.
                            string sizeQuery = string.Format(MOG.FB, (long)ids[i]);
                            size += XOG.yv(locationsDb, sizeQuery, MRG.I(18747), true);
                        }
                    }
                    if (progress != null)
                    {
                        progress.OC();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    VPK.I(ex.Message, UPK.Error);
                    return false;
                }
            }

            /// <summary>
            /// On failure, logs the query and returns an empty list, so GetTotalSize then sees no
            /// ids and reports size 0.
            /// </summary>
            private List<object> QueryColumn(ZKK database, string query, string column)
            {
                try
                {
                    return XOG.I(database, query, column);
                }
                catch (Exception ex)
                {
                    VPK.I(string.Concat(MRG.I(18766), query), ex);
                    return new List<object>();
                }
            }

            /// <summary>
            /// Gathers ids from the video and/or audio lists according to the flags in kind, maps
            /// them through ResolveIds against locationsDb, then loads each track with its own
            /// GetTrack call. This costs several queries per id. On an exception the error is
            /// logged and the tracks collected so far are returned.
            /// </summary>
            public List<OLG> GetTracks(QMG kind)
            {
                List<OLG> tracks = new List<OLG>();
                try
                {
                    List<long> ids = new List<long>();
                    if ((kind & QMG.Video) == QMG.Video)
                    {
                        ids.AddRange(GetVideoIds());
                    }
                    if ((kind & QMG.Audio) == QMG.Audio)
                    {
                        ids.AddRange(GetAudioIds());
                    }
                    // ids is not de-duplicated, so an id found in both the video and audio lists
                    // is resolved and loaded twice.
                    foreach (long id in ResolveIds(ids.ToArray()))
                    {
                        OLG track = GetTrack(id);
                        // A track is kept when its kind contains any flag asked for, so asking
                        // for Audio and Video together keeps tracks flagged as either.
                        if (track != null && (track.PB & kind) != 0)
                        {
                            tracks.Add(track);
                        }
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(string.Format(MRG.I(18825), kind, ex), UPK.Error);
                }
                return tracks;
            }

            /// <summary>
            /// A filter that BB turns into an empty query gives an empty list, because LoadTracks
            /// returns at once.
            /// </summary>
            public List<OLG> GetTracks(PMG filter)
            {
                string query = BB(filter, MOG.GB, MOG.NB, MOG.OB);
                return LoadTracks(query);
            }

            /// <summary>
            /// Returns the first matching track or null. A row that fails to load inside LoadTracks
            /// is skipped, so a stored but broken track also gives null.
            /// </summary>
            public OLG GetTrack(long id)
            {
                string query = string.Format(MOG.PB, id);
                List<OLG> tracks = LoadTracks(query);
                if (tracks.Count != 0)
                {
                    return tracks[0];
                }
                return null;
            }

            /// <summary>
            /// Builds one query by adding each id to a base string, using one format for the first
            /// id and another for every later one. It runs the query on locationsDb and returns the
            /// non-null values of one result column in row order. A null or empty input returns an
            /// empty array without running any query.
            /// </summary>
            private long[] ResolveIds(long[] ids)
            {
                List<long> result = new List<long>();
                if (ids != null && ids.Length > 0)
                {
                    string query = MRG.I(18876);
                    for (int i = 0; i < ids.Length; i++)
                    {
                        if (i == 0)
                        {
                            query = string.Format(MRG.I(18949), query, ids[i]);
                        }
                        else
                        {
                            query = string.Format(MRG.I(18988), query, ids[i]);
                        }
                    }
                    using (DataTable table = locationsDb.I(query))
                    {
                        if (table != null && table.Rows.Count > 0)
                        {
                            foreach (DataRow row in table.Rows)
                            {
                                // Rows whose value is DBNull are dropped, so the result can be
                                // shorter than the input.
                                if (!(row[MRG.I(19033)] is DBNull))
                                {
                                    result.Add(Convert.ToInt64(row[MRG.I(19033)]));
                                }
                            }
                        }
                    }
                }
                return result.ToArray();
            }

            private List<long> GetVideoIds()
            {
                return libraryDb.Z<long>(MOG.KG, MUG.I);
            }

            private List<long> GetAudioIds()
            {
                return libraryDb.Z<long>(MOG.LG, MUG.I);
            }

            /// <summary>
            /// Loads track rows from libraryDb, then for each track looks up at most one row in
            /// locationsDb and one in dynamicDb by track.TB and hands all three to WB. Errors are
            /// handled at two levels: a failing row is logged and skipped, while a failure of the
            /// main query is logged and returns whatever has been built.
            /// </summary>
            private List<OLG> LoadTracks(string query)
            {
                List<OLG> tracks = new List<OLG>();
                if (string.IsNullOrEmpty(query))
                {
                    return tracks;
                }
                // Only used in the outer error message; it stays 1 if the main query fails before
                // any row is read.
                long currentId = 1L;
                try
                {
                    List<Dictionary<string, object>> rows = XOG.I(libraryDb, query, trackColumns);
                    foreach (Dictionary<string, object> row in rows)
                    {
                        try
                        {
                            currentId = Convert.ToInt64(row[MRG.I(14650)]);
                            OLG track = yi(row);
                            string locationQuery = string.Format(MOG.QB, track.TB);
                            List<Dictionary<string, object>> locationRows = XOG.I(locationsDb, locationQuery, locationColumns);
                            // More than one location or stats row for a track throws, and the
                            // inner catch then drops just that track. Zero rows is allowed and
                            // passes null to WB.
                            if (locationRows.Count > 1)
                            {
                                throw new ArgumentException(string.Concat(MRG.I(19050), track.BE, track.TB.ToString()));
                            }
                            string statsQuery = string.Format(MOG.SB, track.TB);
                            List<Dictionary<string, object>> statsRows = XOG.I(dynamicDb, statsQuery, statsColumns);
                            if (statsRows.Count > 1)
                            {
                                throw new ArgumentException(string.Concat(MRG.I(19087), track.BE, track.TB.ToString()));
                            }
                            WB(track, locationRows.Count != 1 ? null : locationRows[0], statsRows.Count != 1 ? null : statsRows[0]);
                            tracks.Add(track);
                        }
                        catch (Exception ex)
                        {
                            VPK.I(string.Concat(MRG.I(19126), ex), UPK.Error);
                        }
                    }
                    return tracks;
                }
                catch (Exception ex)
                {
                    // The row loop catches its own errors, so this mainly handles failure of the
                    // main XOG.I query, when tracks is still empty.
                    VPK.I(string.Concat(MRG.I(19185), currentId.ToString()), ex);
                    return tracks;
                }
            }

            /// <summary>
            /// isOpen is cleared first. Each handle gets I() called on it and is then set to null,
            /// so a second Close skips them all, and later queries on these fields would meet null.
            /// </summary>
            public void Close()
            {
                isOpen = false;
                if (dynamicDb != null)
                {
                    dynamicDb.I();
                    dynamicDb = null;
                }
                if (libraryDb != null)
                {
                    libraryDb.I();
                    libraryDb = null;
                }
                if (locationsDb != null)
                {
                    locationsDb.I();
                    locationsDb = null;
                }
            }

            /// <summary>
            /// Returns false if the seed copy failed, the library file is still missing, a handle
            /// could not be built, or libraryDb.I is null. The location and dynamic files are
            /// opened without their own existence check.
            /// </summary>
            public bool Open()
            {
                bool result = true;
                string libraryPath = Path.Combine(databaseFolder, databaseFiles[3]);
                if (!File.Exists(libraryPath))
                {
                    // A failed copy sets result to false, and no later step sets it back to true.
                    // If the copy failed partway but the library file arrived, the handles are
                    // still opened while Open reports false.
                    result = CopyDefaultDatabases();
                }
                // Checked again because CopyDefaultDatabases may or may not have produced the
                // file.
                if (File.Exists(libraryPath))
                {
                    try
                    {
                        libraryDb = new ZKK(libraryPath);
                        locationsDb = new ZKK(Path.Combine(databaseFolder, databaseFiles[4]));
                        dynamicDb = new ZKK(Path.Combine(databaseFolder, databaseFiles[0]));
                        isOpen = true;
                    }
                    catch (Exception ex)
                    {
                        VPK.I(string.Format(MRG.I(19220), libraryPath), ex);
                        result = false;
                    }
                    if (libraryDb == null || libraryDb.I == null)
                    {
                        result = false;
                    }
                }
                else
                {
                    VPK.I(string.Format(MRG.I(19253), libraryPath), UPK.Error);
                    result = false;
                }
                return result;
            }

            /// <summary>
            /// Creates databaseFolder if needed and copies each name in databaseFiles that exists
            /// in the source folder under deviceRoot. A missing source folder is not an error and
            /// returns true with nothing copied.
            /// </summary>
            private bool CopyDefaultDatabases()
            {
                bool result = true;
                try
                {
                    if (!Directory.Exists(databaseFolder))
                    {
                        Directory.CreateDirectory(databaseFolder);
                    }
                    string sourceFolder = Path.Combine(deviceRoot, MRG.I(18469));
                    if (Directory.Exists(sourceFolder))
                    {
                        foreach (string file in databaseFiles)
                        {
                            if (File.Exists(Path.Combine(sourceFolder, file)))
                            {
                                // File.Copy without the overwrite flag throws if the target
                                // already exists, which ends the loop and makes the method return
                                // false, even though earlier files were already copied.
                                File.Copy(Path.Combine(sourceFolder, file), Path.Combine(databaseFolder, file));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    VPK.I(MRG.I(19286), ex);
                }
                return result;
            }

            /// <summary>
            /// Only when artwork is given, it scans every stored artwork id to raise maxArtworkId
            /// and assigns the next id to track.QHB. It then calls TB(track) and queues the track
            /// in addedTracks. Any exception returns false and leaves the track unqueued, although
            /// maxArtworkId may already have been raised.
            /// </summary>
            public bool AddTrack(OLG track, Bitmap artwork)
            {
                try
                {
                    if (artwork != null)
                    {
                        List<object> artworkIds = XOG.I(libraryDb, MOG.JH, MRG.I(19339));
                        // Example: stored ids 5 and 12 with maxArtworkId 0 leave it at 12, so the
                        // track gets 13.
                        for (int i = 0; i < artworkIds.Count; i++)
                        {
                            int artworkId = Convert.ToInt32(artworkIds[i]);
                            if (maxArtworkId < artworkId)
                            {
                                maxArtworkId = artworkId;
                            }
                        }
                        // With no artwork ids found, numbering starts at 100; otherwise the new id
                        // is one above the highest stored id; in both cases maxArtworkId keeps
                        // that value for the next add.
                        if (maxArtworkId == 0)
                        {
                            track.QHB = maxArtworkId = 100;
                        }
                        else
                        {
                            track.QHB = maxArtworkId = maxArtworkId + 1;
                        }
                    }
                    TB(track);
                    addedTracks.Add(track);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Loads the track first, so an id with no loadable row finishes the task at once
            /// through OC() and returns false. Otherwise the removal work runs immediately and the
            /// track is queued in a new VOG for the rest of the deletion.
            /// </summary>
            public bool DeleteTrack(long id, JLG playlists, ELG artwork, string[] artworkFiles, string artworkFolder, JKG task)
            {
                OLG track = GetTrack(id);
                if (track != null)
                {
                    RemoveTrack(track, playlists, artwork, artworkFiles, artworkFolder);
                    VOG deletion = new VOG(task);
                    deletion.I.Add(track);
                    deleteTasks.Add(deletion);
                    return true;
                }
                if (task != null)
                {
                    task.OC();
                }
                return false;
            }

            /// <summary>
            /// Detaching from playlists and removing artwork happen only when the matching argument
            /// is non-null; the track is added to removedTracks in every case.
            /// </summary>
            public void RemoveTrack(OLG track, JLG playlists, ELG artwork, string[] artworkFiles, string artworkFolder)
            {
                if (playlists != null)
                {
                    ULG.I(playlists, track.TB, track.RM);
                    int count;
                    // The per-playlist loop runs only when OB returns 0, and each playlist id is
                    // used only when PB returns 0 for it. ULG.BB below is called whatever those
                    // calls return.
                    if (playlists.OB(out count) == 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            long playlistId;
                            if (playlists.PB(i, out playlistId) == 0)
                            {
                                ULG.Z(playlists, playlistId, track.TB);
                            }
                        }
                    }
                    ULG.BB(playlists, track.TB);
                }
                // A QHB of 0 means the track has no artwork id; the count then decides whether
                // JNG.I runs.
                if (artwork != null && track.QHB != 0)
                {
                    int references = CountArtworkReferences(track.QHB);
                    // The artwork is handed to JNG.I only when exactly one reference is counted; 0
                    // or 2 or more leaves it in place. The count is taken before the track is
                    // queued for deletion.
                    if (references == 1)
                    {
                        JNG.I(artworkFiles, artwork, 0L, track.QHB, artworkFolder);
                    }
                }
                removedTracks.Add(track);
            }

            /// <summary>
            /// Formats the artwork id into MOG.UC and reads the count with an empty column name.
            /// </summary>
            private int CountArtworkReferences(int artworkId)
            {
                string query = string.Format(MOG.UC, artworkId);
                int count = XOG.I(libraryDb, query, string.Empty, true);
                return count;
            }

            /// <summary>
            /// Always returns true and always queues one VOG, even when the filter matches no
            /// tracks and the VOG is empty.
            /// </summary>
            public bool DeleteTracks(PMG filter, JLG playlists, ELG artwork, string[] artworkFiles, string artworkFolder, JKG task)
            {
                List<OLG> tracks = GetTracks(filter);
                foreach (OLG track in tracks)
                {
                    RemoveTrack(track, playlists, artwork, artworkFiles, artworkFolder);
                }
                VOG deletion = new VOG(task);
                deletion.I.AddRange(tracks);
                deleteTasks.Add(deletion);
                return true;
            }

            /// <summary>
            /// Renames item.TB to item.BE and recomputes its TitleOrder, shifting other tracks'
            /// orders so the sequence stays consistent. A new name not yet in use gets a slot from
            /// sorting, and an existing name reuses that name's order. If the name is unchanged,
            /// the task is finished through OC() and the method returns false.
            /// </summary>
            public bool UpdateTitle(SMG item, JKG task)
            {
                OLG track = GetTrack(item.TB);
                if (track.BE != item.BE)
                {
                    SQLiteParameter[] oldNameParameters = new SQLiteParameter[]
                    {
                        new SQLiteParameter(MRG.I(19354), track.BE)
                    };
                    SQLiteParameter[] newNameParameters = new SQLiteParameter[]
                    {
                        new SQLiteParameter(MRG.I(19354), item.BE)
                    };
                    // Both counts use the same MOG.BK template. oldNameCount == 1 means this track
                    // is the only one with its current name, so its order slot is freed by the
                    // rename.
                    int oldNameCount = XOG.I(libraryDb, MOG.BK, oldNameParameters, MRG.I(19367), true);
                    int newNameCount = XOG.I(libraryDb, MOG.BK, newNameParameters, MRG.I(19367), true);
                    // A new name held by no track needs a fresh order slot, found by sorting the
                    // current titles together with the renamed entry.
                    if (newNameCount == 0)
                    {
                        string query = string.Format(MRG.I(19378), item.TB);
                        List<Dictionary<string, object>> rows = XOG.I(libraryDb, query, new string[] { MRG.I(14650), MRG.I(19477) });
                        List<OLG> titles = new List<OLG>();
                        foreach (Dictionary<string, object> row in rows)
                        {
                            OLG entry = new OLG();
                            entry.SortName = !(row[MRG.I(19477)] is DBNull) ? row[MRG.I(19477)].ToString() : string.Empty;
                            entry.TB = Convert.ToInt64(row[MRG.I(14650)]);
                            titles.Add(entry);
                        }
                        OLG renamed = new OLG();
                        renamed.SortName = item.BE;
                        renamed.TB = item.TB;
                        titles.Add(renamed);
                        int order = 0;
                        List<NNG> sorted = titles.ConvertAll<NNG>(xy);
                        sorted.Sort(new QNG());
                        ZNG matcher = new ZNG();
                        matcher.vb = item;
                        // The position of the renamed entry in the sorted list gives its order:
                        // index 2 becomes (2 + 1) * 100 = 300. Not finding it throws
                        // ArgumentException, which is not caught here and leaves the database
                        // unchanged.
                        int index = sorted.FindIndex(matcher.I);
                        if (index != -1)
                        {
                            order = (index + 1) * 100;
                        }
                        else
                        {
                            throw new ArgumentException(MRG.I(19498));
                        }
                        if (order != track.TitleOrder)
                        {
                            string shiftQuery = string.Empty;
                            // If the old name was unique and the order moved up, for example from
                            // 200 to 500, MOG.FK gets (200, 500); if it moved down, MOG.EK gets
                            // (new, old). If the old name is shared, MOG.IH gets only the new
                            // order. When the order is unchanged, no statement runs.
                            if (oldNameCount == 1)
                            {
                                if (order > track.TitleOrder)
                                {
                                    shiftQuery = string.Format(MOG.FK, track.TitleOrder, order);
                                }
                                else if (order < track.TitleOrder)
                                {
                                    shiftQuery = string.Format(MOG.EK, order, track.TitleOrder);
                                }
                            }
                            else
                            {
                                shiftQuery = string.Format(MOG.IH, order);
                            }
                            XOG.I(libraryDb, shiftQuery, true);
                        }
                        SQLiteParameter[] updateParameters = new SQLiteParameter[]
                        {
                            new SQLiteParameter(MRG.I(19354), item.BE),
                            new SQLiteParameter(MRG.I(19513), order),
                            new SQLiteParameter(MRG.I(19526), item.BE),
                            new SQLiteParameter(MRG.I(19541), item.TB)
                        };
                        XOG.I(libraryDb, MOG.DK, updateParameters, true);
                    }
                    else
                    {
                        // The new name already exists, so its stored order from MOG.CK is reused
                        // and no sort is needed.
                        SQLiteParameter[] nameParameters = new SQLiteParameter[]
                        {
                            new SQLiteParameter(MRG.I(19354), item.BE)
                        };
                        int order = XOG.I(libraryDb, MOG.CK, nameParameters, MRG.I(19548), false);
                        SQLiteParameter[] updateParameters = new SQLiteParameter[]
                        {
                            new SQLiteParameter(MRG.I(19354), item.BE),
                            new SQLiteParameter(MRG.I(19513), order),
                            new SQLiteParameter(MRG.I(19526), item.BE),
                            new SQLiteParameter(MRG.I(19541), item.TB)
                        };
                        XOG.I(libraryDb, MOG.DK, updateParameters, true);
                        // If the old name was unique, its slot is now empty, so MOG.OJ runs with
                        // the old TitleOrder.
                        if (oldNameCount == 1)
                        {
                            string shiftQuery = string.Format(MOG.OJ, track.TitleOrder);
                            XOG.I(libraryDb, shiftQuery, true);
                        }
                    }
                    // The task is queued only after all SQL has run; an exception above skips this
                    // and propagates to the caller.
                    pendingTasks.Add(new TOG(task));
                    return true;
                }
                task.OC();
                return false;
            }

            /// <summary>
            /// Builds an LNG in memory and stores it in one of two ways chosen by formatVersion.
            /// Version 1 writes it with SQL to libraryDb and dynamicDb. Any other version writes a
            /// separate XML file through fileSystem. Both paths queue a TOG for the task and return
            /// the same LNG object.
            /// </summary>
            public LNG CreatePlaylist(long id, string name, JKG task)
            {
                LNG playlist = new LNG(id, name, string.Empty, DateTime.Now, false, false, 0, false, false);
                playlist.JB = false;
                playlist.MediaKind = -1;
                playlist.CB = DateTime.Now;
                playlist.JB = 0L;
                // The parameters are bound from the LNG's own fields rather than the arguments,
                // except for the name.
                if (formatVersion == 1)
                {
                    SQLiteParameter[] parameters = new SQLiteParameter[]
                    {
                        new SQLiteParameter(MRG.I(19571), playlist.I),
                        new SQLiteParameter(MRG.I(19580), (long)YNK.HB(playlist.BB)),
                        new SQLiteParameter(MRG.I(19603), (long)YNK.HB(playlist.CB)),
                        new SQLiteParameter(MRG.I(19354), name),
                        new SQLiteParameter(MRG.I(19630), playlist.FB),
                        new SQLiteParameter(MRG.I(19649), playlist.JB),
                        new SQLiteParameter(MRG.I(19668), playlist.JB)
                    };
                    XOG.I(libraryDb, MOG.GK, parameters, false);
                    string statsQuery = string.Format(MOG.HK, playlist.I);
                    XOG.I(dynamicDb, statsQuery, false);
                    pendingTasks.Add(new TOG(task));
                    return playlist;
                }
                StringBuilder builder = new StringBuilder();
                builder.Append(MRG.I(19687));
                builder.Append(MRG.I(19766));
                builder.Append(MRG.I(19974));
                builder.Append(MRG.I(20019));
                builder.Append(MRG.I(20034));
                builder.Append(MRG.I(20051));
                XmlDocument document = new XmlDocument();
                // With no resolver set, LoadXml does not fetch external DTDs or entities named in
                // the document text.
                document.XmlResolver = null;
                document.LoadXml(builder.ToString());
                TQK plist = new TQK(document);
                Dictionary<string, object> values = plist;
                values.Add(MRG.I(20070), 0);
                plist.I(MRG.I(20111), name);
                values.Add(MRG.I(20120), id);
                // NameOrder is set one above the highest existing value in the list xq() returns:
                // orders 1, 4 and 2 give 5, and an empty list gives 1.
                List<LNG> playlists = xq();
                int maxOrder = 0;
                foreach (LNG existing in playlists)
                {
                    if (existing.NameOrder > maxOrder)
                    {
                        maxOrder = existing.NameOrder;
                    }
                }
                values.Add(MRG.I(20161), maxOrder + 1);
                playlist.NameOrder = maxOrder + 1;
                values.Add(MRG.I(20182), new RQK());
                values.Add(MRG.I(20219), 0);
                XmlDocument output = plist.I();
                byte[] data = Encoding.UTF8.GetBytes(output.InnerXml);
                // The id is written in uppercase hexadecimal for the file name, so id 255 is
                // formatted in as "FF" before the suffix is added.
                string fileName = string.Format(MRG.I(17995), Convert.ToString(id, 16).ToUpper());
                string path = Path.Combine(databaseFolder, string.Concat(fileName, MRG.I(18020)));
                // The id is recorded before the file is written, so it stays in createdPlaylistIds
                // even if opening or writing the stream throws.
                createdPlaylistIds.Add(playlist.I);
                // The using block disposes the stream returned by fileSystem.AB once the bytes are
                // written.
                using (Stream stream = fileSystem.AB(path))
                {
                    stream.Write(data, 0, data.Length);
                }
                pendingTasks.Add(new TOG(task));
                return playlist;
            }
        }
    }
}
