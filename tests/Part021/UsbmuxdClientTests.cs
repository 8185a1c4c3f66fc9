using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Device.Protocols;
using ZALRELIN.Serialization;

namespace Tests.Part021
{
    /// <summary>
    /// The multiplexing daemon client against a loopback peer that answers each request with the
    /// dictionary a test gives for it.
    /// </summary>
    public class UsbmuxdClientTests : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private NSDictionary request;
        private int requestTag;

        public void Dispose()
        {
            listener.Stop();
        }

        private USBMuxdClient Client(Func<NSDictionary, NSDictionary> answer)
        {
            listener.Start();
            new Thread(() => Serve(answer)) { IsBackground = true }.Start();
            return new USBMuxdClient(new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port), 5000);
        }

        private void Serve(Func<NSDictionary, NSDictionary> answer)
        {
            try
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] header = ReadFull(stream, 16);
                    requestTag = BitConverter.ToInt32(header, 12);
                    request = NSPropertyList.FromData(ReadFull(stream, BitConverter.ToInt32(header, 0) - 16)).ContentDict;
                    byte[] payload = answer(request).GetBytes(NSPropertyListFormat.Xml);
                    stream.Write(BitConverter.GetBytes(16 + payload.Length), 0, 4);
                    stream.Write(BitConverter.GetBytes(1), 0, 4);
                    stream.Write(BitConverter.GetBytes((int)usbmuxd_msgtype.PLIST), 0, 4);
                    stream.Write(BitConverter.GetBytes(requestTag), 0, 4);
                    stream.Write(payload, 0, payload.Length);
                    Thread.Sleep(200);
                }
            }
            catch (Exception)
            {
                // the test ended first
            }
        }

        private static byte[] ReadFull(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0, n;
            while (read < count && (n = stream.Read(buffer, read, count - read)) > 0)
                read += n;
            return buffer;
        }

        private static NSDictionary Dict(params object[] pairs)
        {
            NSDictionary dict = new NSDictionary();
            for (int i = 0; i < pairs.Length; i += 2)
                dict[(string)pairs[i]] = pairs[i + 1];
            return dict;
        }

        [Fact]
        public void ConnectAsksForTheDevicePortInNetworkOrder()
        {
            USBMuxdClient.ProtocolVersion = 1;
            using (USBMuxdClient client = Client(r => Dict("MessageType", "Result", "Number", 0)))
            {
                Assert.Equal(usbmuxd_result.OK, client.Connect(3, LockdownClient.LockdownPort));
                Assert.True(client.Connected);
            }
            Assert.Equal("Connect", request.TryGetString("MessageType"));
            Assert.Equal(3, request.TryGetValue("DeviceID", 0));
            Assert.Equal(0x7EF2, request.TryGetValue("PortNumber", 0));
        }

        [Fact]
        public void RefusedConnectGivesTheDaemonsCode()
        {
            USBMuxdClient.ProtocolVersion = 1;
            using (USBMuxdClient client = Client(r => Dict("MessageType", "Result", "Number", 3)))
            {
                Assert.Equal(usbmuxd_result.CONNREFUSED, client.Connect(3, 1234));
                Assert.False(client.Connected);
            }
        }

        [Fact]
        public void PairRecordComesFromThePlistAnswer()
        {
            using (USBMuxdClient client = Client(r => Dict("PairRecordData", new byte[] { 4, 5 })))
            {
                byte[] data;
                Assert.True(client.usbmuxd_read_pair_record("UDID1", out data));
                Assert.Equal(new byte[] { 4, 5 }, data);
            }
            Assert.Equal("ReadPairRecord", request.TryGetString("MessageType"));
            Assert.Equal("UDID1", request.TryGetString("PairRecordID"));
        }

        [Fact]
        public void AttachedNoticeBecomesABinaryDeviceRecord()
        {
            NSDictionary properties = Dict("DeviceID", 5, "ProductID", 0x12A8, "SerialNumber", "abc", "LocationID", 0x80000000L);
            using (USBMuxdClient client = Client(r => Dict("MessageType", "Attached", "DeviceID", 5, "Properties", properties)))
            {
                Assert.True(client.Connect());
                Assert.True(client.send_listen_packet());
                usbmuxd_header header;
                byte[] payload;
                NSPropertyList plist;
                int size;
                Assert.Equal(usbmuxd_result.OK, client.receive_packet(out header, out payload, out plist, out size));
                Assert.Equal(usbmuxd_msgtype.DEVICE_ADD, header.message);
                usbmuxd_device_record record = (usbmuxd_device_record)payload.ToStructure(0, typeof(usbmuxd_device_record));
                Assert.Equal(5, record.deviceId);
                Assert.Equal(0x12A8, record.productId);
                Assert.Equal("abc", record.serialNumber);
                Assert.Equal(unchecked((int)0x80000000), record.locationId);
            }
            Assert.Equal("Listen", request.TryGetString("MessageType"));
        }

        [Fact]
        public void NoDaemonMeansNotConnect()
        {
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (USBMuxdClient client = new USBMuxdClient(new IPEndPoint(IPAddress.Loopback, port), 1000))
            {
                Assert.Equal(usbmuxd_result.NotConnect, client.Connect(1, 1));
            }
        }

        [Theory]
        [InlineData(null, LockdownErrorCode.Success)]
        [InlineData("PasswordProtected", LockdownErrorCode.PasswordProtected)]
        [InlineData("PairingProhibitedOverThisConnection", LockdownErrorCode.PairingProhibited)]
        [InlineData("SomethingNew", LockdownErrorCode.UnknownError)]
        public void LockdownErrorsMapByName(string error, LockdownErrorCode code)
        {
            Assert.Equal(code, LockdownClient.ToErrorCode(error));
        }
    }
}
