/*
 * Carries out one DriverSetupStep. The step's file extension picks the installer: .exe, .inf or
 * .msi, with any other extension handled as .exe. The matching DriverInstallerUtils task runs as a
 * child task. An INF install first makes sure a certificate file is installed (once per process)
 * and targets the hardware id parsed from the device id. NeedReboot records an INF install failure
 * whose completion error code is 1.
 */
using System;
using System.IO;
using System.Threading;

using ZALRELIN.Device.Interop;
using ZALRELIN.Common;
using Syromex;
using Syromex.Forms;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Connection
{
    public class DriverInstallerTask : AsyncTask
    {

        private USBDriverInfo driverInfo;
        private DriverSetupStep step;
        private bool needReboot;
        private IntPtr wndOwner;
        private MobilePlatformID devicePlatform;
        private string deviceid;
        /// <summary>
        /// Static, so it is shared by every instance. It becomes true only after a successful
        /// certificate install, so a missing file or a failed install is tried again on the next
        /// INF step.
        /// </summary>
        private static bool certInstalled;

        public DriverInstallerTask(USBDriverInfo info, DriverSetupStep step,
                IntPtr wndOwner, string deviceid, MobilePlatformID devicePlatform)
        {
            this.step = step;
            this.driverInfo = info;
            this.wndOwner = wndOwner;
            this.devicePlatform = devicePlatform;
            this.deviceid = deviceid;
        }

        protected override bool OnWork(object workUserState)
        {
            bool ret = true;

            FileInfo info = new FileInfo(step.DriverFileName);
            // Compares the lowercased extension. A file without an extension falls to the default
            // branch and is run as an executable.
            switch (info.Extension.ToLower())
            {
                case ".exe":
                    ret = InstallExeDriver(deviceid);
                    break;
                case ".inf":
                    ret = InstallInfDriver(deviceid);
                    break;
                case ".msi":
                    ret = InstallMsiDriver(deviceid);
                    break;
                default:
                    ret = InstallExeDriver(deviceid);
                    break;
            }

            return ret;
        }

        private void InstallCert()
        {
            if (!certInstalled)
            {
                // Looks first next to the running executable, then in the configured local drivers
                // folder. If neither holds QuaneZa.cer, nothing is installed.
                string certPath = Path.Combine(
                                    Path.GetDirectoryName(SimpleApplication.ExecutablePath),
                                    "QuaneZa.cer");
                if (!File.Exists(certPath))
                {
                    certPath = Path.Combine(BaseConfig.Instance.Drivers.LocalDriversPath, "QuaneZa.cer");
                }
                if (File.Exists(certPath))
                {
                    certInstalled = ExecuteTask(DriverInstallerUtils.InstallCert(certPath));
                }
            }
        }

        private bool InstallExeDriver(string deviceid)
        {
            // The package path is DriverPath joined with the step's file name, run with the step's
            // DriverArgs. The deviceid argument is not used here.
            return ExecuteTask(DriverInstallerUtils.InstallExeDriver(
                    wndOwner, Path.Combine(driverInfo.DriverPath, StepInfo.DriverFileName),
                    StepInfo.DriverArgs));
        }

        private bool InstallInfDriver(string deviceid)
        {
            OnStepChanging("InstallInfDriver", TaskStep.InstallInfDrivers);

            InstallCert();

            // The device instance id is reduced to a hardware id, which the non-preinstall branch
            // uses as the install target.
            string[] arrHwId = new string[] { DeviceHelper.ParseHardwareId(deviceid) };
 
            if (arrHwId.Length > 0)
            {
                string pathToInf = Path.Combine(driverInfo.DriverPath, StepInfo.DriverFileName);

                bool ret;
                // Preinstall only stages the INF from pathToInf. Otherwise the INF is installed
                // for the parsed hardware id, with ForceInstall coming from the step.
                if (step.Preinstall)
                {
                    ret = ExecuteTask(DriverInstallerUtils.PreInstallInfDriver(wndOwner,
                                    pathToInf));
                }
                else
                {
                    IAsyncTask task = DriverInstallerUtils.InstallInfDriver(wndOwner,
                                    pathToInf, arrHwId, step.ForceInstall);
                    ret = ExecuteTask(task);

                    if (!ret)
                    {
                        // After a failure, the finished task's completion args are fetched. An
                        // ErrorCode of 1 sets needReboot, while ret stays false.
                        IAsyncTaskCompletedEventArgs eventArgs = task.WaitResult(Timeout.Infinite);
                        if (eventArgs.ErrorCode == 1)
                        {
                            needReboot = true;
                        }
                    }
                }

                return ret;
            }

            return true;
        }

        private bool InstallMsiDriver(string deviceid)
        {
            string driverArgs = StepInfo.DriverArgs;
  
            // Each switch is appended only when not already present, ignoring case. Any argument
            // containing "restart" (such as "/forcerestart") stops "/norestart" from being added.
            // For example, empty args become " /passive /qn /norestart".
            if (driverArgs.IndexOf("/passive", StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                driverArgs += " /passive";
            }

            if (driverArgs.IndexOf("/qn", StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                driverArgs += " /qn";
            }

            if (driverArgs.IndexOf("restart", StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                driverArgs += " /norestart";
            }

            string pathToMsi = Path.Combine(DriverPath, StepInfo.DriverFileName);

            // msiexec.exe is launched through the exe helper. Example command line: /i
            // "C:\d\x.msi"  /passive /qn /norestart.
            IAsyncTask task = DriverInstallerUtils.InstallExeDriver(
                    wndOwner, "msiexec.exe", string.Format("/i \"{0}\" {1}", pathToMsi, driverArgs));
            bool result = ExecuteTask(task);

            return result;
        }
        

        public USBDriverInfo DriverInfo
        {
            get
            {
                return driverInfo;
            }
        }

        public DriverSetupStep StepInfo
        {
            get
            {
                return step;
            }
        }

        public string DriverPath
        {
            get 
            { 
                return driverInfo.DriverPath;
            }
        }

        public MobilePlatformID DriverPlatform
        {
            get
            {
                return devicePlatform;
            }
        }
        

        /// <summary>
        /// Readable by callers after the task has run. The protected setter lets subclasses set it
        /// as well.
        /// </summary>
        public bool NeedReboot
        {
            get { return needReboot; }
            protected set { needReboot = value; }
        }
    }
}
