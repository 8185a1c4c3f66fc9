using System;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Integers to and from little-endian bytes, whatever the machine's byte order.
    /// </summary>
    public static class LEBitConverter
    {
        public static byte[] GetBytes(short value) { return Order(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(ushort value) { return Order(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(int value) { return Order(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(uint value) { return Order(BitConverter.GetBytes(value)); }

        public static uint ToUInt32(byte[] value, int startIndex)
        {
            return BitConverter.ToUInt32(Order(Slice(value, startIndex, 4)), 0);
        }

        internal static byte[] Slice(byte[] value, int startIndex, int count)
        {
            byte[] part = new byte[count];
            Buffer.BlockCopy(value, startIndex, part, 0, count);
            return part;
        }

        private static byte[] Order(byte[] bytes)
        {
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }
    }

    /// <summary>
    /// Integers to and from big-endian (network order) bytes.
    /// </summary>
    public static class BEBitConverter
    {
        public static byte[] GetBytes(ushort value) { return Order(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(uint value) { return Order(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(ulong value) { return Order(BitConverter.GetBytes(value)); }

        public static ushort ToUInt16(byte[] value, int startIndex)
        {
            return BitConverter.ToUInt16(Order(LEBitConverter.Slice(value, startIndex, 2)), 0);
        }

        public static int ToInt32(byte[] value, int startIndex)
        {
            return BitConverter.ToInt32(Order(LEBitConverter.Slice(value, startIndex, 4)), 0);
        }

        public static uint ToUInt32(byte[] value, int startIndex)
        {
            return BitConverter.ToUInt32(Order(LEBitConverter.Slice(value, startIndex, 4)), 0);
        }

        public static long ToInt64(byte[] value, int startIndex)
        {
            return BitConverter.ToInt64(Order(LEBitConverter.Slice(value, startIndex, 8)), 0);
        }

        private static byte[] Order(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }
    }

    /// <summary>
    /// Structures to and from their marshalled bytes, and bytes to and from hex text.
    /// </summary>
    public static class ByteArrayHelper
    {
        public static byte[] FromStructure(object structure)
        {
            int size = Marshal.SizeOf(structure);
            byte[] data = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structure, buffer, false);
                Marshal.Copy(buffer, data, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return data;
        }

        public static object ToStructure(this byte[] data, int offset, Type type)
        {
            int size = Marshal.SizeOf(type);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(data, offset, buffer, Math.Min(size, data.Length - offset));
                return Marshal.PtrToStructure(buffer, type);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static string ToHexString(this byte[] data, bool upperCase)
        {
            return ToHexString(data, 0, data.Length, upperCase);
        }

        public static string ToHexString(this byte[] data, int offset, int count, bool upperCase)
        {
            StringBuilder sb = new StringBuilder(count * 2);
            string format = upperCase ? "X2" : "x2";
            for (int i = offset; i < offset + count; i++)
            {
                sb.Append(data[i].ToString(format));
            }
            return sb.ToString();
        }

        public static byte[] ToBinHex(this string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return data;
        }
    }

    /// <summary>
    /// UUIDs as the phone stores them: 16 bytes in written order, text in upper case.
    /// </summary>
    public static class GuidHelper
    {
        public static Guid Parse(byte[] value)
        {
            return new Guid(value.ToHexString(0, 16, true));
        }

        public static byte[] GetBytes(this Guid value)
        {
            return value.ToString("N").ToBinHex();
        }

        public static string ToUUIDString(Guid value)
        {
            return value.ToString("D").ToUpperInvariant();
        }
    }

    /// <summary>
    /// Wraps a native socket handle in a Socket.
    /// </summary>
    public static class SocketHelper
    {
        public static Socket SocketFromHandle(IntPtr handle, AddressFamily family, SocketType type, ProtocolType protocol, bool owned)
        {
            Type safeHandleType = typeof(Socket).Assembly.GetType("System.Net.Sockets.SafeSocketHandle");
            object safeHandle = Activator.CreateInstance(safeHandleType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { handle, owned }, null);
            return (Socket)Activator.CreateInstance(typeof(Socket), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { family, type, protocol, safeHandle }, null);
        }
    }
}
