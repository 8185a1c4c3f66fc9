/*
 * Downloads one cloud driver archive, identified by a qid/uid pair, unpacks it and locates its INF
 * file. OnWork builds the request URL through WAFHelpers and runs a DownloadFileTask into
 * CloudDriverFolder under the configured drivers path. It then runs a zip extraction task. Both
 * run as sub-tasks through ExecuteTask, and cancellation is checked after each. The INF path found
 * is exposed as DriverFilePath, which stays empty unless extraction succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Tasks.Download;
using ZALRELIN.Net;

namespace ZALRELIN.Device.Connection
{
    internal class CloudDriverDownloadTask : AsyncTask
    {
        private string qid;
        private string uid;
        private string driverFilePath = String.Empty;

        private static readonly string CloudRootFolder = "CloudDriverFolder";
        private static readonly string DriverDownloadHost = "http://cloud-api.example/mgcloud/front/index.php?r=site/drivedlreturn";

        public CloudDriverDownloadTask(string qid, string uid, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.qid = qid;
            this.uid = uid;
        }

        protected override bool OnWork(object workUserState)
        {
            Dictionary<string, string> downloadUrlParameters = new Dictionary<string, string>();
            downloadUrlParameters.Add("qid", qid);
            downloadUrlParameters.Add("uid", uid);
            string downloadDriverUrl = WAFHelpers.GetWAFUrl(DriverDownloadHost, downloadUrlParameters);
            bool bSucceed = false;
            // Every cloud archive lands in this one folder, and the download overwrites an
            // existing file of the same name.
            string driverFolder = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, CloudRootFolder);
            base.OnStepChanged(0.1);
            DownloadFileTask downloadTask = new DownloadFileTask(driverFolder, String.Empty, downloadDriverUrl, String.Empty, DownloadFileExistBehavior.OverWrite, null);
            bSucceed = base.ExecuteTask(downloadTask, "DownloadDriver", TaskStep.CloudDriverDownload, 0.8);
            if (base.IsCancelled)
            {
                return false;
            }
            if (!bSucceed)
            {
                return false;
            }
            // The extraction folder sits next to the archive and is named after it without the
            // extension. For example, abc.zip in the cloud folder unpacks into a sibling folder
            // abc.
            string archivePath = Path.Combine(driverFolder, downloadTask.DestFileName);
            string extractedDriverFolder = Path.GetFileNameWithoutExtension(archivePath);
            extractedDriverFolder = Path.Combine(Path.GetDirectoryName(archivePath), extractedDriverFolder);
            bool isUnZip = false;
            // A previous extraction into the same folder is deleted first, so its files cannot be
            // picked up by the INF search below.
            if (Directory.Exists(extractedDriverFolder))
            {
                Directory.Delete(extractedDriverFolder, true);
            }
            AsyncTask task = ZipHelper.UnZipFileTask(archivePath, extractedDriverFolder, String.Empty);
            isUnZip = bSucceed = base.ExecuteTask(task, "Decompress", TaskStep.CompressTask, 1);
            if (isUnZip)
            {
                if (base.IsCancelled)
                {
                    return false;
                }
                string filePath = string.Empty;
                // Searches every subfolder. The first file whose extension is .inf, in any case,
                // wins, in the order Directory.GetFiles returns the files.
                string[] fileList = Directory.GetFiles(extractedDriverFolder, "*", SearchOption.AllDirectories);
                foreach (string filename in fileList)
                {
                    string ext = Path.GetExtension(filename);
                    if (String.Compare(ext, ".inf", true) == 0)
                    {
                        filePath = filename;
                        bSucceed = true;
                        break;
                    }

                    // Each non-INF file seen before a match resets the result to false. When at
                    // least one file exists, the result is true only if the loop stopped on an
                    // INF.
                    bSucceed = false;
                }
                driverFilePath = filePath;
            }

            return bSucceed;
        }

        /// <summary>
        /// Full path of the INF that was found. It is empty when extraction failed or no INF was
        /// found.
        /// </summary>
        public string DriverFilePath
        {
            get
            {
                return driverFilePath;
            }
        }
    }
}
