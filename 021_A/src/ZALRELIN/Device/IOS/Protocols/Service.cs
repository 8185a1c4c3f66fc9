using System;
using ZALRELIN.Common;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// A device service reached through lockdown: a session under the device's pair record asks
    /// lockdown to start the service, then a connection to the port it answers with carries the
    /// service's own protocol.
    /// </summary>
    public class Service : IDisposable
    {
        private readonly AMDevice device;
        private readonly string serviceName;
        private AppleSocket socket;

        public Service(AMDevice device, string serviceName)
        {
            this.device = device;
            this.serviceName = serviceName;
        }

        ~Service()
        {
            Dispose(false);
        }

        public AppleSocket Socket
        {
            get { return socket; }
        }

        public bool Started
        {
            get { return socket != null; }
        }

        public bool Start()
        {
            return StartInternal(true, true) == LockdownErrorCode.Success;
        }

        /// <summary>
        /// serviceSsl: speak SSL to the service when it asks for it; sessionSsl: the same for the
        /// lockdown session that starts it. The backup service gets the escrow bag of the pair
        /// record, so that it can start while the device is locked.
        /// </summary>
        public LockdownErrorCode StartInternal(bool serviceSsl, bool sessionSsl)
        {
            Stop();
            if (!device.IsArrived)
            {
                return LockdownErrorCode.NotConnected;
            }
            PairRecordData pairRecord = device.PairRecord;
            int port;
            bool ssl;
            LockdownErrorCode result;
            using (LockdownClient client = new LockdownClient(device.Id))
            {
                result = client.StartSession(pairRecord, sessionSsl);
                if (result != LockdownErrorCode.Success)
                {
                    return result;
                }
                byte[] escrowBag = serviceName == BackupService.ServiceName ? pairRecord.EscrowBag : null;
                result = client.StartService(serviceName, escrowBag, out port, out ssl);
                client.StopSession();
            }
            if (result != LockdownErrorCode.Success)
            {
                return result;
            }

            AppleSocket s = LockdownClient.ConnectPort(device.Id, port);
            if (s == null)
            {
                return LockdownErrorCode.MuxConnect;
            }
            s.Name = serviceName;
            if (ssl && serviceSsl)
            {
                try
                {
                    s.StartSSL(pairRecord);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("Service SSL Error: ", ex);
                    s.Dispose();
                    return LockdownErrorCode.SslFailed;
                }
            }
            socket = s;
            OnStarted();
            return LockdownErrorCode.Success;
        }

        public void Stop()
        {
            AppleSocket s = socket;
            if (s != null)
            {
                socket = null;
                s.Dispose();
                OnStoped();
            }
        }

        public bool SendPacket(NSDictionary dict, NSPropertyListFormat format)
        {
            AppleSocket s = socket;
            return s != null && s.SendPacket(dict, format);
        }

        public bool ReceivePacket(out NSDictionary dict)
        {
            dict = null;
            AppleSocket s = socket;
            return s != null && s.ReceivePacket(out dict);
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStoped()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
        }
    }
}
