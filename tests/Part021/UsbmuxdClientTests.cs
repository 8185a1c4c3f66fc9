using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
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
                    NSDictionary request = NSPropertyList.FromData(ReadFull(stream, BitConverter.ToInt32(header, 0) - 16)).ContentDict;
                    byte[] payload = answer(request).GetBytes(NSPropertyListFormat.Xml);
                    stream.Write(BitConverter.GetBytes(16 + payload.Length), 0, 4);
                    stream.Write(BitConverter.GetBytes(1), 0, 4);
                    stream.Write(BitConverter.GetBytes((int)usbmuxd_msgtype.PLIST), 0, 4);
                    stream.Write(header, 12, 4);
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
        public void BadVersionRetriesInBinaryFraming()
        {
            USBMuxdClient.ProtocolVersion = 1;
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    using (TcpClient peer = listener.AcceptTcpClient())
                    using (NetworkStream stream = peer.GetStream())
                    {
                        // BADVERSION to the property list request, OK to the binary one
                        foreach (int code in new[] { 6, 0 })
                        {
                            byte[] header = ReadFull(stream, 16);
                            ReadFull(stream, BitConverter.ToInt32(header, 0) - 16);
                            stream.Write(BitConverter.GetBytes(20), 0, 4);
                            stream.Write(header, 4, 4);
                            stream.Write(BitConverter.GetBytes((int)usbmuxd_msgtype.RESULT), 0, 4);
                            stream.Write(header, 12, 4);
                            stream.Write(BitConverter.GetBytes(code), 0, 4);
                        }
                        Thread.Sleep(200);
                    }
                }
                catch (Exception)
                {
                    // the test ended first
                }
            }) { IsBackground = true }.Start();
            try
            {
                using (USBMuxdClient client = new USBMuxdClient(new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port), 5000))
                {
                    Assert.Equal(usbmuxd_result.OK, client.Connect(3, 1234));
                    Assert.True(client.Connected);
                    Assert.Equal(0, USBMuxdClient.ProtocolVersion);
                }
            }
            finally
            {
                USBMuxdClient.ProtocolVersion = 1;
            }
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
