/*
 * Wraps one local file for sync work: direct stream access, asynchronous copies to or from
 * IFileConsumer and IFileProvider objects, and thumbnail creation. The media type is derived from
 * the file name once, in the constructor, and it decides how GetThumbnail builds its output. Each
 * asynchronous method starts its task before returning it.
 */
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Summary description for <see cref="FileMediaHelper"/>.
	/// </summary>
    public sealed class FileMediaHelper
    {
        #region Private Members
        private FileInfo fileInfo;
        /// <summary>
        /// Can change after construction, because the audio and video thumbnail path passes this
        /// field by ref to the media info helper.
        /// </summary>
        private MediaType mediaType;
        #endregion

        #region Constructor
        public FileMediaHelper(string fileName)
        {
            this.fileInfo = new FileInfo(fileName);
            this.mediaType = MediaTypeHelper.MediaTypeByFileName(fileName);
        }
        #endregion

        #region Public Methods
        public Stream OpenRead() { return fileInfo.OpenRead(); }
        public Stream Create() { return fileInfo.Create(); }
        /// <summary>
        /// options is not used. Write creates or truncates the file, ReadWrite needs an existing
        /// file, and any other access value gives null.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            switch (mode)
            {
            case FileStreamAccess.Write:
                return fileInfo.Create();
            case FileStreamAccess.Read:
                return fileInfo.OpenRead();
            case FileStreamAccess.ReadWrite:
                return fileInfo.Open(FileMode.Open, FileAccess.ReadWrite);
            }
            return null;
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            
            // Copies the local file into storage. Put below copies in the opposite direction.
            AsyncTask task = new FileProvider(fileInfo.FullName). CopyToAsync(storage, completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Put(IFileProvider stream, SyncCompletedHandler completed, object userState)
        {
                AsyncTask task = stream.CopyToAsync(new FileConsumer(fileInfo), completed, userState);
                task.Start();
                return task;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            // The lambda captures storage and resolution, and the task's own work state is
            // ignored.
            AsyncTaskWorkCallback c = (t, us) =>
            {
                return GetThumbnailWorker(t, storage, resolution);
            };

            // AsyncTaskWorkCallback
            AsyncTask task = new AsyncTask(c, null, completed, userState);
            task.Start();
            return task;
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Returns true when a thumbnail was saved, for an image or for audio and video.
        /// </summary>
        private bool GetThumbnailWorker(AsyncTask task, IFileConsumer storage, Size resolution)
        {
            switch (mediaType)
            {
            case MediaType.Image:
                using (Image image = GetThumbnailImage(resolution))
                {
                    if (image != null)
                    {
                        // SequentialScan is requested for the output. For a DeviceFileInfoConsumer
                        // with no shared buffered stream yet, this flag yields the raw unbuffered
                        // stream.
                        using (Stream outStream = storage.Create(FileOptions.SequentialScan))
                        {
                            image.Save(outStream, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        return true;
                    }
                }

                break;
            case MediaType.Audio:
            case MediaType.Video:
                byte[] thumbnail = null;
                // The helper may return thumbnail bytes and may update mediaType through ref. When
                // no bytes come back, no output is created and false is returned.
                Syromex.Multimedia.IMediaFileInfo mediaInfo = Multimedia.MediaInfoHelper.GetMediaInfo(task, FileProvider.FromFile(fileInfo), resolution, ref thumbnail, ref mediaType);
                if (thumbnail != null)
                {
                    using (Stream outStream = storage.Create(FileOptions.SequentialScan))
                    {
                        System.IO.StreamHelper.FixSizeWrite(outStream, thumbnail, 0, thumbnail.Length);
                    }
                    return true;
                }
                break;
            }
            return false;
        }

        public Image GetThumbnailImage(System.Drawing.Size resolution)
        {
            try
            {
                if (fileInfo.Exists)
                {
                    using (Stream stream = fileInfo.OpenRead())
                    {
                        using (Image image = Image.FromStream(stream))
                        {
                            // The source stream and the decoded image are disposed on return. The
                            // caller receives only StretchImage's result and owns it, as
                            // GetThumbnailWorker shows with its using block.
                            return ZALRELIN.Common.ImageUtils.StretchImage(image, resolution, ZALRELIN.Common.StretchSizeMode.KeepRatioCounting, false);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ZALRELIN.Common.Loger.Write("GetThumbnailImage Error:", ex);
            }

            // Reached when the file is missing or when a step threw an exception, which has
            // already been logged.
            return null;
        }
        #endregion
    }
}
