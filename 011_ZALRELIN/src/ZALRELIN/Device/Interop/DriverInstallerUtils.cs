using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// Windows' device installer as the connection code uses it: rescanning a device node (or the
    /// whole tree) for hardware and drivers, and changing a node's state (enable, disable,
    /// restart). Each call runs as a started task whose result is whether Windows did it.
    /// </summary>
    public static class DriverInstallerUtils
    {
        public static IAsyncTask RescanDrivers(string deviceId)
        {
            return Run((task, state) => Rescan(deviceId));
        }

        public static IAsyncTask ChangeDeviceNodeState(string deviceId, DeviceNodeStateChange stateChange)
        {
            return Run((task, state) => ChangeState(deviceId, (int)stateChange));
        }

        /// <summary>
        /// Runs the iPod helper program (fileName) with the given arguments, its window hidden; the
        /// task is done when the program has ended. Empty arguments start nothing and give null.
        /// </summary>
        public static IAsyncTask CreateIpodConfig(string arguments, string fileName)
        {
            if (string.IsNullOrEmpty(arguments))
            {
                return null;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            return Run((task, state) => RunProgram(startInfo));
        }

        /// <summary>Releases the device installer; this version holds none, so there is nothing to release.</summary>
        public static void ReleaseInstaller()
        {
        }

        public static void KillProcess(int processId)
        {
            Process.GetProcessById(processId).Kill();
        }

        /// <summary>
        /// Removes a device node and its driver binding, so that Windows installs it afresh when
        /// the device is found again.
        /// </summary>
        public static IAsyncTask UninstallDriver(string deviceId)
        {
            return Run((task, state) => Remove(deviceId));
        }

        private static bool RunProgram(ProcessStartInfo startInfo)
        {
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return true;
            }
        }

        private static IAsyncTask Run(AsyncTaskWorkCallback work)
        {
            AsyncTask task = new AsyncTask(work, null);
            task.Start();
            return task;
        }

        /// <summary>An empty id rescans from the root of the device tree.</summary>
        private static bool Rescan(string deviceId)
        {
            uint devInst;
            if (CM_Locate_DevNodeW(out devInst, string.IsNullOrEmpty(deviceId) ? null : deviceId, CM_LOCATE_DEVNODE_NORMAL) != CR_SUCCESS)
            {
                return false;
            }
            return CM_Reenumerate_DevNode(devInst, CM_REENUMERATE_SYNCHRONOUS) == CR_SUCCESS;
        }

        private static bool ChangeState(string deviceId, int stateChange)
        {
            IntPtr set = SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
            if (set == INVALID_HANDLE_VALUE)
            {
                return false;
            }
            try
            {
                SP_DEVINFO_DATA data = new SP_DEVINFO_DATA();
                data.cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA));
                if (!SetupDiOpenDeviceInfoW(set, deviceId, IntPtr.Zero, 0, ref data))
                {
                    return false;
                }
                SP_PROPCHANGE_PARAMS change = new SP_PROPCHANGE_PARAMS();
                change.cbSize = Marshal.SizeOf(typeof(SP_CLASSINSTALL_HEADER));
                change.InstallFunction = DIF_PROPERTYCHANGE;
                change.StateChange = stateChange;
                change.Scope = DICS_FLAG_GLOBAL;
                change.HwProfile = 0;
                return SetupDiSetClassInstallParamsW(set, ref data, ref change, Marshal.SizeOf(typeof(SP_PROPCHANGE_PARAMS)))
                    && SetupDiCallClassInstaller(DIF_PROPERTYCHANGE, set, ref data);
            }
            finally
            {
                SetupDiDestroyDeviceInfoList(set);
            }
        }

        private static bool Remove(string deviceId)
        {
            IntPtr set = SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
            if (set == INVALID_HANDLE_VALUE)
            {
                return false;
            }
            try
            {
                SP_DEVINFO_DATA data = new SP_DEVINFO_DATA();
                data.cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA));
                return SetupDiOpenDeviceInfoW(set, deviceId, IntPtr.Zero, 0, ref data)
                    && SetupDiCallClassInstaller(DIF_REMOVE, set, ref data);
            }
            finally
            {
                SetupDiDestroyDeviceInfoList(set);
            }
        }

        private const int CR_SUCCESS = 0;
        private const int CM_LOCATE_DEVNODE_NORMAL = 0;
        private const int CM_REENUMERATE_SYNCHRONOUS = 1;
        private const int DIF_PROPERTYCHANGE = 0x12;
        private const int DIF_REMOVE = 0x05;
        private const int DICS_FLAG_GLOBAL = 1;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SP_CLASSINSTALL_HEADER
        {
            public int cbSize;
            public int InstallFunction;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SP_PROPCHANGE_PARAMS
        {
            public int cbSize;
            public int InstallFunction;
            public int StateChange;
            public int Scope;
            public int HwProfile;
        }

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        private static extern int CM_Locate_DevNodeW(out uint pdnDevInst, string pDeviceID, int ulFlags);

        [DllImport("cfgmgr32.dll")]
        private static extern int CM_Reenumerate_DevNode(uint dnDevInst, int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiCreateDeviceInfoList(IntPtr classGuid, IntPtr hwndParent);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiOpenDeviceInfoW(IntPtr deviceInfoSet, string deviceInstanceId, IntPtr hwndParent, int openFlags, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiSetClassInstallParamsW(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, ref SP_PROPCHANGE_PARAMS classInstallParams, int classInstallParamsSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiCallClassInstaller(int installFunction, IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
    }
}
