/*
 * Decodes a packed byte stream into a byte array. The first byte of a 4-byte header, bit-inverted,
 * holds flags: flag 2 DES-decrypts into a static buffer, and flag 8 then inflates into a second
 * static buffer. With no buffer set, the remaining bytes are returned unchanged. Because both
 * buffers are shared and reused, the entry points hold a lock, retrying unlocked on
 * HostProtectionException.
 */
#define TRACE
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Security;

namespace A
{
	internal class BQC
	{
		private static readonly object syncRoot;
		private static readonly int decryptCapacity;
		private static readonly int inflateCapacity;
		private static readonly MemoryStream decryptBuffer;
		private static readonly MemoryStream inflateBuffer;
		private static readonly byte reserved;

		/// <summary>
		/// Overwrites the values first taken from DQC.I with new empty streams, so both buffers are
		/// non-null before any decode.
		/// </summary>
		static BQC()
		{
			BQC.decryptBuffer = DQC.I;
			BQC.inflateBuffer = DQC.I;
			BQC.decryptCapacity = int.MaxValue;
			BQC.inflateCapacity = int.MinValue;
			BQC.decryptBuffer = new MemoryStream(0);
			BQC.inflateBuffer = new MemoryStream(0);
			BQC.syncRoot = new object();
		}

		/// <summary>
		/// Cuts the full name at the first comma, so "Lib, Version=..." gives "Lib"; a name with no
		/// comma is returned whole.
		/// </summary>
		private static string GetAssemblyName(Assembly assembly)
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
		/// Parses the 16 hex digits after PublicKeyToken=. On a little-endian machine the reversal
		/// keeps text order, so 0123456789abcdef gives 01 23 ... EF. A missing token or one
		/// starting with n returns GQC.I, and a parse error returns null.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try {
				string s = assembly.FullName;
				int num = s.IndexOf("PublicKeyToken=");
				if (num < 0)
				{
					num = s.IndexOf("publickeytoken=");
				}
				if (num < 0) {
					return GQC.I;
				}
				num += 15;
				if (s[num] == 'n' || s[num] == 'N') {
					return GQC.I;
				}
				string value = s.Substring(num, 16);
				long value2 = long.Parse(value, System.Globalization.NumberStyles.HexNumber);
				byte[] array = BitConverter.GetBytes(value2);
				Array.Reverse(array);
				return array;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Holds syncRoot for the whole decode because Z writes into the shared static buffers.
		/// </summary>
		internal static byte[] I(Stream input)
		{
			byte[] result;
			object obj;
			System.Threading.Monitor.Enter(obj = BQC.syncRoot);
			try
			{
				result = BQC.Z(97L, input);
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
			return result;
		}

		/// <summary>
		/// If the locked path raises HostProtectionException, decodes through Z without the lock.
		/// </summary>
		internal static byte[] I(long seed, Stream input)
		{
			try
			{
				return BQC.I(input);
			}
			catch (HostProtectionException)
			{
			}
			return BQC.Z(97L, input);
		}

		internal static byte[] Z(long seed, Stream input)
		{
			Stream stream = input;
			MemoryStream memoryStream = DQC.I;
			// ReadByte returns -1 at end of stream, which becomes 0xFFFF and inverts to 0, so no
			// flags are set. A header byte of 0xFD inverts to 0xFF02, which sets flag 2 but not
			// flag 8.
			ushort flags = (ushort) input.ReadByte();
			flags = (ushort) (~(int) flags & 65535);
			for (int i = 1; i < 4; i = checked(i + 1))
			{
				input.ReadByte();
			}
			byte[] array;
			byte[] key;
			byte[] iv;
			if ((flags & 2) != 0)
			{
				DESCryptoServiceProvider descryptoServiceProvider = new DESCryptoServiceProvider();
				// DES uses 8-byte blocks and keys, so the 8-byte IV and key follow the header.
				iv = EQC.I(checked((int) (unchecked((ulong) descryptoServiceProvider.BlockSize) / 8UL)));
				input.Read(iv, 0, checked((int) (unchecked((ulong) descryptoServiceProvider.BlockSize) / 8UL)));
				descryptoServiceProvider.IV = iv;
				key = EQC.I(checked((int) (unchecked((ulong) descryptoServiceProvider.KeySize) / 8UL)));
				input.Read(key, 0, checked((int) (unchecked((ulong) descryptoServiceProvider.KeySize) / 8UL)));
				bool allZero = true;
				byte[] keyBytes = key;
				int index = 0;
				while ((ulong) index < FQC.I(keyBytes))
				{
					byte b = keyBytes[index];
					if (b != 0)
					{
						allZero = false;
						break;
					}
					index = checked(index + 1);
				}
				// An all-zero key in the stream is replaced by the executing assembly's public key
				// token.
				if (allZero)
				{
					key = BQC.GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}
				descryptoServiceProvider.Key = key;
				BQC.decryptBuffer.Position = 0L;
				ICryptoTransform cryptoTransform = descryptoServiceProvider.CreateDecryptor();
				int blockSize = cryptoTransform.InputBlockSize;
				int outputBlockSize = cryptoTransform.OutputBlockSize;
				byte[] outputBlock = EQC.I(cryptoTransform.OutputBlockSize);
				byte[] inputBlock = EQC.I(cryptoTransform.InputBlockSize);
				int position = (int) input.Position;
				int written;
				// The strict less-than leaves the last block for TransformFinalBlock, which strips
				// padding. For example, ciphertext at 20 in a 44-byte stream loops at 20 and 28,
				// then finishes at 36.
				while ((double) position + (double) blockSize < (double) input.Length)
				{
					input.Read(inputBlock, 0, blockSize);
					written = cryptoTransform.TransformBlock(inputBlock, 0, blockSize, outputBlock, 0);
					BQC.decryptBuffer.Write(outputBlock, 0, written);
					position += blockSize;
				}
				input.Read(inputBlock, 0, (int) (input.Length - position));
				byte[] finalBlock = cryptoTransform.TransformFinalBlock(inputBlock, 0, (int) (input.Length - position));
				BQC.decryptBuffer.Write(finalBlock, 0, (int) FQC.I(finalBlock));
				stream = BQC.decryptBuffer;
				stream.Position = 0L;
				memoryStream = BQC.decryptBuffer;
			}
			if ((flags & 8) != 0)
			{
				try
				{
					BQC.inflateBuffer.Position = 0L;
					DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
					int chunkSize = 1000;
					byte[] buffer = EQC.I(chunkSize);
					int read;
					do
					{
						read = deflateStream.Read(buffer, 0, chunkSize);
						if (read > 0)
						{
							BQC.inflateBuffer.Write(buffer, 0, read);
						}
					}
					while (read >= chunkSize);
					// Only a completed inflate selects inflateBuffer; an exception keeps the
					// earlier result buffer.
					memoryStream = BQC.inflateBuffer;
				}
				catch (Exception)
				{
				}
			}
			if (memoryStream != null)
			{
				return memoryStream.ToArray();
			}
			// Runs only when memoryStream is null, and returns the bytes still unread in input.
			array = EQC.I(checked((int) unchecked(input.Length - input.Position)));
			input.Read(array, 0, (int) FQC.I(array));
			return array;
		}
	}
}
