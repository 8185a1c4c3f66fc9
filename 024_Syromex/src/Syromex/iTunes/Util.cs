using System;
using System.IO;
using System.Text;

namespace Syromex.iTunes
{
	/// <summary>
	/// Signatures are four ASCII characters stored as one int in the file's byte order, so a
	/// little-endian file holds "hdsm" as the bytes "msdh".
	/// </summary>
	public static class Util
	{
		public static string ReadSignature(BinaryReader reader)
		{
			return ToSignature(reader.ReadInt32());
		}

		public static string ReadSignature(byte[] buffer, int offset, Endian endian)
		{
			return ToSignature(EndianAwareBinaryReader.ReadInt32(buffer, offset, endian));
		}

		public static void WriteSignature(BinaryWriter writer, string signature)
		{
			writer.Write(ToCode(signature));
		}

		public static void WriteSignature(byte[] buffer, int offset, string signature, Endian endian)
		{
			EndianAwareBinaryWriter.WriteInt(buffer, offset, ToCode(signature), endian);
		}

		/// <summary>
		/// A new persistent id: eight random bytes, seeded from a new Guid so that ids made in quick
		/// succession differ.
		/// </summary>
		public static ulong GenerateRandomLongId()
		{
			Random random = new Random(Guid.NewGuid().GetHashCode());
			byte[] bytes = new byte[8];
			random.NextBytes(bytes);
			return BitConverter.ToUInt64(bytes, 0);
		}

		private static string ToSignature(int code)
		{
			return Encoding.ASCII.GetString(new byte[] { (byte)(code >> 24), (byte)(code >> 16), (byte)(code >> 8), (byte)code });
		}

		private static int ToCode(string signature)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(signature);
			return EndianAwareBinaryReader.ReadInt32(bytes, 0, Endian.Big);
		}
	}
}
