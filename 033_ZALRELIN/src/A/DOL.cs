namespace A
{

	using System;
	using System.IO;
	using System.Reflection;
	using System.Security.Cryptography;
	using System.Text;

	internal class DOL
	{
		/// <summary>
		/// Lock taken by I(Stream) so that concurrent callers do not interleave writes into the
		/// shared static buffers used by Z.
		/// </summary>
		private static readonly object syncRoot;
		private static readonly int decryptCapacity;
		private static readonly int inflateCapacity;
		private static readonly MemoryStream decryptBuffer;
		private static readonly MemoryStream inflateBuffer;
		private static readonly byte reserved;

		static DOL()
		{
			decryptBuffer = WQL.I;
			inflateBuffer = WQL.I;
            decryptCapacity = int.MaxValue;
            inflateCapacity = int.MinValue;
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new object();
		}

        public DOL()
        {
        }

		private static string GetSimpleName(Assembly assembly)
		{
			string name = assembly.FullName;
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				name = name.Substring(0, comma);
			}
			return name;
		}

		/// <summary>
		/// Reads the 16 hex digits after the public key token marker in the assembly's full name
		/// and returns them as 8 bytes in the order they are written.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string name = assembly.FullName;
				int position = name.IndexOf("PublicKeyToken=");
				if (position < 0)
				{
					position = name.IndexOf("publickeytoken=");
				}
				if (position < 0)
				{
					return XQL.I;
				}
				// 15 is the length of "PublicKeyToken=", so position now points at the token's
				// first character.
				position += 15;
				// A token written as "null" has no digits to parse, so XQL.I is returned instead.
				if (name[position] == 'n' || name[position] == 'N')
				{
					return XQL.I;
				}
				string tokenText = name.Substring(position, 16);
				long token = long.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);
				// Example: text "0102030405060708" parses to one long; on a little-endian machine
				// GetBytes yields 08 down to 01, and the reverse restores 01 to 08.
				byte[] tokenBytes = BitConverter.GetBytes(token);
				System.Array.Reverse(tokenBytes);
				return tokenBytes;
			}
			catch
			{
			}
			// Reached when parsing throws, for example when fewer than 16 characters follow the
			// marker, so the caller gets null.
			return null;
		}

		/// <summary>
		/// Holds syncRoot for the whole of Z, because Z writes into static buffers that any other
		/// caller would overwrite.
		/// </summary>
		internal static byte[] I(Stream stream)
		{
			byte[] result;
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = syncRoot);
			try
			{
				result = Z(97L, stream);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			return result;
		}

		/// <summary>
		/// marker is not used; if taking the lock raises HostProtectionException, Z runs without
		/// the lock.
		/// </summary>
		internal static byte[] I(long marker, Stream stream)
		{
			try
			{
				return DOL.I(stream);
			}
			catch (System.Security.HostProtectionException)
			{
				return DOL.Z(97L, stream);
			}
		}

		internal static byte[] Z(long marker, Stream input)
		{
			Stream source = input;
			MemoryStream output = WQL.I;
			// Example: a first byte of 0xFD inverts to 0xFF02, so bit 2 is set and bit 8 is clear,
			// meaning decrypt only. At end of stream ReadByte gives -1, which inverts to 0 and
			// selects neither step.
			ushort flags = (ushort)input.ReadByte();
			flags = (ushort)(~flags);
			// The other three header bytes are read and discarded so the stream stands at the
			// first byte after the header.
			for (int index = 1; index < 4; index++)
			{
				input.ReadByte();
			}
			if ((flags & 2) != 0)
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				// The 8-byte IV and then the 8-byte key follow the header directly in the stream.
				byte[] iv = LPL.I(8);
				int ivRead = input.Read(iv, 0, 8);
				des.IV = iv;
				byte[] key = LPL.I(8);
				int keyRead = input.Read(key, 0, 8);
				bool keyEmpty = true;
				byte[] keyBytes = key;
				int keyIndex = 0;
				// Looks for any non-zero key byte; the loop stops at the first one.
				while (keyIndex < (int)IPL.I(keyBytes))
				{
					byte value = keyBytes[keyIndex];
					if (value != 0)
					{
						keyEmpty = false;
						break;
					}
					keyIndex++;
				}
				// With an all-zero key read from the stream, the executing assembly's public key
				// token is used as the DES key.
				if (keyEmpty)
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
				// Writing restarts at the front of the shared buffer on every call.
				decryptBuffer.Position = 0L;
				System.Security.Cryptography.ICryptoTransform decryptor = des.CreateDecryptor();
				int inputBlockSize = decryptor.InputBlockSize;
				int outputBlockSize = decryptor.OutputBlockSize;
				byte[] outputBlock = LPL.I(decryptor.OutputBlockSize);
				byte[] inputBlock = LPL.I(decryptor.InputBlockSize);
				// Example: after a 4-byte header, IV and key starting at 0, position is 20; with
				// length 44 the loop decrypts blocks at 20 and 28 and stops at 36, leaving the
				// last 8 bytes for TransformFinalBlock.
				int position = (int)input.Position;
				while (position + inputBlockSize < input.Length)
				{
					int blockRead = input.Read(inputBlock, 0, inputBlockSize);
					int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
					decryptBuffer.Write(outputBlock, 0, written);
					position += inputBlockSize;
				}
				// The final piece goes through TransformFinalBlock, which removes padding, so the
				// written length comes from the returned array.
				input.Read(inputBlock, 0, (int)(input.Length - position));
				byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
				decryptBuffer.Write(finalBlock, 0, (int)IPL.I(finalBlock));
				// Rewound so that inflation, if also selected, reads the decrypted bytes from
				// their start.
				source = decryptBuffer;
				source.Position = 0L;
				output = decryptBuffer;
			}
			if ((flags & 8) != 0)
			{
				// Any failure while inflating is swallowed, and output keeps the value it had
				// before this step.
				try
				{
					if (inflateBuffer == null)
					{
						if (inflateCapacity == int.MinValue)
						{
							inflateBuffer.Capacity = (int)source.Length * 2;
						}
						else
						{
							inflateBuffer.Capacity = inflateCapacity;
						}
					}
					inflateBuffer.Position = 0L;
					// Reads raw deflate data either from the decrypted buffer or from the input at
					// its position after the header.
					System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress);
					int chunkSize = 1000;
					byte[] chunk = LPL.I(chunkSize);
					int read;
					// Stops at the first read shorter than the 1000-byte chunk, which includes a
					// read of zero at the end of data.
					do
					{
						read = inflater.Read(chunk, 0, chunkSize);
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
			if (output != null)
			{
				return output.ToArray();
			}
			// When output is null, the bytes from the input's current position to its end are
			// returned as read.
			byte[] remaining = LPL.I((int)(input.Length - input.Position));
			int remainingRead = input.Read(remaining, 0, (int)IPL.I(remaining));
			return remaining;
		}
	}

}
