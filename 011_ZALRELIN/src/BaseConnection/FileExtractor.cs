/*
 * Downloads a firmware archive, unpacks it and finds a driver file inside it, then installs or
 * updates a device driver from that file. FileDownloader fills a URL template with two values,
 * fetches the archive into the temp folder and runs an extractor on it, and exposes the path it
 * found through SavedFile. DriverInstaller takes such a path, rescans the device, then runs either
 * an update or a first install as a DriverInstallEvent and waits for the device node to appear.
 * Both run as ServiceBase tasks and report progress through Execute with a weight for each step.
 * Each returns false as soon as it finds Cancelled set.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BaseConnection
{
    /// <summary>
    /// Takes a string and stores nothing, so it carries no data at runtime.
    /// </summary>
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }

    class FileDownloader : ServiceBase
    {
        /// <summary>
        /// These two values go into the URL template under the keys from table entries 136 and 143.
        /// FileMover passes the key and value of one lookup result here.
        /// </summary>
        private string m_mdmLen;
        private string m_mdmOsptime;
        static readonly string ZipName = StringTable.GetString(212);
        static readonly string XMLName = StringTable.GetString(247);

        /// <summary>
        /// Download file
        /// </summary>
        public FileDownloader(string mdmLen, string mdmOsptime, ZALRELIN.Device.SyncCompletedHandler sync, object x)
            : base(sync, x)
        {
            this.m_mdmLen = mdmLen;
            this.m_mdmOsptime = mdmOsptime;
        }

        /// <summary>
        /// Holds the path of the matched file inside the extracted archive. It stays empty until
        /// DoWork finishes an extraction, so SavedFile only has meaning after a successful run.
        /// </summary>
        string savedFile = string.Empty;

        protected override bool DoWork(object sender)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add(StringTable.GetString(136), m_mdmLen);
            param.Add(StringTable.GetString(143), m_mdmOsptime);

            string url = TemplateFormatter.Format(XMLName, param);
            bool bDoWork = false;

            // The temp path joined with the archive name is the download target. It is also used
            // later as the folder that holds d.SavedFileName.
            string dwnPath = Path.Combine(GlobalSettings.LogDir.TempDir.Path, ZipName);

            // Need to reset the progress bar

            ResetProgress(0.10);
            HttpDownloader d = new HttpDownloader(dwnPath, string.Empty, url, string.Empty, HttpDownloadOptions.Default, SessionState.Current);

            // The download counts for 0.80 of this task's progress. Cancellation is checked before
            // the result, so a cancelled download never reaches extraction even if it reported
            // success.
            bDoWork = Execute(d, StringTable.GetString(150), DriverInstallStep.DownloadingFiles, 0.80);

            if (Cancelled)
            {
                return false;
            }

            if (!bDoWork)
            {
                return false;
            }
            string sourceFile = Path.Combine(dwnPath, d.SavedFileName);
            // The extraction folder is the archive path without its extension, next to the
            // archive: for a/b/pkg.zip it becomes a/b/pkg.
            string arcPath = Path.GetFileNameWithoutExtension(sourceFile);
            arcPath = Path.Combine(Path.GetDirectoryName(sourceFile), arcPath);
            bool result = false;

            // Any folder left by an earlier run is removed first, so the search below cannot pick
            // up a stale driver file.
            if (Directory.Exists(arcPath))
            {
                Directory.Delete(arcPath, true);
            }

            ServiceBase devConLib = FileExtractor.GetZIPObj(sourceFile, arcPath, string.Empty);
            
            // The assignment stores the extraction result in result, and the matching loop below
            // then overwrites it.
            if (result = Execute(devConLib, StringTable.GetString(179), DriverInstallStep.ExtractingFiles, 1.00))
            {
                if (Cancelled)
                {
                    return false;
                }
                string tmpSavedFile = string.Empty;
                string extPath = string.Empty;
                // Look for the xml file inside the extracted archive
                string[] subDirs = Directory.GetFiles(arcPath, StringTable.GetString(200), SearchOption.AllDirectories);
                
                // Files are tested in the order GetFiles returns them. The first one whose
                // extension equals table entry 203, ignoring case, sets result to true and ends
                // the loop. Each file that does not match sets result to false until a later one
                // matches.
                for (int i = 0; i < subDirs.Length; i++)
                {
                    tmpSavedFile = subDirs[i];
                    string extension = Path.GetExtension(tmpSavedFile);
                    if (string.Compare(extension, StringTable.GetString(203), true) == 0)
                    {
                        extPath = tmpSavedFile;
                        result = true;
                        break;
                    }
                    result = false;
                }

                // extPath is still empty when no file matched, so SavedFile reads empty in that
                // case.
                savedFile = extPath;
            }

            return result;
        }

        public string SavedFile
        {
            get
            {
                return savedFile;
            }
        }
    }

    class DriverInstaller : ServiceBase
    {
        PortDevice deviceNew;
        IntPtr hWnd;
        string installPoject;
        /// <summary>
        /// Chooses UpdateDriver instead of InstallDriver. FileMover passes its known flag here.
        /// </summary>
        bool updateDriver;

        public DriverInstaller(PortDevice deviceNew, string installPoject, IntPtr hWnd, bool updateDriver, ZALRELIN.Device.SyncCompletedHandler sync, object x)
            : base(sync, x)
        {
            this.deviceNew = deviceNew;
            this.hWnd = hWnd;
            this.installPoject = installPoject;
            this.updateDriver = updateDriver;
        }

        protected override bool DoWork(object sender)
        {
            // The state is set to ExtractingFiles at the start. The finally block below always
            // replaces it with InstallSuccess or InstallFail, even when a step throws; in that
            // case syncContext stays false and the state becomes InstallFail.
            deviceNew.DriverInstallState = (ZALRELIN.Device.DeviceDriverInstallState.ExtractingFiles);

            bool syncContext = false;

            try
            {
                // A rescan of the device id runs first, with a progress weight of 0.10.
                bool result = Execute(DeviceScanner.CreateRescanTask(deviceNew.DeviceId), string.Empty, 0, 0.10);
                if (updateDriver)
                {
                    syncContext = UpdateDriver();
                }
                else
                {
                    syncContext = InstallDriver();
                }
            }
            finally
            {
                ZALRELIN.Device.DeviceDriverInstallState installState;
                if (syncContext)
                {
                    installState = (ZALRELIN.Device.DeviceDriverInstallState.InstallSuccess);
                }
                else
                {
                    installState = (ZALRELIN.Device.DeviceDriverInstallState.InstallFail);
                }
                deviceNew.DriverInstallState = (installState);
            }

            return syncContext;

        }

        /// <summary>
        /// Installs the driver for a device that still needs one.
        /// </summary>
        private bool InstallDriver()
        {
            // The node status is read once here. needsInstall is based on this snapshot, while the
            // final answer reads the status again after the install.
            ZALRELIN.Device.DeviceNodeStatus status = deviceNew.DeviceNodeStatus;
            UsbDeviceNode DeviceChosen = deviceNew.GetAvailableDevice();
            bool needsInstall = false;
            bool alreadyPresent = false;

            // If no available node is found, a USB serial device falls back to its USBBDevice
            // node. Any other type leaves DeviceChosen null, so needsInstall stays false and the
            // method reports success.
            if (DeviceChosen == null)
            {
                if (deviceNew.DeviceType == DeviceTypeOptions.USBSerial)
                {
                    DeviceChosen = deviceNew.USBBDevice;
                }
            }
            if (DeviceChosen != null)
            {
                needsInstall = !(status == ZALRELIN.Device.DeviceNodeStatus.Present);
                // alreadyPresent is set only when the chosen node is the USBBDevice node itself
                // and that node reports Present. The flag goes into the INF entry.
                if (deviceNew.USBBDevice == DeviceChosen)
                {
                    if (DeviceChosen.DeviceStatus == ZALRELIN.Device.DeviceNodeStatus.Present)
                    {
                        alreadyPresent = true;
                    }
                }
            }

            // A device whose node status was Present at the start needs nothing, and that counts
            // as success.
            if (!needsInstall)
            {
                return true;
            }
            if (DeviceChosen == null)
            {
                return false;
            }

            // The package names the INF by file name only and keeps the full path from
            // FileDownloader. Vendor and product ids come from USBBDevice, so that node must not
            // be null.
            string infName = Path.GetFileName(installPoject);
            DriverInfEntry entry = new DriverInfEntry(0, 0, infName, string.Empty, false, false, alreadyPresent, false);
            DriverPackage package = new DriverPackage(0, deviceNew.USBBDevice.VendorId, deviceNew.USBBDevice.ProductId, infName, installPoject, DriverPackageFlags.None, 0, 0, new DriverInfEntry[] { entry });

            // The install is aimed at the chosen node's InstanceId, which may differ from the
            // device id that UpdateDriver uses.
            bool result = Execute(new DriverInstallEvent(package, entry, hWnd, DeviceChosen.InstanceId, deviceNew.DeviceType), string.Empty, DriverInstallStep.None, 0.10);

            if (Cancelled)
            {
                return false;
            }

            if (result)
            {
                // After a successful install, the loop polls every 500 ms for up to 20000 ms while
                // the node is NotPresent, which allows about 40 pauses. Subtracting tick counts
                // keeps the elapsed time correct even if Environment.TickCount wraps past
                // int.MaxValue.
                int TickCount = Environment.TickCount;
                while (Environment.TickCount - TickCount < 20000 && deviceNew.DeviceNodeStatus == ZALRELIN.Device.DeviceNodeStatus.NotPresent)
                {
                    if (Cancelled)
                    {
                        return false;
                    }
                    Pause(500);
                }
            }

            // Success depends on the status read after the wait, not on the result of the install
            // event.
            status = deviceNew.DeviceNodeStatus;
            return status == ZALRELIN.Device.DeviceNodeStatus.Present;
        }

        /// <summary>
        /// Updates the driver of a device that is already known.
        /// </summary>
        private bool UpdateDriver()
        {
            // The update uses deviceNew.DeviceId as its target, not a chosen node, and builds the
            // INF entry with a shorter constructor.
            string infName = Path.GetFileName(installPoject);
            DriverInfEntry entry = new DriverInfEntry(0, 0, infName, string.Empty, false);
            DriverPackage package = new DriverPackage(0, deviceNew.USBBDevice.VendorId, deviceNew.USBBDevice.ProductId, infName, installPoject, DriverPackageFlags.None, 0, 0, new DriverInfEntry[] { entry });

            bool result = Execute(new DriverInstallEvent(package, entry, hWnd, deviceNew.DeviceId, deviceNew.DeviceType), string.Empty, DriverInstallStep.None, 0.10);

            if (Cancelled)
            {
                return false;
            }

            if (result)
            {
                int TickCount = Environment.TickCount;
                while (Environment.TickCount - TickCount < 20000 && deviceNew.DeviceNodeStatus == ZALRELIN.Device.DeviceNodeStatus.NotPresent)
                {
                    if (Cancelled)
                    {
                        return false;
                    }
                    Pause(500);
                }
            }
            // Unlike InstallDriver, this returns the install event's own result. The wait only
            // delays the return until the node appears or 20000 ms have passed.
            return result;
        }
    }
}
