/*
 * Installs or updates the driver of the device on one port, using firmware packages found by a
 * lookup. DoWork finds the device by port name and calls InstallFirmwareDriver. That method
 * decides from the device's node states whether this is an update of a known device or a first
 * install, looks up matching packages, and for each one runs FileDownloader and then
 * DriverInstaller until the device reaches the wanted state. The known flag chosen there becomes
 * DriverInstaller's updateDriver flag. After a success on a known device, DoWork runs the whole
 * sequence once more.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BaseConnection
{
    class FileMover : ServiceBase
    {
        PortInfo fw;
        IntPtr hWnd;

        static readonly string DownloadReportPattern = StringTable.GetString(247);
        static readonly string InstallReportPattern = StringTable.GetString(1019);

        public FileMover(PortInfo fw, PortContext context, IntPtr hWnd, ZALRELIN.Device.SyncCompletedHandler sync, object x)
            : base(sync, x)
        {
            this.fw = fw;
            this.hWnd = hWnd;
        }

        /// <summary>
        /// Tells whether a device is found that has no working driver yet.
        /// </summary>
        public static bool RequiresInstall(PortDevice dev)
        {
            bool r = false;
            ZALRELIN.Device.DeviceNodeStatus status = dev.DeviceNodeStatus;
            // Node selection works as in DriverInstaller.InstallDriver: the available node, or for
            // USB serial the USBBDevice node. With no node the answer is false; otherwise it is
            // true whenever the device status is anything but Present.
            UsbDeviceNode DevChosen = dev.GetAvailableDevice();
            if (DevChosen == null)
            {
                if (dev.DeviceType == DeviceTypeOptions.USBSerial)
                {
                    DevChosen = dev.USBBDevice;
                }
            }
            if (DevChosen != null)
            {
                r = !(status == ZALRELIN.Device.DeviceNodeStatus.Present);
            }
            return r;
        }

        /// <summary>
        /// Returns false only when the USBBDevice node is Present, a COM port is found and the
        /// device node is not NotPresent. Every other combination returns true, including a
        /// USBBDevice that is not Present. r.USBBDevice must not be null.
        /// </summary>
        public static bool IsKnown(PortDevice r)
        {
            bool f = false;

            ZALRELIN.Device.DeviceNodeStatus status = r.USBBDevice.DeviceStatus;

            f = (status == ZALRELIN.Device.DeviceNodeStatus.Present);
            // if comport attainable
            if (f)
            {
                if (r.IsThereComPort())
                {
                    return r.DeviceNodeStatus == ZALRELIN.Device.DeviceNodeStatus.NotPresent;
                }
            }
            return true;
        }

        protected override bool DoWork(object sender)
        {
            // The port name must map to a device that has a USBBDevice node. Otherwise nothing is
            // attempted and the task fails.
            PortDevice devNew = DeviceLookup.FindByPort(fw.PortName);
            if (devNew == null)
            {
                return false;
            }
            if (devNew.USBBDevice == null)
            {
                return false;
            }
            base.ReportStatus(StringTable.GetString(405), DriverInstallStep.InstallingDrivers);

            bool ret = false;
            Trace.WriteLine(StringTable.GetString(440));
            bool retry = true;
            // The call sets retry to true when the device took the known path. A second pass runs
            // only after a successful first pass on a known device, and its result replaces the
            // first.
            ret = InstallFirmwareDriver(devNew, out retry);
            if (ret)
            {
                if (retry)
                {
                    ret = InstallFirmwareDriver(devNew, out retry);
                }
            }
            return ret;
        }

        private bool InstallFirmwareDriver(PortDevice dev, out bool known)
        {
            string hardwareId, vendorId, productId;
            string revision = string.Empty;
            int sessionId = SessionInfo.GetSessionId();
            string session = sessionId.ToString();
            // known is cleared before any branch runs, so callers see false unless the known
            // branch sets it.
            known = false;

            // The branch taken decides the lookup inputs. A known device uses its DeviceId and its
            // USBBDevice ids, with no revision. A device that needs an install uses the available
            // node's path, ids and revision.
            if (IsKnown(dev))
            {
                Trace.WriteLine(StringTable.GetString(495));
                known = true;
                hardwareId = USBSniffer.GetHardwareId(dev.DeviceId);
                vendorId = dev.USBBDevice.VendorId.ToString(StringTable.GetString(556));
                productId = dev.USBBDevice.ProductId.ToString(StringTable.GetString(556));
            }
            else if (RequiresInstall(dev))
            {
                Trace.WriteLine(StringTable.GetString(561));
                known = false;
                UsbDeviceNode available = dev.GetAvailableDevice();
                hardwareId = USBSniffer.GetHardwareId(available.DevicePath);
                vendorId = available.VendorId.ToString(StringTable.GetString(556));
                productId = available.ProductId.ToString(StringTable.GetString(556));
                revision = USBSniffer.GetRevision(available.DevicePath);
            }
            else
            {
                Trace.WriteLine(StringTable.GetString(622));
                // A device that is neither known nor in need of an install is left alone. This
                // counts as success, with known false.
                return true;
            }

            FirmwareLookup lookup = new FirmwareLookup(hardwareId, vendorId, productId, revision, session);
            base.Execute(lookup);
            // Each result's value is a pair that FileDownloader receives as its two URL template
            // values. An empty result makes the call fail.
            Dictionary<string, KeyValuePair<string, string>> firmwares = lookup.Results;
            Trace.WriteLine(string.Format(StringTable.GetString(679), firmwares.Count));
            if (firmwares.Count <= 0)
            {
                return false;
            }

            bool installed = false;
            // At most four packages are tried. remaining counts down before each attempt, so the
            // fifth item reaches the break.
            int remaining = 4;
            foreach (var item in firmwares)
            {
                if (remaining <= 0)
                {
                    break;
                }
                remaining--;

                FileDownloader downloader = new FileDownloader(item.Value.Key, item.Value.Value, null, SessionState.Current);
                // A cancelled download stops everything. A download that failed moves on to the
                // next package without installing.
                bool downloaded = base.Execute(downloader, string.Empty, DriverInstallStep.DownloadingFiles, 0.6);
                if (Cancelled)
                {
                    return false;
                }

                TemplateFormatter.Format(DownloadReportPattern, new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(StringTable.GetString(136), item.Value.Key),
                    new KeyValuePair<string, string>(StringTable.GetString(143), item.Value.Value),
                    new KeyValuePair<string, string>(StringTable.GetString(724), downloaded ? StringTable.GetString(737) : StringTable.GetString(740))
                });
                Trace.WriteLine(string.Format(StringTable.GetString(743), item.Value.Key, item.Value.Value, downloaded));
                if (!downloaded)
                {
                    continue;
                }

                string savedFile = downloader.SavedFile;
                // known is passed as updateDriver, so a known device goes through UpdateDriver and
                // any other device goes through InstallDriver.
                DriverInstaller installer = new DriverInstaller(dev, savedFile, hWnd, known, null, SessionState.Current);
                installed = base.Execute(installer, StringTable.GetString(828), DriverInstallStep.InstallingPackage, 0.4);
                if (Cancelled)
                {
                    return false;
                }
                Trace.WriteLine(string.Format(StringTable.GetString(855), savedFile, installed));

                // Done means one of two things. Either the device has left the known state
                // (IsKnown is now false), or, for a new install, it has an available node and its
                // status is Present. The first package that reaches this state ends the loop.
                bool done = false;
                if (known)
                {
                    done = !IsKnown(dev);
                }
                else
                {
                    UsbDeviceNode available = dev.GetAvailableDevice();
                    ZALRELIN.Device.DeviceNodeStatus status = dev.DeviceNodeStatus;
                    done = available != null && status == ZALRELIN.Device.DeviceNodeStatus.Present;
                }

                TemplateFormatter.Format(InstallReportPattern, new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>(StringTable.GetString(136), item.Value.Key),
                    new KeyValuePair<string, string>(StringTable.GetString(724), done ? StringTable.GetString(737) : StringTable.GetString(740))
                });
                Trace.WriteLine(string.Format(StringTable.GetString(956), done));
                if (done)
                {
                    break;
                }
            }
            // The return value is the outcome of the last install attempt, not whether done was
            // reached. If every download failed, it stays false.
            return installed;
        }
    }
}
