/*
 * Gives the Windows Phone 8 backup device file access: opening local files, building transfers
 * between a local path and a device-side source or target, and combining paths. Upload and
 * download both create a FileTransfer result and start it before returning it.
 */
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone.Wp8
{
    #region Wp8FileSystem

    internal class Wp8FileSystem : IFileSystem, IDeviceFeature
    {
        private WP8BackupDevice _backupDevice;
        private object _syncRoot = new object( );

        public Wp8FileSystem( WP8BackupDevice backupDevice )
        {
            _backupDevice = backupDevice;
        }

        public void Initialize( )
        {
        }

        /// <summary>
        /// Maps the open mode to local file calls; Write creates or truncates the file, opens it
        /// read-write and lets others read it, and any other mode yields null.
        /// </summary>
        public Stream OpenFile( string path, FileOpenMode mode, FileOptions options )
        {
            switch ( mode )
            {
                case FileOpenMode.Read:
                    return File.OpenRead( path );
                case FileOpenMode.Create:
                    return File.Create( path );
                case FileOpenMode.Write:
                    return File.Open( path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new stateless combiner is returned on each access.
        /// </summary>
        public IPathHelper PathHelper
        {
            get { return new PathCombiner( ); }
        }

        /// <summary>
        /// The local path becomes the source and the given target receives it; the result is
        /// returned whether or not Start reports success.
        /// </summary>
        public IDeviceAsyncResult UploadFile( string path, IFileTarget target, SyncCompletedHandler callback, object state )
        {
            WP8DataGetAsyncResult result = FileTransfer.Create( ( IFileSource ) FileSourceFactory.Create( path ), target, callback, state );
            bool started = result.Start( );
            return result;
        }

        /// <summary>
        /// Mirror of UploadFile: the given source is copied to a target built from the local path.
        /// </summary>
        public IDeviceAsyncResult DownloadFile( string path, IFileSource source, SyncCompletedHandler callback, object state )
        {
            WP8DataGetAsyncResult result = FileTransfer.Create( source, FileTargetFactory.Create( path ), callback, state );
            bool started = result.Start( );
            return result;
        }

        private class PathCombiner : IPathHelper
        {
            /// <summary>
            /// Tolerates nulls: with both paths present it uses Path.Combine, which returns path2
            /// alone if path2 is rooted; with one present that one is returned, and with neither an
            /// empty string.
            /// </summary>
            public string Combine( string path1, string path2 )
            {
                if ( path1 != null && path2 != null )
                {
                    return Path.Combine( path1, path2 );
                }

                if ( path1 != null )
                {
                    return path1;
                }

                if ( path2 != null )
                {
                    return path2;
                }

                return string.Empty;
            }

            public char Separator
            {
                get { return Path.DirectorySeparatorChar; }
            }
        }
    }

    #endregion
}
