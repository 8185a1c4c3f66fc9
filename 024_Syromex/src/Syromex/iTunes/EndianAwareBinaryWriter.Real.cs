using System;

namespace Syromex.iTunes
{
	public partial class EndianAwareBinaryWriter
	{
		/// <summary>
		/// Writes an 8-byte floating-point value to the specified buffer, starting at the specified offset and in the specified endian.
		/// </summary>
		public static void Write(byte[] buffer, int offset, double value, Endian endian)
		{
			Write(buffer, offset, BitConverter.DoubleToInt64Bits(value), endian);
		}

		/// <summary>
		/// Writes a 4-byte floating-point value to the specified buffer, starting at the specified offset and in the specified endian.
		/// </summary>
		public static void Write(byte[] buffer, int offset, float value, Endian endian)
		{
			WriteInt(buffer, offset, BitConverter.ToInt32(BitConverter.GetBytes(value), 0), endian);
		}
	}
}
