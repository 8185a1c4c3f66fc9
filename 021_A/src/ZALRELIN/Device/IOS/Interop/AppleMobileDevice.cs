using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using ZALRELIN.Common;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.IOS.Interop
{
    /// <summary>
    /// What the program asks of Apple's side outside the device protocols: the installed iTunes
    /// version, and the recovery-mode (iBoot) commands, sent through libirecovery.
    /// </summary>
    public static class AppleMobileDevice
    {
        private const string IRecovery = "libirecovery-1.0";

        [DllImport(IRecovery)]
        private static extern int irecv_open_with_ecid(out IntPtr client, ulong ecid);

        [DllImport(IRecovery)]
        private static extern int irecv_setenv(IntPtr client, string variable, string value);

        [DllImport(IRecovery)]
        private static extern int irecv_saveenv(IntPtr client);

        [DllImport(IRecovery)]
        private static extern int irecv_reboot(IntPtr client);

        [DllImport(IRecovery)]
        private static extern int irecv_close(IntPtr client);

        /// <summary>
        /// The version iTunes registered on Windows; 0.0 when it is not installed.
        /// </summary>
        public static Version iTunesVersion
        {
            get
            {
                if (OSUtils.IsWindows)
                {
                    try
                    {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Apple Computer, Inc.\iTunes"))
                        {
                            Version version;
                            if (key != null && Version.TryParse(key.GetValue("Version") as string, out version))
                            {
                                return version;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine("Read iTunes version Error: ", ex);
                    }
                }
                return new Version(0, 0);
            }
        }

        /// <summary>
        /// Opens the device in recovery mode; null when there is none to open.
        /// </summary>
        public static IUSBIOInterface OpenRecoveryModeDevice(string devicePath)
        {
            RecoveryModeDevice device = new RecoveryModeDevice(devicePath);
            return device.Open() ? device : null;
        }

        /// <summary>
        /// Sets and saves whether iBoot boots the system by itself (auto-boot).
        /// </summary>
        public static bool AMRecoveryModeDeviceSetAutoBoot(IUSBIOInterface device, bool autoBoot)
        {
            IntPtr client = ((RecoveryModeDevice)device).Client;
            return irecv_setenv(client, "auto-boot", autoBoot ? "true" : "false") == 0 && irecv_saveenv(client) == 0;
        }

        public static bool AMRecoveryModeDeviceReboot(IUSBIOInterface device)
        {
            return irecv_reboot(((RecoveryModeDevice)device).Client) == 0;
        }

        /// <summary>
        /// A device in recovery mode, opened through libirecovery (the first one it finds).
        /// </summary>
        private class RecoveryModeDevice : IUSBIOInterface
        {
            private readonly string devicePath;

            public RecoveryModeDevice(string devicePath)
            {
                this.devicePath = devicePath;
            }

            public IntPtr Client { get; private set; }

            public bool Open()
            {
                try
                {
                    IntPtr client;
                    if (irecv_open_with_ecid(out client, 0) == 0)
                    {
                        Client = client;
                        return true;
                    }
                }
                catch (DllNotFoundException ex)
                {
                    Loger.WriteLine("Open recovery device " + devicePath + " Error: ", ex);
                }
                return false;
            }

            public void Close()
            {
                if (Client != IntPtr.Zero)
                {
                    irecv_close(Client);
                    Client = IntPtr.Zero;
                }
            }
        }
    }
}
