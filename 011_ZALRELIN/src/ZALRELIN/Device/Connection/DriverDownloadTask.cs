/*
 * Finds the driver package for a connected device, brings it onto disk and unpacks it, all as one
 * async task. OnWork looks up the driver with USBDriverManager. A remote package is downloaded
 * into DriversPath\SVID (with an SPID subfolder when PID is non-zero); a local package is used
 * where it lies. A DriverUnZipTask then unpacks the file. On the success path, progress adds up to
 * 1.0 (0.1 + 0.8 + 0.1 for remote, 0.5 + 0.5 for local). DeleteLocal undoes the unzip output and
 * possibly the vendor folder, so it needs OnWork to have set driverInfo first.
 */
using System.IO;

using ZALRELIN.Tasks;
using ZALRELIN.Common;
using ZALRELIN.Device.Interop;
using ZALRELIN.Tasks.Download;
using ZALRELIN.Configuration;
using Syromex;

namespace ZALRELIN.Device.Connection
{
    class DriverDownloadTask : AsyncTask
    {
        private DeviceConnection connection;
        private DeviceConnectPrepareStatus prepareStatus;
        private PreferredDriverLocation location;
        private USBDriverInfo driverInfo;
        private string driverFilePath;
        /// <summary>
        /// Set on the local-package path and when a download fails. It makes DeleteLocal remove the
        /// whole DriversPath\SVID folder.
        /// </summary>
        private bool needCleanFolder;

        /// <summary>
        /// Kept after OnWork so that DeleteLocal can ask the same unzip task to remove what it
        /// extracted.
        /// </summary>
        private DriverUnZipTask unZipTask;
 
        public DriverDownloadTask(DeviceConnection connection, DeviceConnectPrepareStatus prepareStatus,
                PreferredDriverLocation location, SyncCompletedHandler completed, object userState)
            :base(completed, userState)
        {
            this.connection = connection;
            this.prepareStatus = prepareStatus;
            this.location = location;
        }

        protected override bool OnWork(object workUserState)
        {
            IUSBDeviceBaseInfo deviceBaseInfo = connection.DeviceInfo as IUSBDeviceBaseInfo;

            OnStepChanging("SearchDriver", TaskStep.SearchDriver);

            // A null result ends the task with ErrorText "Driver no found." before any progress is
            // reported.
            driverInfo = USBDriverManager.GetGeneralDriverInfo(deviceBaseInfo, prepareStatus, location);

            if (driverInfo == null)
            {
                ErrorText = "Driver no found.";
                return false;
            }
            if (IsCancelled)
            {
                return false;
            }

            double basePrcent;
            bool result = false;
  
            // Remote drivers report 0.1 now, 0.8 during the download and 0.1 for the unzip. Local
            // drivers report 0.5 now and 0.5 for the unzip, so both paths reach 1.0.
            if (driverInfo.Location == DriverLocation.Remote)
            {
                OnStepChanged(0.1);
                string path = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, driverInfo.SVID);
                // With PID 0 the file goes straight into DriversPath\SVID. Any other PID adds a
                // folder, giving DriversPath\SVID\SPID\DriverFileName.
                if (driverInfo.PID != 0)
                {
                    path = Path.Combine(path, driverInfo.SPID);
                }
                driverFilePath = Path.Combine(path, driverInfo.DriverFileName);

 
                // The download is queued on the shared DownloadServices instance with Overlap as
                // the existing-file behaviour. ExecuteTask then runs it as a child step with
                // weight 0.8.
                IDownloadFileTask downloadInfo = DownloadServices.Instance.Tasks.Add(
                        path, driverInfo.DriverFileName, driverInfo.DriverUrl, string.Empty, DownloadFileExistBehavior.Overlap,
                        null/*DownloadToName*/);

                result = ExecuteTask(downloadInfo, "DownloadDriver", TaskStep.DownloadDriver, driverInfo.Name, 0.8);
                basePrcent = 0.1;
            }
            else
            {
                needCleanFolder = true;
                // For a local driver, DriverUrl already holds the package path, so nothing is
                // fetched.
                driverFilePath = driverInfo.DriverUrl;

                OnStepChanged(0.5);
                basePrcent = 0.5;
                result = true;
            }


            // Cancellation is checked again after the download so that the unzip does not start.
            if (IsCancelled)
            {
                return false;
            }

            if (result)
            {
                unZipTask = new DriverUnZipTask(driverInfo, driverFilePath, null, null);

                result = ExecuteTask(unZipTask, string.Empty, TaskStep.UnzipDriver, 
                            driverInfo.Name, basePrcent);
 
                if (!result)
                {
                    // On unzip failure, both the partial extraction and (when flagged) the vendor
                    // folder are removed before "unzipfail" is reported.
                    DeleteLocal(this);
                    ErrorText = "unzipfail";
                }
                return result;
            }
            else
            {
                needCleanFolder = true;

                ErrorText = "downloadfail";
                return false;
            }
        }

        /// <summary>
        /// The return value reflects only the unzip task's cleanup; the folder deletion does not
        /// change it. driverInfo must be non-null whenever needCleanFolder is set, which OnWork
        /// ensures.
        /// </summary>
        public bool DeleteLocal(IAsyncTaskExecution task)
        {
            bool success = true;
            if (unZipTask != null)
            {
                success = unZipTask.DeleteLocal(task);
            }

            if (needCleanFolder)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(
                    Path.Combine(BaseConfig.Instance.Drivers.DriversPath, driverInfo.SVID));
 
                if (dirInfo.Exists)
                {
                    FileUtils.SafeDeleteDirectory(dirInfo.FullName, false, 3);
                }
            }
            return success;
        }

        /// <summary>
        /// Null until OnWork's lookup has run and succeeded.
        /// </summary>
        public USBDriverInfo DriverInfo
        {
            get
            {
                return driverInfo;
            }
        }

       
    }
}
