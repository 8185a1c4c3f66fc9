using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Client of the device's lockdown service (port 62078 through the multiplexing daemon):
    /// requests and answers are XML property lists, each behind a 4-byte big-endian length.
    /// </summary>
    public class LockdownClient : IDisposable
    {
        public const int LockdownPort = 62078;
        private const string Label = "iTunes";

        private readonly AMDeviceId deviceId;
        private AppleSocket socket;
        private string sessionId;

        public LockdownClient(AMDeviceId deviceId)
        {
            this.deviceId = deviceId;
        }

        /// <summary>
        /// Opens a connection through the daemon to the given device port; null when the device is
        /// gone or the daemon refuses.
        /// </summary>
        internal static AppleSocket ConnectPort(AMDeviceId deviceId, int port)
        {
            if (deviceId == null)
            {
                return null;
            }
            using (USBMuxdClient mux = new USBMuxdClient(5000))
            {
                if (mux.Connect(deviceId.Id, port) == usbmuxd_result.OK)
                {
                    return mux.ReleaseSocket;
                }
            }
            return null;
        }

        public LockdownErrorCode Connect()
        {
            if (socket != null && socket.Connected)
            {
                return LockdownErrorCode.Success;
            }
            socket = ConnectPort(deviceId, LockdownPort);
            if (socket == null)
            {
                return LockdownErrorCode.MuxConnect;
            }
            socket.Name = "lockdown";
            return LockdownErrorCode.Success;
        }

        /// <summary>
        /// Sends one request and reads its answer. An answer with an Error key gives that error.
        /// </summary>
        public LockdownErrorCode Request(NSDictionary request, out NSDictionary response)
        {
            response = null;
            LockdownErrorCode result = Connect();
            if (result != LockdownErrorCode.Success)
            {
                return result;
            }
            request["Label"] = Label;
            try
            {
                if (!socket.SendPacket(request, NSPropertyListFormat.Xml))
                {
                    return LockdownErrorCode.Write;
                }
                if (!socket.ReceivePacket(out response) || response == null)
                {
                    return LockdownErrorCode.Read;
                }
            }
            catch (IOException)
            {
                return LockdownErrorCode.Read;
            }
            return ToErrorCode(response.TryGetString("Error"));
        }

        internal static LockdownErrorCode ToErrorCode(string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                return LockdownErrorCode.Success;
            }
            if (error == "PairingProhibitedOverThisConnection")
            {
                return LockdownErrorCode.PairingProhibited;
            }
            LockdownErrorCode code;
            if (Enum.TryParse(error, out code) && code != LockdownErrorCode.Success)
            {
                return code;
            }
            return LockdownErrorCode.UnknownError;
        }

        private static NSDictionary NewRequest(string request)
        {
            NSDictionary dict = new NSDictionary();
            dict["Request"] = request;
            return dict;
        }

        /// <summary>
        /// One value (key given) or a domain's dictionary of values (key null).
        /// </summary>
        public LockdownErrorCode GetValue(string domain, string key, out object value)
        {
            NSDictionary request = NewRequest("GetValue");
            if (domain != null)
                request["Domain"] = domain;
            if (key != null)
                request["Key"] = key;
            NSDictionary response;
            LockdownErrorCode result = Request(request, out response);
            value = response == null ? null : response["Value"];
            return result;
        }

        private static NSDictionary PairRequest(string request, PairRecordData pairRecord)
        {
            NSDictionary dict = NewRequest(request);
            dict["PairRecord"] = pairRecord.ToPList(false);
            dict["ProtocolVersion"] = "2";
            return dict;
        }

        /// <summary>
        /// Pairs with a new record made for the device's public key, asking the user to trust this
        /// computer. On success the record, with the escrow bag the device returns, is saved.
        /// </summary>
        public LockdownErrorCode Pair()
        {
            object publicKey;
            LockdownErrorCode result = GetValue(null, "DevicePublicKey", out publicKey);
            if (result != LockdownErrorCode.Success)
            {
                return result;
            }
            if (!(publicKey is byte[]))
            {
                return LockdownErrorCode.MissingValue;
            }

            string buid;
            if (!UserPref.ReadSystemBuid(out buid))
            {
                buid = UserPref.GenerateSystemBuid();
                UserPref.SaveSystemBuid(buid);
            }

            PairRecordData pairRecord = new PairRecordData();
            pairRecord.HostID = UserPref.GenerateSystemBuid();
            pairRecord.SystemBUID = buid;
            pairRecord.Generate((byte[])publicKey);

            NSDictionary request = PairRequest("Pair", pairRecord);
            NSDictionary options = new NSDictionary();
            options["ExtendedPairingErrors"] = true;
            request["PairingOptions"] = options;

            NSDictionary response;
            result = Request(request, out response);
            if (result == LockdownErrorCode.Success)
            {
                pairRecord.EscrowBag = response.TryGetValue<byte[]>("EscrowBag", null);
                pairRecord.HasPaired = true;
                UserPref.SavePairRecord(deviceId.UDID, pairRecord);
            }
            return result;
        }

        public LockdownErrorCode ValidatePair(PairRecordData pairRecord)
        {
            NSDictionary response;
            return Request(PairRequest("ValidatePair", pairRecord), out response);
        }

        public LockdownErrorCode Unpair(PairRecordData pairRecord)
        {
            NSDictionary response;
            return Request(PairRequest("Unpair", pairRecord), out response);
        }

        /// <summary>
        /// Starts a session under the record's host id; when the device asks for it and ssl is
        /// true, the rest of the connection goes over SSL with the record's certificate.
        /// </summary>
        public LockdownErrorCode StartSession(PairRecordData pairRecord, bool ssl)
        {
            if (pairRecord == null)
            {
                return LockdownErrorCode.MissingPairRecord;
            }
            NSDictionary request = NewRequest("StartSession");
            request["HostID"] = pairRecord.HostID;
            request["SystemBUID"] = pairRecord.SystemBUID;
            NSDictionary response;
            LockdownErrorCode result = Request(request, out response);
            if (result == LockdownErrorCode.Success)
            {
                sessionId = response.TryGetString("SessionID");
                if (ssl && response.TryGetValue("EnableSessionSSL", false))
                {
                    try
                    {
                        socket.StartSSL(pairRecord);
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine("Lockdown SSL Error: ", ex);
                        result = LockdownErrorCode.SslFailed;
                    }
                }
            }
            return result;
        }

        public LockdownErrorCode StopSession()
        {
            if (sessionId == null)
            {
                return LockdownErrorCode.Success;
            }
            NSDictionary request = NewRequest("StopSession");
            request["SessionID"] = sessionId;
            sessionId = null;
            NSDictionary response;
            LockdownErrorCode result = Request(request, out response);
            socket.StopSSL();
            return result;
        }

        /// <summary>
        /// Asks lockdown to start a service; port and ssl tell where and how to reach it.
        /// </summary>
        public LockdownErrorCode StartService(string serviceName, byte[] escrowBag, out int port, out bool ssl)
        {
            NSDictionary request = NewRequest("StartService");
            request["Service"] = serviceName;
            if (escrowBag != null)
                request["EscrowBag"] = escrowBag;
            NSDictionary response;
            LockdownErrorCode result = Request(request, out response);
            port = response == null ? 0 : response.TryGetValue("Port", 0);
            ssl = response != null && response.TryGetValue("EnableServiceSSL", false);
            if (result == LockdownErrorCode.Success && port == 0)
            {
                result = LockdownErrorCode.InvalidResponse;
            }
            return result;
        }

        public LockdownErrorCode EnterRecovery()
        {
            NSDictionary response;
            return Request(NewRequest("EnterRecovery"), out response);
        }

        public void Close()
        {
            AppleSocket s = socket;
            socket = null;
            sessionId = null;
            if (s != null)
            {
                s.Dispose();
            }
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// A lockdown connection to an attached device; disposing it closes the connection.
    /// </summary>
    public class Session : IDisposable
    {
        private readonly LockdownClient client;

        public Session(AMDeviceId deviceId)
        {
            client = new LockdownClient(deviceId);
        }

        public LockdownClient Client
        {
            get { return client; }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
