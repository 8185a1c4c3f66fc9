/*
 * Presents the photos on a Windows Phone 8 backup device as a read-only media library. Sync starts
 * LoadPhotos through a WP8DataGetAsyncResult unless a previous load already completed. LoadPhotos
 * rebuilds the photo table from the device media store, filtered by image extension, and then
 * loads albums. SyncState and SyncVersion record the outcome of each load; audio, video and
 * ringtone tables are not provided.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone.Wp8
{
    #region Wp8PhotoDev

    internal class Wp8PhotoDev : IPhotoSource, IDeviceSync, IDeviceFeature, IPhotoLibrary, ISyncStateProvider,
        IDevicemISendBackupData, IDeviceSyncable, IMediaSource, IMediaLibrary, IMediaFeature
    {
        private WP8BackupDevice _backupDevice;
        private PhotoTable _photos;
        private AlbumCollection _albums;
        private string[] _extensions;
        private int _syncVersion;
        protected SyncStatus _syncState;
        private readonly object _syncRoot;

        public Wp8PhotoDev( WP8BackupDevice backupDevice )
        {
            // Extensions are stored without the dot; IsSupportedFile adds it when comparing.
            _extensions = new string[] { "jpg", "png", "bmp", "gif", "tif", "ico" };
            _syncRoot = new object( );
            _backupDevice = backupDevice;
            _photos = new PhotoTable( this );
            _albums = new AlbumCollection( this );
        }

        /// <summary>
        /// Case-insensitive match on the file's extension: IMG_1.JPG gives .JPG, which equals .jpg,
        /// while a path with no extension gives an empty string and matches nothing.
        /// </summary>
        private bool IsSupportedFile( string path )
        {
            bool supported = false;
            string extension = Path.GetExtension( path );
            foreach ( string item in _extensions )
            {
                if ( string.Compare( extension, "." + item, true ) == 0 )
                {
                    supported = true;
                    break;
                }
            }

            return supported;
        }

        public WP8BackupDevice BackupDevice
        {
            get { return _backupDevice; }
        }

        public IDeviceAsyncResult Reload( SyncCompletedHandler callback, object state )
        {
            return null;
        }

        /// <summary>
        /// Normal and Increment reuse a completed load by returning an already-completed result;
        /// Reload goes to Reload, which returns null; any other mode throws.
        /// </summary>
        public IDeviceAsyncResult Sync( SyncMode mode, SyncCompletedHandler callback, object state )
        {
            switch ( mode )
            {
                case SyncMode.Normal:
                case SyncMode.Increment:
                    if ( SyncState == SyncStatus.Completed )
                    {
                        return new CompletedAsyncResult( true, callback, state );
                    }

                    return GetRecord( callback, state );
                case SyncMode.Reload:
                    return Reload( callback, state );
                default:
                    throw new ArgumentOutOfRangeException( "mode" );
            }
        }

        public IDeviceAsyncResult SyncBack( SyncMode mode, SyncCompletedHandler callback, object state )
        {
            return null;
        }

        public IAlbumCollection Albums
        {
            get { return _albums; }
        }

        public IPhotoTable Photos
        {
            get { return _photos; }
        }

        public IMediaTable Audios
        {
            get { return null; }
        }

        public IMediaTable Videos
        {
            get { return null; }
        }

        public IMediaTable Ringtones
        {
            get { return null; }
        }

        public string[] Extensions
        {
            get { return _extensions; }
        }

        public SyncStatus SyncState
        {
            get { return _syncState; }
        }

        public int SyncVersion
        {
            get { return _syncVersion; }
        }

        public FeatureType FeatureType
        {
            get { return FeatureType.Photo; }
        }

        public DeviceCapability Capability
        {
            get { return DeviceCapabilityHelper.GetCapability( DeviceCategory.WinPhone8 ); }
        }

        public MediaKind MediaKind
        {
            get { return MediaKind.Photo; }
        }

        /// <summary>
        /// Runs as the async worker; the lock keeps two loads from clearing and refilling the
        /// tables at the same time.
        /// </summary>
        protected bool LoadPhotos( WP8DataGetAsyncResult result, object state )
        {
            bool loaded = false;
            lock ( _syncRoot )
            {
                _photos.ListClear( );
                _albums.Clear( );
                _syncState = SyncStatus.Syncing;

                // Only files that are PhotoFileInfo and have a listed extension become photos;
                // other media files are skipped.
                if ( _backupDevice.MediaStore.Files != null && _backupDevice.MediaStore.Files.Count > 0 )
                {
                    Trace.WriteLine( string.Format( "Begin loading photos: {0}", DateTime.Now ) );
                    loaded = true;

                    List<MediaFileInfo> files = _backupDevice.MediaStore.GetFiles( );
                    foreach ( MediaFileInfo file in files )
                    {
                        if ( IsSupportedFile( file.Path ) )
                        {
                            PhotoFileInfo photo = file as PhotoFileInfo;
                            if ( photo != null )
                            {
                                _photos.AddItem( photo );
                            }
                        }
                    }

                    // Commits the added rows before albums load.
                    _photos.AcceptChanges( );

                    IDeviceAsyncResult albumResult = _albums.Load( null, string.Empty );
                    // Waiting here makes album loading finish inside the lock and before the state
                    // becomes Completed.
                    albumResult.WaitForCompletion( );
                    Trace.WriteLine( string.Format( "End loading photos: {0}", DateTime.Now ) );
                }

                // Success depends only on the store having files, so a store with no matching
                // photos still ends Completed with an empty table; SyncVersion rises on every
                // load, successful or not.
                _syncState = loaded ? SyncStatus.Completed : SyncStatus.Failed;
                _syncVersion++;
            }

            return loaded;
        }

        public IDeviceAsyncResult GetRecord( SyncCompletedHandler callback, object state )
        {
            // Each call starts a new load even if one already completed; Sync is the path that
            // reuses a finished load.
            WP8DataGetAsyncResult result = new WP8DataGetAsyncResult( new AsyncWorkHandler( LoadPhotos ), null, callback, state );
            bool started = result.Start( );
            return result;
        }

        public SyncKind SyncKind
        {
            get { return SyncKind.ReadOnly; }
        }
    }

    #endregion
}
