using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Status codes of the file service; the device sends them in STATUS packets. SocketError is
    /// this client's own: the connection failed.
    /// </summary>
    public enum AFCErrorCode : long
    {
        Success = 0,
        UnknownError = 1,
        HeaderInvalid = 2,
        NoResources = 3,
        ReadError = 4,
        WriteError = 5,
        UnknownPacketType = 6,
        InvalidArgument = 7,
        NotFound = 8,
        IsDirectory = 9,
        PermissionDenied = 10,
        ServiceNotConnected = 11,
        Timeout = 12,
        TooMuchData = 13,
        EndOfData = 14,
        NotSupported = 15,
        ObjectExists = 16,
        ObjectBusy = 17,
        NoSpaceLeft = 18,
        WouldBlock = 19,
        IOError = 20,
        Interrupted = 21,
        InProgress = 22,
        InternalError = 23,
        SocketError = 30,
    }

    /// <summary>
    /// Kinds of item (st_ifmt) as flags, so that a filter can name several.
    /// </summary>
    [Flags]
    public enum AFCFileType
    {
        Unknown = 0,
        Folder = 0x01,
        File = 0x02,
        Link = 0x04,
        BlockDevice = 0x08,
        CharDevice = 0x10,
        FIFO = 0x20,
        FileMask = 0x40,
        Socket = 0x80,
        All = 0xFF,
    }

    /// <summary>
    /// Open modes of the file service: read only, read-write of an existing file, and write to a
    /// new (created or truncated) file.
    /// </summary>
    public enum AFCFileMode : long
    {
        None = 0,
        ReadOnly = 1,
        ReadWrite = 2,
        WriteNew = 3,
        ReadWriteNew = 4,
        Append = 5,
        ReadAppend = 6,
    }

    /// <summary>
    /// Client of the device's file service. Each packet is a 40-byte little-endian header (the
    /// magic "CFA6LPAA", the whole length, the length of header and arguments, the packet number
    /// and the operation), the arguments, then any data. Calls are serialized: one request, one
    /// answer.
    /// </summary>
    public class AFCClient
    {
        public const int HeaderSize = 40;
        public const ulong Magic = 0x4141504C36414643UL;

        internal enum Operation : long
        {
            Status = 1,
            Data = 2,
            ReadDir = 3,
            RemovePath = 8,
            MakeDir = 9,
            GetFileInfo = 10,
            GetDeviceInfo = 11,
            FileOpen = 13,
            FileOpenResult = 14,
            FileRead = 15,
            FileWrite = 16,
            FileSeek = 17,
            FileTell = 18,
            FileTellResult = 19,
            FileClose = 20,
            FileSetSize = 21,
            RenamePath = 24,
            SetFileModTime = 30,
        }

        private readonly AppleSocket socket;
        private readonly object syncRoot = new object();
        private ulong packetNumber;

        public AFCClient(AppleSocket socket)
        {
            this.socket = socket;
        }

        /// <summary>
        /// One packet as it goes on the wire.
        /// </summary>
        internal static byte[] BuildPacket(Operation operation, ulong packetNumber, byte[] arguments, int dataLength)
        {
            int argumentLength = arguments == null ? 0 : arguments.Length;
            byte[] packet = new byte[HeaderSize + argumentLength];
            WriteUInt64(packet, 0, Magic);
            WriteUInt64(packet, 8, (ulong)(HeaderSize + argumentLength + dataLength));
            WriteUInt64(packet, 16, (ulong)(HeaderSize + argumentLength));
            WriteUInt64(packet, 24, packetNumber);
            WriteUInt64(packet, 32, (ulong)operation);
            if (argumentLength > 0)
            {
                Buffer.BlockCopy(arguments, 0, packet, HeaderSize, argumentLength);
            }
            return packet;
        }

        internal static void WriteUInt64(byte[] buffer, int offset, ulong value)
        {
            for (int i = 0; i < 8; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * i));
            }
        }

        internal static ulong ReadUInt64(byte[] buffer, int offset)
        {
            ulong value = 0;
            for (int i = 7; i >= 0; i--)
            {
                value = (value << 8) | buffer[offset + i];
            }
            return value;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            int length = 0;
            foreach (byte[] part in parts)
                length += part.Length;
            byte[] result = new byte[length];
            int offset = 0;
            foreach (byte[] part in parts)
            {
                Buffer.BlockCopy(part, 0, result, offset, part.Length);
                offset += part.Length;
            }
            return result;
        }

        private static byte[] Long(long value)
        {
            byte[] bytes = new byte[8];
            WriteUInt64(bytes, 0, (ulong)value);
            return bytes;
        }

        private static byte[] Path(string path)
        {
            return Encoding.UTF8.GetBytes(path + "\0");
        }

        /// <summary>
        /// Sends a request and reads its answer: the operation and the bytes after the header. A
        /// STATUS answer gives its code; any other answer gives Success.
        /// </summary>
        private AFCErrorCode Transact(Operation operation, byte[] arguments, byte[] data, int dataOffset, int dataLength, out Operation answer, out byte[] payload)
        {
            answer = Operation.Status;
            payload = null;
            lock (syncRoot)
            {
                byte[] packet = BuildPacket(operation, ++packetNumber, arguments, dataLength);
                if (socket.FixSizeSend(packet, 0, packet.Length) != packet.Length ||
                    (dataLength > 0 && socket.FixSizeSend(data, dataOffset, dataLength) != dataLength))
                {
                    return AFCErrorCode.SocketError;
                }

                byte[] header = new byte[HeaderSize];
                if (socket.FixSizeReceive(header, 0, HeaderSize) != HeaderSize)
                {
                    return AFCErrorCode.SocketError;
                }
                ulong entireLength = ReadUInt64(header, 8);
                ulong thisLength = ReadUInt64(header, 16);
                if (ReadUInt64(header, 0) != Magic || thisLength < HeaderSize || entireLength < thisLength || entireLength > int.MaxValue)
                {
                    return AFCErrorCode.HeaderInvalid;
                }
                answer = (Operation)ReadUInt64(header, 32);
                payload = new byte[(int)entireLength - HeaderSize];
                if (payload.Length > 0 && socket.FixSizeReceive(payload, 0, payload.Length) != payload.Length)
                {
                    return AFCErrorCode.SocketError;
                }
            }
            if (answer == Operation.Status)
            {
                return payload.Length >= 8 ? (AFCErrorCode)ReadUInt64(payload, 0) : AFCErrorCode.HeaderInvalid;
            }
            return AFCErrorCode.Success;
        }

        private AFCErrorCode Transact(Operation operation, byte[] arguments, out byte[] payload)
        {
            Operation answer;
            return Transact(operation, arguments, null, 0, 0, out answer, out payload);
        }

        private AFCErrorCode Transact(Operation operation, byte[] arguments)
        {
            byte[] payload;
            return Transact(operation, arguments, out payload);
        }

        /// <summary>
        /// Splits a list of zero-terminated strings.
        /// </summary>
        private static List<string> SplitStrings(byte[] payload)
        {
            List<string> items = new List<string>();
            int start = 0;
            for (int i = 0; i < payload.Length; i++)
            {
                if (payload[i] == 0)
                {
                    items.Add(Encoding.UTF8.GetString(payload, start, i - start));
                    start = i + 1;
                }
            }
            if (start < payload.Length)
            {
                items.Add(Encoding.UTF8.GetString(payload, start, payload.Length - start));
            }
            return items;
        }

        public AFCErrorCode ReadDirectory(string path, out ICollection<string> contents)
        {
            byte[] payload;
            AFCErrorCode result = Transact(Operation.ReadDir, Path(path), out payload);
            contents = result == AFCErrorCode.Success ? SplitStrings(payload) : new List<string>();
            return result;
        }

        /// <summary>
        /// The item's stat values (st_size, st_ifmt, st_mtime ...) as strings; null on error.
        /// </summary>
        public AFCErrorCode GetFileInfo(string path, out NSDictionary info)
        {
            info = null;
            byte[] payload;
            AFCErrorCode result = Transact(Operation.GetFileInfo, Path(path), out payload);
            if (result == AFCErrorCode.Success)
            {
                info = new NSDictionary();
                List<string> items = SplitStrings(payload);
                for (int i = 0; i + 1 < items.Count; i += 2)
                {
                    info[items[i]] = items[i + 1];
                }
            }
            return result;
        }

        public AFCErrorCode RemovePath(string path)
        {
            return Transact(Operation.RemovePath, Path(path));
        }

        public AFCErrorCode MakeDirectory(string path)
        {
            return Transact(Operation.MakeDir, Path(path));
        }

        public AFCErrorCode RenamePath(string from, string to)
        {
            return Transact(Operation.RenamePath, Concat(Path(from), Path(to)));
        }

        /// <summary>
        /// modTime: nanoseconds since 1970.
        /// </summary>
        public AFCErrorCode SetFileModTime(string path, long modTime)
        {
            return Transact(Operation.SetFileModTime, Concat(Long(modTime), Path(path)));
        }

        public AFCErrorCode FileOpen(string path, AFCFileMode mode, out long handle)
        {
            handle = 0;
            byte[] payload;
            AFCErrorCode result = Transact(Operation.FileOpen, Concat(Long((long)mode), Path(path)), out payload);
            if (result == AFCErrorCode.Success)
            {
                if (payload.Length < 8)
                    return AFCErrorCode.HeaderInvalid;
                handle = (long)ReadUInt64(payload, 0);
            }
            return result;
        }

        public AFCErrorCode FileRead(long handle, byte[] buffer, int offset, int count, out int read)
        {
            read = 0;
            byte[] payload;
            AFCErrorCode result = Transact(Operation.FileRead, Concat(Long(handle), Long(count)), out payload);
            if (result == AFCErrorCode.Success)
            {
                read = Math.Min(count, payload.Length);
                Buffer.BlockCopy(payload, 0, buffer, offset, read);
            }
            return result;
        }

        public AFCErrorCode FileWrite(long handle, byte[] buffer, int offset, int count)
        {
            Operation answer;
            byte[] payload;
            return Transact(Operation.FileWrite, Long(handle), buffer, offset, count, out answer, out payload);
        }

        public AFCErrorCode FileSeek(long handle, long offset, SeekOrigin origin)
        {
            return Transact(Operation.FileSeek, Concat(Long(handle), Long((long)origin), Long(offset)));
        }

        public AFCErrorCode FileTell(long handle, out long position)
        {
            position = 0;
            byte[] payload;
            AFCErrorCode result = Transact(Operation.FileTell, Long(handle), out payload);
            if (result == AFCErrorCode.Success)
            {
                if (payload.Length < 8)
                    return AFCErrorCode.HeaderInvalid;
                position = (long)ReadUInt64(payload, 0);
            }
            return result;
        }

        public AFCErrorCode FileSetSize(long handle, long size)
        {
            return Transact(Operation.FileSetSize, Concat(Long(handle), Long(size)));
        }

        public AFCErrorCode FileClose(long handle)
        {
            return Transact(Operation.FileClose, Long(handle));
        }
    }
}
