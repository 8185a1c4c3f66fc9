/*
 * Unpacks a downloaded driver archive into a new folder under the configured drivers path, grouped
 * by the driver's SVID. On success it stores that folder in the driver info's DriverPath. The
 * unpack first uses the default key and, if the zip library throws ZipException, tries once more
 * with the general key. DeleteLocal removes the folder later with up to three attempts.
 */
using System;
using ZALRELIN.Configuration;
using System.IO;
using ZALRELIN.Common;
using WUL.Zip;
using System.Threading;

namespace ZALRELIN.Device.Connection
{
    internal class DriverUnZipTask : AsyncTask
    {
        private USBDriverInfo driverInfo;
        private string unzipFolder;
        private string driverFilePath;

        public DriverUnZipTask(USBDriverInfo driverInfo, string driverFilePath,
            SyncCompletedHandler completed, object userState)
            :base(completed, userState)
        {
            this.driverInfo = driverInfo;
            this.driverFilePath = driverFilePath;
        }

        #region Override
        protected override bool OnWork(object workUserState)
        {
            return UnZipDriver(driverInfo);
        }
        #endregion

        #region Private Functions
        private bool UnZipDriver(USBDriverInfo driverInfo)
        {
            string driversRootDir = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, driverInfo.SVID);

            //相同驱动id时 会导致解压目录冲突 所以需要处理
            int key;
            // The lock stops two tasks from reading the same lastId at once. Each call seeds
            // Random with the previous key and stores the new one, so keys form a chain.
            lock (syncId)
            {
                Random ran = new Random(lastId);
                key = ran.Next();
                lastId = key;
            }

            // Folder name is the archive name without extension plus the key; for example
            // "drv.zip" with key 12345 gives "drv12345".
            unzipFolder = Path.Combine(driversRootDir, Path.GetFileNameWithoutExtension(driverInfo.DriverFileName)+key);

            try {
                bool ret = DoUnZip(BaseConfig.Instance.System.DefaultEncryptKey);
                return ret;
            }
            catch (ZipException) {
                // Only the first attempt is guarded; a ZipException from this second try reaches
                // the caller.
                return DoUnZip(BaseConfig.Instance.System.GeneralEncryptKey);
            }
        }

        private bool DoUnZip(string password)
        {
            bool ret = false;

            // A leftover folder from the first failed attempt or an earlier run is removed so the
            // unpack starts empty.
            if (Directory.Exists(unzipFolder))
            {
                Directory.Delete(unzipFolder, true);
            }

            AsyncTask task = ZipHelper.UnZipFileTask(driverFilePath, unzipFolder, password);
            if(ret = ExecuteTask(task, "Decompress", TaskStep.Decompress, PrecentConsts.Decompress))
            {
                // DriverPath is only assigned when the unpack task succeeds.
                driverInfo.DriverPath = unzipFolder;
            }
            return ret;
        }
        /// <summary>
        /// Each attempt makes one delete call. After each failure it waits 3000 ms, through the
        /// given task's Sleep or else by blocking the thread. Three failures return false after
        /// about 9 s of waiting in total.
        /// </summary>
        public bool DeleteLocal(IAsyncTaskExecution task)
        {
            const int retryCount = 3;
            const int retryDelayMilliseconds = 3000;
            for (int i = 0; i < retryCount; i++)
            {
                if (FileUtils.SafeDeleteDirectory(unzipFolder, true, 1))
                {
                    return true;
                }

                if (task != null) {
                    task.Sleep(retryDelayMilliseconds);
                }
                else {
                    Thread.Sleep(retryDelayMilliseconds);
                }
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Seeded once per process from the tick count, so the key chain starts at a different
        /// point in each run.
        /// </summary>
        static int lastId = new Random(Environment.TickCount).Next();
        static readonly object syncId = new object();
    }
}
