/*
 * Wraps one image file found on a Symbian device as an IPhoto item belonging to a photo folder.
 * The nested PhotoRecord is filled from an IDeviceFileInfo in the constructor, the properties read
 * or write that record, and the owning PhotoList then assigns a numeric Id. File transfer and
 * streaming go through the shared FileManager using the record's device path. Resolution,
 * orientation, MIME type and attributes report fixed values, thumbnail reads complete through a
 * DummyAsyncTask, and saving or setting a thumbnail throws NotSupportedException.
 */
using System;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Symbian
{
    internal class Photo : DataItem<Photo.PhotoRecord>, IPhoto, IObjectIdKeyDataItem
    {
        #region DataRecord
        /// <summary>
        /// Same field layout as the music record plus latitude and longitude, which start at 0 and
        /// change only through the Latitude and Longitude setters.
        /// </summary>
        public class PhotoRecord : DataRecord
        {
            public int id;
            public string name;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public double longitude;
            public double latitude;
            public StoreMedium storeMedium = StoreMedium.Local;
            public MediaType type = MediaType.Photo;

            /// <summary>
            /// Copies the listing into the record. Example: Name "IMG_01.jpg" at
            /// "\\C:\Data\Images\IMG_01.jpg" gives name "IMG_01", extension "jpg" and storeMedium
            /// Local, because the path contains "C:" (ordinal, case-sensitive match).
            /// </summary>
            public void FromFileInfo(IDeviceFileInfo fileInfo)
            {
                // Reset to 0 here; PhotoList.AddPhoto overwrites it with the next sequence number
                // right after construction.
                this.id = 0;
                this.name = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
                this.filename = fileInfo.Name;
                this.extension = System.IO.Path.GetExtension(fileInfo.Name).TrimStart(new char[] { '.' });
                this.path = fileInfo.Path;
                this.filesize = fileInfo.Length;
                // The last-write time stands in for both timestamps.
                this.addedTime = fileInfo.LastWriteTime;
                this.modifiedTime = fileInfo.LastWriteTime;
                this.storeMedium = fileInfo.Path.Contains("C:")? StoreMedium.Local: StoreMedium.Card;
            }
        }
        #endregion

        /// <summary>
        /// Back-reference to the folder that owns this photo, returned unchanged by Folder.
        /// </summary>
        private IPhotoFolder folder;
        FileManager fileManager;

        public Photo(IPhotoFolder folder, FileManager fileManager, IDeviceFileInfo fileInfo)
        {
            this.folder = folder;
            this.fileManager = fileManager;
            this.Record.FromFileInfo(fileInfo);
        }

        #region IMobileItemSync 成员

        /// <summary>
        /// Reads the device file at the record path into the consumer through FileManager.
        /// </summary>
        public IAsyncTask Get(IFileConsumer destStream, SyncCompletedHandler completed, object userState)
        {
            return this.fileManager.GetFile(this.Path, destStream, completed, userState);
        }

        public IAsyncTask Put(IFileProvider destStream, SyncCompletedHandler completed, object userState)
        {
            // Writes the provider's data to the same record path that Get reads from.
            return this.fileManager.PutFile(this.Path, destStream, completed, userState);
        }

        /// <summary>
        /// 获取IVisualMedia对应的Thumbnail。
        /// </summary>
        /// <param name="destStream">目标存储。</param>
        /// <param name="resolution">指定缩略图的大小</param>
        /// <param name="completed">当IAsyncTask完成时被回调。</param>
        /// <param name="userState">用户自定义数据。</param>
        /// <returns></returns>
        public IAsyncTask GetThumbnail(IFileConsumer destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            // No thumbnail is produced; the returned DummyAsyncTask carries false together with
            // the caller's callback and state.
            return new DummyAsyncTask(false, completed, userState);
        }

        /// <summary>
        /// 设置IVisualMedia对应的Thumbnail
        /// </summary>
        /// <param name="sourceStream">源数据流。</param>
        /// <param name="completed">当IAsyncTask完成时被回调。</param>
        /// <param name="userState">用户自定义数据。</param>
        /// <returns></returns>
        public IAsyncTask SetThumbnail(IFileProvider sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IPhotoFolder Folder
        {
            get
            {
                return this.folder;
            }
        }

        /// <summary>
        /// Setting the title renames only the record entry, not the file on the device.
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

        public string MimeType
        {
            get
            {
                return string.Empty;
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

        public MediaAttributes Attributes
        {
            get
            {
                return MediaAttributes.None;
            }
        }

        public MediaType MediaType
        {
            get
            {
                return this.Record.type;
            }
        }

        public MediaCategoryType Category
        {
            get
            {
                return MediaCategoryType.Photo;
            }
        }

        /// <summary>
        /// Typed id assigned by PhotoList; it is unique within one list because the list counts
        /// upward from 1.
        /// </summary>
        public int Id
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                this.Record.id = value;
            }
        }

        /// <summary>
        /// The key interface sees the same value boxed as an int, so a lookup by key must pass an
        /// int to match, as PhotoList.Find does with object.Equals.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return this.Record.id;
            }
        }

        #endregion

        #region IPhoto 成员

        public double Latitude
        {
            get
            {
                return this.Record.latitude;
            }
            set
            {
                this.Record.latitude = value;
            }
        }

        public double Longitude
        {
            get
            {
                return this.Record.longitude;
            }
            set
            {
                this.Record.longitude = value;
            }
        }

        /// <summary>
        /// No image header is read, so the resolution is always Size.Empty and the orientation
        /// always Normal.
        /// </summary>
        public Size Resolution
        {
            get
            {
                return System.Drawing.Size.Empty;
            }
        }

        public PhotoOrientation Orientation
        {
            get
            {
                return PhotoOrientation.Normal;
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stream access uses the same device path as Get and Put.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return this.fileManager.Open(this.Path, access, options);
        }
        #endregion
    }
}
