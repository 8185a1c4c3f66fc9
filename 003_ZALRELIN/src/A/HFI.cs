/*
 * Turns a packed resource stream into a byte array, optionally DES-decrypting and then
 * Deflate-decompressing it. The first byte, bit-inverted, holds flags: bit 0x2 selects decryption
 * and bit 0x8 selects decompression, and three more header bytes are skipped. For decryption, an
 * 8-byte IV and an 8-byte key are read from the stream. Both stages write into shared static
 * MemoryStreams, so callers go through the locked I(Stream) entry point.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Threading;

namespace A
{
	internal class HFI
	{
		/// <summary>
		/// Guards the two shared buffers; I(Stream) holds it for the whole run of Z.
		/// </summary>
		private static readonly object syncRoot;

		private static readonly int decryptCapacity;

		private static readonly int inflateCapacity;

		/// <summary>
		/// Shared output buffers reused across calls; each call starts writing at position 0.
		/// </summary>
		private static readonly MemoryStream decryptBuffer;

		private static readonly MemoryStream inflateBuffer;

		private static readonly byte reserved;

		static HFI()
		{
			decryptBuffer = JFI.I;
			inflateBuffer = JFI.I;
			decryptCapacity = int.MaxValue;
			inflateCapacity = -2147483648;
			decryptBuffer = new MemoryStream(0);
			inflateBuffer = new MemoryStream(0);
			syncRoot = new object();
		}

		public HFI()
		{
		}

		/// <summary>
		/// Returns the text before the first comma of FullName, e.g. "Name, Culture=neutral" gives
		/// "Name"; with no comma, the whole name is returned.
		/// </summary>
		private static string GetSimpleName(Assembly assembly)
		{
			string text = assembly.FullName;
			int num = text.IndexOf(',');
			if (num >= 0)
			{
				text = text.Substring(0, num);
			}
			return text;
		}

		/// <summary>
		/// Parses the 16 hex digits after PublicKeyToken= into eight bytes in text order. For
		/// 0011223344556677, GetBytes on a little-endian machine yields 77 down to 00, and
		/// Array.Reverse restores 00 up to 77. A token starting with n returns MFI.I, and any
		/// substring or parse failure returns null.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string text = assembly.FullName;
				int num = text.IndexOf("PublicKeyToken=");
				if (num < 0)
				{
					num = text.IndexOf("publickeytoken=");
				}
				if (num < 0)
				{
					return MFI.I;
				}
				num += "PublicKeyToken=".Length;
				if (text[num] == 'n' || text[num] == 'N')
				{
					return MFI.I;
				}
				string s = text.Substring(num, 16);
				long value = long.Parse(s, NumberStyles.HexNumber);
				byte[] bytes = BitConverter.GetBytes(value);
				Array.Reverse((Array)bytes);
				return bytes;
			}
			catch
			{
			}
			return null;
		}

		internal static byte[] I(Stream I)
		{
			byte[] result;
			object obj;
			Monitor.Enter(obj = syncRoot);
			try
			{
				result = Z(97L, I);
			}
			finally
			{
				Monitor.Exit(obj);
			}
			return result;
		}

		/// <summary>
		/// Falls back to the unlocked Z when taking the monitor throws HostProtectionException.
		/// </summary>
		internal static byte[] I(long I, Stream Z)
		{
			try
			{
				return HFI.I(Z);
			}
			catch (HostProtectionException)
			{
				return HFI.Z(97L, Z);
			}
		}

		internal static byte[] Z(long I, Stream Z)
		{
			Stream stream = Z;
			MemoryStream memoryStream = JFI.I;
			// At end of stream ReadByte gives -1; the cast makes that 0xFFFF, which inverts to 0
			// and selects neither stage.
			ushort num = (ushort)Z.ReadByte();
			num = (ushort)(~num);
			// Header bytes two to four are read and discarded.
			for (int number = 1; number < 4; number++)
			{
				_ = Z.ReadByte();
			}
			if ((num & 2) != 0)
			{
				DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
				byte[] array = KFI.I(8);
				Z.Read(array, 0, 8);
				dESCryptoServiceProvider.IV = array;
				byte[] array2 = KFI.I(8);
				int num2 = Z.Read(array2, 0, 8);
				bool flag = true;
				byte[] array3 = array2;
				foreach (byte b in array3)
				{
					if (b != 0)
					{
						flag = false;
						break;
					}
				}
				// An all-zero key field is replaced by the executing assembly's public key token.
				if (flag)
				{
					array2 = GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}
				dESCryptoServiceProvider.Key = array2;
				if (decryptBuffer == null)
				{
					if (decryptCapacity == int.MaxValue)
					{
						decryptBuffer.Capacity = (int)Z.Length;
					}
					else
					{
						decryptBuffer.Capacity = decryptCapacity;
					}
				}
				decryptBuffer.Position = 0L;
				ICryptoTransform cryptoTransform = dESCryptoServiceProvider.CreateDecryptor();
				int inputBlockSize = cryptoTransform.InputBlockSize;
				int outputBlockSize = cryptoTransform.OutputBlockSize;
				byte[] array4 = KFI.I(cryptoTransform.OutputBlockSize);
				byte[] array5 = KFI.I(cryptoTransform.InputBlockSize);
				int num3 = (int)Z.Position;
				// Transforms whole blocks while more than one block remains, leaving the last for
				// TransformFinalBlock. With 8-byte blocks, position 20 and length 44, the blocks
				// at 20 and 28 go through the loop and the 8 bytes at 36 are finalized.
				while ((long)(num3 + inputBlockSize) < Z.Length)
				{
					Z.Read(array5, 0, inputBlockSize);
					int count = cryptoTransform.TransformBlock(array5, 0, inputBlockSize, array4, 0);
					decryptBuffer.Write(array4, 0, count);
					num3 += inputBlockSize;
				}
				Z.Read(array5, 0, (int)(Z.Length - num3));
				// The final call also strips padding, so fewer bytes may be written than were
				// read.
				byte[] array6 = cryptoTransform.TransformFinalBlock(array5, 0, (int)(Z.Length - num3));
				decryptBuffer.Write(array6, 0, (int)LFI.I(array6));
				// Decompression then reads the decrypted buffer from its start instead of the raw
				// input.
				stream = decryptBuffer;
				stream.Position = 0L;
				memoryStream = decryptBuffer;
			}
			if ((num & 8) != 0)
			{
				// Any failure while inflating is swallowed, leaving memoryStream at its earlier
				// value.
				try
				{
					if (inflateBuffer == null)
					{
						if (inflateCapacity == int.MinValue)
						{
							inflateBuffer.Capacity = (int)stream.Length * 2;
						}
						else
						{
							inflateBuffer.Capacity = inflateCapacity;
						}
					}
					inflateBuffer.Position = 0L;
					DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
					// Reads 1000-byte chunks and stops after the first read that returns fewer
					// than 1000 bytes.
					int num4 = 1000;
					byte[] array7 = KFI.I(num4);
					int num5;
					do
					{
						num5 = deflateStream.Read(array7, 0, num4);
						if (num5 > 0)
						{
							inflateBuffer.Write(array7, 0, num5);
						}
					}
					while (num5 >= num4);
					memoryStream = inflateBuffer;
				}
				catch (Exception)
				{
				}
			}
			if (memoryStream != null)
			{
				// ToArray returns a copy, so the shared buffer can be reused by the next call.
				return memoryStream.ToArray();
			}
			// With no buffer, the remaining input bytes are returned as read.
			byte[] array8 = KFI.I((int)unchecked(Z.Length - Z.Position));
			int n = Z.Read(array8, 0, (int)LFI.I(array8));
			return array8;
		}
	}
}
