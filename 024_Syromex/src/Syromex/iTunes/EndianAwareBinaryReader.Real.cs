using System;

namespace Syromex.iTunes
{
	public partial class EndianAwareBinaryReader
	{
		/// <summary>
		/// Reads an 8-byte floating-point value from the specified buffer, at the specified index and in the specified endian.
		/// </summary>
		public static double ReadDouble(byte[] buffer, int startIndex, Endian endian)
		{
			return BitConverter.Int64BitsToDouble(ReadInt64(buffer, startIndex, endian));
		}

		/// <summary>
		/// Reads a 4-byte floating-point value from the specified buffer, at the specified index and in the specified endian.
		/// </summary>
		public static float ReadSingle(byte[] buffer, int startIndex, Endian endian)
		{
			return BitConverter.ToSingle(BitConverter.GetBytes(ReadInt32(buffer, startIndex, endian)), 0);
		}
	}
}
