using System;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    /// <summary>
    /// The phone's information: what the USB connection knows of it, then the software version the
    /// PC Suite's device manager reports once a session is open.
    /// </summary>
    internal class SymbianDeviceInfo : DeviceInfo
    {
        private SymbianDevice device;

        public SymbianDeviceInfo(SymbianDevice device, IDeviceBaseInfo baseInfo)
            : base(baseInfo)
        {
            this.device = device;
            OSPlatform = MobilePlatformID.Symbian;
        }

        /// <summary>
        /// As a USB device's: the status its USB connection's base info reads off the device.
        /// </summary>
        public override DeviceNodeStatus ExpectInterfaceStatus
        {
            get { return ((IUSBDeviceBaseInfo)baseInfo).ExpectInterfaceStatus; }
        }

        public override IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            SyncState = SyncState.Loading;
            AsyncTask task = new AsyncTask(OnLoad, null, callback, userState);
            task.Start();
            return task;
        }

        private bool OnLoad(AsyncTask task, object userState)
        {
            Version version = ((SymbianUSBConnection)device.Connection).SDK.GetDeviceVersion(PSN);
            OSVersionCode = version;
            OSVersion = version.ToString();
            SyncState = SyncState.Loaded;
            SyncVersion++;
            return true;
        }
    }
}
