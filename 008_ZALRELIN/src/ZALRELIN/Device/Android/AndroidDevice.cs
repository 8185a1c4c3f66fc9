namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// An Android phone reached through adb: its connection, the device info read from it, and the
    /// adb command it is running, which a cancel reaches.
    /// </summary>
    public class AndroidDevice : ICancelTaskMgr
    {
        private IDeviceConnection connection;
        private IAsyncTask workingTask;

        public AndroidDevice(IDeviceConnection connection)
        {
            this.connection = connection;
        }

        public IDeviceBaseInfo DeviceInfo
        {
            get { return this.connection.DeviceInfo; }
        }

        public IAsyncTask WorkingTask
        {
            get { return this.workingTask; }
            set { this.workingTask = value; }
        }

        public bool IsCancelled
        {
            get
            {
                IAsyncTask task = this.workingTask;
                return task != null && task.IsCancelled;
            }
        }
    }
}
