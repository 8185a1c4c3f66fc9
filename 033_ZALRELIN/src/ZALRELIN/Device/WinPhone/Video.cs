using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Device.MTP;

#if !WindowsCE
using System.Drawing.Imaging;
#endif

namespace ZALRELIN.Device.WinPhone
{
    internal class Video : DataItem<Video.VideoRecord>, IVideo
    {
        internal class VideoRecord : DataRecord
        {
            public long id;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public double duration;
            public long fileSize;
            public string mimeType = string.Empty;
            public System.Drawing.Size Resolution = new Size();

            public DateTime addedTime;
            public DateTime modifiedTime;
            public StoreMedium storeMedium = StoreMedium.Internal;
            public MediaType type = MediaType.Video;
            public MediaCategoryType category = MediaCategoryType.Album;

            public string album;
            public string artist;
            public string genre;
            public int year;

            public VideoRecord()
            {
            }

            public VideoRecord(string path, long id)
            {
                this.id = id;
                this.title = System.IO.Path.GetFileNameWithoutExtension(path);
                this.path = path;
                this.filename = System.IO.Path.GetFileName(path);
                this.extension = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' });

                FileInfo info = new FileInfo(path);
                fileSize = info.Length;
                addedTime = info.CreationTime;
                modifiedTime = info.LastWriteTime;
            }
        };

        private VideoFolder folder;
        private MediaAttributes attrs;
        private MtpFileObject wpdVideoObject;

        public Video(VideoFolder folder, int id, string path)
        {
            this.folder = folder;
            this.Record = new VideoRecord(path, id);
        }
        public Video(VideoFolder folder, MtpFileObject wpd, string path)
        {
            this.folder = folder;
            this.wpdVideoObject = wpd;
            Record = new VideoRecord();
            if (wpd != null)
            {
                Record.filename = wpdVideoObject.Name;
                Record.title = System.IO.Path.GetFileNameWithoutExtension(wpdVideoObject.Name);
                Record.path = wpdVideoObject.FullPath;
                Record.extension = System.IO.Path.GetExtension(Record.filename).Replace('.', ' ').TrimStart();
            }
        }

        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            DataItemState state = this.ItemState;
            switch (state)
            {
                case DataItemState.NonChanged:
                    break;

                case DataItemState.Added:
                    break;

                case DataItemState.Changed:
                    break;

                case DataItemState.Removed:
                    if (wpdVideoObject != null)
                    {
                        wpdVideoObject.deleteMtpFile();
                    }
                    AcceptChanges();
                    break;

                default:
                    break;
            }
            return true;
        }
        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.OK)
            {
                AcceptChanges();
            }
        }
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            SyncItemAsyncTask task = new SyncItemAsyncTask(new AsyncTaskWorkCallback(OnSaveWork), null, OnSaveCompleted, userState, callback, this);
            task.Start();
            return task;
        }

        public IAsyncTask Put(IFileProvider stream, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.OnWriteWork), stream, completed, userState);
            task.Start();
            return task;
        }

        private bool OnReadThumbnailWork(AsyncTask task, object userState)
        {
            bool ret = false;
            IFileConsumer consumer = (IFileConsumer)userState;
            uint thumbLength = 0;
            Stream stream = null;

            if (stream != null)
            {
                try
                {
                    using (Stream outStream = consumer.Create(FileOptions.None))
                    {
                        byte[] readed = new byte[thumbLength * 2];
                        int len;
                        do
                        {
                            len = stream.Read(readed, 0, (int)(thumbLength) * 2);
                            outStream.Write(readed, 0, len);
                        } while (len > 0);
                        outStream.Close();
                        stream.Dispose();
                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                    string errMsg = ex.ToString();
                    System.Diagnostics.Trace.WriteLine("Video::OnReadThumbnailWork error=" + errMsg);
                    throw ex;
                }
            }

            return ret;
        }
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.OnReadThumbnailWork), storage, completed, userState);
            task.Start();
            return task;
        }
        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.OnReadWork), storage, completed, userState);
            task.Start();
            return task;
        }
        private bool OnReadWork(AsyncTask task, object userState)
        {
            bool ret = false;
            IFileConsumer consumer = (IFileConsumer)userState;
            uint fileLength = 0x42400; // fileLength = 271,360 

            System.IO.Stream stream = wpdVideoObject.readMtpFile(task);

            if (stream != null)
            {
                try
                {
                    using (Stream outStream = consumer.Create(FileOptions.None))
                    {
                        byte[] readed = new byte[fileLength * 2];
                        int len;
                        do
                        {
                            len = stream.Read(readed, 0, (int)(fileLength) * 2);
                            outStream.Write(readed, 0, len);
                        } while (len > 0);
                        outStream.Close();
                        stream.Dispose();
                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                    string errMsg = ex.ToString();
                    System.Diagnostics.Trace.WriteLine("Video::OnReadWork error=" + errMsg);
                }
            }
            return ret;
        }
        private bool OnWriteWork(AsyncTask task, object userState)
        {
            bool ret = false;
            IFileProvider provider = (IFileProvider)userState;
            if (folder.Owner.Device.MTPDevice != null)
            {
                if (this.Record.filename.Length > 0)
                {
                    //save file
                    MtpFileObject parent = folder.Owner.Device.MTPDevice.GetMtpFolderByPath(folder.Path);
                    if (parent == null)
                    {
                        parent = folder.Owner.Device.MTPDevice.CreateFolder(folder.Path);
                    }

                    //write file via WPD
                    using (Stream source = provider.OpenRead(FileOptions.None))
                    {
                        wpdVideoObject = new MtpFileObject(parent.MTPDevice, parent, Record.filename, null, MTP_File_Type.MTP_File_Type_Video);
                        ret = wpdVideoObject.writeMtpFile(task, source);
                    }
                }
            }
            if (ret)
            {
                this.AcceptChanges();
            }
            return ret;
        }


        public System.IO.Stream Open(FileStreamAccess access, FileOptions options)
        {
            if (access == FileStreamAccess.Read)
            {
                return wpdVideoObject.readMtpFile(null);
            }
            return null;
        }

        #region IVideo Members

        public Size Resolution
        {
            get
            {
                ulong widthOfVideo = 0;
                ulong heightOfVideo = 0;
                return new System.Drawing.Size((int)widthOfVideo, (int)heightOfVideo);
            }
        }

        public double Duration
        {
            get
            {
                ulong durationOfVideo = 0;
                return durationOfVideo / 1000d;
            }
        }

        #endregion

        #region IPlayableMedia Members

        public string MimeType
        {
            get { return Record.mimeType; }
        }

        #endregion

        #region IMusic Members

        public string Artist
        {
            get
            {
                return Record.artist;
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
                return Record.album;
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
                return Record.genre;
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

        #endregion

        #region IMedia Members

        public string Title
        {
            get
            {
                if (this.wpdVideoObject != null)
                {
                    return System.IO.Path.GetFileNameWithoutExtension(wpdVideoObject.Name);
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
                if (wpdVideoObject != null)
                {
                    return wpdVideoObject.Name;
                }
                return null;
            }
            set
            {
                Record.filename = value;
                Record.extension = System.IO.Path.GetExtension(Record.filename).Replace('.', ' ').TrimStart();
                Record.title = System.IO.Path.GetFileNameWithoutExtension(Record.filename);
            }
        }

        public string Path
        {
            get
            {
                if (this.wpdVideoObject != null)
                {
                    return wpdVideoObject.FullPath;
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
                if (wpdVideoObject == null)
                {
                    return Record.extension ?? string.Empty;
                }
                if (!string.IsNullOrEmpty(wpdVideoObject.Name))
                {
                    return System.IO.Path.GetExtension(wpdVideoObject.Name).Replace('.', ' ').TrimStart();
                }
                return string.Empty;
            }
        }

        public long Size
        {
            get
            {
                if (this.wpdVideoObject != null)
                {
                    return this.wpdVideoObject.FileSize;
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
            get
            {
                return attrs;
            }
        }

        public MediaCategoryType Category
        {
            get { return Record.category; }
        }

        #endregion
        #region IObjectIdKeyDataItem
        public string Id
        {
            get 
            {
                if (this.wpdVideoObject != null)
                {
                    return this.wpdVideoObject.ObjectID;
                }
                return null; 
            }
        }

        object IObjectIdKeyDataItem.Id
        {
            get 
            {
                if (this.wpdVideoObject != null)
                {
                    return this.wpdVideoObject.ObjectID;
                }
                return null; 
            }
        }
        #endregion
    }
}
