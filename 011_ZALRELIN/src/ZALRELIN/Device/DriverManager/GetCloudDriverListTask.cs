/*
 * Asks the cloud driver service which drivers fit a device's hardware id, vid, pid, mi and OS
 * info. It sends one timestamped request and reads its ResultInfo array. CloudDriverList then
 * holds one entry for each pair of driver qid and download url id. Callers should read the list
 * only after the task has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Net;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.DriverManager
{
    internal class GetCloudDriverListTask : AsyncTask
    {
        private static readonly string QueryDriverUrlHost = "http://driver-api.example/cloud/front/index.php?r=site/drivedownload";

        /// <summary>
        /// Keyed by "qid_devuid"; the value keeps the two ids separately as a pair.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, string>> cloudDriverList = new Dictionary<string, KeyValuePair<string, string>>();

        string hardwareId;
        string osInfo;
        string vid;
        string pid;
        string mi;
        public Dictionary<string, KeyValuePair<string, string>> CloudDriverList
        {
            get { return cloudDriverList; }
        }
        public GetCloudDriverListTask(string hardwareId,string vid, string pid, string mi, string osInfo) {
            this.hardwareId = hardwareId;
            this.osInfo = osInfo;
            this.vid = vid;
            this.pid = pid;
            this.mi = mi;
        }
        protected override bool OnWork(object workUserState) {
            List<RequestParameter> parameters = new List<RequestParameter>();
            // '&' in the hardware id is sent as '#', for example "A&B" becomes "A#B".
            string hardid = hardwareId.Replace('&', '#');
            parameters.Add(new RequestParameter("hardid", hardid));
            parameters.Add(new RequestParameter("vid", vid));
            parameters.Add(new RequestParameter("pid", pid));
            parameters.Add(new RequestParameter("mi", mi));
            parameters.Add(new RequestParameter("osinfo", osInfo));
            WasTimestampRequestTask request = new WasTimestampRequestTask(QueryDriverUrlHost, true, true, parameters.ToArray());

            bool doResult = ExecuteTask(request);
            JObject result = request.ResultObject;
            // A failed request and a missing JSON body both end the task with false.
            if (!doResult || result == null) {
                return false;
            }

            // The task fails if ResultInfo is missing or is not an array.
            JArray drivers_array = result.SelectToken("ResultInfo") as JArray;
            if (drivers_array == null) {
                return false;
            }

            foreach (JToken driverInfo in drivers_array) {
                // Drivers without a dri_qid or a dri_urlinfo array are skipped, and so are url
                // entries without a devu_id.
                object dri_qidJson = driverInfo.SelectToken("dri_qid");
                if (dri_qidJson == null) {
                    continue;
                }

                JArray dri_urlinfo = driverInfo.SelectToken("dri_urlinfo") as JArray;
                if (dri_urlinfo == null) {
                    continue;
                }

                foreach (var item in dri_urlinfo)
                {
                    object devu_idJson = item.SelectToken("devu_id");
                    if (devu_idJson == null)
                    {
                        continue;
                    }
                    // For qid "7" and devu_id "3" the key is "7_3". Repeated pairs are ignored, so
                    // the first one stays.
                    string mapValue = dri_qidJson.ToString() + "_" + devu_idJson.ToString();
                    if (!cloudDriverList.ContainsKey(mapValue)) {
                        cloudDriverList.Add(mapValue, new KeyValuePair<string, string>(dri_qidJson.ToString(), devu_idJson.ToString()));
                    }
                }
            }
            // Returns true even when no driver matched and the list stays empty.
            return true;
        }
    }
}
