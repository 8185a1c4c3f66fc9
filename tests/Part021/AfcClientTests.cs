using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace Tests.Part021
{
    /// <summary>
    /// The file service client against a loopback peer that serves the files a test gives it.
    /// </summary>
    public class AfcClientTests : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly List<long> operations = new List<long>();
        private Thread server;

        public void Dispose()
        {
            listener.Stop();
        }

        private AFCClient Connect()
        {
            listener.Start();
            server = new Thread(Serve) { IsBackground = true };
            server.Start();
            AppleSocket socket = new AppleSocket(new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port));
            Assert.True(socket.Connect());
            return new AFCClient(socket);
        }

        private static byte[] Strings(IEnumerable<string> items)
        {
            return Encoding.UTF8.GetBytes(string.Concat(items.Select(i => i + "\0")));
        }

        private void Serve()
        {
            try
            {
                ServeClient();
            }
            catch (Exception)
            {
                // the test ended and closed the connection
            }
        }

        private void ServeClient()
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                byte[] header = new byte[40];
                long position = 0;
                byte[] open = null;
                while (ReadFull(stream, header))
                {
                    int length = (int)BitConverter.ToUInt64(header, 8);
                    ulong packet = BitConverter.ToUInt64(header, 24);
                    long op = (long)BitConverter.ToUInt64(header, 32);
                    operations.Add(op);
                    byte[] body = new byte[length - 40];
                    ReadFull(stream, body);
                    string path = Encoding.UTF8.GetString(body).Split('\0')[0];
                    long answer = 1;
                    byte[] reply = BitConverter.GetBytes(0L);
                    switch (op)
                    {
                        case 3:
                            answer = 2;
                            reply = Strings(new[] { ".", ".." }.Concat(files.Keys.Where(k => k.StartsWith(path + "/")).Select(k => k.Substring(path.Length + 1))));
                            break;
                        case 10:
                            if (files.ContainsKey(path))
                            {
                                answer = 2;
                                reply = Strings(new[] { "st_size", files[path].Length.ToString(), "st_ifmt", "S_IFREG", "st_mtime", "1500000000000000000" });
                            }
                            else
                            {
                                reply = BitConverter.GetBytes(8L);
                            }
                            break;
                        case 13:
                            open = files[Encoding.UTF8.GetString(body, 8, body.Length - 9)];
                            position = 0;
                            answer = 14;
                            reply = BitConverter.GetBytes(5L);
                            break;
                        case 15:
                            int count = (int)Math.Min(BitConverter.ToInt64(body, 8), open.Length - position);
                            answer = 2;
                            reply = new byte[count];
                            Array.Copy(open, position, reply, 0, count);
                            position += count;
                            break;
                    }
                    byte[] response = new byte[40 + reply.Length];
                    Array.Copy(BitConverter.GetBytes(AFCClient.Magic), 0, response, 0, 8);
                    Array.Copy(BitConverter.GetBytes((ulong)response.Length), 0, response, 8, 8);
                    Array.Copy(BitConverter.GetBytes((ulong)response.Length), 0, response, 16, 8);
                    Array.Copy(BitConverter.GetBytes(packet), 0, response, 24, 8);
                    Array.Copy(BitConverter.GetBytes(answer), 0, response, 32, 8);
                    Array.Copy(reply, 0, response, 40, reply.Length);
                    stream.Write(response, 0, response.Length);
                }
            }
        }

        private static bool ReadFull(Stream stream, byte[] buffer)
        {
            int read = 0, n;
            while (read < buffer.Length && (n = stream.Read(buffer, read, buffer.Length - read)) > 0)
                read += n;
            return read == buffer.Length;
        }

        [Fact]
        public void ListsStatsAndReadsFiles()
        {
            files["/DCIM/a.jpg"] = Encoding.ASCII.GetBytes("jpeg data");
            AFCClient client = Connect();

            ICollection<string> names;
            Assert.Equal(AFCErrorCode.Success, client.ReadDirectory("/DCIM", out names));
            Assert.Equal(new[] { ".", "..", "a.jpg" }, names);

            NSDictionary info;
            Assert.Equal(AFCErrorCode.Success, client.GetFileInfo("/DCIM/a.jpg", out info));
            Assert.Equal("9", info.TryGetString("st_size"));
            Assert.Equal("S_IFREG", info.TryGetString("st_ifmt"));

            long handle;
            Assert.Equal(AFCErrorCode.Success, client.FileOpen("/DCIM/a.jpg", AFCFileMode.ReadOnly, out handle));
            Assert.Equal(5, handle);
            byte[] buffer = new byte[64];
            int read;
            Assert.Equal(AFCErrorCode.Success, client.FileRead(handle, buffer, 0, 64, out read));
            Assert.Equal("jpeg data", Encoding.ASCII.GetString(buffer, 0, read));
            Assert.Equal(new long[] { 3, 10, 13, 15 }, operations);
        }

        [Fact]
        public void StatusAnswerIsTheError()
        {
            AFCClient client = Connect();
            NSDictionary info;
            Assert.Equal(AFCErrorCode.NotFound, client.GetFileInfo("/none", out info));
            Assert.Null(info);
        }

        [Fact]
        public void PacketHeaderCountsArgumentsAndData()
        {
            byte[] packet = AFCClient.BuildPacket(AFCClient.Operation.FileWrite, 9, new byte[8], 100);
            Assert.Equal("CFA6LPAA", Encoding.ASCII.GetString(packet, 0, 8));
            Assert.Equal(148UL, BitConverter.ToUInt64(packet, 8));
            Assert.Equal(48UL, BitConverter.ToUInt64(packet, 16));
            Assert.Equal(9UL, BitConverter.ToUInt64(packet, 24));
            Assert.Equal(16UL, BitConverter.ToUInt64(packet, 32));
        }
    }
}
