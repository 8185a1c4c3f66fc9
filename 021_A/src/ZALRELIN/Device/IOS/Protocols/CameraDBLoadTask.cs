/*
 * Copies the device's photo database, plus its WAL and shared-memory files when the device has
 * them, into a per-device cache folder and hands out CameraDB readers for that copy. OnWork
 * downloads only when a reload is forced or no cached copy exists, and holds the device's Camera
 * resource lock around the transfers. The CameraDB property opens the path that OnWork chose, so
 * it is usable only after the task has run.
 */
using System;
using System.Threading;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.IOS.Protocols
{
	internal class CameraDBLoadTask : AsyncTask
	{
        private const string DB_DIR = "/PhotoData/";
        private const string DB_FILENAME = "Photos.sqlite";
        private const string WAL_FILENAME = "Photos.sqlite-wal";
        private const string SHM_FILENAME = "Photos.sqlite-shm";


        /// <summary>
        /// Device paths are joined by plain concatenation, giving /PhotoData/Photos.sqlite and its
        /// two companions.
        /// </summary>
        private const string deviceDBPath = DB_DIR + DB_FILENAME;
        private const string deviceWalPath = DB_DIR + WAL_FILENAME;
        private const string deviceShmPath = DB_DIR + SHM_FILENAME;

		public CameraDBLoadTask(AMDevice device, bool forceReload, SyncCompletedHandler completed, object userState)
			: base(completed, userState)
		{
			this.device = device;
			this.forceReload = forceReload;
		}

        /// <summary>
        /// Works in three steps: main file, WAL file, shared-memory file. A companion missing on
        /// the device counts as done. A cancel or a failed transfer leaves the chain early, the
        /// lock is released in finally, and the result then says only whether the main file exists
        /// locally. With no forced reload and a cached copy present, nothing is downloaded and the
        /// result is true.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            string dbDir = PathUtils.Combine(BaseConfig.Instance.WorkingDirectory.iOSCachePath, device.UDID, "Photo");
            localDBPath = PathUtils.Combine(dbDir, DB_FILENAME);
            string localWalPath = Path.Combine(dbDir, WAL_FILENAME);
            string localShmPath = Path.Combine(dbDir, SHM_FILENAME);
            bool localDBExists = File.Exists(localDBPath);

            if (forceReload || !localDBExists)
            {
                Loger.WriteLine("Begin Download CameraDB", LogLevel.Verbose);

                StepCount = 3;

                AFCFileService fileService = device.FileService;

                object resLock = device.GetResLock(AMDeviceResKey.Camera);
                Monitor.Enter(resLock);
                try
                {
                    // A device that is not attached skips every transfer.
                    if (device.IsArrived)
                    {
                        if (ExecuteTask(fileService.GetFileTask(deviceDBPath, localDBPath, null, null)))
                        {
                            IncStep();

                            // WAL and shared-memory files from an earlier download belong to the old copy.
                            File.Delete(localWalPath);
                            File.Delete(localShmPath);

                            if (!IsCancelled)
                            {
                                if (!fileService.FileExists(deviceWalPath) || ExecuteTask(fileService.GetFileTask(deviceWalPath, localWalPath, null, null)))
                                {
                                    IncStep();

                                    if (!IsCancelled)
                                    {
                                        if (!fileService.FileExists(deviceShmPath) || ExecuteTask(fileService.GetFileTask(deviceShmPath, localShmPath, null, null)))
                                        {
                                            IncStep();

                                            Loger.WriteLine("End Download CameraDB", LogLevel.Verbose);
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(resLock);
                }

                // Read from disk again, because the main transfer may have written the file before
                // a later step stopped the chain.
                localDBExists = File.Exists(localDBPath);
                // Reported as an error only when the user did not cancel and the file service was
                // running.
                if (!localDBExists && !IsCancelled && fileService.Started)
                {
                    ErrorText = "Load CameraDB Error";
                }
            }
            return localDBExists;
        }

        public string DBPath
        {
            get
            {
                return localDBPath;
            }
        }

        /// <summary>
        /// Creates a new reader on every read, which the caller must dispose. Majors below 5 throw
        /// NotSupportedException; version 4.3 gives "Not support Load IOS4 Photo". Before OnWork
        /// runs, localDBPath is null.
        /// </summary>
        public CameraDB CameraDB
        {
            get
            {
                Version version = device.Info.ProductVersion;

                int majorVersion = version.Major;

				if (majorVersion >= 5)
				{
                    return new CameraDB(version, localDBPath);
				}
				throw new NotSupportedException(string.Format("Not support Load IOS{0} Photo", majorVersion));
            }
        }

		private AMDevice device;
		private string localDBPath;
		private bool forceReload;
    }
}
