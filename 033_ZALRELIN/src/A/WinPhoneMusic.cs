/*
 * Represents one audio item in an album. Its metadata lives in a MusicRecord held in BT, and an
 * optional device file object lives in `file`. Most getters read from the device file when it is
 * present and fall back to the record when it is null. Transfers are ITK or ZTB tasks. GB uploads
 * a data source into the album's folder on the device. HB and FB stream data into a data target.
 * AB runs a sync task whose callback deletes the device file. A successful upload, delete or sync
 * calls AU to accept the pending changes.
 */
namespace A
{
    #region Using Directives

    using System;

    using ZALRELIN.Device;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;

    #endregion

    #region Class WinPhoneMusic

    /// <summary>
    /// BT, the record slot from the GTB base, holds a MusicRecord in every constructed instance;
    /// both constructors assign it.
    /// </summary>
    internal class WinPhoneMusic : GTB<WinPhoneMusic.MusicRecord>, BDI, IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable, IPictureDimensions
    {
        /// <summary>
        /// Owning album; Upload reaches the device storage through album.IGB.PS.VC and uses
        /// album.LB as the target folder path.
        /// </summary>
        private WinPhoneMusicAlbum album;
        private QXH syncStatus;
        /// <summary>
        /// Device file for this item; null until Upload creates it or the second constructor
        /// receives one, and many getters branch on it.
        /// </summary>
        private AZD file;

        #region Constructors

        /// <summary>
        /// Builds the record from a local path: name, extension, size and times come from FileInfo,
        /// so reading the length throws FileNotFoundException if the path does not exist. The
        /// device file stays null.
        /// </summary>
        public WinPhoneMusic(WinPhoneMusicAlbum album, int id, string path)
        {
            this.album = album;

            BT = new WinPhoneMusic.MusicRecord(path, id);
        }

        public WinPhoneMusic(WinPhoneMusicAlbum album, AZD file, string path)
        {
            this.album = album;

            this.file = file;
            BT = new WinPhoneMusic.MusicRecord();

            if (file != null)
            {
                BT.Z = ((BZD)this.file).BB;
                BT.fn = Path.GetFileNameWithoutExtension(((BZD)this.file).BB);
                BT.BB = ((BZD)this.file).I;

                // Path.GetExtension gives ".mp3" for "song.mp3", Replace turns it into " mp3" and
                // TrimStart yields "mp3".
                BT.AB = Path.GetExtension(BT.Z).Replace('.', ' ').TrimStart();
            }
        }
        #endregion

        /// <summary>
        /// Status Z deletes the device file and then accepts changes, only when the delete
        /// succeeds or there is no device file; a failed delete fails the task.
        /// </summary>
        protected virtual bool TU(ITK task, object state)
        {
            IWH status = FAB;

            switch (status)
            {
                case IWH.Z:
                    bool deleted = file == null || file.I();
                    if (deleted)
                    {
                        AU();
                    }

                    return deleted;
            }

            // Every status other than IWH.Z succeeds without touching the device or accepting
            // changes.
            return true;
        }

        /// <summary>
        /// Changes are accepted only when the sync finished with result IHK.GE; any other result
        /// leaves them pending.
        /// </summary>
        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == IHK.GE)
            {
                AU();
            }
        }

        /// <summary>
        /// TU is the work callback and OnSyncCompleted the completion hook; the task is returned
        /// whatever IB reports.
        /// </summary>
        public IDeviceTask AB(SyncItemCompletedHandler completed, object state)
        {
            ZTB task = new ZTB(TU, null, OnSyncCompleted, state, completed, this);

            bool started = task.IB(); // Run contiguously

            return task;
        }

        #region Implemented Interfaces

        #region IMediaItem

        /// <summary>
        /// The source is passed as the task state, so Upload receives it as its `state` argument.
        /// </summary>
        public IDeviceTask GB(IDataSource source, SyncCompletedHandler completed, object state)
        {
            ITK task = new ITK(Upload, source, completed, state);

            bool started = task.IB(); // Run synchrously

            return task;
        }

        /// <summary>
        /// Copies in chunks of bufferSize × 2 bytes until Read returns 0.
        /// </summary>
        private bool WriteThumbnail(ITK task, object state)
        {
            bool result = false;
            IDataTarget target = (IDataTarget)state;

            // The buffer is twice this size: 271360 × 2 = 542720 bytes per Read.
            uint bufferSize = 271360;

            Stream source = JQL.I;
            if (source != null)
            {
                try
                {
                    using (Stream output = target.FF(FileOptions.None))
                    {
                        byte[] buffer = new byte[bufferSize * 2];
                        int read;
                        do
                        {
                            read = source.Read(buffer, 0, ((int)bufferSize) * 2);
                            // The last pass reads 0, writes nothing and ends the loop.
                            output.Write(buffer, 0, read);
                        }
                        while (read > 0);

                        output.Close();
                        source.Dispose();
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the source is disposed and the trace is written, and the
                    // exception is rethrown to the task, unlike WriteFile, which returns false.
                    if (source != null)
                    {
                        source.Dispose();
                    }

                    string message = ex.ToString();

                    Trace.WriteLine("Pictures.DownloadFile: " + message);
                    throw ex;
                }
            }

            // False when JQL.I returned no stream; nothing is written in that case.
            return result;
        }

        /// <summary>
        /// Creates and starts the task. The size argument is not used.
        /// </summary>
        public IDeviceTask HB(IDataTarget target, Size size, SyncCompletedHandler completed, object state)
        {
            ITK task = new ITK(WriteThumbnail, target, completed, state);
            bool started = task.IB();
            return task;
        }

        /// <summary>
        /// Replacing this item's thumbnail from a source is not supported and always throws.
        /// </summary>
        public IDeviceTask IB(IDataSource source, SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// IB is not called here, unlike in GB and HB.
        /// </summary>
        public IDeviceTask FB(IDataTarget target, SyncCompletedHandler completed, object state)
        {
            ITK task = new ITK(WriteFile, target, completed, state);

            return task;
        }

        /// <summary>
        /// Streams the device file into the target; `file` must be non-null here, because it is
        /// dereferenced before any check. Exceptions are traced and turned into a false result.
        /// </summary>
        private bool WriteFile(ITK task, object state)
        {
            bool result = false;
            IDataTarget target = (IDataTarget)state;

            uint bufferSize = 271360;

            Stream source = file.I(task);
            if (source != null)
            {
                try
                {
                    using (Stream output = target.FF(FileOptions.None))
                    {
                        byte[] buffer = new byte[bufferSize * 2];
                        int read;
                        do
                        {
                            read = source.Read(buffer, 0, ((int)bufferSize) * 2);
                            output.Write(buffer, 0, read);
                        }
                        while (read > 0);

                        output.Close();
                        source.Dispose();
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    if (source != null)
                    {
                        source.Dispose();
                    }

                    string message = ex.ToString();

                    Trace.WriteLine("Pictures.DownloadThumbnail: " + message);
                }
            }

            return result;
        }

        /// <summary>
        /// Succeeds only when the device storage exists and the record has a non-empty name Z. The
        /// album folder is looked up with VC.Z and created with VC.I if missing. A new device file
        /// named BT.Z is then written from the input stream. `file` is replaced before the write
        /// result is known.
        /// </summary>
        private bool Upload(ITK task, object state)
        {
            bool result = false;
            IDataSource source = (IDataSource)state;

            if (album.IGB.PS.VC != null)
            {
                if (BT.Z.Length > 0)
                {
                    AZD folder = album.IGB.PS.VC.Z(album.LB);
                    if (folder == null)
                    {
                        folder = album.IGB.PS.VC.I(album.LB);
                    }

                    using (Stream input = source.QF(FileOptions.None))
                    {
                        file = new AZD(((BZD)folder).I, folder, BT.Z, null, WYD.ID);
                        result = file.I(task, input);
                    }
                }
            }

            if (result == true)
            {
                AU();
            }

            return result;
        }

        /// <summary>
        /// Only kind ZIL.SE yields a stream, opened from the device file; every other kind returns
        /// null.
        /// </summary>
        public Stream EB(ZIL kind, FileOptions options)
        {
            if (kind == ZIL.SE)
            {
                return file.I(XPL.I);
            }

            return null;
        }

        /// <summary>
        /// Always reports a 0×0 size.
        /// </summary>
        public Size QM
        {
            get
            {
                Size size = new Size(0, 0);

                return size;
            }
        }

        /// <summary>
        /// Duration is fixed at 0 ms, so 0.0 seconds; the division converts milliseconds to
        /// seconds.
        /// </summary>
        public double PM
        {
            get
            {
                ulong duration = 0;

                return (double)duration / 1000.0;
            }
        }

        public string NB
        {
            get { return BT.CB; }
        }

        public string SM
        {
            get
            {
                return BT.EB;
            }
            set
            {
                BT.EB = value;
            }
        }

        public string TM
        {
            get
            {
                return BT.DB;
            }
            set
            {
                BT.DB = value;
            }
        }

        public string UM
        {
            get
            {
                return BT.FB;
            }
            set
            {
                BT.FB = value;
            }
        }
        public int WM
        {
            get
            {
                return BT.fv;
            }
            set
            {
                BT.fv = value;
            }
        }
        #endregion

        #region IMediaItemInfo

        /// <summary>
        /// With a device file the title is derived from the file's name, so a value set here is
        /// stored in the record but only read back while `file` is null.
        /// </summary>
        public string Title
        {
            get
            {
                if (file != null)
                {
                    return Path.GetFileNameWithoutExtension(((BZD)file).BB);
                }

                return BT.fn;
            }

            set
            {
                BT.fn = value;
            }
        }

        /// <summary>
        /// The getter returns the device file's name or null, while the setter writes only the
        /// record. For "a.mp3" it sets Z "a.mp3", AB "mp3" and fn "a", so a record-only item reads
        /// back null.
        /// </summary>
        public string KB
        {
            get
            {
                if (file != null)
                {
                    return ((BZD)file).BB;
                }

                return null;
            }

            set
            {
                BT.Z = value;
                BT.AB = Path.GetExtension(BT.Z).Replace('.', ' ').TrimStart();
                BT.fn = Path.GetFileNameWithoutExtension(BT.Z);
            }
        }

        public string LB
        {
            get
            {
                if (file != null)
                {
                    return ((BZD)file).I;
                }

                return BT.BB;
            }

            set
            {
                BT.BB = value;
            }
        }

        /// <summary>
        /// Without a file, the extension stored in the record is returned.
        /// </summary>
        public string MB
        {
            get
            {
                if (file == null)
                {
                    return BT.AB;
                }

                // A device file with an empty name yields an empty extension rather than a call to
                // Path.GetExtension.
                if (string.IsNullOrEmpty(((BZD)file).BB) == false)
                {
                    return Path.GetExtension(((BZD)file).BB).Replace('.', ' ').TrimStart();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Size comes only from the device file; without one it is 0 and the record's fp is not
        /// consulted.
        /// </summary>
        public long QB
        {
            get
            {
                if (file != null)
                {
                    return file.I;
                }

                return 0;
            }
        }

        public DateTime RB
        {
            get { return BT.ft; }
        }

        public DateTime SB
        {
            get { return BT.fu; }
        }

        public PXH JB
        {
            get { return BT.fq; }
        }

        public MediaType PB
        {
            get { return BT.fr; }
        }

        #endregion

        #region IDataSync

        public QXH OB
        {
            get { return syncStatus; }
        }

        #endregion
        #region IMediaPlaylist

        public MediaCategoryType RM
        {
            get { return BT.fs; }
        }

        /// <summary>
        /// The device file's AB serves as the identifier; null when there is no file.
        /// </summary>
        public string TB
        {
            get
            {
                if (file != null)
                {
                    return ((BZD)file).AB;
                }

                return null;
            }
        }

        #endregion
        #endregion


        /// <summary>
        /// Same value as the public TB, exposed as object for IObjectIdentifiable.
        /// </summary>
        object IObjectIdentifiable.TB
        {
            get
            {
                if (file != null)
                {
                    return ((BZD)file).AB;
                }

                return null;
            }
        }




        #region Nested Types

        /// <summary>
        /// Plain field bag for one item: fm id, fn title, Z file name, AB extension, BB folder or
        /// path, fp size, ft and fu creation and last-write times.
        /// </summary>
        internal class MusicRecord : HTB
        {
            public Size I;
            public long fm;
            public string fn;
            public string Z;
            public string AB;
            public string BB;
            public double fo;
            public long fp;
            public string CB;
            public PXH fq;
            public MediaType fr;
            public MediaCategoryType fs;
            public DateTime ft;
            public DateTime fu;
            public string DB;
            public string EB;
            public string FB;
            public int fv;

            /// <summary>
            /// Defaults shared by both constructors: size from TQL.I, empty CB, fq PXH.XD, fr
            /// MediaType.Video and fs MediaCategoryType.Playlist.
            /// </summary>
            public MusicRecord()
            {
                Size size = default(Size);
                TQL.I(ref size);

                I = size;
                CB = string.Empty;
                fq = PXH.XD;
                fr = MediaType.Video;
                fs = MediaCategoryType.Playlist;
            }

            public MusicRecord(string path, long id)
            {
                Size size = default(Size);
                TQL.I(ref size);

                I = size;
                CB = string.Empty;
                fq = PXH.XD;
                fr = MediaType.Video;
                fs = MediaCategoryType.Playlist;

                fm = id;

                fn = Path.GetFileNameWithoutExtension(path);
                BB = path;
                Z = Path.GetFileName(path);
                // TrimStart('.') gives the same "mp3" as the Replace and TrimStart form used in
                // WinPhoneMusic.
                AB = Path.GetExtension(path).TrimStart(new char[] { '.' });

                // The FileInfo calls hit the local file system; Length throws
                // FileNotFoundException if the path is missing.
                FileInfo info = new FileInfo(path);
                fp = info.Length;
                ft = info.CreationTime;
                fu = info.LastWriteTime;
            }
        }
        #endregion
    }

    #endregion
}
