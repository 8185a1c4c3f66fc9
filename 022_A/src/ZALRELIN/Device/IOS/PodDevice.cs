using System;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A player connected as a removable drive: its connection, the base device that reads the
    /// drive and its media database, the device information, and the two media connections (reads,
    /// and writes with a delayed commit).
    /// </summary>
    internal class PodDevice
    {
        private IDeviceConnection connection;
        private IDevice baseDevice;
        private PodDeviceInfo deviceInfo;
        private Transaction mediaReadConn;
        private Transaction mediaWriteConn;

        public PodDevice(IDeviceConnection connection, IDevice baseDevice)
        {
            this.connection = connection;
            this.baseDevice = baseDevice;
            deviceInfo = new PodDeviceInfo(this, connection.DeviceInfo);
            deviceInfo.BaseDevice = baseDevice;
            mediaReadConn = new Transaction(null);
            mediaWriteConn = new Transaction(() => baseDevice.MediaDB);
        }

        public IDeviceConnection Connection
        {
            get { return connection; }
        }

        public IDevice BaseDevice
        {
            get { return baseDevice; }
        }

        public PodDeviceInfo DeviceInfo
        {
            get { return deviceInfo; }
        }

        /// <summary>
        /// The device's files by device path, set by the device that creates this player.
        /// </summary>
        public IFileManager FileManager { get; set; }

        public Transaction MediaReadConn
        {
            get { return mediaReadConn; }
        }

        public Transaction MediaWriteConn
        {
            get { return mediaWriteConn; }
        }
    }
}
