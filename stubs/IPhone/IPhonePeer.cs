// Stands in for iPhones behind the multiplexing daemon usbmuxd: at USBMUXD_SOCKET_ADDRESS
// (host:port) it serves the daemon (the phones plugged in, told to its listeners as they come and
// go, the pair record it keeps, connections to a phone's ports) and, for each phone, its lockdown
// service (over SSL once a session that Lockdown answers asks for it), its file service and its
// diagnostics relay.
// A phone answers lockdown from the values it was plugged in with, as a phone's own (DeviceName,
// ProductType, ProductVersion, …; a domain's values in a dictionary under the domain's name), unless
// Lockdown answers; a restart makes it leave and come back. The phones share one file system, Files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using Org.BouncyCastle.OpenSsl;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace IPhone
{
    public sealed class IPhonePeer : IDisposable
    {
        public const int AfcPort = 49200;
        public const int RelayPort = 49201;
        private readonly TcpListener listener;
        public readonly byte[] DevicePublicKey;
        public readonly PairRecordData PairRecord = new PairRecordData();
        public byte[] SavedPairRecord;
        public Func<NSDictionary, NSDictionary> Lockdown;
        public readonly List<string> LockdownLog = new List<string>();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, long> ModTimes = new Dictionary<string, long>();
        // Every phone plugged in so far, its DeviceID its place + 1; those plugged in now; the
        // daemon's listeners with the header of their Listen request.
        private readonly List<string> udids = new List<string>();
        private readonly Dictionary<string, NSDictionary> plugged = new Dictionary<string, NSDictionary>();
        private readonly Dictionary<Stream, byte[]> listeners = new Dictionary<Stream, byte[]>();

        /// <summary>Serves at USBMUXD_SOCKET_ADDRESS, or on a loopback port that it sets there.</summary>
        public IPhonePeer()
        {
            StringWriter pem = new StringWriter();
            new PemWriter(pem).WriteObject(CertificateUtils.MakeRSAKeyPair().Public);
            DevicePublicKey = Encoding.ASCII.GetBytes(pem.ToString());
            PairRecord.HostID = "HOST-1";
            PairRecord.SystemBUID = "BUID-1";
            PairRecord.Generate(DevicePublicKey);
            string address = Environment.GetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS");
            int colon = address == null ? -1 : address.LastIndexOf(':');
            listener = colon < 0 ? new TcpListener(IPAddress.Loopback, 0)
                : new TcpListener(IPAddress.Parse(address.Substring(0, colon)), int.Parse(address.Substring(colon + 1)));
            listener.Start();
            Environment.SetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS", Address);
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string Address
        {
            get { return listener.LocalEndpoint.ToString(); }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS", null);
            listener.Stop();
        }

        public static NSDictionary Dict(params object[] pairs)
        {
            NSDictionary dict = new NSDictionary();
            for (int i = 0; i < pairs.Length; i += 2)
                dict[(string)pairs[i]] = pairs[i + 1];
            return dict;
        }

        /// <summary>A phone plugged in with its lockdown values: the daemon lists it and tells its listeners.</summary>
        public void Plug(string udid, NSDictionary values)
        {
            lock (plugged)
            {
                if (!udids.Contains(udid))
                    udids.Add(udid);
                bool told = plugged.ContainsKey(udid);
                plugged[udid] = values;
                if (!told)
                    Tell(Attached(udid));
            }
        }

        /// <summary>A phone unplugged: the daemon no longer lists it and tells its listeners.</summary>
        public void Unplug(string udid)
        {
            lock (plugged)
                if (plugged.Remove(udid))
                    Tell(Dict("MessageType", "Detached", "DeviceID", udids.IndexOf(udid) + 1));
        }

        private NSDictionary Attached(string udid)
        {
            int id = udids.IndexOf(udid) + 1;
            return Dict("MessageType", "Attached", "DeviceID", id, "Properties",
                Dict("DeviceID", id, "SerialNumber", udid, "LocationID", 0L, "ProductID", 0x12A8));
        }

        private void Tell(NSDictionary message)
        {
            foreach (KeyValuePair<Stream, byte[]> l in listeners.ToArray())
            {
                try
                {
                    Send(l.Key, l.Value, message);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    listeners.Remove(l.Key); // the listener has stopped
                }
            }
        }

        /// <summary>
        /// A phone's lockdown answers from its values: a value, or a domain's values; a session; the
        /// file service's port, or the relay's for another service. On a restart the phone leaves
        /// and comes back three seconds later.
        /// </summary>
        private NSDictionary Answer(string udid, NSDictionary request)
        {
            NSDictionary values;
            lock (plugged)
                if (!plugged.TryGetValue(udid, out values))
                    return Dict("Error", "NoDevice");
            switch (request.TryGetString("Request"))
            {
                case "GetValue":
                    string domain = request.TryGetString("Domain"), key = request.TryGetString("Key");
                    object value = domain == null ? values : values[domain];
                    if (key != null)
                        value = value is NSDictionary ? ((NSDictionary)value)[key] : null;
                    return value == null ? Dict("Error", "MissingValue") : Dict("Value", value);
                case "StartSession":
                    return Dict("SessionID", udid);
                case "StartService":
                    return Dict("Port", request.TryGetString("Service") == AFCFileService.ServiceName ? AfcPort : RelayPort);
                case "Restart":
                    Unplug(udid);
                    new Thread(() => { Thread.Sleep(3000); Plug(udid, values); }) { IsBackground = true }.Start();
                    return Dict("Status", "Success");
            }
            return null;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (Stream stream = client.GetStream())
            {
                try
                {
                    byte[] header;
                    while ((header = Read(stream, 16)) != null)
                    {
                        NSDictionary request = NSPropertyList.FromData(Read(stream, BitConverter.ToInt32(header, 0) - 16)).ContentDict;
                        string type = request.TryGetString("MessageType");
                        NSDictionary answer = Dict("MessageType", "Result", "Number", 0);
                        if (type == "ListDevices")
                            lock (plugged)
                                answer = Dict("DeviceList", new NSArray(plugged.Keys.Select(u => (object)Attached(u)).ToArray()));
                        else if (type == "ReadPairRecord")
                            answer = Dict("PairRecordData", PairRecord.ToPList(true).GetBytes(NSPropertyListFormat.Xml));
                        else if (type == "ReadBUID")
                            answer = Dict("BUID", PairRecord.SystemBUID);
                        else if (type == "SavePairRecord")
                            SavedPairRecord = request.TryGetValue<byte[]>("PairRecordData", null);
                        if (type == "Listen")
                        {
                            lock (plugged)
                            {
                                Send(stream, header, answer);
                                foreach (string udid in plugged.Keys)
                                    Send(stream, header, Attached(udid));
                                listeners[stream] = header;
                            }
                            while (!(client.Client.Poll(100000, SelectMode.SelectRead) && client.Available == 0))
                            {
                            }
                            lock (plugged)
                                listeners.Remove(stream); // the listener has stopped
                            return;
                        }
                        Send(stream, header, answer);
                        if (type == "Connect")
                        {
                            int port = (ushort)IPAddress.NetworkToHostOrder((short)request.TryGetValue("PortNumber", 0));
                            string udid;
                            lock (plugged)
                                udid = udids[request.TryGetValue("DeviceID", 1) - 1];
                            if (port == LockdownClient.LockdownPort || port == RelayPort)
                                ServeLockdown(stream, udid);
                            else
                                ServeAfc(stream);
                            return;
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        private static void Send(Stream stream, byte[] header, NSDictionary message)
        {
            byte[] payload = message.GetBytes(NSPropertyListFormat.Xml);
            stream.Write(BitConverter.GetBytes(16 + payload.Length), 0, 4);
            stream.Write(BitConverter.GetBytes(1), 0, 4);
            stream.Write(BitConverter.GetBytes(8), 0, 4);
            stream.Write(header, 12, 4);
            stream.Write(payload, 0, payload.Length);
        }

        private void ServeLockdown(Stream stream, string udid)
        {
            byte[] length;
            while ((length = Read(stream, 4)) != null)
            {
                NSDictionary request = NSPropertyList.FromData(Read(stream, BEBitConverter.ToInt32(length, 0))).ContentDict;
                string name = request.TryGetString("Request");
                lock (LockdownLog)
                    LockdownLog.Add(name + (stream is SslStream ? " (ssl)" : ""));
                NSDictionary answer = (Lockdown != null ? Lockdown(request) : Answer(udid, request)) ?? new NSDictionary();
                answer["Request"] = name;
                byte[] payload = answer.GetBytes(NSPropertyListFormat.Xml);
                stream.Write(BEBitConverter.GetBytes((uint)payload.Length), 0, 4);
                stream.Write(payload, 0, payload.Length);
                if (name == "StartSession" && answer.TryGetValue("EnableSessionSSL", false))
                {
                    SslStream ssl = new SslStream(stream, true, (s, c, ch, e) => true);
                    ssl.AuthenticateAsServer(PairRecord.Certificates[0], true, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                    stream = ssl;
                }
                else if (name == "StopSession")
                    return;
            }
        }

        private void ServeAfc(Stream stream)
        {
            Dictionary<long, string> open = new Dictionary<long, string>();
            Dictionary<long, int> position = new Dictionary<long, int>();
            byte[] header;
            while ((header = Read(stream, 40)) != null)
            {
                byte[] body = Read(stream, (int)BitConverter.ToInt64(header, 8) - 40);
                int argLength = (int)BitConverter.ToInt64(header, 16) - 40;
                long op = BitConverter.ToInt64(header, 32);
                string path = Encoding.UTF8.GetString(body, 0, argLength).Split('\0')[0];
                long handle = argLength >= 8 ? BitConverter.ToInt64(body, 0) : 0;
                long answer = 2, status = 0;
                byte[] reply = new byte[0];
                lock (Files)
                {
                    switch (op)
                    {
                        case 3: // ReadDir
                            string dir = path.TrimEnd('/') + "/";
                            reply = Strings(new[] { ".", ".." }.Concat(Files.Keys.Where(k => k.StartsWith(dir)).Select(k => k.Substring(dir.Length).Split('/')[0]).Distinct()));
                            break;
                        case 8: // RemovePath
                            status = Files.Remove(path) ? 0 : 8;
                            break;
                        case 10: // GetFileInfo
                            if (Files.ContainsKey(path))
                                reply = Strings(new[] { "st_size", Files[path].Length.ToString(), "st_ifmt", "S_IFREG", "st_mtime", (ModTimes.ContainsKey(path) ? ModTimes[path] : 0).ToString() });
                            else if (Files.Keys.Any(k => k.StartsWith(path + "/")))
                                reply = Strings(new[] { "st_size", "0", "st_ifmt", "S_IFDIR" });
                            else
                                status = 8;
                            break;
                        case 13: // FileOpen
                            path = Encoding.UTF8.GetString(body, 8, argLength - 9);
                            if (!Files.ContainsKey(path) && handle == 1)
                            {
                                status = 8;
                                break;
                            }
                            if (handle == 3)
                                Files[path] = new byte[0];
                            long opened = open.Count + 5;
                            open[opened] = path;
                            position[opened] = 0;
                            answer = 14;
                            reply = BitConverter.GetBytes(opened);
                            break;
                        case 15: // FileRead
                            byte[] file = Files[open[handle]];
                            int count = (int)Math.Min(BitConverter.ToInt64(body, 8), file.Length - position[handle]);
                            reply = file.Skip(position[handle]).Take(count).ToArray();
                            position[handle] += count;
                            break;
                        case 16: // FileWrite
                            Files[open[handle]] = Files[open[handle]].Take(position[handle]).Concat(body.Skip(argLength)).ToArray();
                            position[handle] += body.Length - argLength;
                            break;
                        case 17: // FileSeek
                            long offset = BitConverter.ToInt64(body, 16);
                            position[handle] = (int)(BitConverter.ToInt64(body, 8) == 2 ? Files[open[handle]].Length + offset : BitConverter.ToInt64(body, 8) == 1 ? position[handle] + offset : offset);
                            break;
                        case 18: // FileTell
                            answer = 19;
                            reply = BitConverter.GetBytes((long)position[handle]);
                            break;
                        case 30: // SetFileModTime
                            ModTimes[Encoding.UTF8.GetString(body, 8, argLength - 9)] = handle;
                            break;
                    }
                }
                if (answer == 2 && reply.Length == 0 && op != 15)
                {
                    answer = 1;
                    reply = BitConverter.GetBytes(status);
                }
                byte[] response = new byte[40 + reply.Length];
                BitConverter.GetBytes(AFCClient.Magic).CopyTo(response, 0);
                BitConverter.GetBytes((long)response.Length).CopyTo(response, 8);
                BitConverter.GetBytes(40L).CopyTo(response, 16);
                Array.Copy(header, 24, response, 24, 8);
                BitConverter.GetBytes(answer).CopyTo(response, 32);
                reply.CopyTo(response, 40);
                stream.Write(response, 0, response.Length);
            }
        }

        private static byte[] Strings(IEnumerable<string> items)
        {
            return Encoding.UTF8.GetBytes(string.Concat(items.Select(i => i + "\0")));
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0, n;
            while (read < count && (n = stream.Read(buffer, read, count - read)) > 0)
                read += n;
            return read == count ? buffer : null;
        }
    }
}
