using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZALRELIN.Tasks;
using ZALRELIN.Utilities;
using ZALRELIN.Device;
using ZALRELIN.Device.Contacts;
using ZALRELIN.Device.Calendars;
using ZALRELIN.Device.Bookmarks;
using System.Data.SQLite;
using ZALRELIN.Device.iTunesBackup;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Finds device backups and keeps the copy settings of the local device.
    /// </summary>
    public static class ITunesBackupDeviceList
    {

        #region private fields

        /// <summary>
        /// Holds only positive ids, without duplicates, as kept by ToggleDeviceState.
        /// </summary>
        private static List<long> s_filter = new List<long>();
        private static Dictionary<CopyResultDetail, bool> s_replaceTypeList;

        private static List<CopyResult> s_copyList;

        private static BackupDeviceMediator s_device = null;
        /// <summary>
        /// Reused by CopyDevice to wait on a sync that is already running instead of starting
        /// another.
        /// </summary>
        private static IDeviceTask s_device_task = ZDH.I;

        #endregion

        #region public interface

        /// <summary>
        /// Returns an array of the device backups found in the backup folder.
        /// </summary>
        public static XVH[] GetDevices()
        {
            List<XVH> _result = new List<XVH>();
            string _deviceBackupFolder;
            // The backup folder location depends on SOK.BB: a Library path under the personal
            // folder, or one under application data.
            if (!SOK.BB)
            {
                _deviceBackupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Library/Application Support/MobileSync/Backup");
            }
            else
            {
                _deviceBackupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Apple Computer\MobileSync\Backup");
            }

            if (Directory.Exists(_deviceBackupFolder))
            {
                string[] _dir = Directory.GetDirectories(_deviceBackupFolder);
                // Folders that do not load as backups are skipped silently.
                foreach (string _d in _dir)
                {
                    ItunesBackupFolder _backup = new ItunesBackupFolder(_d);
                    bool _load = _backup.Load();
                    if (_load)
                    {
                        _result.Add(_backup);
                    }
                }
            }

            return _result.ToArray();
        }


        /// <summary>
        /// Synchronizes the local device unless it is synchronized or synchronizing already.
        /// </summary>
        /// <returns>The local device and the entries of <see cref="ITunesBackupDeviceList.CopyList">CopyList</see>.</returns>
        public static CopyDeviceResult CopyDevice()
        {
            CopyDeviceResult _result;
            // The local device is created once and kept for the lifetime of the process.
            if (s_device == null)
            {
                ItunesBackupFolder _device = new ItunesBackupFolder("[local]");
                s_device = new BackupDeviceMediator(_device, true);
            }
            // While a sync runs, this waits on the existing task. A finished successful sync is
            // not repeated, and any other state starts a new one.
            if (s_device.MB.SyncState == ZGK.Now)
            {
                s_device_task.BE();
            }
            else if (s_device.MB.SyncState != ZGK.Success)
            {
                s_device_task = s_device.MB.Z(null, XDH.I);
                s_device_task.BE();
            }
            // The copy list is copied to an array, so later changes to CopyList do not affect this
            // result.
            _result = new CopyDeviceResult(s_device, CopyList.ToArray());

            return _result;
        }
        /// <summary>
        /// The list of copy results returned by <see cref="ITunesBackupDeviceList.CopyDevice()">ITunesBackupDeviceList.CopyDevice()</see>.
        /// </summary>
        public static List<CopyResult> CopyList
        {
            get
            {
                if (s_copyList == null)
                {
                    s_copyList = new List<CopyResult>();
                }
                return s_copyList;
            }
        }
        /// <summary>
        /// The list of disabled device id(s).
        /// </summary>
        public static List<long> DisabledDevice
        {
            get { return s_filter; }
        }
        /// <summary>
        /// Use this to get or set which entries are copied as a replacement.
        /// </summary>
        public static Dictionary<CopyResultDetail, bool> ReplaceTypeList
        {
            get
            {
                if (s_replaceTypeList == null)
                {
                    s_replaceTypeList = new Dictionary<CopyResultDetail, bool>();
                }
                return s_replaceTypeList;
            }
        }
        public static void ToggleDeviceState(bool state, long id)
        {
            // True adds the id to the disabled list and false removes it. Ids of zero or below are
            // ignored in both cases.
            if (state)
            {
                if (!s_filter.Contains(id) && id > 0)
                {
                    s_filter.Add(id);
                }
            }
            else if (id > 0)
            {
                bool _result = s_filter.Remove(id);
            }
        }
        public static void Set(Dictionary<CopyResultDetail, bool> list)
        {
            // Replaces the list reference. A null here is turned into a new empty dictionary on
            // the next ReplaceTypeList read.
            s_replaceTypeList = list;
        }
        #endregion
    }

    /// <summary>
    /// Pairs the local device with a snapshot of the copy results.
    /// </summary>
    public class CopyDeviceResult
    {
        private CopyResult[] result = null;
        private CBI device;
        public CopyDeviceResult(CBI sourceDevice, CopyResult[] result)
        {
            this.result = result;
            this.device = sourceDevice;
        }

        public CopyResult[] CommandResults
        {
            get { return result; }
        }

        public CBI Device
        {
            get { return this.device; }
        }
    }

    public class CopyResult
    {
        long mFileID = 0;
        string mResult = string.Empty;
        CopyResultDetail[] mDetails = new CopyResultDetail[0];

        /// <summary>
        /// A copy and/or delete result.
        /// </summary>
        /// <param name="fileID">file id</param>
        /// <param name="result">result text</param>
        /// <param name="details">details of the result</param>
        public CopyResult(long fileID, string result, CopyResultDetail[] details)
        {
            mFileID = fileID;
            mResult = result;
            mDetails = details;
        }

        /// <summary>
        /// Gets fileID of copied file
        /// </summary>
        public long FileID
        {
            get { return mFileID; }
        }
        /// <summary>
        /// Gets the result text
        /// </summary>
        public string Result
        {
            get { return mResult; }
        }
        /// <summary>
        /// Returns Count of details
        /// </summary>
        public int Count
        {
            get { return mDetails.Length; }
        }
        /// <summary>
        /// Returns All total bytes of each detail.
        /// </summary>
        public long TotalBytes
        {
            get
            {
                // Sum over all details. It is 0 when there are none, and a null details array
                // throws.
                long _result = 0;
                foreach (CopyResultDetail _d in mDetails)
                {
                    _result += _d.TotalBytes;
                }
                return _result;
            }
        }
        /// <summary>
        /// Gets Details
        /// </summary>
        public CopyResultDetail[] Details
        {
            get { return mDetails; }
        }
    }

    public class CopyResultDetail
    {
        int mFileType = 0;
        long mTotalBytes = 0;
        /// <summary>
        /// A detail showing copy or delete result
        /// </summary>
        /// <param name="fileType"></param>
        /// <param name="totalBytes"></param>
        public CopyResultDetail(int fileType, long totalBytes)
        {
            mFileType = fileType;
            mTotalBytes = totalBytes;
        }
        /// <summary>
        /// Gets fileType
        /// </summary>
        public int FileType
        {
            get { return mFileType; }
        }
        /// <summary>
        /// Gets totalBytes
        /// </summary>
        public long TotalBytes
        {
            get { return mTotalBytes; }
        }
    }
}
