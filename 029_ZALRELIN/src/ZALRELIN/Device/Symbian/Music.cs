/*
 * Wraps one audio file found on a Symbian device as an IAudio item. The nested MusicRecord is
 * filled once from an IDeviceFileInfo in the constructor, and each metadata property reads from or
 * writes to that record. Content transfer through Get, Put and Open is handed to the shared
 * FileManager using the record's device path. Tag fields such as artist, album, genre, year,
 * duration and MIME type report fixed empty values and discard writes. Thumbnail reads complete
 * through a DummyAsyncTask, and saving, setting thumbnails and media scanning throw
 * NotSupportedException.
 */
using System;
using System.IO;
using System.Drawing;

namespace ZALRELIN.Device.Symbian
{
    internal class Music : DataItem<Music.MusicRecord>, IAudio
    {
        #region DataRecord
        /// <summary>
        /// Plain field bag held by the DataItem base as Record; the fields are public so
        /// FromFileInfo and the wrapper properties can touch them directly.
        /// </summary>
        public class MusicRecord : DataRecord
        {
            public int id;
            public string name;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public StoreMedium storeMedium = StoreMedium.Local;
            public MediaType type = MediaType.Music;

            /// <summary>
            /// Copies each field from a device file listing. Example: Name "Song.MP3" with Path
            /// "\\E:\Sounds\Song.MP3" gives name "Song", filename "Song.MP3", extension "MP3" (dot
            /// trimmed, case kept) and storeMedium Card. A name with no extension yields an empty
            /// extension.
            /// </summary>
            public void FromFileInfo(IDeviceFileInfo fileInfo)
            {
                // The id is reset to 0 here, and MusicList.AddMusic does not assign another, so
                // music items report Id 0.
                this.id = 0;
                this.name = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
                this.filename = fileInfo.Name;
                this.extension = System.IO.Path.GetExtension(fileInfo.Name).TrimStart(new char[] { '.' });
                this.path = fileInfo.Path;
                this.filesize = fileInfo.Length;
                // The listing offers only a last-write time, so it serves as both the added and
                // the modified time.
                this.addedTime = fileInfo.LastWriteTime;
                this.modifiedTime = fileInfo.LastWriteTime;
                // string.Contains is ordinal and case-sensitive: a path containing "C:" counts as
                // phone memory, and anything else, including a lowercase "c:", counts as the
                // memory card.
                this.storeMedium = fileInfo.Path.Contains("C:")? StoreMedium.Local: StoreMedium.Card;
            }
        }
        #endregion

        /// <summary>
        /// Shared file access object; each transfer and stream call below goes through it.
        /// </summary>
        private FileManager fileManager;

        public Music(FileManager fileManager, IDeviceFileInfo fileInfo)
        {
            this.fileManager = fileManager;
            this.Record.FromFileInfo(fileInfo);
        }

        #region IMobileItemSync 成员

        /// <summary>
        /// Writes the provider's data to the device path taken from the record; the FileManager
        /// returns the task that reports completion.
        /// </summary>
        public IAsyncTask Put(IFileProvider stream, SyncCompletedHandler completed, object userState)
        {
            return this.fileManager.PutFile(this.Path, stream, completed, userState);
        }

        public IAsyncTask Get(IFileConsumer destStream, SyncCompletedHandler completed, object userState)
        {
            return this.fileManager.GetFile(this.Path, destStream, completed, userState);
        }

        public IAsyncTask GetThumbnail(IFileConsumer destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            // No thumbnail is read for audio; a DummyAsyncTask built with false, the callback and
            // the user state is returned instead.
            return new DummyAsyncTask(false, completed, userState); 
        }

        public IAsyncTask SetThumbnail(IFileProvider sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IMedia 成员

        /// <summary>
        /// Opens a stream on the device file through FileManager, using the same record path as Get
        /// and Put.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return this.fileManager.Open(this.Path, access, options);
        }
        /// <summary>
        /// The only writable metadata: setting it changes the record name, not the file name or
        /// path on the device.
        /// </summary>
        public string Title
        {
            get
            {
                return this.Record.name;
            }
            set
            {
                this.Record.name = value;
            }
        }

        public string FileName
        {
            get
            {
                return this.Record.filename;
            }
        }

        public string Extension
        {
            get
            {
                return this.Record.extension;
            }
        }

        public string Path
        {
            get
            {
                return this.Record.path;
            }
        }

        public long Size
        {
            get
            {
                return this.Record.filesize;
            }
        }

        public DateTime AddedTime
        {
            get
            {
                return this.Record.addedTime;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return this.Record.modifiedTime;
            }
        }


        public StoreMedium StoreMedium
        {
            get
            {
                return this.Record.storeMedium;
            }
        }

        public MediaType MediaType
        {
            get
            {
                return this.Record.type;
            }
        }

        public MediaAttributes Attributes
        {
            get
            {
                return MediaAttributes.None;
            }
        }

        public MediaCategoryType Category
        {
            get
            {
                return MediaCategoryType.Music;
            }
        }

        #endregion

        #region IMetaInfo 成员

        public object Id
        {
            get
            {
                return this.Record.id;
            }
        }

        #endregion

        #region IPlayableMedia 成员

        public double Duration
        {
            get
            {
                return 0.0;
            }
        }

        public string MimeType
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region IAudio 成员

        /// <summary>
        /// Tag properties have no backing field: reads give empty or zero values, and the setters
        /// discard what they receive.
        /// </summary>
        public string Artist
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public string Album
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public string Genre
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public int Year
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }


        #endregion

        #region IMobileItemSync 成员 其中


        public IAsyncTask MediaScanner(string destPath, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
