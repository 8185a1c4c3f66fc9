/*
 * Represents one photo or video in a phone folder reached over MTP, and moves its bytes to and
 * from the device. A Photo either wraps an existing MtpFileObject or starts with only a
 * PhotoRecord filled in by PhotoList, and most getters prefer the live device object over the
 * record. Put, Get and Save each start an AsyncTask whose worker method (OnWriteWork, OnReadWork
 * or OnSaveWork) does the transfer or delete and calls AcceptChanges on success. OnWriteWork
 * replaces wpdPhotoObject with the newly written file, so later reads and getters use the device
 * copy.
 */
using System;
using System.Drawing;
    using System.Diagnostics;
using System.IO;

using ZALRELIN.Device.MTP;

namespace ZALRELIN.Device.WinPhone {
    internal class Photo : DataItem<Photo.PhotoRecord>, IPhoto {
        private PhotoFolder folder;
        private MediaAttributes attrs;

        /// <summary>
        /// Device-side file. It is null for items added by file name until Put runs, and Open and
        /// Get need it to be set.
        /// </summary>
        private MtpFileObject wpdPhotoObject;
        PhotoType photoType;

        /// <summary>
        /// With a null wpd only the type and folder are stored, and the record keeps its defaults
        /// until the FileName and Path setters fill it. With a device object the names come from
        /// it: Name "IMG_1.jpg" gives filename "IMG_1.jpg" and name "IMG_1".
        /// </summary>
        public Photo(PhotoFolder folder, MtpFileObject wpd, PhotoType Type) {
            photoType = Type;
            wpdPhotoObject = wpd;

            this.folder = folder;
            Record = new PhotoRecord();
            if (wpd != null) {
                Record.filename = wpd.Name;
                Record.name = System.IO.Path.GetFileNameWithoutExtension(wpd.Name);

                Record.path = wpd.FullPath;
                Record.photoType = photoType;
                Record.type = MediaType.Photo;
                // Camera items are recorded as videos, which also makes Category report Video.
                // PhotoList.Add assigns Camera to ".mp4" files.
                if (Record.photoType == PhotoType.Camera)
                    Record.type = MediaType.Video;
            }
        }
        #region IFileMedia Members

        /// <summary>
        /// Only read access is served, by returning the device stream with no task for progress.
        /// Any other access mode yields null rather than an exception.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options) {
            if(access == FileStreamAccess.Read)
                return wpdPhotoObject.readMtpFile(null);
            return null;
        }

        #endregion

        #region IVisualMedia Members

        /// <summary>
        /// Worker for Put, with the source provider as its state. It needs a connected MTPDevice
        /// and a non-empty filename, and otherwise returns false without touching the device. The
        /// target folder is looked up by this photo's folder path and created when missing. A new
        /// file named after Record.filename is then written from the provider's stream.
        /// </summary>
        private bool OnWriteWork(AsyncTask task, object userState) {
            bool result = false;
            IFileProvider provider = (IFileProvider)userState;
            if (this.folder.PhotoManager.Device.MTPDevice != null && Record.filename.Length > 0) {
                MtpFileObject folderMtp;
                folderMtp = this.folder.PhotoManager.Device.MTPDevice.GetMtpFolderByPath(folder.Path);
                if (folderMtp == null)
                    folderMtp = this.folder.PhotoManager.Device.MTPDevice.CreateFolder(folder.Path);
                try {
                    using (Stream stream = provider.OpenRead(FileOptions.None)) {
                        // The new object replaces wpdPhotoObject before the write, so Id, Size and
                        // the other device-backed getters switch to it even if the write then
                        // fails.
                        wpdPhotoObject = new MtpFileObject(folderMtp.MTPDevice, folderMtp, Record.filename, null, MTP_File_Type.MTP_FileType_AllKnownImageFormats);
                        result = wpdPhotoObject.writeMtpFile(task, stream);
                    }
                } catch (Exception ex) {
                    // Any failure is logged with the record name and leaves result false, so
                    // AcceptChanges is skipped and the item keeps its current state.
                    String exMsg = ex.ToString();
                    Trace.WriteLine("Photo::OnWriteWork error=" + exMsg + ",filename = " + Record.name);
                }
            }
            if (result) {
                AcceptChanges();
            }
            return result;
        }

        /// <summary>
        /// Returns at once with the started task. source becomes the worker's state, while
        /// completed and userState go to the completion.
        /// </summary>
        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState) {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(OnWriteWork), source, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Worker for Get: copies the whole device file into a stream created by the consumer. It
        /// returns true only when the copy loop finishes. A null device stream or any exception is
        /// logged and gives false.
        /// </summary>
        private bool OnReadWork(AsyncTask task, object userState) {
            bool result = false;
            IFileConsumer storage = (IFileConsumer)userState;
            uint bufferSize = 271360;
            Stream targetStream = wpdPhotoObject.readMtpFile(task);
            if (targetStream != null) {
                try {
                    using (Stream stream = storage.Create(FileOptions.None)) {
                        // The buffer is twice bufferSize, 542720 bytes, and each Read asks for
                        // that full length.
                        byte[] buffer = new byte[bufferSize * 2];
                        int nReadCnt;
                        do {
                            // Read returns 0 only at the end of the stream. That last pass writes
                            // zero bytes and ends the loop.
                            nReadCnt = targetStream.Read(buffer, 0, (int)(bufferSize * 2));
                            stream.Write(buffer, 0, nReadCnt);
                        } while (nReadCnt > 0);
                        stream.Close();
                        // The device stream is not inside a using, so it is disposed here on
                        // success and again in the catch block on failure.
                        targetStream.Dispose();

                        result = true;
                    }
                } catch (Exception ex) {
                    if (targetStream != null)
                        targetStream.Dispose();
                    String exMsg = ex.ToString();
                    Trace.WriteLine("Photo::OnReadWork error=" + exMsg);
                }
            } else {
                Trace.WriteLine("Photo::OnReadWork error = targetStream null..");
            }
            return result;
        }

        /// <summary>
        /// Same pattern as Put: storage reaches OnReadWork as its state.
        /// </summary>
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState) {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(OnReadWork), storage, completed, userState);
            task.Start();
            return task;
        }

        private bool OnReadThumbnailWork(AsyncTask task, object userState) {
            bool result = false;
            IFileConsumer storage = (IFileConsumer)userState;
            uint bufferSize = 0;
            Stream targetStream = null;
            if (targetStream != null) {
                try {
                    using (Stream stream = storage.Create(FileOptions.None)) {
                        byte[] buffer = new byte[bufferSize / 2];
                        int nReadCnt;
                        do {
                            nReadCnt = targetStream.Read(buffer, 0, (int)(bufferSize / 2));
                            stream.Write(buffer, 0, nReadCnt);
                        } while (nReadCnt > 0);
                        targetStream.Dispose();

                        result = true;
                    }
                } catch (Exception ex) {
                    if (targetStream != null)
                        targetStream.Dispose();
                    String exMsg = ex.ToString();
                    Trace.WriteLine("Photo::OnReadThumbnailWork error=" + exMsg);
                }
            } else {
                Trace.WriteLine("Photo::OnReadThumbnailWork error = targetStream null..");
            }
            return result;
        }

        /// <summary>
        /// The task is started here, like Get and Put.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState) {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(OnReadThumbnailWork), storage, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Writing thumbnails is not supported. The exception is thrown directly, before any task
        /// exists.
        /// </summary>
        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState) {
            throw new NotSupportedException();
        }

        #endregion

        #region PhotoRecord
        /// <summary>
        /// Per-item data used before a device object exists. Title, FileName, Extension and Path
        /// read it only as a fallback, while times, store medium, type and MIME type always come
        /// from here.
        /// </summary>
        public class PhotoRecord : DataRecord {
            public PhotoRecord() {
            }

            public int id;
            public string name;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            /// <summary>
            /// These defaults apply to items not filled from the device: no modified time, internal
            /// storage, photo type and an empty MIME type.
            /// </summary>
            public DateTime modifiedTime = DateTime.MinValue;
            public PhotoOrientation orientation = PhotoOrientation.Landscape;
            public StoreMedium storeMedium = StoreMedium.Internal;
            public MediaType type = MediaType.Photo;
            public string mimetype = String.Empty;
            public PhotoType photoType;
        }
        #endregion

        #region IMobileItemSync Members

        /// <summary>
        /// Clears only the ItemAdded bit and keeps every other attribute flag.
        /// </summary>
        internal void ResetNewAdded() {
            attrs &= ~(MediaAttributes.ItemAdded);
        }

        /// <summary>
        /// Worker for Save. A Deleted item removes its device file when it has one and is then
        /// accepted. Unchanged and all other states do nothing here. The method returns true in
        /// every case.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, object userState) {
            DataItemState state = ItemState;
            if (state == DataItemState.Unchanged) {
            } else if (state == DataItemState.Deleted) {
                if (wpdPhotoObject != null) {
                    wpdPhotoObject.deleteMtpFile();
                }
                AcceptChanges();
            }
            return true;
        }

        /// <summary>
        /// Calls AcceptChanges again for an Ok result, which also settles the states that
        /// OnSaveWork did not act on.
        /// </summary>
        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e) {
            if (e.Result == SyncResult.Ok) {
                AcceptChanges();
            }
        }

        /// <summary>
        /// The task carries no work state. It uses OnSaveCompleted as its completion and this item
        /// for the per-item callback.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState) {
            SyncItemAsyncTask task = new SyncItemAsyncTask(new AsyncTaskWorkCallback(OnSaveWork),
                    null, new SyncCompletedHandler(OnSaveCompleted), userState, callback, this);
            task.Start();
            return task;
        }

        #endregion


        public PhotoFolder Parent {
            get { return this.folder; }
            internal set { this.folder = value; }
        }

        public MtpObject WpdPhotoObject {
            get {
                return wpdPhotoObject;
            }
        }

        public PhotoManager PhotoManager {
            get { return folder != null ? folder.PhotoManager : null; }
        }

        #region IObjectIdKeyDataItem Members

        object IObjectIdKeyDataItem.Id {
            get { return this.Id; }
        }

        #endregion

        #region IPhoto Members

        /// <summary>
        /// Returns the device ObjectID, or null for a photo not yet written, so unwritten photos
        /// share the same null Id.
        /// </summary>
        public string Id {
            get {
                if (wpdPhotoObject != null)
                    return wpdPhotoObject.ObjectID;
                return null;
            }
        }

        public string Title {
            get {
                if (wpdPhotoObject != null)
                    return System.IO.Path.GetFileNameWithoutExtension(wpdPhotoObject.Name);
                return Record.name;
            }
            set { Record.name = value; }
        }

        public string FileName {
            get {
                if (wpdPhotoObject != null)
                    return wpdPhotoObject.Name;
                return Record.filename;
            }
            set {
                Record.filename = value;
                // For "trip.beach.JPG", GetExtension gives ".JPG". The dot becomes a space and
                // TrimStart leaves "JPG", and the name becomes "trip.beach".
                Record.extension = System.IO.Path.GetExtension(Record.filename).Replace('.', ' ').TrimStart();
                Record.name = System.IO.Path.GetFileNameWithoutExtension(Record.filename);
            }
        }

        /// <summary>
        /// Applies the same dot-stripping as the FileName setter to the device name when there is
        /// one, and falls back to the stored extension.
        /// </summary>
        public string Extension {
            get {
                if (wpdPhotoObject != null && !string.IsNullOrEmpty(wpdPhotoObject.Name))
                    return System.IO.Path.GetExtension(wpdPhotoObject.Name).Replace('.', ' ').TrimStart();
                return Record.extension;
            }
        }

        public string Path {
            get {
                if (wpdPhotoObject != null)
                    return wpdPhotoObject.FullPath;
                return Record.path;
            }
            set { Record.path = value; }
        }

        /// <summary>
        /// Only the device object supplies a size. Unwritten photos report 0 and do not use
        /// Record.filesize.
        /// </summary>
        public long Size {
            get {
                if (wpdPhotoObject != null)
                    return wpdPhotoObject.FileSize;
                return 0L;
            }
        }

        public DateTime AddedTime {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime {
            get { return Record.modifiedTime; }
        }

        public PhotoOrientation Orientation {
            get { return default(PhotoOrientation); }
        }

        public PhotoType PhotoType {
            get { return photoType; }
        }

        /// <summary>
        /// Needs Parent to be set. With no folder this throws, whereas PhotoManager returns null.
        /// </summary>
        public string FolderId {
            get { return this.Parent.Id; }
        }

        public StoreMedium StoreMedium {
            get { return Record.storeMedium; }
        }

        public MediaType MediaType {
            get { return this.Record.type; }
        }

        public string MimeType {
            get { return Record.mimetype; }
        }

        public MediaAttributes Attributes {
            get { return attrs; }
        }

        #endregion

        /// <summary>
        /// Reports Video only for items whose record type is Video, which the constructor sets for
        /// PhotoType.Camera.
        /// </summary>
        public MediaCategoryType Category {
            get {
                return this.MediaType == MediaType.Video ? MediaCategoryType.Video : MediaCategoryType.Photo;
            }
        }


        public double Longitude {
            get { return 0.0; }
        }

        public double Latitude {
            get { return 0.0; }
        }

        public Size Resolution {
            get {
                ushort width = 0;
                ushort height = 0;
                return new Size(width, height);
            }
        }
    }
}
