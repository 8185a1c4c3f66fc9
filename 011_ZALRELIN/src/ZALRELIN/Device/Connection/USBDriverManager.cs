/*
 * Resolves USB driver setup plans and device identity for connected phones, and keeps two local
 * SQLite stores: a downloadable driver database and a per-machine device history.
 * GetGeneralDriverInfo routes by platform to built-in step lists for iOS/iPod and Android when
 * local files are preferred; otherwise GetRemoteDriverInfo picks rows from the driver database.
 * GetDeviceInfo looks a device up in history first, then by VID/PID and model in the driver
 * database, then by vendor alone. Every driver-database open goes through DriverDBSqliteHelper,
 * which first swaps in any database downloaded by the background UpdateDriverDB. Most database
 * access is serialized on driverDbSyncObject, and unknown devices can be reported to configured
 * HTTP endpoints from thread-pool threads.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data.SQLite;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.Interop;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// All members are static; the public constructor creates an instance that holds no state of
    /// its own.
    /// </summary>
    public class USBDriverManager
    {
        public USBDriverManager()
        {
        }

        /// <summary>
        /// Chooses the driver source by the device's reported platform. iOS and iPod go to
        /// GetAppleDriverInfo, and Android and Unknown go to GetAndroidDriverInfo. Any other
        /// platform skips the built-in step lists and queries the driver database through
        /// GetRemoteDriverInfo. Every path can end in that database query, so the result may be
        /// null when no row applies.
        /// </summary>
        public static USBDriverInfo GetGeneralDriverInfo(IUSBDeviceBaseInfo deviceInfo,
            DeviceConnectPrepareStatus prepareStatus, PreferredDriverLocation location)
        {
            string deviceId = deviceInfo.Id;
            int vid = deviceInfo.DeviceNode.VID;
            int pid = deviceInfo.DeviceNode.PID;

            switch (deviceInfo.OSPlatform)
            {
                case MobilePlatformID.iOS:
                case MobilePlatformID.iPod:
                    return GetAppleDriverInfo(deviceInfo, prepareStatus, location);
                case MobilePlatformID.Android:
                case MobilePlatformID.Unknown:
                    return GetAndroidDriverInfo(deviceInfo, prepareStatus, location);
                default:
                    return GetRemoteDriverInfo(vid, pid, prepareStatus, location);
            }
        }

        /// <summary>
        /// When local drivers are preferred, makes sure the package named by AppleUSBDriverFileName
        /// exists under DriversPath and returns a one-step plan for it with DriverLocation.Local.
        /// In every other case, or when the package is absent from both folders, defers to
        /// GetRemoteDriverInfo with the same arguments.
        /// </summary>
        private static USBDriverInfo GetAppleDriverInfo(IUSBDeviceBaseInfo deviceInfo,
            DeviceConnectPrepareStatus prepareStatus, PreferredDriverLocation location)
        {
            int vid = deviceInfo.DeviceNode.VID;
            int pid = deviceInfo.DeviceNode.PID;

            if (location == PreferredDriverLocation.PreferLocal)
            {
                string deviceId = deviceInfo.Id;
                MobilePlatformID platid = deviceInfo.OSPlatform;
                string fileName = BaseConfig.Instance.Drivers.AppleUSBDriverFileName;
                string localPath = Path.Combine(BaseConfig.Instance.Drivers.LocalDriversPath, fileName);
                string path = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, fileName);

                // Seeds DriversPath from LocalDriversPath only when the destination is missing, so
                // an existing copy there is never overwritten. Setting Normal clears attributes
                // such as read-only on the copied file.
                if (File.Exists(localPath) && !File.Exists(path))
                {
                    File.Copy(localPath, path, true);
                    File.SetAttributes(path, FileAttributes.Normal);
                }

                if (File.Exists(path))
                {
                    string inf;
                    // The INF depends only on the host bitness reported by OSUtils, not on the
                    // device. The single step carries step number 0, the position GetDriverInfo
                    // fills from the step column.
                    if (OSUtils.OSBits == OSBits.X64)
                        inf = "usbaapl64.inf";
                    else
                        inf = "usbaapl.inf";
                    List<DriverSetupStep> steps = new List<DriverSetupStep>();
                    DriverSetupStep step = new DriverSetupStep(0, 0, inf, string.Empty, false, false, false, false);
                    steps.Add(step);

                    // The first argument is where GetDriverInfo passes the database driver id, so
                    // built-in plans carry id 0. The OS version and bits are those of the current
                    // host.
                    return new USBDriverInfo(0, vid, pid, string.Empty, path, DriverLocation.Local, (int)OSUtils.OSVersion, (int)OSUtils.OSBits, steps.ToArray());
                }
            }
            return GetRemoteDriverInfo(vid, pid, prepareStatus, location);
        }

        /// <summary>
        /// When local drivers are preferred and the package named by
        /// GeneralAndroidUSBDriverFileName is available, builds an ordered plan from built-in
        /// rules: an optional compatibility step, a vendor step list chosen by VID and PID, a
        /// generic step and an optional step the code names remove. Otherwise it falls back to
        /// GetRemoteDriverInfo.
        /// </summary>
        private static USBDriverInfo GetAndroidDriverInfo(IUSBDeviceBaseInfo deviceInfo,
            DeviceConnectPrepareStatus prepareStatus, PreferredDriverLocation location)
        {
            int vid = deviceInfo.DeviceNode.VID;
            int pid = deviceInfo.DeviceNode.PID;

            if (location == PreferredDriverLocation.PreferLocal)
            {
                string deviceId = deviceInfo.Id;
                MobilePlatformID platid = deviceInfo.OSPlatform;
                string fileName = BaseConfig.Instance.Drivers.GeneralAndroidUSBDriverFileName;
                string localPath = Path.Combine(BaseConfig.Instance.Drivers.LocalDriversPath, fileName);
                string path = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, fileName);

                // Uses the same one-time seeding as GetAppleDriverInfo: the file is copied only
                // when DriversPath lacks it.
                if (File.Exists(localPath) && !File.Exists(path))
                {
                    File.Copy(localPath, path, true);
                    File.SetAttributes(path, FileAttributes.Normal);
                }

                if (File.Exists(path))
                {
                    List<DriverSetupStep> steps = new List<DriverSetupStep>();

                    // needReboot is never changed below, so every built-in step gets false for
                    // this argument.
                    bool needReboot = false;
                    // The result of IsCompatible(0, 0, 0) drives three later choices: whether the
                    // compatibility step is added, which INF is used for VIDs 0x04E8 and 0x22B8,
                    // and whether the remove step is appended.
                    bool isMassStorageMtpDevice = deviceInfo.DeviceNode.IsCompatible(0, 0, 0);
                    
                    //先装硬件兼容驱动
                    if (isMassStorageMtpDevice && !OSUtils.IsVistaOrUp
                        && deviceInfo.DeviceNode.Status != DeviceNodeStatus.Normal)
                    {
                        // Runs only for mass-storage/MTP-compatible nodes on hosts older than
                        // Vista whose node status is not Normal. The INF path picks the amd64 or
                        // i386 subfolder by host bitness.
                        string compatibleInf;
                        if (OSUtils.OSBits == OSBits.X64)
                            compatibleInf = @"amd64\usb.inf";
                        else
                            compatibleInf = @"i386\usb.inf";

                        DriverSetupStep compatibleStep = new DriverSetupStep(0, 0, compatibleInf, string.Empty, false, true, needReboot, true);
                        steps.Add(compatibleStep);
                    }

                    // Starts as true. The vendor switch clears it only for VIDs 0x18D1 and 0x04E8,
                    // and the final check also needs a node that is not mass-storage/MTP
                    // compatible before the remove step is added.
                    bool isRemoveGoogleDriver = true;
                    // Vendor steps use step number 0, and where a vendor adds two steps the second
                    // is numbered 1. Unlisted VIDs add nothing here and get only the generic step
                    // that follows.
                    switch (vid)
                    {
                        case 0x18D1:
                            //Google
                            isRemoveGoogleDriver = false;
                            break;
                        // For VID 0x04E8 exactly one INF is added: the mass-storage/MTP case is
                        // checked first, then PID 0x6850, and otherwise the default INF is used.
                        case 0x04E8:
                            //SAMSUNG
                            if (isMassStorageMtpDevice)
                            {
                                DriverSetupStep samusng = new DriverSetupStep(0, 0, "ssudbus.inf", string.Empty, false, true , needReboot, true);
                                steps.Add(samusng);
                            }
                            else if (pid == 0x6850)
                            {
                                DriverSetupStep samusng = new DriverSetupStep(0, 0, "ssaebus.inf", string.Empty, false, true, needReboot, true);
                                steps.Add(samusng);
                            }
                            else
                            {
                                DriverSetupStep samusng = new DriverSetupStep(0, 0, "ssadbus.inf", string.Empty, false, true, needReboot, true);
                                steps.Add(samusng);
                            }
                            isRemoveGoogleDriver = false;
                            break;
                        // For VID 0x1004, PIDs other than the listed ones add no vendor step. The
                        // flag is still set to true, so the remove step can follow.
                        case 0x1004:
                            {
                                //LG
                                switch (pid)
                                {
                                    case 0x6000:
                                        {
                                            DriverSetupStep lg1 = new DriverSetupStep(0, 0, "lgusbbus.inf", string.Empty, false, true, needReboot, true);
                                            steps.Add(lg1);
                                        }
                                        break;
                                    case 0x618E:
                                        {
                                            DriverSetupStep lg1 = new DriverSetupStep(0, 0, "lgandbus.inf", string.Empty, false, true, needReboot, true);
                                            steps.Add(lg1);
                                        }
                                        break;
                                    // Both PIDs share a two-step plan numbered 0 and 1. For
                                    // example, PID 0x633E on an XP-or-later host with no
                                    // compatibility step gives step numbers 0 and 1, then 2 for
                                    // the generic step, then 3 for the remove step when the node
                                    // is not mass-storage/MTP compatible.
                                    case 0x633E:
                                    case 0x633F:
                                        {
                                            DriverSetupStep lg1 = new DriverSetupStep(0, 0, "lgandnetbus.inf", string.Empty, false, true, needReboot, true);
                                            steps.Add(lg1);
                                            DriverSetupStep lg2 = new DriverSetupStep(0, 1, "lgandnetadb.inf", string.Empty, false, true, needReboot, false);
                                            steps.Add(lg2);
                                        }
                                        break;
                                }
                                isRemoveGoogleDriver = true;
                            }
                            break;
                        case 0x0409:
                            DriverSetupStep hw1 = new DriverSetupStep(0, 0, "N06CBus.inf", string.Empty, false, true, needReboot, true);
                            steps.Add(hw1);
                            break;
                        case 0x22B8:
                            {
                                //Motorola
                                if (!isMassStorageMtpDevice)
                                {
                                    // For VID 0x22B8, a step is added only when the node is not
                                    // mass-storage/MTP compatible.
                                    DriverSetupStep motorola = new DriverSetupStep(0, 0, "motccgp.inf", string.Empty, false, false, needReboot, true);
                                    steps.Add(motorola);
                                }
                            }
                            break;
                        case 0x04DD:
                            //Sharp
                            DriverSetupStep sharp = new DriverSetupStep(0, 0, "shu0bus.inf", string.Empty, false, true, needReboot, true);
                            steps.Add(sharp);
                            break;
                        case 0x19D2:
                            //ZTE
                            DriverSetupStep zet = new DriverSetupStep(0, 0, "massfilter_hs.inf", string.Empty, false, false, needReboot, true);
                            steps.Add(zet);
                            break;
                        case 0x0B05:
                            //Asus
                            if (pid == 0x4D0F)
                            {
                                // VID 0x0B05 with PID 0x4D0F returns here with its own two steps,
                                // so neither the generic step nor the remove step below is
                                // appended. Other PIDs of this VID fall through with no vendor
                                // step.
                                DriverSetupStep adb = new DriverSetupStep(0, 0, "generaladb.inf", string.Empty, false, false, needReboot, true);
                                steps.Add(adb);
                                DriverSetupStep android = new DriverSetupStep(0, 1, "androidusb.inf", string.Empty, false, true, needReboot, false);
                                steps.Add(android);
                                return new USBDriverInfo(0, vid, pid, string.Empty, path, DriverLocation.Local, (int)OSUtils.OSVersion, (int)OSUtils.OSBits, steps.ToArray());
                            }
                            break;
                        case 0x10A9:
                            DriverSetupStep hoolai = new DriverSetupStep(0, 0, "PSKTBus.inf", string.Empty, false, true, needReboot, true);
                            steps.Add(hoolai);
                            break;
                    }

                    // The generic step is numbered steps.Count, one past the steps already listed.
                    // For an unlisted VID with no compatibility step it is step 0. XP or later
                    // gets androidwinusb.inf; older hosts get generaladb.inf.
                    if (OSUtils.IsWindowsXPOrUp)
                    {
                        DriverSetupStep step2 = new DriverSetupStep(0, steps.Count, "androidwinusb.inf", string.Empty, false, false, needReboot, false);
                        // ForceInstall is set only when the device's expected interface status is
                        // Normal.
                        step2.ForceInstall = (deviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.Normal);
                        steps.Add(step2);
                    }
                    else
                    {
                        DriverSetupStep step2 = new DriverSetupStep(0, steps.Count, "generaladb.inf", string.Empty, false, false, needReboot, false);
                        step2.ForceInstall = (deviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.Normal);
                        steps.Add(step2);
                    }

                    // The remove step is numbered after the generic step. It is added only when
                    // the flag survived the vendor switch and the node is not mass-storage/MTP
                    // compatible.
                    if (isRemoveGoogleDriver && !isMassStorageMtpDevice)
                    {
                        DriverSetupStep remove = new DriverSetupStep(0, steps.Count, "androidusb.inf", string.Empty, false, true, needReboot, false);
                        steps.Add(remove);
                    }

                    return new USBDriverInfo(0, vid, pid, string.Empty, path, DriverLocation.Local, (int)OSUtils.OSVersion, (int)OSUtils.OSBits, steps.ToArray());
                }
            }
            // Reached when local drivers are not preferred or the general package is absent from
            // both folders.
            return GetRemoteDriverInfo(vid, pid, prepareStatus, location);
        }

        /// <summary>
        /// Queries t_devicedriver for rows with the device's VID whose pcosversion and pcosbit
        /// match the host or are 0, which acts as a wildcard. FindBestMatchDriverInfo is asked
        /// first for a row that fits the prepare-status flags. Failing that, the first row in
        /// descending PID order whose PID equals the device's or is blank is used. Returns null
        /// when location is not below LocalForce or when no row matches.
        /// </summary>
        public static USBDriverInfo GetRemoteDriverInfo(int vid, int pid,
            DeviceConnectPrepareStatus prepareStatus, PreferredDriverLocation location)
        {
            if (location < PreferredDriverLocation.LocalForce)
            {
                // The enum is passed by value, so the OR changes only this method's copy. The flag
                // then feeds FindBestMatchDriverInfo and never reaches the caller.
                prepareStatus |= DeviceConnectPrepareStatus.UsingVenderDriver;
                int osversion = (int)OSUtils.OSVersion;
                int osbits = (int)OSUtils.OSBits;
                // Queues at most one background update check and returns at once, so this query
                // runs against whatever database file is present now.
                CheckUpdateDriverDB();
                lock (driverDbSyncObject)
                {
                    // Getting DriverDBSqliteHelper also runs ReplaceDriverDB. C# locks are
                    // reentrant, so ReplaceDriverDB's own lock on the same object does not block
                    // while this lock is held.
                    using (SqliteHelper helper = DriverDBSqliteHelper)
                    {
                        // The VID is formatted as four lowercase hex digits and compared with
                        // lower(vid), so VID 0x4E8 is looked up as '04e8'.
                        string driversha256 = string.Format("select * from t_devicedriver where "
                            + "lower(vid)='{0}' and (pcosversion={1} or pcosversion=0) and "
                            + "(pcosbit={2} or pcosbit=0) ",
                            vid.ToString("x4"), osversion, osbits);
                        using (DataTable dt = helper.ExecuteDataTable(driversha256))
                        {
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // The sort affects only DefaultView, which is why the loops index
                                // dt.DefaultView rather than dt.Rows to walk rows in PID order.
                                dt.DefaultView.Sort = "pid desc";
                                int ci = dt.Rows.Count;

                                USBDriverInfo defInfo = FindBestMatchDriverInfo(dt, helper, vid, pid, prepareStatus);
                                if (defInfo != null)
                                {
                                    return defInfo;
                                }

                                for (int ri = 0; ri < ci; ri++)
                                {
                                    DataRowView dv = dt.DefaultView[ri];
                                    string pidString = dv["pid"].ToString().Trim();
                                    int pidInt = 0;
                                    // A blank or non-hex PID leaves pidInt at 0. Because && binds
                                    // tighter than ||, the test below reads: a non-blank PID equal
                                    // to the device's, or a blank PID.
                                    int.TryParse(pidString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out pidInt);
                                    if (pidString.Length > 0 && pid == pidInt || pidString.Length == 0)
                                    {
                                        // The parsed PID becomes the result's PID, so a row
                                        // matched through a blank PID yields PID 0.
                                        return GetDriverInfo(dv, helper, vid, pidInt);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works only on tables that have a drivertype column, and only on rows whose PID is
        /// 0xFFFF, 0 or the device's own; blank or non-hex text also parses to 0. A row qualifies
        /// when its drivertype bits cover every one of the low four bits not set in prepareStatus,
        /// and a drivertype of 0 counts as all four bits. The chosen row is returned with PID 0.
        /// </summary>
        private static USBDriverInfo FindBestMatchDriverInfo(DataTable dt, SqliteHelper helper, int vid, int pid, DeviceConnectPrepareStatus prepareStatus)
        {
            if (dt != null && dt.Columns.Contains("drivertype"))
            {
                int minDiff = int.MaxValue;
                DataRowView bestMatchRow = null;
                for (int ri = 0, rcount = dt.Rows.Count; ri < rcount; ri++)
                {
                    DataRowView dv = dt.DefaultView[ri];
                    string pidString = dv["pid"].ToString().Trim();
                    int dbPid = 0;
                    int.TryParse(pidString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out dbPid);
                    if (dbPid == 0xFFFF || dbPid == 0 || dbPid == pid)
                    {
                        // The cast needs drivertype to hold a boxed Int32; any other stored type
                        // throws InvalidCastException here.
                        int driverType = (int)dv["drivertype"];
                        if (driverType == 0)
                            driverType = 0x0F;
                        // Example: low bits 0101 in prepareStatus give status 1010. A drivertype
                        // of 0 becomes 1111, and 1111 & 1010 equals 1010, so the row qualifies. A
                        // drivertype of 0010 gives 0010, which differs from status, so that row is
                        // skipped. With all four low bits set in prepareStatus, status is 0 and
                        // every row in range qualifies.
                        int status = ~((int)prepareStatus) & 0x0F;
                        driverType = status & driverType;
                        if (driverType == status)
                        {
                            // At this point driverType equals status, so BitCount3 receives the
                            // same value for every qualifying row. When the counts are equal, the
                            // strict less-than keeps the first qualifying row in the view's order.
                            int bitCount = BitUtils.BitCount3((int)(driverType & status));
                            if (bitCount < minDiff)
                            {
                                minDiff = bitCount;
                                bestMatchRow = dv;
                            }
                        }
                    }
                }
                if (bestMatchRow != null)
                {
                    return GetDriverInfo(bestMatchRow, helper, vid, 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Turns one t_devicedriver row into a USBDriverInfo. It reads the row's id, URL and
        /// location, loads that driver's t_devicesetupstep rows ordered by step, and flags the last
        /// one loaded. The caller chooses the PID stored in the result. The name is filled only
        /// when a name column exists and holds a non-null value.
        /// </summary>
        private static USBDriverInfo GetDriverInfo(DataRowView dataRow,
            SqliteHelper helper, int vid, int dbpid)
        {
            // The direct casts need Int32 values in driverid, pcosversion and pcosbit.
            // driverlocation and needreboot are parsed from text as invariant integers and throw
            // FormatException if not numeric.
            int driverId = (int)dataRow["driverid"];
            string driverUrl = dataRow["driverurl"].ToString();
            DriverLocation location = (DriverLocation)int.Parse(dataRow["driverlocation"].ToString(), CultureInfo.InvariantCulture);

            List<DriverSetupStep> steps = new List<DriverSetupStep>();
            string stepSql = string.Format(NumberFormatInfo.InvariantInfo,
                "select * from t_devicesetupstep where driverid={0} order by step", driverId);
            using (DataTable setupInfo = helper.ExecuteDataTable(stepSql))
            {
                int scount = setupInfo.Rows.Count;
                for (int si = 0; si < setupInfo.Rows.Count; si++)
                {
                    DataRowView sdv = setupInfo.DefaultView[si];
                    // Any non-zero needreboot value counts as true.
                    DriverSetupStep step = new DriverSetupStep(driverId, (int)sdv["step"],
                        sdv["driverfilename"].ToString(),
                        sdv["driverargs"].ToString(),
                        (int.Parse(sdv["needreboot"].ToString(), CultureInfo.InvariantCulture) != 0));
                    // Only the final row in step order is flagged. With no step rows the plan is
                    // empty and nothing is flagged.
                    step.IsLastStep = (si == scount - 1);
                    steps.Add(step);
                }
            }

            int pcosversion = (int)dataRow["pcosversion"];
            int pcosbit = (int)dataRow["pcosbit"];
            string name = string.Empty;
            if (dataRow.DataView.Table.Columns.Contains("name"))
            {
                object objName = dataRow["name"];

                if (! (objName is DBNull))
                    name = Convert.ToString(objName);
            }

            USBDriverInfo driverInfo = new USBDriverInfo(driverId, vid, dbpid, name, driverUrl, location, pcosversion, pcosbit, steps.ToArray());
            return driverInfo;
        }

        /// <summary>
        /// Returns the driverurl of the first t_devicebaseinfo row for the VID, matched as four
        /// lowercase hex digits, or an empty string when no row exists. Unlike the other
        /// driver-database lookups it does not call CheckUpdateDriverDB, though opening the helper
        /// still runs ReplaceDriverDB.
        /// </summary>
        public static string GetVenderDriverUrl(int vid)
        {
            lock (driverDbSyncObject)
            {
                using (SqliteHelper helper = DriverDBSqliteHelper)
                {
                    string driversha256 = string.Format("select driverurl from t_devicebaseinfo where lower(vid)='{0}'",
                            vid.ToString("x4"));
                    using (DataTable dt = helper.ExecuteDataTable(driversha256))
                    {
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            return dt.Rows[0]["driverurl"].ToString();
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a DeviceNodeInfo from the id and runs the full lookup in the overload below.
        /// </summary>
        public static USBDeviceBaseInfo GetDeviceInfo(string deviceId)
        {
            DeviceNodeInfo devinfo = new DeviceNodeInfo(deviceId);
            return GetDeviceInfo(devinfo);
        }

        /// <summary>
        /// Identifies a device in three tiers and returns at the first hit: a history row saved
        /// under its id with a known platform, then a t_deviceinfo row for its VID and PID, then
        /// vendor-level data from t_devicebaseinfo. Returns null only for an empty id. Any
        /// exception, such as an invalid name pattern, is traced and yields an unknown-device
        /// result with no vendor data.
        /// </summary>
        public static USBDeviceBaseInfo GetDeviceInfo(DeviceNodeInfo devinfo)
        {
            CheckUpdateDriverDB();
            string deviceId = devinfo.Id;
            if (string.IsNullOrEmpty(deviceId))
            {
                return null;
            }

            try
            {
                lock (driverDbSyncObject)
                {
                    if (File.Exists(BaseConfig.Instance.Drivers.DeviceHistoryPath))
                    {
                        using (SqliteHelper helper2 = new SqliteHelper(BaseConfig.Instance.Drivers.DeviceHistoryPath,
                            BaseConfig.Instance.Drivers.PassWord, false,
                            SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions))
                        {
                            // History keys are stored lowercase. On non-Windows hosts the key is
                            // the id plus '#' and the serial number, the same key
                            // SaveDeviceHistory and IsDeviceExistsInHistory build.
                            string savedid = deviceId;
                            if (!OSUtils.IsWindows)
                            {
                                //mac下需要拼接auvu和psn
                                savedid += ("#" + devinfo.SerialNumber);
                            }
                            string sha2 = "select * from t_devicemodel where deviceid=@deviceid";
                            using (DataTable dt2 = helper2.ExecuteDataTable(sha2, new SQLiteParameter("@deviceid", savedid.ToLower())))
                            {
                                if (dt2 != null && dt2.Rows.Count > 0)
                                {
                                    DataRow row = dt2.Rows[0];
                                    string smallicon = string.Empty;
                                    // Older history files may lack smallicon, brand or alias until
                                    // CheckAlterHistoryTable adds them, so each column is read
                                    // only if present.
                                    if (dt2.Columns.Contains("smallicon"))
                                        smallicon = row["smallicon"].ToString();
                                    string brand = string.Empty;
                                    if (dt2.Columns.Contains("brand"))
                                        brand = row["brand"].ToString();
                                    string alias = string.Empty;
                                    if (dt2.Columns.Contains("alias"))
                                        alias = row["alias"].ToString();
                                    DeviceOSPlatform dbplat = (DeviceOSPlatform)(row["osplatform"]);
                                    // A saved row with an Unknown platform is ignored, and the
                                    // lookup moves on to the driver database.
                                    if (dbplat != DeviceOSPlatform.Unknown)
                                    {
                                        MobilePlatformID platid = DBPlatformToMobilePlatform(dbplat);
                                        USBDeviceBaseInfo info = new USBDeviceBaseInfo(devinfo, alias, row["manufacturer"].ToString(), brand, row["model"].ToString(), platid, smallicon, row["largeicon"].ToString(), false);
                                        // The saved name fills FriendlyName only when the
                                        // constructed info left it empty.
                                        if (string.IsNullOrEmpty(info.FriendlyName) && dt2.Columns.Contains("name"))
                                        {
                                            info.FriendlyName = row["name"].ToString();
                                        }
                                        return info;
                                    }
                                }
                            }
                        }
                    }

                    using (SqliteHelper helper = DriverDBSqliteHelper)
                    {
                        string driversha256 = string.Format("select * from t_deviceinfo where lower(vid)='{0}' and lower(pid)='{1}'",
                            devinfo.VID.ToString("x4"), devinfo.PID.ToString("x4"));

                        using (DataTable dt = helper.ExecuteDataTable(driversha256))
                        {
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // Rows with higher sort values are tried first by both loops
                                // below.
                                dt.DefaultView.Sort = "sort desc";
                                int ri, ci = dt.Rows.Count;
                                string psn = devinfo.SerialNumber;
                                int count2 = 0;
                                int index2 = -1;
                                // Counts rows whose model equals the node's description, product
                                // or WpdName, ignoring case, and remembers the last such row.
                                for (ri = 0; ri < ci; ri++)
                                {
                                    DataRowView dv = dt.DefaultView[ri];
                                    string modelName = dv["model"].ToString();
                                    if (string.Equals(modelName, devinfo.Description, StringComparison.InvariantCultureIgnoreCase)
                                        || string.Equals(modelName, devinfo.Product, StringComparison.InvariantCultureIgnoreCase)
                                        || string.Equals(modelName, devinfo.WpdName, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        count2++;
                                        index2 = ri;
                                    }
                                }

                                // Picks the first row in sort order whose namepatten is blank or
                                // matches the serial number as a case-insensitive regex. If
                                // exactly one row matched by model name, that row's data is
                                // returned instead, whatever its pattern. Example: row A has a
                                // blank pattern, and row B is the only row whose model equals the
                                // description. A passes the test first, but B's alias, model and
                                // icons are returned. If no row passes, even a unique model match
                                // is unused.
                                for (ri = 0; ri < ci; ri++)
                                {
                                    DataRowView dv = dt.DefaultView[ri];
                                    string psnpatten = dv["namepatten"].ToString();
                                    // A null serial number makes Regex.IsMatch throw
                                    // ArgumentNullException, which the outer catch turns into an
                                    // unknown-device result.
                                    if (psnpatten.Trim().Length > 0 && Regex.IsMatch(psn, psnpatten, RegexOptions.IgnoreCase)
                                        || psnpatten.Trim().Length == 0)
                                    {
                                        string model = dv["model"].ToString();
                                        if (count2 == 1 && index2 >= 0)
                                        {
                                            dv = dt.DefaultView[index2];
                                            model = dv["model"].ToString();
                                        }
                                        USBDeviceBaseInfo info2 = new USBDeviceBaseInfo(devinfo, dv["alias"].ToString(), dv["manufacturer"].ToString(), string.Empty, model, DBPlatformToMobilePlatform((DeviceOSPlatform)dv["osplatform"]), dv["smallicon"].ToString(), dv["largeicon"].ToString(), false);
                                        return info2;
                                    }
                                }
                            }
                        }

                        // Reached when no t_deviceinfo row applies. The result carries
                        // vendor-level fields only and is still built as unknown.
                        return GetDeviceBaseInfo(devinfo, helper);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Read device database error:" + ex.ToString());
            }

            // Reached only when the try block throws, because every path inside it returns.
            return CreateUnknownBaseInfo(devinfo, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Builds the result for an unrecognized device. An empty vendor falls back to the
        /// AndroidVenderIds member name for the VID, which is null when no member has that value.
        /// The model is the node's product string or empty. The last constructor argument is true
        /// here, where the database-matched paths pass false.
        /// </summary>
        private static USBDeviceBaseInfo CreateUnknownBaseInfo(DeviceNodeInfo devinfo, string vendor, string smallicon, string largeicon)
        {
            if (string.IsNullOrEmpty(vendor))
            {
                vendor = Enum.GetName(typeof(AndroidVenderIds), devinfo.VID);
            }
            string product = string.Empty;
            if (!string.IsNullOrEmpty(devinfo.Product))
            {
                product = devinfo.Product;
            }
            MobilePlatformID platid = MobilePlatformID.Unknown;
            // VID 0x05AC alone sets the platform to iOS. Every other VID stays Unknown, which
            // GetGeneralDriverInfo routes to the Android rules.
            if (devinfo.VID == 0x05AC)
                platid = MobilePlatformID.iOS;
            USBDeviceBaseInfo info = new USBDeviceBaseInfo(devinfo, string.Empty, vendor, string.Empty, product, platid, smallicon, largeicon, true);
            return info;
        }

        /// <summary>
        /// Takes manufacturer and icons from the first t_devicebaseinfo row for the VID. With no
        /// row all three stay empty, and CreateUnknownBaseInfo names the vendor from
        /// AndroidVenderIds instead.
        /// </summary>
        private static USBDeviceBaseInfo GetDeviceBaseInfo(DeviceNodeInfo devinfo, SqliteHelper helper)
        {
            string company = string.Empty;
            string smallicon = string.Empty;
            string largeicon = string.Empty;

            string vendorsha256 = string.Format("select * from t_devicebaseinfo where lower(vid)='{0}'",
                devinfo.VID.ToString("x4"));
            using (DataTable dt3 = helper.ExecuteDataTable(vendorsha256))
            {
                if (dt3 != null && dt3.Rows.Count > 0)
                {
                    DataRow row = dt3.Rows[0];
                    company = row["manufacturer"].ToString();
                    smallicon = row["smallicon"].ToString();
                    largeicon = row["largeicon"].ToString();
                }
            }
            return CreateUnknownBaseInfo(devinfo, company, smallicon, largeicon);
        }

        /// <summary>
        /// Maps the stored platform code to the runtime enum, turning unlisted values into Unknown.
        /// MobilePlatformToDBPlatform below is its inverse, so a platform added to one switch needs
        /// a matching case in the other or it round-trips to Unknown.
        /// </summary>
        internal static MobilePlatformID DBPlatformToMobilePlatform(DeviceOSPlatform platform)
        {
            switch (platform)
            {
                case DeviceOSPlatform.Android:
                    return MobilePlatformID.Android;
                case DeviceOSPlatform.iOS:
                    return MobilePlatformID.iOS;
                case DeviceOSPlatform.Symbian:
                    return MobilePlatformID.Symbian;
                case DeviceOSPlatform.Windows:
                    return MobilePlatformID.Windows;
                case DeviceOSPlatform.BlackBerry:
                    return MobilePlatformID.BlackBerry;
                case DeviceOSPlatform.MTK:
                    return MobilePlatformID.MTK;
                case DeviceOSPlatform.Backup:
                    return MobilePlatformID.Backup;
                case DeviceOSPlatform.iPod:
                    return MobilePlatformID.iPod;
                default:
                    return MobilePlatformID.Unknown;
            }
        }

        /// <summary>
        /// The integer value of its result is what history rows store and what both upload
        /// endpoints receive as osplatform.
        /// </summary>
        internal static DeviceOSPlatform MobilePlatformToDBPlatform(MobilePlatformID platform)
        {
            switch (platform)
            {
                case MobilePlatformID.Android:
                    return DeviceOSPlatform.Android;
                case MobilePlatformID.iOS:
                    return DeviceOSPlatform.iOS;
                case MobilePlatformID.Symbian:
                    return DeviceOSPlatform.Symbian;
                case MobilePlatformID.Windows:
                    return DeviceOSPlatform.Windows;
                case MobilePlatformID.BlackBerry:
                    return DeviceOSPlatform.BlackBerry;
                case MobilePlatformID.MTK:
                    return DeviceOSPlatform.MTK;
                case MobilePlatformID.Backup:
                    return DeviceOSPlatform.Backup;
                case MobilePlatformID.iPod:
                    return DeviceOSPlatform.iPod;
                default:
                    return DeviceOSPlatform.Unknown;
            }
        }

        /// <summary>
        /// When the helper reports that the history store does not exist, creates t_devicemodel
        /// with every column this class reads and records that in HistoryTableAltered. Errors are
        /// traced and not rethrown, so a later open may still find no table.
        /// </summary>
        public static void CreateDeviceHistoryDataBase()
        {
            using (SqliteHelper helper = new SqliteHelper(BaseConfig.Instance.Drivers.DeviceHistoryPath, BaseConfig.Instance.Drivers.PassWord, false,
                SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions))
            {
                try
                {
                    if (!helper.Exists)
                    {
                        string createTableSql = @"create table t_devicemodel (" +
                            @"deviceid varchar(256) not null, " +
                            @"manufacturer varchar(256) not null, " +
                            @"brand varchar(256), " +
                            @"model varchar(256) not null, " +
                            @"alias varchar(256), " +
                            @"osplatform int not null, " +
                            @"largeicon varchar(256), " +
                            @"smallicon varchar(256), " +
                            @"name varchar(256), " +
                            @"primary key(deviceid))";
                        helper.ExecuteNonQuery(createTableSql);
                        BaseConfig.Instance.Drivers.HistoryTableAltered = true;
                    }
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(exception.Message);
                }
            }
        }

        /// <summary>
        /// Upgrades an older history table in place. It checks the columns of a query result for
        /// smallicon, brand, alias and name and adds each missing one as varchar(256).
        /// </summary>
        private static void CheckAlterHistoryTable(SqliteHelper helper, DataTable table, string tableName)
        {
            if (!table.Columns.Contains("smallicon"))
            {
                AlterTableAddColumn(helper, tableName, "smallicon");
            }
            if (!table.Columns.Contains("brand"))
            {
                AlterTableAddColumn(helper, tableName, "brand");
            }
            if (!table.Columns.Contains("alias"))
            {
                AlterTableAddColumn(helper, tableName, "alias");
            }
            if (!table.Columns.Contains("name"))
            {
                AlterTableAddColumn(helper, tableName, "name");
            }
        }

        /// <summary>
        /// SQLite parameters cannot bind identifiers, so the table and column names are formatted
        /// into the text; callers pass only fixed names. Returns true only when ExecuteNonQuery
        /// reports a positive count, and false on any exception.
        /// </summary>
        private static bool AlterTableAddColumn(SqliteHelper helper, string tableName, string columnName)
        {
            try
            {
                string modifyTable = string.Format("alter table {0} add column {1} varchar(256)", tableName, columnName);
                return helper.ExecuteNonQuery(modifyTable) > 0;
            }
            catch(Exception exception)
            {
                Trace.WriteLine(exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes the history file as recovery after a failed save. Reports true whenever
        /// SafeDeleteFile returns without throwing. The next SaveDeviceHistory call recreates the
        /// file through CreateDeviceHistoryDataBase.
        /// </summary>
        private static bool DeleteDeviceHistory()
        {
            bool deleted = false;
            try
            {
                string fileName = BaseConfig.Instance.Drivers.DeviceHistoryPath;
                FileUtils.SafeDeleteFile(fileName, 2);
                deleted = true;

            }
            catch (Exception ex)
            {
                Trace.WriteLine("DeleteDeviceHistory file Error: " + ex.Message);
            }

            return deleted;
        }

        /// <summary>
        /// Looks for a history row under the same key GetDeviceInfo uses: lowercased, with '#' plus
        /// the PSN on non-Windows hosts. The DataTable filter re-checks the key, doubling single
        /// quotes as its expression syntax requires. Returns false when the file is missing, no row
        /// exists or the query throws. It does not take driverDbSyncObject.
        /// </summary>
        public static bool IsDeviceExistsInHistory(IDeviceBaseInfo deviceInfo)
        {
            if (File.Exists(BaseConfig.Instance.Drivers.DeviceHistoryPath))
            {
                using (SqliteHelper helper = new SqliteHelper(BaseConfig.Instance.Drivers.DeviceHistoryPath, BaseConfig.Instance.Drivers.PassWord, false,
                    SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions))
                {
                    string deviceId = deviceInfo.Id;
                    if (!OSUtils.IsWindows)
                    {
                        deviceId += "#" + deviceInfo.PSN;
                    }
                    string savedToHistory = "select * from t_devicemodel where deviceid=@deviceid";
                    try
                    {
                        DataTable dt = helper.ExecuteDataTable(savedToHistory, new SQLiteParameter("@deviceid", deviceId.ToLower()));
                        if (dt != null)
                        {
                            DataRow[] rows = dt.Select(string.Format("deviceid='{0}'", deviceId.ToLower().Replace("'", "''")));
                            return rows.Length > 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Get DeviceList Error: " + ex.Message);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Upserts one t_devicemodel row keyed by the lowercased id, with '#' plus the PSN on
        /// non-Windows hosts. Nothing is written unless id, manufacturer and model are all
        /// non-empty. Table creation, column upgrades and the write all happen under
        /// driverDbSyncObject. Any failure deletes the whole history file, so stored entries for
        /// every device are lost.
        /// </summary>
        public static void SaveDeviceHistory(IDeviceBaseInfo deviceInfo)
        {
            string deviceid = deviceInfo.Id;
            string manufacturer = deviceInfo.Manufacturer;
            string brand = deviceInfo.Brand;
            string model = deviceInfo.Model;
            string alias = deviceInfo.Alias;
            MobilePlatformID osplatform = deviceInfo.OSPlatform;
            string largeicon = deviceInfo.LargeIcon;
            string smallicon = deviceInfo.SmallIcon;
            string name = deviceInfo.DisplayName;

            if (!string.IsNullOrEmpty(deviceid) && !string.IsNullOrEmpty(manufacturer) && !string.IsNullOrEmpty(model))
            {
                lock (driverDbSyncObject)
                {
                    DeviceOSPlatform dbplatform = MobilePlatformToDBPlatform(osplatform);
                    CreateDeviceHistoryDataBase();
                    try
                    {
                        using (SqliteHelper helper = new SqliteHelper(BaseConfig.Instance.Drivers.DeviceHistoryPath, BaseConfig.Instance.Drivers.PassWord, false,
                            SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions))
                        {
                            string savedid = deviceid;
                            if (!OSUtils.IsWindows)
                            {
                                savedid += ("#" + deviceInfo.PSN);
                            }
                            SQLiteParameter parameter = new SQLiteParameter("@deviceid", savedid.ToLower());
                            string deviceInHistory = "select * from t_devicemodel where deviceid = @deviceid";
                            DataTable dt = helper.ExecuteDataTable(deviceInHistory, parameter);
                            // The select result supplies the column list for
                            // CheckAlterHistoryTable, so missing columns are added before the
                            // insert or update that names them.
                            if (dt != null)
                            {
                                CheckAlterHistoryTable(helper, dt, "t_devicemodel");
                            }
                            // Inserts when the select returned null or no row. Otherwise the
                            // update replaces every stored field with the device's current values.
                            if (dt == null || dt.Rows.Count == 0)
                            {
                                string saveDevice = "insert into t_devicemodel(deviceid, manufacturer, brand, model, osplatform, largeicon, smallicon, alias, name)" +
                                    " values(@deviceid, @manufacturer, @brand, @model, @osplatform, @largeicon, @smallicon, @alias, @name)";
                                SQLiteParameter manu = new SQLiteParameter("@manufacturer", manufacturer);
                                SQLiteParameter br = new SQLiteParameter("@brand", brand);
                                SQLiteParameter mod = new SQLiteParameter("@model", model);
                                SQLiteParameter plat = new SQLiteParameter("@osplatform", (int)dbplatform);
                                SQLiteParameter bigi = new SQLiteParameter("@largeicon", largeicon);
                                SQLiteParameter smli = new SQLiteParameter("@smallicon", smallicon);
                                SQLiteParameter ali = new SQLiteParameter("@alias", alias);
                                SQLiteParameter nm = new SQLiteParameter("@name", name);
                                helper.ExecuteNonQuery(saveDevice, parameter, manu, br, mod, plat, bigi, smli, ali, nm);
                            }
                            else
                            {
                                string updateDevice = "update t_devicemodel set manufacturer=@manufacturer, brand=@brand, model=@model, osplatform=@osplatform, largeicon=@largeicon, smallicon=@smallicon, alias=@alias, name=@name where deviceid=@deviceid";
                                SQLiteParameter manu = new SQLiteParameter("@manufacturer", manufacturer);
                                SQLiteParameter br = new SQLiteParameter("@brand", brand);
                                SQLiteParameter mod = new SQLiteParameter("@model", model);
                                SQLiteParameter plat = new SQLiteParameter("@osplatform", (int)dbplatform);
                                SQLiteParameter bigi = new SQLiteParameter("@largeicon", largeicon);
                                SQLiteParameter smli = new SQLiteParameter("@smallicon", smallicon);
                                SQLiteParameter ali = new SQLiteParameter("@alias", alias);
                                SQLiteParameter nm = new SQLiteParameter("@name", name);
                                helper.ExecuteNonQuery(updateDevice, manu, br, mod, plat, bigi, smli, ali, nm, parameter);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("SaveDeviceHistory Error: " + ex.Message);
                        DeleteDeviceHistory();
                    }
                }
            }
        }

        /// <summary>
        /// Queues a background upload for an unknown device with non-zero VID and PID. Only the
        /// most recent uploaded id is remembered, so an immediate repeat of the same device is
        /// skipped, but alternating between two devices uploads each one again.
        /// </summary>
        public static void UploadNewDeviceInfo(IUSBDeviceBaseInfo deviceInfo)
        {
            IDeviceNodeInfo nodedev = deviceInfo.DeviceNode;
            if (nodedev != null && !string.Equals(deviceInfo.Id, lastuploadDeviceInfo)
                && deviceInfo.IsUnknown && nodedev.VID > 0 && nodedev.PID > 0)
            {
                // The id is recorded before the work is queued, so a failed upload for this device
                // is not retried until another device has been uploaded in between.
                lastuploadDeviceInfo = deviceInfo.Id;
                if (w == null)
                {
                    w = new WaitCallback(UploadNewDeviceInfoWorker);
                }
                ThreadPool.QueueUserWorkItem(w, deviceInfo);
            }
        }

        private static void UploadNewDeviceInfoWorker(object state)
        {
            IUSBDeviceBaseInfo unknownDeviceInfo = (IUSBDeviceBaseInfo)state;
            IDeviceNodeInfo nodeDev = unknownDeviceInfo.DeviceNode;
            // Sends one upload per OldIds entry from which both VID and PID can be extracted,
            // lowercased; other entries are skipped.
            foreach (var usbPath in nodeDev.OldIds)
            {
                string vid = StringUtils.SafeToLower(DeviceHelper.GetVid(usbPath));
                string pid = StringUtils.SafeToLower(DeviceHelper.GetPid(usbPath));
                if (!string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                {
                    UploadNewDeviceID(usbPath, vid, pid, unknownDeviceInfo.Manufacturer, unknownDeviceInfo.Model, unknownDeviceInfo.OSPlatform);
                }
            }
        }

        /// <summary>
        /// Posts a form body to UploadNewDeviceInfoUrl with the VID, PID, escaped manufacturer and
        /// model, the stored platform code and sort=0, then logs the response text on HTTP 200. Any
        /// exception is logged and swallowed, including a WebException from HttpWebRequest for
        /// error statuses or an ArgumentNullException from escaping a null manufacturer or model.
        /// </summary>
        private static void UploadNewDeviceID(string deviceId, string vid, string pid, string manufacturer, string model, MobilePlatformID osplatform)
        {
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(BaseConfig.Instance.Drivers.UploadNewDeviceInfoUrl);
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";
                using (StreamWriter sw = new StreamWriter(httpRequest.GetRequestStream(), Encoding.UTF8))
                {
                    // The body begins with '&', so the first pair is empty. VID and PID are sent
                    // unescaped, as the lowercased text extracted from the path.
                    sw.Write("&vid={0}&pid={1}&manufacturer={2}&model={3}&osplatform={4}&sort=0",
                        vid, pid, Uri.EscapeDataString(manufacturer), Uri.EscapeDataString(model), (int)MobilePlatformToDBPlatform(osplatform));
                    sw.Flush();
                }

                using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                {
                    HttpStatusCode statusCode = httpResponse.StatusCode;
                    if (statusCode != System.Net.HttpStatusCode.OK)
                        return;

                    using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        string result = streamReader.ReadToEnd();
                        Loger.WriteLine(string.Format("the new unknown device {0} was added to database, {1}", deviceId, result), LogLevel.Info);
                    }
                }

            }
            catch (Exception e)
            {
                Loger.WriteLine("UploadNewDeviceInfo error: ", e);
            }
        }

        /// <summary>
        /// In sync mode, returns whether the server acknowledged the report. In async mode, queues
        /// the report and returns false at once. The queued worker always sends an empty email and
        /// comment, so the values passed here are used only in sync mode.
        /// </summary>
        public static bool SendUnknownDeviceInfo(IDeviceBaseInfo deviceInfo, string email, string comment, bool sync)
        {
            if (sync)
            {
                return SendUnknownDeviceInfoWorker(deviceInfo, email, comment);
            }
            else
            {
                if (x == null)
                {
                    x = new WaitCallback(SendUnknownDeviceInfoWorker);
                }
                ThreadPool.QueueUserWorkItem(x, deviceInfo);
                return false;
            }
        }

        private static void SendUnknownDeviceInfoWorker(object state)
        {
            IDeviceBaseInfo deviceInfo = (IDeviceBaseInfo)state;
            SendUnknownDeviceInfoWorker(deviceInfo, string.Empty, string.Empty);
        }

        /// <summary>
        /// Posts the device's USB ids, class codes, serial, manufacturer, model, contact text,
        /// platform code and expected interface status to SendUnknownDeviceUrl. Returns true only
        /// for HTTP 200 with a body containing SUCCESS. Any exception gives false, including the
        /// one thrown when deviceInfo is not an IUSBDeviceBaseInfo and uInfo is null.
        /// </summary>
        private static bool SendUnknownDeviceInfoWorker(IDeviceBaseInfo deviceInfo, string email, string comment)
        {
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(BaseConfig.Instance.Drivers.SendUnknownDeviceUrl);
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";
                using (StreamWriter sw = new StreamWriter(httpRequest.GetRequestStream(), Encoding.UTF8))
                {
                    IUSBDeviceBaseInfo uInfo = deviceInfo as IUSBDeviceBaseInfo;
                    IDeviceNodeInfo nodeInfo = uInfo.DeviceNode;
                    // The format items write numbers as lowercase hex with zero padding, so VID
                    // 0x4E8 becomes 04e8 and class 0xFF becomes ff. OSVer is always sent empty.
                    sw.Write("&vid={0:x4}&pid={1:x4}&serialNumber={2}&class={3:x2}&subClass={4:x2}&protocol={5:x2}&manufacturer={6}&model={7}&email={8}&comment={9}&osplatform={10}&OSVer={11}&driverStatus={12}",
                        nodeInfo.VID, nodeInfo.PID, Uri.EscapeDataString(deviceInfo.PSN), uInfo.DeviceNode.ClassId,
                        nodeInfo.SubClassId, nodeInfo.ProtocolId,
                        Uri.EscapeDataString(deviceInfo.Manufacturer), Uri.EscapeDataString(deviceInfo.Model), Uri.EscapeDataString(email),
                        Uri.EscapeDataString(comment), (int)MobilePlatformToDBPlatform(deviceInfo.OSPlatform), Uri.EscapeDataString(string.Empty),
                        Uri.EscapeDataString(uInfo.ExpectInterfaceStatus.ToString()));
                    sw.Flush();
                }

                using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                {
                    HttpStatusCode statusCode = httpResponse.StatusCode;
                    if (statusCode != System.Net.HttpStatusCode.OK)
                        return false;

                    using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        string result = streamReader.ReadToEnd();
                        if (result.Contains("SUCCESS"))
                        {
                            return true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Trace.WriteLine("SendUnknownDeviceInfo error: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Finds catalog info that has an icon for a model name, using looser queries one after
        /// another. It first tries the model equal under LIKE, which ignores ASCII case by default
        /// in SQLite. Next it tries a stored model that is a suffix of the input. Last comes a
        /// manufacturer-wide scan for a stored model found inside the input. The result comes from
        /// the highest-sort row and carries no id or serial; null means nothing matched.
        /// </summary>
        public static DeviceBaseInfo FindDeviceInfoByModel(string manufacturer, string model)
        {
            lock (driverDbSyncObject)
            {
                using (SqliteHelper helper = DriverDBSqliteHelper)
                {
                    DataTable dt;
                    string psha256 = "select * from t_deviceinfo where model like @model and length(largeicon) > 0";
                    dt = helper.ExecuteDataTable(psha256, new SQLiteParameter("@model", model));
                    if (dt == null || dt.Rows.Count == 0)
                    {
                        // substr takes the last length(model) characters of the input. Example:
                        // for input 'XYZ Phone 5' (11 characters) and stored model 'Phone 5' (7),
                        // the start is 11 - 7 + 1 = 5. substr then returns 'Phone 5', so the row
                        // matches.
                        psha256 = "select * from t_deviceinfo where model like substr(@model, length(@model) - length(model) + 1,length(model)) and length(largeicon) > 0";
                        dt = helper.ExecuteDataTable(psha256, new SQLiteParameter("@model", model));
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            // Excludes the placeholder model 'Android Device'. Rows come in
                            // descending model order, so the first stored model found within the
                            // input decides.
                            psha256 = "select distinct * from t_deviceinfo where model <> 'Android Device' and length(largeicon) > 0 and manufacturer like @manufacturer order by model desc";
                            DataTable dt2 = helper.ExecuteDataTable(psha256, new SQLiteParameter("@manufacturer", manufacturer));
                            if (dt == null || dt.Rows.Count == 0)
                            {
                                foreach (DataRow row in dt2.Rows)
                                {
                                    // The stored model text becomes a case-insensitive regex
                                    // between \w* wrappers. The matching row's largeicon then
                                    // selects every catalog row that shares that icon.
                                    if (model != null && Regex.IsMatch(model, @"\w*" + row["model"].ToString() + @"\w*", RegexOptions.IgnoreCase))
                                    {
                                        string deviceIcon = row["largeicon"].ToString();
                                        psha256 = "select * from t_deviceinfo where largeicon=@largeicon";
                                        dt = helper.ExecuteDataTable(psha256, new SQLiteParameter("@largeicon", deviceIcon));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first row in descending sort order is returned, because the
                        // loop exits on its first pass.
                        dt.DefaultView.Sort = "sort desc";
                        int ri, ci = dt.Rows.Count;
                        for (ri = 0; ri < ci; ri++)
                        {
                            DataRowView dv = dt.DefaultView[ri];
                            int pidInt = 0;
                            int.TryParse(dv["pid"].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out pidInt);
                            int vidInt = 0;
                            int.TryParse(dv["vid"].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out vidInt);
                            DeviceBaseInfo info2 = new DeviceBaseInfo(string.Empty, string.Empty, dv["alias"].ToString(), dv["manufacturer"].ToString(), string.Empty, dv["model"].ToString(),
                                DBPlatformToMobilePlatform((DeviceOSPlatform)dv["osplatform"]), dv["smallicon"].ToString(), dv["largeicon"].ToString(), false);
                            return info2;
                        }
                    }
                    dt.Dispose();
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns a distinct, sorted list of manufacturers, excluding 'Android'. A filled
        /// DataTable keeps its rows in memory, so it stays usable after the helper is disposed.
        /// Disposing it is the caller's job.
        /// </summary>
        public static DataTable GetManufacturers()
        {
            lock (driverDbSyncObject)
            {
                using (SqliteHelper helper = DriverDBSqliteHelper)
                {
                    string ssql = @"select distinct manufacturer from t_deviceinfo where manufacturer <> 'Android' order by manufacturer";
                    DataTable dt = helper.ExecuteDataTable(ssql);
                    return dt;
                }
            }
        }

        /// <summary>
        /// Returns distinct manufacturer and model pairs sorted by model. The 'Android'
        /// manufacturer and the 'Android Device' placeholder are excluded. The caller owns the
        /// returned table, as with GetManufacturers.
        /// </summary>
        public static DataTable GetPhoneModels()
        {
            lock (driverDbSyncObject)
            {
                using (SqliteHelper helper = DriverDBSqliteHelper)
                {
                    string ssql = @"select distinct manufacturer, model from t_deviceinfo where manufacturer <>'Android' and model <> 'Android Device' order by model";
                    DataTable dt = helper.ExecuteDataTable(ssql);
                    return dt;
                }
            }
        }

        /// <summary>
        /// Guards driver-database reads, the file swap in ReplaceDriverDB, and history writes and
        /// reads, except the read in IsDeviceExistsInHistory.
        /// </summary>
        private static object driverDbSyncObject = new object();
        /// <summary>
        /// Once true, CheckUpdateDriverDB starts no more checks for the life of the process. It
        /// becomes true after an up-to-date compare, a successful download or an empty version
        /// reply, but not after a failed download.
        /// </summary>
        private static bool driverDBIsNewest = false;
        /// <summary>
        /// Set before the work is queued and cleared by UpdateDriverDB on every path, so at most
        /// one check is pending at a time.
        /// </summary>
        private static bool checkingDriverDBUpdate = false;
        /// <summary>
        /// Tells ReplaceDriverDB that TempDriverDbPath holds a fresh download. It stays true after
        /// a failed copy, so the next open retries the swap.
        /// </summary>
        private static bool downloadedTempDriverDB = false;
        /// <summary>
        /// Holds the id of the last device queued by UploadNewDeviceInfo, compared ordinally.
        /// </summary>
        private static string lastuploadDeviceInfo = null;
        /// <summary>
        /// w, x and y are each created on first use and cache the thread-pool callback for
        /// UploadNewDeviceInfoWorker, SendUnknownDeviceInfoWorker(object) and UpdateDriverDB
        /// respectively.
        /// </summary>
        private static WaitCallback w;
        private static WaitCallback x;
        private static WaitCallback y;

        /// <summary>
        /// Runs on a thread-pool thread. It reads the local version from t_version and fetches the
        /// remote version string from DriverVersionURL. Only when the local version is lower does
        /// it download the database to TempDriverDbPath, and ReplaceDriverDB then copies it into
        /// place. Download errors are traced and leave driverDBIsNewest false, so a later
        /// CheckUpdateDriverDB retries.
        /// </summary>
        private static void UpdateDriverDB(object userState)
        {
            string currentVersion = DriverDBVersion;
            string newVersion = HttpHelper.Instance.Get(BaseConfig.Instance.Drivers.DriverVersionURL, 10000);
            if (!string.IsNullOrEmpty(newVersion))
            {
                int compareResult = 0;
                try
                {
                    // Versions compare numerically by component: local 1.2.9 against remote 1.2.10
                    // gives -1, so the download proceeds. An empty local version becomes 0.0,
                    // which is lower than any remote version above 0.0. If either string cannot be
                    // parsed, a culture-sensitive string comparison decides.
                    Version ver = string.IsNullOrEmpty(currentVersion) ? new Version() : new Version(currentVersion);
                    Version ver2 = new Version(newVersion);
                    compareResult = ver.CompareTo(ver2);
                }
                catch (Exception)
                {
                    compareResult = string.Compare(currentVersion, newVersion);
                }
                // Zero or positive means the local copy is at least as new. The busy flag is
                // cleared here because this path returns before the method's last line.
                if (compareResult >= 0)
                {
                    driverDBIsNewest = true;
                    checkingDriverDBUpdate = false;
                    return;
                }
                using (WebClient webClient = new WebClient())
                {
                    try
                    {
                        string path = BaseConfig.Instance.Drivers.TempDriverDbPath;
                        DirectoryInfo dictementory = new DirectoryInfo(Path.GetDirectoryName(path));
                        if (!dictementory.Exists)
                        {
                            dictementory.Create();
                        }
                        // The download goes to a temp file outside the lock. Readers holding the
                        // lock keep using a complete DriverDbPath until ReplaceDriverDB copies the
                        // new file over it under the same lock.
                        webClient.DownloadFile(BaseConfig.Instance.Drivers.DriversDBUrl, path);
                        Trace.WriteLine(string.Format("Download Driver DB Ok, Version={0}", newVersion));
                        downloadedTempDriverDB = true;
                        driverDBIsNewest = true;

                        ReplaceDriverDB();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("UpdateDriverDB Error : ");
                        Trace.WriteLine(ex.Message);
                    }
                }
            }
            else
            {
                // An empty version reply is treated as up to date, so no further checks run in
                // this process.
                driverDBIsNewest = true;
            }
            checkingDriverDBUpdate = false;
        }

        /// <summary>
        /// Queues UpdateDriverDB only when AutoUpdateDriverDB is on, no check is pending and no
        /// earlier check settled the matter. Callers never wait for the result.
        /// </summary>
        public static void CheckUpdateDriverDB()
        {
            if (!driverDBIsNewest && !checkingDriverDBUpdate && BaseConfig.Instance.Drivers.AutoUpdateDriverDB)
            {
                checkingDriverDBUpdate = true;
                if (y == null)
                {
                    y = new WaitCallback(UpdateDriverDB);
                }
                ThreadPool.QueueUserWorkItem(y, null);
            }
        }

        /// <summary>
        /// Makes sure DriverDbPath's folder exists, then copies a pending download over
        /// DriverDbPath and deletes the temp file. If DriverDbPath is still missing,
        /// OldDriverDbPath differs and it exists, the old database is copied there once. This runs
        /// before every driver-database open through DriverDBSqliteHelper.
        /// </summary>
        private static void ReplaceDriverDB()
        {
            String dstPath = BaseConfig.Instance.Drivers.DriverDbPath;
            DirectoryInfo dictementory = new DirectoryInfo(Path.GetDirectoryName(dstPath));
            if (!dictementory.Exists)
            {
                dictementory.Create();
            }

            if (downloadedTempDriverDB)
            {
                string tempPath = BaseConfig.Instance.Drivers.TempDriverDbPath;
                FileInfo fileInfo = new FileInfo(tempPath);
                if (fileInfo.Exists)
                {
                    try
                    {
                        lock (driverDbSyncObject)
                        {
                            // The copy and delete happen inside the lock, so lookups that take
                            // driverDbSyncObject never open the file mid-copy. A copy failure
                            // leaves the flag set, and the swap is retried on the next open.
                            fileInfo.CopyTo(dstPath, true);
                            fileInfo.Delete();
                            downloadedTempDriverDB = false;
                        }
                        Trace.WriteLine("Replace DriverDb Ok");
                    }
                    catch (Exception exception)
                    {
                        Trace.WriteLine("Replace DriverDb Error:" + exception.Message);
                    }
                }
            }

            string srcPath = BaseConfig.Instance.Drivers.OldDriverDbPath;
            // This migration runs only when DriverDbPath is missing, so it never overwrites an
            // existing database.
            if (!string.Equals(srcPath, dstPath) && !File.Exists(dstPath) && File.Exists(srcPath))
            {
                lock (driverDbSyncObject)
                {
                    File.Copy(srcPath, dstPath, true);
                    File.SetAttributes(dstPath, FileAttributes.Normal);
                }
            }

        }

        /// <summary>
        /// Each get runs ReplaceDriverDB and returns a new SqliteHelper that the caller must
        /// dispose. The callers shown all use it inside driverDbSyncObject and a using block.
        /// </summary>
        public static SqliteHelper DriverDBSqliteHelper
        {
            get
            {
                ReplaceDriverDB();
                return new SqliteHelper(BaseConfig.Instance.Drivers.DriverDbPath, BaseConfig.Instance.Drivers.PassWord, false,
                    SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
            }
        }

        /// <summary>
        /// Returns what ExecuteStringScalar yields for select * on t_version, or an empty string on
        /// any error such as a missing table. UpdateDriverDB treats that empty string as version
        /// 0.0.
        /// </summary>
        public static string DriverDBVersion
        {
            get
            {
                lock (driverDbSyncObject)
                {
                    using (SqliteHelper helper = DriverDBSqliteHelper)
                    {
                        try
                        {
                            string versionSql = @"select * from t_version";
                            return helper.ExecuteStringScalar(versionSql);
                        }
                        catch
                        {
                            return string.Empty;
                        }
                    }
                }
            }
        }
    }
}
