using System;
using System.IO;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// One step of a driver package's install: the file it runs (an .inf is installed on a device
    /// node, anything else is run as an installer with its arguments) and how it is installed. A
    /// bus driver goes on the device's own node, any other .inf on the node of the interface the
    /// platform expects; NotNeed skips a node that already works; Preinstall only stages the
    /// package.
    /// </summary>
    public class DriverSetupStep
    {
        private string driverFileName;
        private string driverArgs;
        private bool notNeed;
        private bool preinstall;
        private bool isBusDriver;
        private bool forceInstall;
        private bool isLastStep;

        public DriverSetupStep(int driverId, int step, string driverFileName, string driverArgs, bool needReboot)
            : this(driverId, step, driverFileName, driverArgs, needReboot, false, false, false)
        {
        }

        public DriverSetupStep(int driverId, int step, string driverFileName, string driverArgs, bool needReboot,
            bool notNeed, bool preinstall, bool isBusDriver)
        {
            this.driverFileName = driverFileName;
            this.driverArgs = driverArgs;
            this.notNeed = notNeed;
            this.preinstall = preinstall;
            this.isBusDriver = isBusDriver;
        }

        public string DriverFileName
        {
            get { return driverFileName; }
        }

        public string DriverArgs
        {
            get { return driverArgs; }
        }

        public bool IsInfDriver
        {
            get { return string.Equals(Path.GetExtension(driverFileName), ".inf", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsBusDriver
        {
            get { return isBusDriver; }
        }

        public bool NotNeed
        {
            get { return notNeed; }
        }

        public bool Preinstall
        {
            get { return preinstall; }
        }

        public bool ForceInstall
        {
            get { return forceInstall; }
            set { forceInstall = value; }
        }

        public bool IsLastStep
        {
            get { return isLastStep; }
            set { isLastStep = value; }
        }
    }
}
