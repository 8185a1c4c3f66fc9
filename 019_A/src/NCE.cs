using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace A
{
	internal class   NCE
	{
		internal static readonly byte[]   data;

		static   NCE()
		{
			if (data == null)
			{
				// The manifest resource name is kept Base64-encoded and decoded at startup; a name
				// that matches no resource yields a null stream.
				String   name= "RGV2aWNlSGVscGVyJA==";
				byte[]    raw= System.Convert.FromBase64String(name);
				name = System.Text.Encoding.UTF8.GetString(raw, 0, raw.Length);
				Stream      manifestResourceStream= Assembly.GetExecutingAssembly().GetManifestResourceStream(name);

				data = ResourceDecryptor.Load(97L, manifestResourceStream);
			}
		}

		/// <summary>Gets the string stored at a certain offset</summary>
		internal static String   I(int offset)
		{
			// The first byte holds the length. If its high bit is clear, the length is that byte
			// (0 to 127) and is followed by one byte. If the bits are 10, the length uses 14 bits
			// over two bytes. If they are 11, it uses 30 bits over four bytes. For example, 0x81
			// 0x02 gives (1 << 8) | 2 = 258.
			int      length= 0;

			// Find the size of the string
			if ((data[offset] & 0x80) ==0)
			{
				length = data[offset];
				offset++;
			}
			else if ((data[offset] & 0x40) ==0)
			{
				length = (data[offset] & 0x7f) << 8;
				length |= data[offset + 1];
				offset += 2;
			}
			else
			{
				length = (data[offset] & 0x3f) << 24;
				length |= data[offset + 1] << 16;
				length |= data[offset + 2] << 8;
				length |= data[offset + 3];
				offset += 4;
			}
			// A zero length yields an empty string without touching the text bytes.
			if (length <1)
				return String.Empty;

			// The length counts bytes of UTF-16 text, so a string of n characters takes 2n bytes
			// after the prefix.
			String   stringValue= System.Text.Encoding.Unicode.GetString(data, offset, length);
			// Interning makes repeated lookups of the same offset return one shared instance.
			return   System.String.Intern(stringValue);
		}
	}

	/// <summary>Reads the embedded string table, decrypting and inflating it as its header flags ask</summary>
	internal class   ResourceDecryptor
	{
		private static readonly Object   syncRoot;

		private static readonly int      decryptCapacity;

		private static readonly int      inflateCapacity;

		private static readonly System.IO.MemoryStream decryptBuffer;

		private static readonly System.IO.MemoryStream inflateBuffer;

		static   ResourceDecryptor()
		{
			decryptCapacity = int.MaxValue;
			inflateCapacity = int.MinValue;

			decryptBuffer = new System.IO.MemoryStream(0);
			inflateBuffer = new System.IO.MemoryStream(0);

			syncRoot= new   Object();
		}

		/// <summary>Gets the public key token</summary>
		private static byte[]   GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				String   fullName= assembly.FullName;
				int      index= fullName.IndexOf("PublicKeyToken=");
				if (index < 0)
					index = fullName.IndexOf("publickeytoken=");

				if (index < 0)
				{
					return   VHE.I;
				}

				// 15 is the length of "PublicKeyToken=", so index now points at the token's first
				// character.
				index += 15;
				// A token value of "null" starts with 'n' and means the assembly has no key token.
				if (fullName[index] == 'n' ||
					fullName[index] == 'N')
				{
					return   VHE.I;
				}

				// The token is 16 hex digits, which is 8 bytes. For example, "b77a5c561934e089"
				// parses to one long value.
				String   token= fullName.Substring(index, 16);

				long      value= Int64.Parse(token, NumberStyles.HexNumber);
				byte[]    bytes= BitConverter.GetBytes(value);
				// GetBytes gives little-endian bytes, so reversing them restores the digit order:
				// b7 7a 5c ... 89.
				Array.Reverse(bytes);
				return bytes;
			}
			catch { }
			// Any parse or index failure returns null instead of throwing.
			return null;
		}

		/// <summary>Decodes the stream while holding the lock</summary>
		internal static byte[]   Decode(Stream input)
		{
			byte[]    result;
			// The decrypt and inflate buffers are shared statics, so only one unpack may use them
			// at a time.
			Monitor.Enter(syncRoot);
			try
			{
				result = Unpack(97L, input);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			return result;
		}

		internal static byte[]   Load(long seed, Stream input)
		{
			try
			{
				return Decode(input);
			}
			catch (HostProtectionException)
			{
				return Unpack(97L, input);
			}
		}

		/// <summary>Decrypts and inflates the stream as its header flags ask</summary>
		internal static byte[]   Unpack(long seed, Stream input)
		{
			Stream              stream = input;

			MemoryStream        output= WHE.I;

			// The header is four bytes. Only the first one, bit-inverted, carries the flags, and
			// the other three are read and dropped so the payload starts at offset 4.
			ushort      flags = (ushort)input.ReadByte();

			flags = (ushort)~flags;
			for (int skipped = 1; skipped < 4; skipped++)
			{
				input.ReadByte();
			}

			// Decrypts the stream if the flags ask for it
			if ((flags & 2) != 0)
			{
				DESCryptoServiceProvider      des= new DESCryptoServiceProvider();
				byte[]                        iv= new byte[8];
				input.Read(iv, 0, 8);

				des.IV = iv;
				byte[]             key = new byte[8];
				input.Read(key, 0, 8);
				bool               emptyKey= true;
				for (int i = 0; i < (int)SCE.I(key); i++)
				{
					if (key[i] != 0)
					{
						emptyKey = false;
						break;
					}
				}

				// An all-zero key means the assembly's public key token is the key
				if (emptyKey)
				{
					key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}

				des.Key = key;
				if (decryptBuffer == null)
				{
					if (decryptCapacity == int.MaxValue)
					{
						decryptBuffer.Capacity = (int)input.Length;
					}
					else
					{
						decryptBuffer.Capacity = decryptCapacity;
					}
				}
				decryptBuffer.Position = 0L;
				ICryptoTransform    decryptor          = des.CreateDecryptor();
				int                 blockSize          = decryptor.InputBlockSize;
				byte[]              outputBlock        = new byte[decryptor.OutputBlockSize];
				byte[]              inputBlock         = new byte[decryptor.InputBlockSize];
				// The loop stops while at least one block remains, so the final block always goes
				// through TransformFinalBlock, which also removes the padding.
				int                 position           = (int)input.Position;
				while (position + blockSize < input.Length)
				{
					input.Read(inputBlock, 0, blockSize);
					int       written= decryptor.TransformBlock(inputBlock, 0, blockSize, outputBlock, 0);
					decryptBuffer.Write(outputBlock, 0, written);
					position = position + blockSize;
				}
				// The remaining byte count is between 1 and one block, and it is both read and
				// passed to the final transform.
				input.Read(inputBlock, 0, (int)(input.Length - (long)position));
				byte[]                      finalBlock      = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - (long)position));
				decryptBuffer.Write(finalBlock, 0, (int)SCE.I(finalBlock));
				// Inflation below reads from the decrypted buffer rather than the raw input when
				// both flags are set.
				stream         = decryptBuffer;
				stream.Position = 0L;
				output    = decryptBuffer;
			}
			// Inflates the stream if the flags ask for it
			if ((flags & 8) != 0)
			{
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
					DeflateStream     deflateStream= new DeflateStream(stream, CompressionMode.Decompress);
					int               chunkSize= 1000;
					byte[]            chunk= new byte[chunkSize];
					int               read;
					// Output is read in 1000-byte chunks; the loop ends on the first short or
					// empty read.
					do
					{
						read = deflateStream.Read(chunk, 0, chunkSize);
						if (read > 0)
						{
							inflateBuffer.Write(chunk, 0, read);
						}
					}
					while (read >= chunkSize);
					output = inflateBuffer;
				}
				catch (Exception)
				{
				}
			}
			// If neither flag is set, output keeps its initial value. The raw-copy path below runs
			// only when that value is null.
			if (output != null)
			{
				return output.ToArray();
			}
			// This reads everything after the current position, and the checked cast throws
			// OverflowException on streams longer than int.MaxValue.
			byte[] raw= new byte[checked((int)(input.Length - input.Position))];
			input.Read(raw, 0, (int)SCE.I(raw));

			return raw;
		}
	}
}
