/*
 * Uploads the driver match ids of a USB bus device to the cloud driver service, once for each bus
 * instance id. Instance ids already handled are remembered across runs in a static NSDictionary,
 * loaded from an XML property list in the application data folder. OnWork returns false for a
 * known id. Otherwise it runs one UploadCloudDriverTask per match id, then records and saves the
 * id. The dictionary and its file are shared through one static lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Interop;
using ZALRELIN.Device.Connection;
using ZALRELIN.Net;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.DriverManager
{
    internal class CloudDriverCollectorTask : AsyncTask
    {
        /// <summary>
        /// Match ids equal to either constant, compared case-insensitively, are skipped and never
        /// uploaded.
        /// </summary>
        private const string UniversaBusDriverName = "USB\\COMPOSITE";
        private const string UniversaADBDriverName = @"USB\Class_ff&SubClass_42&Prot_01";
        private string busInstanceId;
        /// <summary>
        /// Shared by every instance. It is loaded on the first OnWork and reused afterwards, so the
        /// file is read only once per process.
        /// </summary>
        private static NSDictionary localDriverInfo = null;
        private string brand;
        private string model;

        public CloudDriverCollectorTask(string busInstanceId, string brand, string model)
        {
            this.busInstanceId = busInstanceId;
            this.brand = brand;
            this.model = model;
        }

        protected override bool OnWork(object workUserState)
        {
            if (localDriverInfo == null)
            {
                localDriverInfo = ExtractedDriverInfo;
            }
            lock (extractedDriverInfoLock)
            {
                // An instance id that is already recorded ends the task with false and no upload.
                if (localDriverInfo.ContainsKey(busInstanceId))
                {
                    return false;
                }
            }

            Dictionary<string, string> deviceMatchIdMap = DeviceHelper.GetBusDeviceMatchIdMap(busInstanceId);
            foreach (KeyValuePair<string, string> driverInfo in deviceMatchIdMap)
            {
                if (String.Compare(driverInfo.Key, UniversaBusDriverName, true) == 0
                    || String.Compare(driverInfo.Key, UniversaADBDriverName ,true) == 0)
                {
                    continue;
                }
                
                // Each upload carries the match id, the OS code, the map's value for that id, and
                // the brand and model.
                UploadCloudDriverTask uploadCloudDriver = new UploadCloudDriverTask(driverInfo.Key, OSUtils.GetCloudDriverOSInfo(), driverInfo.Value, brand, model);
                base.ExecuteTask(uploadCloudDriver);
                                               
            }
            lock (extractedDriverInfoLock)
            {
                // Checked again under the lock, so the id is added and the file saved only if no
                // other task recorded the id in the meantime.
                if (!localDriverInfo.ContainsKey(busInstanceId))
                {
                    localDriverInfo.Add(busInstanceId, String.Empty);
                    // The file is saved after every new id, so the record survives a restart.
                    localDriverInfo.Save(ExtractedDriverInfoPath, NSPropertyListFormat.Xml);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an empty dictionary when the file is missing. A file that fails to load is
        /// deleted and also yields an empty dictionary, so the next save starts a fresh record.
        /// </summary>
        private static NSDictionary ExtractedDriverInfo
        {
            get
            {
                lock (extractedDriverInfoLock)
                {
                    string filePath = ExtractedDriverInfoPath;
                    if (!File.Exists(filePath))
                    {
                        return new NSDictionary();
                    }

                    try
                    {
                        return NSDictionary.FromFile(filePath);
                    }
                    catch
                    {
                        File.Delete(filePath);
                    }
                    return new NSDictionary();
                }
            }
        }

        private static string ExtractedDriverInfoPath
        {
            get
            {
                // Although the file is named with a .dat extension, its content is saved in XML
                // property-list format.
                string rootPath = BaseConfig.MyAppDataPath;
                return Path.Combine(rootPath, @"ExtractDriverInfo.dat");
            }
        }

        /// <summary>
        /// Guards reads and writes of localDriverInfo and of its backing file.
        /// </summary>
        private static object extractedDriverInfoLock = new object();
    }
}
