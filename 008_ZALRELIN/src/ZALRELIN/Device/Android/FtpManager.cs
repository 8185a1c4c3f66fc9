/*
 * Controls an FTP service on an Android device by sending IQ packets over the device's session.
 * IsStarted sends a get query and blocks until the reply arrives or the wait ends. Start sends the
 * command and data ports; once the device answers, OnStartFtp forwards both ports through adb when
 * the device is connected by USB cradle. Stop sends a stop query.
 */
namespace ZALRELIN.Device.Android
{
    using ZALRELIN.Device.Android.Protocols.Packets;

    class FtpManager : IFtpManager
    {
        AndroidDevice device;

        public FtpManager(AndroidDevice device)
        {
            this.device = device;
        }

        #region IFtpManager Members

        public bool IsStarted
        {
            get { 
                // Written by the response callback; it stays false when there is no reply within
                // the wait or the reply is not a normal response.
                bool enabled = false;
                IAsyncTask task = this.device.Session.SendIQPacket(
                    new IQPacket(IQPacketType.get, new IQQuery("ftp")),
                    delegate(object sender, IQResponseEventArgs e)
                    {
                        if (e.State == IQResponseType.response)
                        {
                            FTPResponse response = e.GetResponse<FTPResponse>();
                            // Any nonzero enabled value counts as started.
                            enabled = response.ftp.enabled == 0 ? false : true;
                        }
                    },
                    null
                    );

                task.WaitDone(5000);


                return enabled;
            }
        }

        public IAsyncTask Start(int cmdPort, int dataPort,
            SyncCompletedHandler completed)
        {
            FTPQuery query = new FTPQuery(cmdPort, dataPort);
            // The query travels as user state so that OnStartFtp can read the same ports back from
            // the response.
            return this.device.Session.SendIQPacket(
                new IQPacket(IQPacketType.set, query),
                new IQResponseEventHandler(this.OnStartFtp), completed, query);
        }

        void OnStartFtp(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                FTPQuery query = (FTPQuery)e.UserState;

                // Ports are forwarded only after a normal response and only for a USB cradle
                // connection, using the device's PSN as the serial.
                if (this.device.ConnectionMode == DeviceConnectionMode.USBCradle)
                {
                    string psn = this.device.DeviceInfo.PSN;

                    bool cr = AdbHelper.Forward(this.device, query.item.cmdport, psn);
                    bool dr = AdbHelper.Forward(this.device, query.item.dataport, psn);
                }
            }
        }

        public IAsyncTask Stop(SyncCompletedHandler completed)
        {
            return this.device.Session.SendIQPacket(
                new IQPacket(IQPacketType.set, new FTPStopQuery()), completed, null);
        }

        #endregion
    }
}
