/*
 * Represents one music track on a Windows Phone reached over MTP, keeping a MusicRecord of
 * metadata alongside an optional MtpFileObject. A track found on the device is built from its MTP
 * object. A track added by path has only the record until Put uploads it and creates the MTP
 * object. Get, Put and Save each wrap a work method in an AsyncTask that is started before it is
 * returned, and Get and Put hand the caller's storage or source to the work as its userState.
 * Name, path, extension, size and id read the MTP object first and fall back to the record.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.IO.IsolatedStorage;

    using ZALRELIN.Common;
    using ZALRELIN.Conversion;
    using ZALRELIN.Device.MTP;

    internal class Music : DataItem<Music.MusicRecord>, IAudio
    {
        /// <summary>
        /// Plain metadata record: the path constructor fills the name fields from the path, while
        /// the parameterless one leaves them null for callers to set.
        /// </summary>
        public class MusicRecord : DataRecord
        {
            public string mimeType = string.Empty;
            public StoreMedium storeMedium = StoreMedium.NonRemovableDisk;
            public MediaType type = MediaType.Music;
            public MediaCategoryType category = MediaCategoryType.Music;
            public long id;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public double duration;
            public long fileSize;
            public DateTime addedTime;
            public DateTime modifiedTime;

            public string album;
            public string artist;
            public string genre;
            public int year;

            public MusicRecord() { }

            /// <summary>
            /// For "/Music/song.mp3" and id 7 this gives title "song", filename "song.mp3" and
            /// extension "mp3"; a path with no extension gives an empty extension.
            /// </summary>
            public MusicRecord(string path, long id)
            {
                this.id = id;

                title = System.IO.Path.GetFileNameWithoutExtension(path);
                this.path = path;
                filename = System.IO.Path.GetFileName(path);
                extension = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' });
            }
        }

        private MediaAttributes attrs;

        private MusicList parent;

        private MtpFileObject wpdMusicObject;

        public Music(MusicList parent, string path, int id)
        {
            this.parent = parent;
            Record = new MusicRecord(path, id);
        }

        /// <summary>
        /// A null MTP object leaves filename and path unset, and every MTP-backed property then
        /// falls back to the record.
        /// </summary>
        public Music(MusicList parent, MtpFileObject wpd)
        {
            this.parent = parent;
            this.wpdMusicObject = wpd;
            Record = new MusicRecord();           
            if (wpd != null)
            {
                Record.filename = wpd.Name;
                Record.path = wpd.FullPath;
            }
        }


        #region task work functions

        /// <summary>
        /// Runs inside the Get task. It opens the track through the MTP object and copies it into
        /// the consumer's new stream in blocks of 542720 bytes (twice objectSize) until Read
        /// returns 0. It returns false when the MTP read gives no stream or when the copy throws;
        /// the exception is only traced, not rethrown.
        /// </summary>
        private bool OnReadWork(AsyncTask task, object userState)
        {
            bool flag = false;
            IFileConsumer storage = (IFileConsumer)userState;
            uint objectSize = 271360;
            Stream sourceStream = wpdMusicObject.readMtpFile(task);
            if (sourceStream != null) {
                try
                {
                    using (var stream = storage.Create(FileOptions.None))
                    {
                        byte[] Buffer = new byte[objectSize * 2];
                        int dwordRead;
                        do
                        {
                            dwordRead = sourceStream.Read(Buffer, 0, (int)objectSize * 2);
                            stream.Write(Buffer, 0, dwordRead);
                        }
                        while (dwordRead > 0);
                        stream.Close();

                        sourceStream.Dispose();
                        flag = true;
                    }
                }
                catch (Exception ex)
                {
		            string s = ex.ToString();
                    Trace.WriteLine(String.Format("Music::OnReadWork error={0}",s));
                }
            }          
         
            return flag;
        }

        /// <summary>
        /// Runs inside the Put task and uploads into a "Music" folder under the first MTP storage,
        /// creating that folder when the device lacks it. It needs the MTP device and a non-empty
        /// Record.filename; otherwise nothing is written and false is returned. wpdMusicObject is
        /// replaced before the write, so it points at the new object even if writeMtpFile fails.
        /// AcceptChanges runs only on success, so a failed upload leaves the item's state as it
        /// was.
        /// </summary>
        private bool OnWriteWork(AsyncTask task, object userState)
        {
            bool flag = false;
            
            IFileProvider s = (IFileProvider)userState;
            MtpDevice device = this.parent.MusicManager.Device.MTPDevice;
            if (device != null && Record.filename.Length>0)
            {
                MtpStorage plStorage = device.StorageMtpObjects[0];
                string folderName = plStorage.FullPath + "/Music";
                MtpFileObject folderObject = device.GetMtpFolderByPath(folderName);
               
                //创建目录
                if (folderObject == null)
                {
                    folderObject = device.CreateFolder(folderName);
                }
                if (folderObject != null)
                {
                    using (Stream stream = s.OpenRead(FileOptions.None))
                    {
                        wpdMusicObject = new MtpFileObject(folderObject.MTPDevice,
                            folderObject, Record.filename, null, MTP_File_Type.WMA);
                        flag = wpdMusicObject.writeMtpFile(task, stream);
                    }
                }
	            if (flag)
                {
                    this.AcceptChanges();
                }
            }
            return flag;
        }

        /// <summary>
        /// Only the two deleted states do any work; every other ItemState falls through, and the
        /// method still returns true.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            switch (ItemState)
            {
                case DataItemState.Deleted:
                case DataItemState.OnPCDeleted:
                    {
                        // A track that never had an MTP object, as a track added by path but never
                        // uploaded, has nothing to delete on the device.
                        if (wpdMusicObject != null)
                        {
                            wpdMusicObject.deleteMtpFile();
                        }
                        AcceptChanges();
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Runs after OnSaveWork through the task, and accepts changes only when the result is
        /// Success.
        /// </summary>
        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
            {
                AcceptChanges();
            }
        }
        #endregion

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // The task pairs OnSaveWork with OnSaveCompleted and also receives this track and the
            // per-item callback.
            SyncItemAsyncTask task = new SyncItemAsyncTask(this.OnSaveWork, null, this.OnSaveCompleted, userState,
                callback, this);
            task.Start();
            return task;
        }

        /// <summary>
        /// mtp接口上传
        /// </summary>
        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            // The source goes in as the work's userState, which OnWriteWork casts back to
            // IFileProvider.
            AsyncTask task = new AsyncTask(this.OnWriteWork, source, completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution,
            SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // The storage goes in as userState, and OnReadWork casts it back to IFileConsumer.
            var task = new AsyncTask(OnReadWork, storage, completed, userState);
            task.Start();
            return task;
        }

        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            // Only reading is served, straight from the MTP object and with no task; any other
            // access gives null. This needs wpdMusicObject to be set, as it is for a track loaded
            // from the device or already uploaded.
            if (access == FileStreamAccess.Read)
            {
                return this.wpdMusicObject.readMtpFile(null);
            }
            return null;
        }

        #region IAudio members

        public double Duration
        {
            get
            {
                ulong durationMs = 0;
                return durationMs / 1000.0;
            }
        }

        public string MimeType
        {
            get
            {
                return Record.mimeType;
            }
        }

        public string Artist
        {
            get
            {
                return null;
            }
            set
            {
                Record.artist = value;
            }
        }

        public string Album
        {
            get
            {
                return null;
            }
            set
            {
                Record.album = value;
            }
        }

        public string Genre
        {
            get
            {
                return null;
            }
            set
            {
                Record.genre = value;
            }
        }

        public int Year
        {
            get
            {
                return Record.year;
            }
            set
            {
                Record.year = value;
            }
        }

        public string Title
        {
            get
            {
                // A device-backed track takes its title from the MTP object's name minus the
                // extension. Setting Title changes only the record, so the change does not show
                // while that object exists.
                if (wpdMusicObject != null)
                {
                    return System.IO.Path.GetFileNameWithoutExtension(wpdMusicObject.Name);
                }
                return Record.title;
            }

            set
            {
                Record.title = value;
            }
        }

        public string FileName
        {
            get
            {
                // As with Title, the MTP name takes precedence over the record.
                if (wpdMusicObject != null)
                {
                    return wpdMusicObject.Name;
                }
                return Record.filename;
            }
            set
            {
                Record.filename = value;
            }
        }

        public string Path
        {
            get
            {
                if(wpdMusicObject != null)
                {
                    return wpdMusicObject.FullPath;
                }
                return Record.path;
            }
            set
            {
                Record.path = value;
            }
        }

        public string Extension
        {
            get
            {
                if (wpdMusicObject != null && !String.IsNullOrEmpty(wpdMusicObject.Name))
                {
                    // For "song.mp3", GetExtension gives ".mp3", the dot becomes a space and
                    // TrimStart leaves "mp3", which matches the record's form.
                    return global::System.IO.Path.GetExtension(wpdMusicObject.Name).Replace('.', ' ').TrimStart();
                }
                return Record.extension;
            }
        }

        public long Size
        {
            get
            {
                // A track with no MTP object reports size 0; the record's fileSize is not
                // consulted.
                if (wpdMusicObject != null)
                {
                    return wpdMusicObject.FileSize;
                }
                return 0;
            }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return Record.type; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public MediaCategoryType Category
        {
            get { return Record.category; }
        }

        public string Id
        {
            get
            {
                // The MTP object ID is the key. A track added by path has no ID until Put creates
                // the object, so its Id is null and a lookup by device ID cannot reach it.
                if (wpdMusicObject!=null)
                {
                    return wpdMusicObject.ObjectID;
                }
                return null;
            }
        }

        object IObjectIdKeyDataItem.Id
        {
            get
            {
                // Returns the same value as Id, exposed through the object-typed key interface.
                if (wpdMusicObject != null)
                {
                    return wpdMusicObject.ObjectID;
                }
                return null;
            }
        }
        #endregion

        public MusicManager MusicManager
        {
            get
            {
                // Reaches the manager through the parent list, so a track whose Parent is null
                // throws here.
                return this.parent.MusicManager;
            }
        }

        public MusicList Parent
        {
            get
            {
                return this.parent;
            }

            internal set
            {
                this.parent = value;
            }
        }
    }
}
