using System.IO;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// A driver package for a USB device: where it comes from (a local file, or a URL to download
    /// from) and the steps that install it. A local package's folder is the folder of its file; a
    /// downloaded one's is set once it has been unpacked.
    /// </summary>
    public class USBDriverInfo
    {
        private int vid;
        private int pid;
        private string name;
        private string driverUrl;
        private DriverLocation location;
        private string driverPath;
        private DriverSetupStep[] setupSteps;

        public USBDriverInfo(int driverId, int vid, int pid, string name, string driverUrl, DriverLocation location,
            int osVersion, int osBits, DriverSetupStep[] setupSteps)
        {
            this.vid = vid;
            this.pid = pid;
            this.name = name;
            this.driverUrl = driverUrl;
            this.location = location;
            this.setupSteps = setupSteps;
            if (location == DriverLocation.Local)
            {
                this.driverPath = Path.GetDirectoryName(driverUrl);
            }
        }

        public int PID
        {
            get { return pid; }
        }

        /// <summary>
        /// The vendor id as four hex digits, the name of the vendor's folder under the drivers
        /// folder.
        /// </summary>
        public string SVID
        {
            get { return vid.ToString("x4"); }
        }

        /// <summary>
        /// The product id as four hex digits, the name of the product's folder under its vendor's.
        /// </summary>
        public string SPID
        {
            get { return pid.ToString("x4"); }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// The file of a local package, or the URL of a remote one.
        /// </summary>
        public string DriverUrl
        {
            get { return driverUrl; }
        }

        public string DriverFileName
        {
            get { return Path.GetFileName(driverUrl); }
        }

        public DriverLocation Location
        {
            get { return location; }
        }

        /// <summary>
        /// The folder the package's files are in.
        /// </summary>
        public string DriverPath
        {
            get { return driverPath; }
            set { driverPath = value; }
        }

        public DriverSetupStep[] SetupSteps
        {
            get { return setupSteps; }
        }
    }
}
