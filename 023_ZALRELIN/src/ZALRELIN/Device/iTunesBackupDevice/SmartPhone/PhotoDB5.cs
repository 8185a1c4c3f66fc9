/*
 * Serves photo-library queries for one Photos.sqlite database by passing every read to a Photo5Dao
 * built from the file path and version with the Normal album category. Counts, sizes, albums and
 * photos all go straight through to it. The explicit IPhotoDB members return the AlbumInfo5 and
 * PhotoInfo5 results under the interface types. Disposal releases sqliteHelper only on an explicit
 * Dispose, and a static helper rotates a bitmap in place according to its orientation property.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.iTunesBackupDevice.Utility;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
    internal class PhotoDB5 : IPhotoDB, IDisposable
    {
        private const string DB_DIR = @"/PhotoData/";
        private const string DB_FILENAME = "Photos.sqlite";
        private const string SHM_EXTENSION = "-shm";
        private const string WAL_EXTENSION = "-wal";
        private const string UPLOAD_PHOTOLIB_PLIST_DIR = @"/Photos/Sync/";
        private const string LIBRARY_UUID_PLIST_PATH = @"/Photos/Sync/CurrentLibraryUUID.plist";
        private const string LASTSYNCED_PLIST_PATH = @"/Photos/Sync/PhotoLibrary.plist.lastsynced";
        private const string UPLOAD_PHOTOLIB_PLIST_PATH = @"/Photos/Sync/PhotoLibrary.plist";
        private const string UPLOAD_THUMB_DIR = @"/Photos/Thumbs/";
        private const string UPLOAD_EXTENSION = ".mthmb";
        private const int REFRESH_FADE_TIME = 500;
        private const int VALIDATEDB_TIME = 12;
        private const int VALIDATEDB_TIME_GAP = 500;
        private const int DEFAULT_MAXPRIMARYID = 100;
        private readonly string dbPath = Path.Combine(DB_DIR, DB_FILENAME);
        /// <summary>
        /// The suffix is added to the full file name before combining, which gives
        /// /PhotoData/Photos.sqlite-wal and /PhotoData/Photos.sqlite-shm next to
        /// /PhotoData/Photos.sqlite.
        /// </summary>
        private readonly string dbWalPath = Path.Combine(DB_DIR, DB_FILENAME + WAL_EXTENSION);
        private readonly string dbShmPath = Path.Combine(DB_DIR, DB_FILENAME + SHM_EXTENSION);
        private int lastRefreshTime;
        private int updateLevel;
        private ZALRELIN.Common.Data.SqliteHelper sqliteHelper;
        private string tempDir;
        private int maxPrimaryId;
        private IPhotoDao photoDao;
        private ThumbFormat[] writeThumbFormats;
        private ThumbFormat[] readThumbFormats;
        private int lastRefreshErrorCode;
        private int logIndex;

        /// <summary>
        /// Only the data-access object is created here, and every query below goes through it.
        /// </summary>
        public PhotoDB5(string dbFilePath, Version version)
        {
            photoDao = new Photo5Dao(dbFilePath, version, AlbumCategory.Normal);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The helper is released only when disposing is true, because during finalization managed
        /// objects may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (this.sqliteHelper != null)
                this.sqliteHelper.Dispose();
        }

        /// <summary>
        /// Dispose does not suppress finalization, so this still runs after Dispose; it passes
        /// false, which releases nothing.
        /// </summary>
        ~PhotoDB5()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Returns the dao's success flag; count holds whatever the dao wrote.
        /// </summary>
        public bool GetPhotoCount(out int count)
        {
            return this.photoDao.GetPhotoCount(out count);
        }

        public bool GetPhotoSize(out long size)
        {
            return this.photoDao.GetPhotoSize(out size);
        }


        public IAlbumInfo[] GetAlbums()
        {
            return this.photoDao.GetAlbums();
        }

        /// <summary>
        /// The interface members forward to the typed public methods, so IPhotoDB callers receive
        /// AlbumInfo5 or PhotoInfo5 objects under the interface type.
        /// </summary>
        IAlbumInfo IPhotoDB.GetAlbum(int id)
        {
         
           return GetAlbum(id);
        }

        public AlbumInfo5 GetAlbum(int id)
        {
            return this.photoDao.GetAlbum(id);
        }

        public IPhotoInfo[] GetPhotos(int albumId)
        {
            return this.photoDao.GetPhotos(albumId);
        }

        public PhotoInfo5 GetPhoto(int id)
        {
            return this.photoDao.GetPhoto(id);
        }

        IPhotoInfo IPhotoDB.GetPhoto(int id)
        {
          
            return GetPhoto(id);
        }

        /// <summary>
        /// Rotates the bitmap in place using property 274, whose first two bytes are read as an
        /// Int16 EXIFOrientation. Any value other than the four listed cases leaves the image
        /// unchanged. The property is not rewritten, so a second call on the same bitmap rotates it
        /// again.
        /// </summary>
        private static void FixOrientation(Bitmap uploadImage)
        {
            try
            {
                // GetPropertyItem throws ArgumentException when the image lacks this property, and
                // the catch turns that into a Debug log entry.
                PropertyItem propertyItem = uploadImage.GetPropertyItem(274);
                if (propertyItem != null)
                {
                    switch ((EXIFOrientation)BitConverter.ToInt16(propertyItem.Value, 0))
                    {
                        case EXIFOrientation.Top:  //正   不动
                            break;
                        case EXIFOrientation.Bottom:  //180度旋转
                            uploadImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case EXIFOrientation.Left://顺时针90度
                            uploadImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case EXIFOrientation.Right:  //逆时针90度
                            uploadImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Loger.WriteLine(string.Format("Photo Format Not Support Orientation Property {0}", ex.StackTrace), LogerLevel.Debug);
            }
        }

 

        public static bool SpliteThumbs(Stream srcStream, string dir)
        {
            return true;
        }
    }
}
