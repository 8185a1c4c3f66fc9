/*
 * Reads a device media library database from a stream into top-level records, builds track,
 * playlist, album and artist collections from them, and writes the records back out on Save. Load
 * puts the stream in a thread-static reader and reads the header; the constructor's LoadInternals
 * then decrypts a leading run of 16-byte blocks with Rijndael in ECB mode, decompresses the rest
 * with YLN through temp files, and parses records until the stream ends. Each record is sorted
 * into a collection by the content type in its "hdsm" header. Save can renumber string indices,
 * then serializes the records, compresses them with WLN, encrypts the leading blocks and writes
 * the original header in front. Load and the constructor must run on the same thread, because the
 * reader they share is a ThreadStatic field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Syromex.iTunes;

namespace A
{
    /// <summary>
    /// Provides a means to load iTunes library file from an iPhone,iPad,or iPod
    /// </summary>
    public class ITunesLibrary
    {
        #region Constants
        private const int DefaultMaxCryptSize = 660;
        private const int DefaultTrackRecordSize = 736;
        private const int DefaultPlaylistRecordSize = 3420;
        private const int DefaultArtistRecordSize = 80;
        private const int DefaultAlbumRecordSize = 88;
        /// <summary>
        /// Its ASCII bytes are used as both key and IV by every Rijndael transform in this class;
        /// in ECB mode the IV has no effect on the output.
        /// </summary>
        private const string EncryptionKey = "BHUILuilfghuila3";
        #endregion Constants

        #region Fields
        /// <summary>
        /// Holds the parsed library header; its FB bytes carry the version string, the MaxCryptSize
        /// value at offset 80 and the persistent id data, and Save writes them unchanged in front
        /// of the output.
        /// </summary>
        private GIH header;
        /// <summary>
        /// Picked in LoadInternals from the first four decompressed bytes, then used to parse
        /// records, to build every collection and to write records in Save.
        /// </summary>
        private BHH recordEncoding;
        /// <summary>
        /// Starts as BHH.Z and becomes BHH.I when TJH.I accepts the header bytes with "utf-8"; it
        /// governs MaxCryptSize and the persistent id read.
        /// </summary>
        private BHH headerEncoding;
        public string DeviceName;
        private XIH info;
        private PlaylistCollection playlists;
        private TrackCollection tracks;
        private AlbumCollection albums;
        private ArtistCollection artists;
        /// <summary>
        /// Each thread gets its own copy, so Load, LoadInternals and the stream-based Decrypt only
        /// see the same reader when they run on one thread.
        /// </summary>
        [ThreadStatic]
        private static CHH reader;
        /// <summary>
        /// Keeps this library's reader after Load, so Close can reach it even if another Load on
        /// the same thread replaces the static reader.
        /// </summary>
        private CHH libraryReader;
        public string PersistentId;
        /// <summary>
        /// Top-level records in file order; Save writes them back in exactly this order, and the
        /// collections are built from entries of this list.
        /// </summary>
        private List<BIH> records = new List<BIH>();
        #endregion Fields

        /// <summary>
        /// The type initializer calls KIH.I() once, before any member of this class is first used.
        /// </summary>
        static ITunesLibrary()
        {
            KIH.I();
        }

        #region Constructors
        /// <summary>
        /// Creates a library from the given header record
        /// </summary>
        private ITunesLibrary(GIH libraryHeader)
        {
            // The header must be stored before LoadInternals runs, since that method reads
            // header.FB for the encoding check, the record position and MaxCryptSize.
            this.header = libraryHeader;
            LoadInternals();
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// Provides a means to load an iTunes library file from the given stream
        /// </summary>
        /// <param name="stream">The stream to load the library from</param>
        /// <param name="deviceName">The name of the device the library belongs to</param>
        /// <returns>An iTunesLibrary from the given stream</returns>
        public static ITunesLibrary Load(Stream stream, string deviceName = "")
        {
            // A stream that cannot be read is rejected up front, since stream.Length and the
            // record parsing below both depend on reading it.
            if (stream == null || !stream.CanRead)
            {
                throw new ArgumentException("Cannot load library from null or closed stream");
            }

            // Assigned to the thread-static field before the constructor runs, because
            // LoadInternals and the stream-based Decrypt read this static instead of taking the
            // reader as a parameter.
            reader = new CHH(stream, BHH.Z);

            // The whole stream length is passed as the limit for reading the library header.
            GIH libraryHeader = KIH.Z(reader, (int)stream.Length);

            ITunesLibrary library = new ITunesLibrary(libraryHeader);
            library.libraryReader = reader;
            // Called only after the constructor, since it depends on headerEncoding, which
            // LoadInternals sets.
            library.LoadPersistentId();
            library.DeviceName = deviceName;

            return library;
        }

        public void Close()
        {
            // Only the original device stream is closed here; the temp files made while loading
            // have already been deleted by LoadInternals.
            if (libraryReader != null)
            {
                libraryReader.Close();
            }
        }

        private void LoadPersistentId()
        {
            try
            {
                // FB[4] is the length of the version string that starts at offset 5, the same
                // layout Version uses, so the persistent id data begins right after it; for
                // example FB[4] = 4 puts it at offset 9.
                int dataPersistentIDPos = 5 + header.FB[4];
                int dataPersistentIDLen = header.FB.Length - dataPersistentIDPos;
                byte[] persistDataEn = new byte[dataPersistentIDLen];
                System.Array.Copy(header.FB, dataPersistentIDPos, persistDataEn, 0, dataPersistentIDLen);
                int index = 0;
                // Leading zero bytes are skipped, and the scan stops at eight bytes before the end
                // of the copied data; the one byte after the last zero is then skipped as well
                // before the value is read.
                while (index < dataPersistentIDLen - 8 && persistDataEn[index] == 0)
                {
                    index++;
                }
                ++index;
                ulong theValue = CHH.ek(persistDataEn, index, this.headerEncoding);
                // Formatted as uppercase hex with no leading zeros, so 255 becomes "FF".
                PersistentId = theValue.ToString("X");
            }
            catch (Exception ex)
            {
                // Any failure, such as a header too short for the offsets above, is only traced,
                // and PersistentId then stays null.
                Trace.WriteLine(string.Format("ErrorInfo : {0}", ex));
            }
        }
        /// <summary>
        /// Fills records and the collections from the thread-static reader; it throws when no track
        /// or playlist record is found, but returns early with empty collections when the reader is
        /// missing or the decompressed data is shorter than four bytes.
        /// </summary>
        private void LoadInternals()
        {
            this.headerEncoding = BHH.Z;

            if (TJH.I(this.header.FB, "utf-8"))
            {
                this.headerEncoding = BHH.I;
            }
            // AB of the result is used below as the absolute seek offset of the encrypted data,
            // and BB as the cap on the encrypted span and the amount the stream-based Decrypt
            // copies.
            IIH iHeaderRecord = QLH.I(this.header.FB[0]);

            // Only the first MaxCryptSize bytes are encrypted; with MaxCryptSize 660 and BB 5000
            // this gives 660, and a MaxCryptSize of 0 makes Min return 0, so the next check falls
            // back to BB.
            int trackRecordStartPosition = Math.Min(MaxCryptSize, iHeaderRecord.BB);

            if (0 == trackRecordStartPosition)
            {
                trackRecordStartPosition = iHeaderRecord.BB;
            }
            // If no reader is set on this thread, the method returns before the final check, so
            // the library is left with null collections instead of throwing.
            if (reader == null || reader.BaseStream == null)
            {
                return;
            }

            reader.BaseStream.Seek(iHeaderRecord.AB, SeekOrigin.Begin);
            byte[] trackBytes = reader.ReadBytes(trackRecordStartPosition);
            // Decrypt(bytes, count) goes through Decrypt2 and keeps the array length: for 660
            // bytes it decrypts the first 656 and passes the last 4 through unchanged.
            byte[] decryptedBytes = Decrypt(trackBytes, trackRecordStartPosition);
            string tempPath = Path.GetTempFileName();
            // The decrypted bytes and the rest of the compressed data are decompressed into the
            // file at tempPath, which comes back as an open read-write stream.
            Stream stream = Decrypt(decryptedBytes, iHeaderRecord, tempPath);

            this.recordEncoding = BHH.Z;
            byte[] magic = new byte[4];
            // The returned stream is positioned at the end of what was written, so it is rewound
            // before the magic is read.
            stream.Seek(0, SeekOrigin.Begin);
            int readSize = stream.Read(magic, 0, 4);
            if (readSize < 4)
            {
                return;
            }
            // When the decompressed data does not begin with the ASCII magic "hdsm", records are
            // read with BHH.I instead of BHH.Z.
            if (!string.Equals(Encoding.ASCII.GetString(magic, 0, 4), "hdsm"))
            {
                this.recordEncoding = BHH.I;
            }
            using (CHH recordReader = new CHH(stream, this.recordEncoding))
            {
                recordReader.BaseStream.Seek(0, SeekOrigin.Begin);
                // Records are parsed back to back until the position reaches the end of the
                // decompressed data; a null result is skipped and the loop moves on.
                while (recordReader.BaseStream.Position < recordReader.BaseStream.Length)
                {
                    BIH record = KIH.I(recordReader, recordReader.BaseStream.Length);
                    if (record != null)
                    {
                        records.Add(record);
                    }
                }
            }

            try
            {
                // Errors while closing or deleting the temp file are swallowed, so a leftover file
                // never stops the load.
                stream.Close();
                File.Delete(tempPath);
            }
            catch
            {
            }

            foreach (BIH iTunesRecord in records)
            {
                RecordKind kind = null;
                try
                {
                    // GetRecordHeader throws when a record lacks the "hdsm" magic, and such
                    // records are skipped without being classified.
                    kind = new RecordKind(iTunesRecord, this.recordEncoding);
                }
                catch
                {
                    continue;
                }
                // Content types 1, 2, 9, 11 and 12 select tracks, playlists, albums, artists and
                // info; other types stay in records only, and if a type repeats, the later record
                // replaces the earlier collection.
                switch (kind.ContentType)
                {
                    case 1:
                        this.tracks = new TrackCollection(SJH.I(iTunesRecord), this, this.recordEncoding);
                        break;
                    case 2:
                        this.playlists = new PlaylistCollection(SJH.I(iTunesRecord), this, this.recordEncoding);
                        break;
                    case 9:
                        this.albums = new AlbumCollection(SJH.I(iTunesRecord), this, this.recordEncoding);
                        break;
                    case 11:
                        this.artists = new ArtistCollection(SJH.I(iTunesRecord), this, this.recordEncoding);
                        break;
                    case 12:
                        this.info = new XIH(SJH.I(iTunesRecord), this.recordEncoding);
                        break;
                    default:
                        break;
                }
            }

            //if accessed invalid data,throw exception
            if (this.tracks == null || this.playlists == null)
            {
                // Albums, artists and info may stay null, but a library without both a track and a
                // playlist record is rejected.
                throw new Exception("Get invalid iTunesDB data!");
            }
        }
        private void LoadAndSortStringIndices()
        {
            // Plain string indices must be assigned before the sort indices, and both only change
            // the numbers stored in blobs, not the strings themselves.
            this.LoadStringIndicies();
            this.SortStringIndices();
        }
        /// <summary>
        /// Gives each string blob a numeric index, shared within a group, so equal strings in one
        /// group get the same number. Counters start at 1 and new strings are numbered in the order
        /// they are first met. For example, if track one has Artist "A" and Composer "B", and track
        /// two has AlbumArtist "A", then "A" gets 1 and "B" gets 2.
        /// </summary>
        private void LoadStringIndicies()
        {
            // Media titles and download URLs are not pooled: each track that has one takes the
            // next counter value, starting at 2 and 1, even when the strings are equal.
            int mediaTitleIndex = 2;
            int downloadUrlIndex = 1;
            List<StringIndexGroup> list = new List<StringIndexGroup>()
            {
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Album,
                        HohmKind.AlbumName
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Artist,
                        HohmKind.Composer,
                        HohmKind.AlbumArtist,
                        HohmKind.AlbumNodeArtist,
                        HohmKind.AlbumNodeArtist2,
                        HohmKind.ArtisName
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Genre
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Kind
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Comments
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Category
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Grouping
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Description
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Series
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Episode
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.Path,
                        HohmKind.Location
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.FeedURL,
                        HohmKind.AlbumFeedURL
                    },
                    stringToIndexMap = new Dictionary<string, int>(),
                    currentIndex = 1
                }
            };

            // Tracks is non-null after a successful load, so no null check is needed here, unlike
            // for albums and artists.
            foreach (object item in Tracks)
            {
                EJH track = NLH.I(item);
                IHH blob = track.Z.BB(HohmKind.MediaTitle);
                if (blob != null)
                {
                    ((KHH)blob).Z = mediaTitleIndex++;
                }
                blob = track.Z.BB(HohmKind.DownloadURL);
                if (blob != null)
                {
                    ((KHH)blob).Z = downloadUrlIndex++;
                }
                foreach (StringIndexGroup group in list)
                {
                    UpdateStringIndices(track.Z, group);
                }
            }

            // Albums reuse the first group, the artist group and the last group, so their counters
            // pick up where the tracks left off and strings already seen on tracks keep the same
            // index.
            if (this.albums != null)
            foreach (object item in this.albums)
            {
                HJH album = OLH.I(item);
                UpdateStringIndices(album.Z, list[0]);
                UpdateStringIndices(album.Z, list[1]);
                UpdateStringIndices(album.Z, list[list.Count - 1]);
            }

            // Artists only share the artist group, so an artist name equal to a track's artist or
            // composer gets that same index.
            if (Artists != null)
            foreach (object item in Artists)
            {
                FJH artist = PLH.I(item);
                UpdateStringIndices(artist.Z, list[1]);
            }
        }
        /// <summary>
        /// Numbers the sort strings of all tracks in sorted order, one group at a time. A first
        /// pass collects the distinct strings, each group is then sorted and numbered from 1, and a
        /// second pass writes the numbers into the blobs; for example, "Beta" and "Alpha" become
        /// Alpha = 1, Beta = 2. Albums and artists are not touched.
        /// </summary>
        private void SortStringIndices()
        {
            List<StringIndexGroup> list = new List<StringIndexGroup>()
            {
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.SortName
                    },
                    stringToIndexMap = new Dictionary<string, int>()
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.SortAlbum
                    },
                    stringToIndexMap = new Dictionary<string, int>()
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.SortArtist,
                        HohmKind.SortAlbumArtist
                    },
                    stringToIndexMap = new Dictionary<string, int>()
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.SortComposer
                    },
                    stringToIndexMap = new Dictionary<string, int>()
                },
                new StringIndexGroup()
                {
                    kindsList = new List<HohmKind>()
                    {
                        HohmKind.SortSeries
                    },
                    stringToIndexMap = new Dictionary<string, int>()
                }
            };

            foreach (object item in Tracks)
            {
                EJH track = NLH.I(item);
                foreach (StringIndexGroup group in list)
                {
                    foreach (HohmKind key in group.kindsList)
                    {
                        IHH blob = track.Z.BB(key);
                        if (blob != null)
                            group.stringToIndexMap[blob.Z()] = 0;
                    }
                }
            }

            // The comparison uses the invariant culture and is case-sensitive, so the order does
            // not depend on the machine's locale.
            IComparer comparer = StringComparer.Create(CultureInfo.InvariantCulture, false);
            foreach (StringIndexGroup group in list)
            {
                ArrayList arrayList = new ArrayList();
                arrayList.AddRange(group.stringToIndexMap.Keys);
                arrayList.Sort(comparer);
                int num = 1;
                foreach (string key in arrayList)
                {
                    group.stringToIndexMap[key] = num++;
                }
            }

            // Every string seen in the second pass was collected in the first, so the lookups in
            // UpdateSortIndices are expected to succeed.
            foreach (object item in Tracks)
            {
                EJH track = NLH.I(item);
                foreach (StringIndexGroup group in list)
                {
                    UpdateSortIndices(track.Z, group);
                }
            }
        }
        /// <summary>
        /// For each kind in the group that the record has, a string already in the map reuses its
        /// index; a new string takes currentIndex, is added to the map, and the counter moves up by
        /// one. Any exception, such as a blob that is not a KHH, is traced and that blob keeps its
        /// old index.
        /// </summary>
        private static void UpdateStringIndices(HHH purpose, StringIndexGroup indices)
        {
            foreach (HohmKind kind in indices.kindsList)
            {
                IHH blob = purpose.BB(kind);
                if (blob != null)
                {
                    try
                    {
                        int index;
                        if (indices.stringToIndexMap.TryGetValue(blob.Z(), out index))
                            ((KHH)blob).Z = index;
                        else
                        {
                            ((KHH)blob).Z = indices.currentIndex;
                            indices.stringToIndexMap[blob.Z()] = indices.currentIndex;
                            ++indices.currentIndex;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Error : {0}", ex.StackTrace));
                    }
                }
            }
        }
        /// <summary>
        /// Unlike UpdateStringIndices, this never adds strings: a string missing from the map
        /// raises InvalidOperationException, which is only traced, and the blob keeps its previous
        /// index.
        /// </summary>
        private static void UpdateSortIndices(HHH purpose, StringIndexGroup indices)
        {
            foreach (HohmKind kind in indices.kindsList)
            {
                IHH blob = purpose.BB(kind);
                if (blob != null)
                {
                    try
                    {
                        int index;
                        if (indices.stringToIndexMap.TryGetValue(blob.Z(), out index))
                            ((KHH)blob).Z = index;
                        else
                            throw new InvalidOperationException();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Error : {0}", ex.StackTrace));
                    }
                }
            }
        }
        /// <summary>
        /// Writes the library to output in its file layout. When updateIndices is set, string
        /// indices are rebuilt first. The records are serialized to one temp file and compressed
        /// into a second; the first MaxCryptSize bytes of the compressed data (or all of it, if
        /// that value is 0) are encrypted in whole 16-byte blocks, and the header and the data are
        /// written after a length prefix.
        /// </summary>
        internal void Save(Stream output, bool updateIndices)
        {
            if (updateIndices)
            {
                LoadAndSortStringIndices();
            }
            string path = Path.GetTempFileName();
            string compressedPath = Path.GetTempFileName();

            using (FileStream fileStream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                using (DHH bufferedBinary = new DHH(fileStream, this.recordEncoding))
                {
                    using (FileStream compressedStream = File.Open(compressedPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        using (WLN compressor = new WLN(compressedStream))
                        {
                            foreach (BIH iTunesRecord in this.records)
                            {
                                // Records are serialized in list order; new items must already be
                                // in records for this to write them.
                                KIH.I(bufferedBinary, iTunesRecord);
                            }

                            bufferedBinary.Flush();
                            fileStream.Flush();
                            // The serialized file is rewound and streamed into the compressor in 4
                            // KB chunks.
                            fileStream.Seek(0, SeekOrigin.Begin);
                            byte[] buffer = new byte[4096];
                            int num = 0;
                            while ((num = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                compressor.Write(buffer, 0, num);
                            }
                            // The compressor's I() is called before flushing, and the compressed
                            // file is then read from its start.
                            compressor.I();
                            compressor.Flush();
                            compressedStream.Flush();
                            compressedStream.Seek(0, SeekOrigin.Begin);
                            int readSize = Math.Min(MaxCryptSize, (int)compressedStream.Length);

                            if (readSize == 0)
                            {
                                readSize = (int)compressedStream.Length;
                            }
                            byte[] firstBlock = new byte[readSize];
                            // If nothing can be read from the compressed data, the method returns
                            // before anything is written to output.
                            if (compressedStream.Read(firstBlock, 0, readSize) <= 0)
                                return;
                            // EncryptBlocks returns only the whole blocks, so for 660 bytes it
                            // returns 656, and the stream is moved back 4 bytes so the unencrypted
                            // tail is copied after the encrypted part.
                            byte[] encrypted = EncryptBlocks(firstBlock, 0, readSize);
                            compressedStream.Seek(-(readSize - encrypted.Length), SeekOrigin.Current);
                            using (BinaryWriter binaryWriter = new DHH(output, BHH.Z))
                            {
                                JJH.I(binaryWriter, header.FB);
                                // After JJH.I writes the header bytes, two ints follow: the size
                                // 12 plus the header length, and that size plus the compressed
                                // length. The total equals the bytes written, because unpadded ECB
                                // keeps the encrypted part the same length as the plain data.
                                binaryWriter.Write(12 + header.FB.Length);
                                binaryWriter.Write((int)(12 + header.FB.Length + compressedStream.Length));
                                binaryWriter.Write(header.FB);
                                binaryWriter.Write(encrypted);
                                while ((num = compressedStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    binaryWriter.Write(buffer, 0, num);
                                }
                                binaryWriter.Flush();
                            }
                        }
                    }
                }
            }
            // Failures to delete the two temp files are ignored.
            try
            {
                File.Delete(path);
                File.Delete(compressedPath);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The public overload always rebuilds and sorts the string indices before writing.
        /// </summary>
        public void Save(Stream output)
        {
            this.Save(output, true);
        }

        /// <summary>
        /// Decrypts the leading 16 byte blocks of the data and keeps the remaining bytes as they are
        /// </summary>
        /// <param name="value">The data to decrypt</param>
        /// <param name="count">The max number of bytes to decrypt( must be multiple of 16, but if not extra bytes are ignored )</param>
        /// <returns>The decrypted data</returns>
        internal static byte[] Decrypt(byte[] value, int count)
        {
            // Works on the whole array from offset 0, so the result is as long as value, with any
            // bytes past the last whole block left as they were.
            return Decrypt2(value, 0, count);
        }

        /// <summary>
        /// Decrypts the 16 byte blocks of the given range
        /// </summary>
        /// <param name="value">The data to decrypt</param>
        /// <param name="startvalue">The start of the data to decrypt</param>
        /// <param name="maxheaderlength">The max number of bytes to decrypt( must be multiple of 16, but if not extra bytes are ignored )</param>
        /// <returns>The decrypted blocks</returns>
        internal static byte[] Decrypt(byte[] value, int startvalue, int maxheaderlength)
        {
            try
            {
                // ECB with no padding only takes whole 16-byte blocks, so the count is rounded
                // down: 660 becomes 656, and 15 becomes 0.
                maxheaderlength -= maxheaderlength % 16;
                byte[] Key = Encoding.ASCII.GetBytes(EncryptionKey);
                byte[] IV = Encoding.ASCII.GetBytes(EncryptionKey);

                Rijndael ci = Rijndael.Create();
                ci.Mode = CipherMode.ECB;
                ci.Padding = PaddingMode.None;

                using (ICryptoTransform tf = ci.CreateDecryptor(Key, IV))
                {
                    // Returns only the decrypted blocks, which is shorter than value whenever
                    // maxheaderlength was not a multiple of 16 or did not cover the whole array.
                    return tf.TransformFinalBlock(value, startvalue, maxheaderlength);
                }
            }
            catch (NotSupportedException ns)
            {
                // An unsupported algorithm or mode is rethrown as NIH, with the original exception
                // kept as the inner exception.
                throw new NIH("Algorithm not found", ns);
            }
        }

        /// <summary>
        /// Decrypts the 16 byte blocks of the given range and keeps the bytes before and after it
        /// </summary>
        internal static byte[] Decrypt2(byte[] value, int startvalue, int maxheaderlength)
        {
            try
            {
                // Rounded down the same way as in Decrypt, so only whole blocks are transformed.
                maxheaderlength -= maxheaderlength % 16;
                byte[] Key = Encoding.ASCII.GetBytes(EncryptionKey);
                byte[] IV = Encoding.ASCII.GetBytes(EncryptionKey);

                Rijndael ci = Rijndael.Create();
                ci.Mode = CipherMode.ECB;
                ci.Padding = PaddingMode.None;

                using (ICryptoTransform tf = ci.CreateDecryptor(Key, IV))
                {
                    MemoryStream ms = new MemoryStream();
                    try
                    {
                        byte[] result = tf.TransformFinalBlock(value, startvalue, maxheaderlength);
                        // The result is rebuilt as the prefix, then the decrypted blocks, then the
                        // suffix; for a 700-byte value with start 0 and length 660 this gives 656
                        // decrypted and 44 raw bytes, 700 in total.
                        if (startvalue > 0)
                        {
                            ms.Write(value, 0, startvalue);
                        }
                        ms.Write(result, 0, result.Length);
                        ms.Write(value, startvalue + maxheaderlength, value.Length - (startvalue + maxheaderlength));
                        return ms.ToArray();
                    }
                    finally
                    {
                        if (ms != null) ms.Dispose();
                    }
                }
            }
            catch (NotSupportedException ns)
            {
                throw new NIH("Algorithm not found", ns);
            }
        }

        /// <summary>
        /// Encrypts the leading 16 byte blocks of the data and keeps the remaining bytes as they are
        /// </summary>
        /// <param name="value">The data to encrypt</param>
        /// <param name="count">The number of bytes to encrypt</param>
        /// <returns>The encrypted data</returns>
        public static byte[] Encrypt(byte[] value, int count)
        {
            return Encrypt(value, 0, count);
        }

        /// <summary>
        /// Encrypts the 16 byte blocks of the given range and keeps the bytes before and after it
        /// </summary>
        /// <param name="value">The data to encrypt</param>
        /// <param name="index">The start of the data to encrypt within the given value</param>
        /// <param name="count">The length of the data to encrypt within the given value</param>
        /// <returns>The encrypted data</returns>
        public static byte[] Encrypt(byte[] value, int index, int count)
        {
            try
            {
                // Rounding down to whole blocks keeps the result the same length as value, since
                // ECB with no padding adds no bytes.
                count -= count % 16;
                byte[] Key = Encoding.ASCII.GetBytes(EncryptionKey);
                byte[] IV = Encoding.ASCII.GetBytes(EncryptionKey);

                Rijndael ci = Rijndael.Create();
                ci.Mode = CipherMode.ECB;
                ci.Padding = PaddingMode.None;

                using (ICryptoTransform tf = ci.CreateEncryptor(Key, IV))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] result = tf.TransformFinalBlock(value, index, count);
                        // As in Decrypt2, the bytes before index and after the encrypted range are
                        // copied unchanged around the encrypted blocks.
                        if (index > 0)
                        {
                            ms.Write(value, 0, index);
                        }
                        ms.Write(result, 0, result.Length);
                        ms.Write(value, index + count, value.Length - (index + count));
                        return ms.ToArray();
                    }
                }
            }
            catch (NotSupportedException ns)
            {
                throw new NIH("Algorithm not found", ns);
            }
        }

        /// <summary>
        /// Encrypts the 16 byte blocks of the given range
        /// </summary>
        /// <param name="value">The data to encrypt</param>
        /// <param name="index">The start of the data to encrypt within the given value</param>
        /// <param name="count">The length of the data to encrypt within the given value</param>
        /// <returns>The encrypted blocks</returns>
        public static byte[] EncryptBlocks(byte[] value, int index, int count)
        {
            try
            {
                // The caller's count is left alone and only blockCount is rounded down; Save
                // depends on the returned array being exactly blockCount bytes long.
                int blockCount = count;
                blockCount -= count % 16;
                byte[] Key = Encoding.ASCII.GetBytes(EncryptionKey);
                byte[] IV = Encoding.ASCII.GetBytes(EncryptionKey);

                Rijndael ci = Rijndael.Create();
                ci.Mode = CipherMode.ECB;
                ci.Padding = PaddingMode.None;

                using (ICryptoTransform tf = ci.CreateEncryptor(Key, IV))
                {
                    return tf.TransformFinalBlock(value, index, blockCount);
                }
            }
            catch (NotSupportedException ns)
            {
                throw new NIH("Algorithm not found", ns);
            }
        }

        /// <summary>
        /// Joins the already decrypted leading bytes with the rest of the compressed data, read
        /// from the thread-static reader where the first block ended, in a temp file. It then
        /// decompresses that file with YLN into targetPath and returns that file's stream, still
        /// open and positioned at its end. Errors are only traced: the stream is returned as
        /// written so far, or as Stream.Null if targetPath could not be opened.
        /// </summary>
        internal static Stream Decrypt(byte[] firstBytes, IIH gh, string targetPath)
        {
            string tempFile = Path.GetTempFileName();
            Stream result = Stream.Null;
            try
            {
                result = new FileStream(targetPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                using (Stream inMemory = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    inMemory.Write(firstBytes, 0, firstBytes.Length);
                    long amountRead = 0;
                    byte[] buffer = new byte[4096];
                    // Copying continues in 4 KB chunks until at least gh.BB bytes have been copied
                    // after the first block or the reader is out of data.
                    while (amountRead < gh.BB)
                    {
                        int read = reader.Read(buffer, 0, 4096);

                        if (read <= 0)
                        {
                            break;
                        }
                        inMemory.Write(buffer, 0, read);
                        amountRead += read;
                    }

                    inMemory.Flush();
                    // The joined temp file is rewound so YLN decompresses it from the start.
                    inMemory.Seek(0, SeekOrigin.Begin);
                    using (YLN decompressor = new YLN(inMemory))
                    {
                        byte[] buffer1 = new byte[4096];
                        int read = 0;
                        while ((read = decompressor.Read(buffer1, 0, buffer1.Length)) > 0)
                        {
                            result.Write(buffer1, 0, read);
                        }
                        result.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Erro during decrypt(DecryptStreamBased) : {0}", ex));
            }
            finally
            {
                // The intermediate temp file is always deleted, while the file at targetPath stays
                // for the caller.
                File.Delete(tempFile);
            }
            return result;
        }

        /// <summary>
        /// Decompresses content with YLN through a temp file and returns the bytes. If anything
        /// throws, the error is traced and the result is whatever Z held at that point, which
        /// starts as LLH.I.
        /// </summary>
        internal static byte[] DecompressRecord(byte[] content)
        {
            byte[] Z = LLH.I;
            string text_16 = Path.GetTempFileName();

            try
            {
                using (Stream memoryCache = File.OpenWrite(text_16))
                {
                    using (MemoryStream encryptContent = new MemoryStream(content))
                    {
                        YLN compressedsStream = new YLN(encryptContent);
                        try
                        {
                            byte[] array = new byte[1024];
                            int num = 0;
                            while ((num = compressedsStream.Read(array, 0, array.Length)) > 0)
                            {
                                memoryCache.Write(array, 0, num);
                            }
                        }
                        finally
                        {
                            if (compressedsStream != null)
                                compressedsStream.Dispose();
                        }
                    }
                }
                using (FileStream fileStream = File.OpenRead(text_16))
                {
                    // The buffer is sized from the length of the temp file, which holds the whole
                    // decompressed output.
                    Z = new byte[(int)fileStream.Length];
                    fileStream.Read(Z, 0, Z.Length);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Erro during decrypt(DecryptStreamBased) : {0}", ex));
            }
            finally
            {
                File.Delete(text_16);
            }
            return Z;
        }

        /// <summary>
        /// Compresses strContent with WLN into memory. The array is taken after the WLN using block
        /// ends, so anything the compressor writes when disposed is included; MemoryStream.ToArray
        /// still works if that stream was closed.
        /// </summary>
        internal static byte[] CompressRecord(byte[] strContent)
        {
            using (MemoryStream decryptedContent = new MemoryStream())
            {
                using (MemoryStream encryptedContent = new MemoryStream(strContent))
                {
                    using (WLN compressedContent = new WLN(decryptedContent))
                    {
                        byte[] buffer = new byte[1024];
                        int num = 0;
                        while ((num = encryptedContent.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            compressedContent.Write(buffer, 0, num);
                        }
                    }
                }
                return decryptedContent.ToArray();
            }
        }

        /// <summary>
        /// Provides the header of the given record after checking its magic
        /// </summary>
        /// <param name="record">The record to get the header of</param>
        /// <param name="purposeRecord">The magic the record must have</param>
        /// <returns>The header of the given record</returns>
        public static GIH GetRecordHeader(BIH record, string purposeRecord)
        {
            // The record is rejected with ArgumentException unless RJH.I(record) is present and
            // its FB equals the expected magic string exactly.
            if (RJH.I(record) == null || !string.Equals(RJH.I(record).FB, purposeRecord))
            {
                throw new ArgumentException(string.Format("The given record is not contain a record for ({0})", purposeRecord));
            }
            return SJH.I(record);
        }
        #endregion Methods
        #region Properties
        /// <summary>
        /// Provides the library's header
        /// </summary>
        public GIH Header
        {
            get
            {
                return header;
            }
        }

        [XmlArray(ElementName = "Nodes")]
        public IList<BIH> Records
        {
            get
            {
                return records;
            }
        }

        [XmlAnyAttribute]
        public System.Version Version
        {
            get
            {
                // The version text is read as ASCII from offset 5, with the length taken from byte
                // 4; for example, "11.1" gives Major 11 and Minor 1. Text that System.Version
                // cannot parse makes this getter throw.
                return new System.Version(Encoding.ASCII.GetString(header.FB, 5, header.FB[4]));
            }
        }

        internal int MaxCryptSize
        {
            get
            {
                // Read as an int at offset 80 of the header bytes using headerEncoding; the setter
                // writes back to the same place, so a change is carried into the header that Save
                // writes.
                return CHH.ef(header.FB, 80, this.headerEncoding);
            }
            set
            {
                DHH.I(header.FB, 80, value, this.headerEncoding);
            }
        }
        /// <summary>
        /// Null when no record of content type 12 was found.
        /// </summary>
        public XIH Info
        {
            get
            {
                return info;
            }
        }
        public PlaylistCollection Playlists
        {
            get
            {
                return playlists;
            }
        }
        public TrackCollection Tracks
        {
            get
            {
                return tracks;
            }
        }
        /// <summary>
        /// Null when no record of content type 11 was found, which LoadStringIndicies checks for.
        /// </summary>
        public ArtistCollection Artists
        {
            get
            {
                return artists;
            }
        }
        /// <summary>
        /// Null when no record of content type 9 was found, which LoadStringIndicies checks for.
        /// </summary>
        public AlbumCollection Albums
        {
            get
            {
                return albums;
            }
        }

        private int PlaylistHeaderSize
        {
            get
            {
                return 3408;
            }
        }
        private int TrackHeaderSize
        {
            get
            {
                // Versions 11.1 and later use 724, and earlier ones use 648: 11.0 gives 648, 11.1
                // and 12.0 give 724, and 10.5 gives 648.
                if (this.Version.Major >= 11)
                {
                    if (this.Version.Major > 11 || this.Version.Minor >= 1)
                    {
                        return 724;
                    }
                }
                return 648;
            }
        }
        private int ArtistHeaderSize
        {
            get
            {
                return 68;
            }
        }
        private int AlbumHeaderSize
        {
            get
            {
                return 76;
            }
        }
        /// <summary>
        /// Scans records for the first one of content type 4 that has child records, and decodes
        /// the FB bytes of its first child with Encoding.Default, whose code page depends on the
        /// platform. Records that are not "hdsm" are skipped, and an empty string is returned when
        /// nothing matches.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.records.Count > 0)
                {
                    foreach (BIH iTunesRecord in records)
                    {
                        RecordKind kind = null;
                        try
                        {
                            kind = new RecordKind(iTunesRecord, this.recordEncoding);
                        }
                        catch
                        {
                            continue;
                        }
                        //4 = Name
                        if (kind.ContentType == 4 && RJH.I(iTunesRecord) != null)
                        {
                            if (RJH.I(iTunesRecord).FB.Count > 0)
                            {
                                BIH nameRecord = RJH.I(iTunesRecord).FB[0];
                                return Encoding.Default.GetString(KLH.I(nameRecord).FB);
                            }
                        }
                    }
                }
                return string.Empty;
            }
        }
        #endregion Properties
        #region Inner Types
        /// <summary>
        /// One pool of indices: every kind listed shares the same string-to-index map and the same
        /// next-index counter.
        /// </summary>
        private class StringIndexGroup
        {
            public List<HohmKind> kindsList;
            public Dictionary<string, int> stringToIndexMap;
            public int currentIndex;
        }
        /// <summary>
        /// Wraps a record's "hdsm" header; construction throws ArgumentException for any other
        /// record, and ContentType is the int at offset 0 of the header bytes.
        /// </summary>
        private class RecordKind
        {
            private GIH header;
            private BHH encoding;
            public RecordKind(BIH record, BHH encoding)
            {
                this.encoding = encoding;
                this.header = ITunesLibrary.GetRecordHeader(record, "hdsm");
            }
            public int ContentType
            {
                get
                {
                    return CHH.ef(this.header.FB, 0, this.encoding);
                }
            }
        }
        public class PlaylistCollection : FHH
        {
            private ulong lastPlaylistId;
            internal ITunesLibrary library;

            /// <summary>
            /// Passes the playlist magic strings, NJH.I(2247) and the fixed header size of 3408 to
            /// the base collection.
            /// </summary>
            internal PlaylistCollection(GIH record, ITunesLibrary library, BHH encoding) : base(record, "lsph", "daylp", NJH.I(2247), encoding, library.PlaylistHeaderSize)
            {
                this.library = library;
            }
            protected override EHH I(GIH record)
            {
                return new AJH((BIH)record, this.g, this.j);
            }

            public AJH AddPlaylist(string name)
            {
                // A new playlist gets the next id after the largest one recorded by the Z
                // override.
                AJH playlist = new AJH(this.lastPlaylistId + 1uL, name, this.g, this.j);
                base.BB(playlist);
                return playlist;
            }
            protected override void Z(EHH record)
            {
                base.Z(record);
                // base.Z runs first, and then the largest playlist id seen so far is kept for
                // AddPlaylist.
                this.lastPlaylistId = Math.Max(this.lastPlaylistId, RLH.I(record).Z);
            }

            public bool ContainsKind(int kind)
            {
                // True when FindByKind's result is not the same object as SLH.I.
                return !object.ReferenceEquals(this.FindByKind(kind), SLH.I);
            }

            /// <summary>
            /// Searches in collection order and returns the first playlist whose Z equals id, or
            /// null.
            /// </summary>
            public AJH FindById(ulong id)
            {
                foreach (object item in this)
                {
                    AJH aJH = RLH.I(item);
                    if (aJH.Z == id)
                    {
                        return aJH;
                    }
                }
                return null;
            }

            public bool RemoveById(ulong id)
            {
                // The FindById result, which may be null, is passed straight to the base removal
                // method el.
                return base.el(FindById(id));
            }

            public new AJH this[int index]
            {
                get
                {
                    return RLH.I(base[index]);
                }
            }
            /// <summary>
            /// Returns the first playlist whose Z member is true, or null when none is.
            /// </summary>
            public AJH MasterPlaylist
            {
                get
                {
                    foreach (object item in this)
                    {
                        AJH aJH = RLH.I(item);
                        if (aJH.Z)
                        {
                            return aJH;
                        }
                    }
                    return null;
                }
            }
            public AJH MusicPlaylist
            {
                get
                {
                    return this.FindByKind(4);
                }
            }
            public AJH MoviesPlaylist
            {
                get
                {
                    return this.FindByKind(2);
                }
            }
            public AJH TvShowsPlaylist
            {
                get
                {
                    return this.FindByKind(3);
                }
            }
            public AJH AudiobooksPlaylist
            {
                get
                {
                    return this.FindByKind(5);
                }
            }
            public AJH MusicVideosPlaylist
            {
                get
                {
                    return this.FindByKind(6);
                }
            }
            public AJH GeniusPlaylist
            {
                get
                {
                    return this.FindByKind(26);
                }
            }
            /// <summary>
            /// Kind 47 is tried first, and kind 205 only when no playlist of kind 47 exists.
            /// </summary>
            public AJH BooksPlaylist
            {
                get
                {
                    AJH aJH = this.FindByKind(47);
                    if (aJH == null)
                    {
                        aJH = this.FindByKind(205);
                    }
                    return aJH;
                }
            }
            public AJH HomeVideosPlaylist
            {
                get
                {
                    return this.FindByKind(48);
                }
            }
            public AJH PurchasedPlaylist
            {
                get
                {
                    return this.FindByKind(58);
                }
            }
            public AJH ITunesUPlaylist
            {
                get
                {
                    return this.FindByKind(31);
                }
            }
            public AJH PodcastsPlaylist
            {
                get
                {
                    return this.FindByKind(10);
                }
            }
            public AJH RingtonesPlaylist
            {
                get
                {
                    return this.FindByKind(18);
                }
            }
            /// <summary>
            /// Returns the first playlist in collection order whose AB equals kind, or null; all
            /// the named playlist properties above are built on this.
            /// </summary>
            public AJH FindByKind(int kind)
            {
                foreach (object item in this)
                {
                    AJH aJH = RLH.I(item);
                    if (aJH.AB == kind)
                    {
                        return aJH;
                    }
                }
                return null;
            }
            /// <summary>
            /// Matching is done by TJH.I on the playlist's FB, and the first match wins.
            /// </summary>
            public AJH FindByName(string name)
            {
                foreach (object item in this)
                {
                    AJH aJH = RLH.I(item);
                    if (TJH.I(aJH.FB, name))
                    {
                        return aJH;
                    }
                }
                return null;
            }
            public AJH FindTypedByName(string name)
            {
                foreach (object item in this)
                {
                    AJH aJH = RLH.I(item);
                    // Like FindByName, but it also requires the playlist's Z to equal YIH.CB.
                    if (TJH.I(aJH.FB, name) && aJH.Z == YIH.CB)
                    {
                        return aJH;
                    }
                }
                return null;
            }
        }
        public class TrackCollection : FHH
        {
            private int lastTrackId;
            private ITunesLibrary library;

            /// <summary>
            /// Passes the track magic strings, NJH.I(2266) and a header size based on the library
            /// version to the base collection.
            /// </summary>
            internal TrackCollection(GIH record, ITunesLibrary library, BHH encoding) : base(record, "dfil", "bfil", NJH.I(2266), encoding, library.TrackHeaderSize)
            {
                this.library = library;
                foreach (object item in this)
                {
                    EJH eJH = NLH.I(item);
                    eJH.du = library;
                }
            }

            public EJH AddTrack(string title, string location, int fileSize, int duration, short bitRate, int sampleRate, short year, int mediaType)
            {
                // The new track gets the next id after the largest AB recorded by the Z override,
                // plus a fresh value from JJH.I().
                EJH eJH = new EJH(this.lastTrackId + 1, JJH.I(), title, this.g, location, fileSize, duration, bitRate, sampleRate, year, mediaType, this.j);
                this.BB(eJH);
                return eJH;
            }

            public EJH AddTrack(string title, string displayName, string location, int mediaType)
            {
                // location is passed for two of the constructor's arguments, and BB is then set to
                // the current local time.
                EJH eJH = new EJH(this.lastTrackId + 1, JJH.I(), title, this.g, location, location, mediaType, this.j);
                eJH.BB = System.DateTime.Now;
                this.BB(eJH);
                return eJH;
            }
            protected override EHH I(GIH record)
            {
                EJH eJH = new EJH((BIH)record, this.g, this.j);
                eJH.du = this.library;
                return eJH;
            }
            protected override void Z(EHH record)
            {
                // du is set before base.Z, so the track already points to its library while the
                // base class handles it.
                NLH.I(record).du = this.library;
                base.Z(record);
                this.lastTrackId = Math.Max(this.lastTrackId, NLH.I(record).AB);
            }
            public bool ContainsId(int id)
            {
                // True when FindById's result is not the same object as TLH.I.
                return !object.ReferenceEquals(this.FindById(id), TLH.I);
            }
            public EJH FindById(int id)
            {
                foreach (object item in this)
                {
                    EJH eJH = NLH.I(item);
                    if (eJH.AB == id)
                    {
                        return eJH;
                    }
                }
                return null;
            }
            /// <summary>
            /// Compares against the track's Z and returns the first match in collection order, or
            /// null.
            /// </summary>
            public EJH FindByPersistentId(ulong persistentId)
            {
                foreach (object item in this)
                {
                    EJH eJH = NLH.I(item);
                    if (eJH.Z == persistentId)
                    {
                        return eJH;
                    }
                }
                return null;
            }
            public bool RemoveById(int id)
            {
                return base.el(this.FindById(id));
            }
            public new EJH this[int index]
            {
                get
                {
                    return NLH.I(base[index]);
                }
            }
        }
        public class ArtistCollection : FHH
        {
            private int lastArtistId;
            /// <summary>
            /// Passes the artist magic strings, NJH.I(2279) and the fixed header size of 68 to the
            /// base collection.
            /// </summary>
            public ArtistCollection(GIH record, ITunesLibrary library, BHH encoding) : base(record, "lpih", "dyalp", NJH.I(2279), encoding, library.ArtistHeaderSize)
            {
            }
            protected override EHH I(GIH record)
            {
                FJH fJH = new FJH((BIH)record, this.g, this.j);
                return fJH;
            }
            protected override void Z(EHH record)
            {
                base.Z(record);
                this.lastArtistId = Math.Max(this.lastArtistId, PLH.I(record).AB);
            }
            public FJH AddArtist(string name)
            {
                // The new artist gets the next id after the largest AB recorded by the Z override.
                FJH artist = new FJH(this.lastArtistId + 1, JJH.I(), name, this.g, this.j);
                base.BB(artist);
                return artist;
            }

            public bool ContainsId(int id)
            {
                return !object.ReferenceEquals(this.FindById(id), ULH.I);
            }

            public FJH FindById(int id)
            {
                foreach (object item in this)
                {
                    FJH fJH = PLH.I(item);
                    if (fJH.AB == id)
                    {
                        return fJH;
                    }
                }
                return null;
            }

            public FJH FindByName(string name)
            {
                foreach (object item in this)
                {
                    FJH fJH = PLH.I(item);
                    // Compares the ArtisName string with string.Equals, so the match is ordinal
                    // and case-sensitive, and the first match wins.
                    if (string.Equals(fJH.Z.en(HohmKind.ArtisName), name))
                    {
                        return fJH;
                    }
                }
                return null;
            }

            public bool RemoveById(int id)
            {
                return base.el(this.FindById(id));
            }

            public new FJH this[int index]
            {
                get
                {
                    return PLH.I(base[index]);
                }
            }
        }
        public class AlbumCollection : FHH
        {
            private int lastAlbumId;
            /// <summary>
            /// Passes the album magic strings, NJH.I(2292) and the fixed header size of 76 to the
            /// base collection.
            /// </summary>
            public AlbumCollection(GIH record, ITunesLibrary library, BHH encoding) : base(record, "dsph", "aylp", NJH.I(2292), encoding, library.AlbumHeaderSize)
            {
            }
            protected override EHH I(GIH record)
            {
                return new HJH((BIH)record, this.g, this.j);
            }
            public HJH AddAlbum(string name, ulong persistentId, string artist, string albumArtist)
            {
                int num = this.lastAlbumId + 1;
                HJH Result = new HJH(num, JJH.I(), persistentId, name, this.g, artist, albumArtist, string.Empty, this.j);
                // Albums added this way always get the kind GJH.I, while the other overload takes
                // the kind as a parameter.
                Result.Z = GJH.I;
                base.BB(Result);
                return Result;
            }
            public HJH AddAlbum(string name, string key, GJH kind)
            {
                int num = this.lastAlbumId + 1;
                // This overload sets the persistent id to 0 and the artist fields to empty, and
                // stores key so FindByKey can find the album later.
                HJH hJH = new HJH(num, JJH.I(), 0uL, name, this.g, string.Empty, string.Empty, key, this.j);
                hJH.Z = kind;
                base.BB(hJH);
                return hJH;
            }
            protected override void Z(EHH record)
            {
                base.Z(record);
                // base.Z runs first, and then the largest album id is kept so both AddAlbum
                // overloads can take the next one.
                this.lastAlbumId = Math.Max(this.lastAlbumId, OLH.I(record).AB);
            }
            public bool ContainsId(int id)
            {
                return !object.ReferenceEquals(this.FindById(id), VLH.I);
            }
            public HJH FindById(int id)
            {
                foreach (object item in this)
                {
                    HJH hJH = OLH.I(item);
                    if (hJH.AB == id)
                    {
                        return hJH;
                    }
                }
                return null;
            }
            public HJH FindByKey(string key)
            {
                foreach (object item in this)
                {
                    HJH hJH = OLH.I(item);
                    string dB = hJH.DB;
                    // Albums with a null or empty DB never match, and the key comparison is
                    // ordinal.
                    if (!string.IsNullOrEmpty(dB) && string.Equals(key, dB))
                    {
                        return hJH;
                    }
                }
                return null;
            }
            public bool RemoveById(int id)
            {
                return base.el(this.FindById(id));
            }
            public new HJH this[int index]
            {
                get
                {
                    return OLH.I(base[index]);
                }
            }
        }
        #endregion Inner Types
    }
}
