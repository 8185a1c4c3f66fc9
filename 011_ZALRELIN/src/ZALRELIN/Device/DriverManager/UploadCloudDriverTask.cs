/*
 * Uploads a device's installed driver to the cloud driver service when the server asks for it.
 * OnWork runs fixed steps in order. First it queries the server for allowupload, sid, qid and the
 * driver signatures it already holds. Then it runs FetchDriver.exe to extract the driver files,
 * zips them, and uses the MD5 of the first .inf file as the signature. If the server already has
 * that signature it stops; otherwise it posts the zip with device metadata. Each step fills fields
 * the next one reads, so the order cannot change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Net;
using System.IO;
using ZALRELIN.Common;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.DriverManager
{
    internal class UploadCloudDriverTask : AsyncTask
    {
        public static readonly string uploadDriverQueryHostUrl = "http://driver-api.example/cloud/front/index.php?r=site/frequpload";
        public static readonly string uploadPostDriverFileHostUrl = "http://driver-api.example/cloud/front/index.php?r=site/fpostupload";

        /// <summary>
        /// Both are set only by ExecExtract when the tool exits with code 1.
        /// </summary>
        string driversign;
        string zipFilePath;

        /// <summary>
        /// Holds the hardware id with '&amp;' changed to '#'; it is used for the requests and for
        /// the folder name.
        /// </summary>
        string urlHardid = string.Empty;
        /// <summary>
        /// -1 marks an unset OS; QueryServerDriverInfo rejects it before any request is sent.
        /// </summary>
        int osInfo = -1;

        /// <summary>
        /// Overwritten by each element of the server's data array that has them, so the last one
        /// wins.
        /// </summary>
        string sid = string.Empty;
        string qid = string.Empty;

        string deviceId = string.Empty;
        string devname = string.Empty;
        string producter = string.Empty;

        /// <summary>
        /// Used as a set of signatures the server already has; the values are always null.
        /// </summary>
        Dictionary<string, object> existDriversignDic = new Dictionary<string, object>();
        #region Public Functions

        public UploadCloudDriverTask(string hardwareId, int osInfo,string deviceId, string devname, string producter) {
            this.urlHardid = GetHardId(hardwareId);
            this.osInfo = osInfo;
            this.deviceId = deviceId;
            this.devname = devname;
            this.producter = producter;
        }

        #endregion
        #region Private Functions
        /// <summary>
        /// Resolves to MyAppDataPath\ExtractDriver\&lt;hardid with '\' changed to '-'&gt;, for
        /// example "A\B#C" gives "A-B#C". The folder is created on each read if it is missing.
        /// </summary>
        private string ExtractDriverPath
        {
            get {
                string workPath = BaseConfig.MyAppDataPath;
                string extractDriverPath = Path.Combine(workPath, "ExtractDriver");
                extractDriverPath = Path.Combine(extractDriverPath, urlHardid.Replace('\\', '-'));
                if (!Directory.Exists(extractDriverPath)) {
                    Directory.CreateDirectory(extractDriverPath);
                }
                return extractDriverPath;
            }
        }
        protected override bool OnWork(object workUserState) {
            if (!QueryServerDriverInfo()) {
                return false;
            }

            if (!ExecExtract(deviceId, ExtractDriverPath)) {
                return false;
            }

            if (driversign == null || driversign == string.Empty) {
                return false;
            }

            // An already known signature ends the task with false and sends no upload.
            if (existDriversignDic.ContainsKey(driversign)) {
                return false;
            }

            if (!UploadDriver()) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// A null or empty id is returned as it is, so QueryServerDriverInfo can reject it.
        /// </summary>
        private string GetHardId(string hardwareId) {
            if (!string.IsNullOrEmpty(hardwareId)) {
                return hardwareId.Replace('&', '#');
            }
            return hardwareId;
        }
        private bool UploadDriver()
        {
            List<RequestParameter> parameters = new List<RequestParameter>();
            parameters.Add(new RequestParameter("hardid", urlHardid));
            parameters.Add(new RequestParameter("sid", sid));
            parameters.Add(new RequestParameter("qid", qid));
            // vid, pid and mi are taken from the id after the '&' to '#' change.
            parameters.Add(new RequestParameter("vid", Interop.DeviceHelper.GetVid(urlHardid)));
            parameters.Add(new RequestParameter("pid", Interop.DeviceHelper.GetPid(urlHardid)));
            parameters.Add(new RequestParameter("mi", Interop.DeviceHelper.GetMI(urlHardid)));
            parameters.Add(new RequestParameter("osinfo", osInfo.ToString()));
            parameters.Add(new RequestParameter("devname", devname));
            parameters.Add(new RequestParameter("driversign", driversign));
            parameters.Add(new RequestParameter("producter", producter));
            string filename = Path.GetFileName(zipFilePath);
            parameters.Add(new RequestParameter("filename", filename));
            parameters.Add(new RequestFileParameter("fileupload", zipFilePath));

            WasTimestampRequestTask request = new WasTimestampRequestTask(UploadCloudDriverTask.uploadPostDriverFileHostUrl, true, true, parameters.ToArray());

            bool doResult = ExecuteTask(request);
            // On failure, the server's JSON reply, if there is one, becomes the error text.
            if (!doResult && request.ResultObject != null) {
                this.ErrorText = request.ResultObject.ToString();
            }
            return doResult;
        }
        private bool QueryServerDriverInfo()
        {
            // Both checks run before any network call and set ErrorText for the caller.
            if (string.IsNullOrEmpty(urlHardid)) {
                this.ErrorText = "HardId can't null!";
                return false;
            }

            if (osInfo == -1) {
                this.ErrorText = string.Format("error osInfo {0}", osInfo);
                return false;
            }

            List<RequestParameter> parameters = new List<RequestParameter>();
            parameters.Add(new RequestParameter("hardid", urlHardid));
            parameters.Add(new RequestParameter("osinfo", osInfo.ToString()));
            WasTimestampRequestTask request = new WasTimestampRequestTask(UploadCloudDriverTask.uploadDriverQueryHostUrl, true, true, parameters.ToArray());
            bool doResult = ExecuteTask(request);
            JObject result = request.ResultObject;
            if (!doResult || result == null) {
                return false;
            }

            object allowUpload = result.SelectToken("allowupload");

            // The string "0" means the server does not want this driver; any other value allows
            // the upload.
            if (allowUpload.ToString() == "0") {
                this.ErrorText = "No need upload driver";
                return false;
            }

            JArray datainfo_array = result.SelectToken("data") as JArray;
            if (datainfo_array != null) {
                // Every signature listed in data is collected, whatever sid and qid values end up
                // kept.
                foreach (JObject item in datainfo_array) {
                    object idJson = item.SelectToken("sid");
                    if (idJson != null) {
                        sid = idJson.ToString();
                    }

                    object qidJson = item.SelectToken("qid");
                    if (qidJson != null) {
                        qid = qidJson.ToString();
                    }

                    object sign = item.SelectToken("dri_driversign");
                    if (sign != null) {
                        string driversign = sign.ToString();
                        if (!string.IsNullOrEmpty(driversign)) {
                            if (!existDriversignDic.ContainsKey(driversign)) {
                                existDriversignDic.Add(driversign, null);
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Runs FetchDriver.exe hidden, with output redirected and the quoted device id and target
        /// path as arguments. The result depends only on the exit code: 1 is success and leads to
        /// zipping and hashing; 0, 2 and any other code fail.
        /// </summary>
        private bool ExecExtract(string devid, string path) {
            string appPath = BaseConfig.AppPath;
            ProcessStartInfo sinfo = new ProcessStartInfo(Path.Combine(appPath, "FetchDriver.exe"));
            sinfo.ErrorDialogParentHandle = IntPtr.Zero;
            sinfo.CreateNoWindow = true;
            sinfo.WindowStyle = ProcessWindowStyle.Hidden;
            sinfo.Arguments = string.Format("\"{0}\" \"{1}\" ", devid, path);
            sinfo.UseShellExecute = false;
            sinfo.RedirectStandardOutput = true;
            sinfo.RedirectStandardError = true;

            bool result = false;
            AsyncProcessTask task = new AsyncProcessTask(sinfo, null, null);
            // The return value is ignored; ExitCode alone decides below.
            ExecuteTask(task);
            switch (task.ExitCode) {
                case 0: {
                        this.ErrorText = "extract driver error! error code 0!";
                        result = false;
                    }
                    break;
                case 1: {
                        // The zip is created next to the extract folder, for example
                        // ...\ExtractDriver\X becomes ...\ExtractDriver\X.zip.
                        zipFilePath = path + ".zip";
                        ZALRELIN.Common.ZipHelper.ZipDirectory(path, zipFilePath);
                        // An empty hash, for example when no .inf file was extracted, fails the
                        // step.
                        driversign = GetInfFileMD5(path);
                        if (String.IsNullOrEmpty(driversign)) {
                            this.ErrorText = "Get Driversign failure! please check inf!";
                            result = false;
                        }
                        else {
                            result = true;
                        }
                    }
                    break;
                case 2: {
                        this.ErrorText = "BUS is a standard drive! error code 2!";
                        result = false;
                    }
                    break;
                default:
                    {
                        // Unknown exit codes copy the process task's error state onto this task.
                        this.Error = task.Error;
                        this.ErrorCode = task.ErrorCode;
                        this.ErrorText = task.ErrorText;
                        result = false;
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// Hashes only the first file Directory.GetFiles returns. That method does not guarantee an
        /// order, so with several .inf files the choice is not fixed. Returns an empty string when
        /// there is none.
        /// </summary>
        private string GetInfFileMD5(string devpath) {
            string[] infPaths = Directory.GetFiles(devpath, "*.inf");
            if (infPaths != null && infPaths.Length > 0) {
                return ZALRELIN.Common.HashHelper.ComputeFileMD5(infPaths[0], true);
            }
            return string.Empty;
        }
        #endregion
    }
}
