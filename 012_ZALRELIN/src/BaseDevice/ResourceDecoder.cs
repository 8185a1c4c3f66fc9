/*
 * Turns an embedded resource stream into bytes: an inverted header byte holds flags that select
 * DES decryption and then Deflate decompression, and when neither is set the rest of the stream is
 * returned as read. Both stages write into static MemoryStreams shared by every call, so
 * DecodeLocked serializes the work on syncRoot, and Decode runs without the lock only when taking
 * it throws HostProtectionException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
namespace BaseDevice
{
	internal class ResourceDecoder
	{
		private static readonly object syncRoot;

		/// <summary>
		/// Reused by every call; each stage rewinds its buffer to position 0 before writing instead
		/// of allocating a new one.
		/// </summary>
		private static readonly MemoryStream decryptBuffer;

		private static readonly MemoryStream inflateBuffer;

		static ResourceDecoder()
		{
			ResourceDecoder.decryptBuffer = new MemoryStream(0);
			ResourceDecoder.inflateBuffer = new MemoryStream(0);
			ResourceDecoder.syncRoot = new object();
		}

		public ResourceDecoder()
		{
		}

		/// <summary>
		/// Returns the 16 hex digits after PublicKeyToken= as 8 bytes in the order they are
		/// written, or null when the token is missing, reads null, or fails to parse. For the token
		/// 0123456789abcdef, long.Parse gives 0x0123456789ABCDEF, BitConverter yields its bytes low
		/// byte first, and the reversal restores the order 01 23 45 67 89 AB CD EF.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string fullName = assembly.FullName;
				int index = fullName.IndexOf("PublicKeyToken=");
				if (index < 0)
				{
					index = fullName.IndexOf("publickeytoken=");
				}
				if (index < 0)
				{
					return null;
				}
				index += 15;
				if (fullName[index] == 'n' || fullName[index] == 'N')
				{
					return null;
				}
				string token = fullName.Substring(index, 16);
				long value = long.Parse(token, NumberStyles.HexNumber);
				byte[] bytes = BitConverter.GetBytes(value);
				Array.Reverse(bytes);
				return bytes;
			}
			catch
			{
			}
			return null;
		}

		internal static byte[] DecodeLocked(Stream input)
		{
			lock (ResourceDecoder.syncRoot)
			{
				return ResourceDecoder.DecodeCore(97L, input);
			}
		}

		internal static byte[] Decode(long seed, Stream input)
		{
			try
			{
				return ResourceDecoder.DecodeLocked(input);
			}
			catch (HostProtectionException)
			{
				return ResourceDecoder.DecodeCore(97L, input);
			}
		}

		internal static byte[] DecodeCore(long seed, Stream input)
		{
			Stream source = input;
			MemoryStream output = null;
			// Masks 2 and 8 of the inverted first byte request decryption and decompression; the
			// next three header bytes are read and dropped.
			ushort flags = (ushort)input.ReadByte();
			flags = (ushort)~flags;
			for (int i = 1; i < 4; i++)
			{
				input.ReadByte();
			}
			if ((flags & 2) != 0)
			{
				// Encrypted input carries an 8-byte IV and then an 8-byte key ahead of the
				// ciphertext.
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] iv = new byte[8];
				input.Read(iv, 0, 8);
				des.IV = iv;
				byte[] key = new byte[8];
				input.Read(key, 0, 8);
				bool keyIsEmpty = true;
				foreach (byte b in key)
				{
					if (b != 0)
					{
						keyIsEmpty = false;
						break;
					}
				}
				if (keyIsEmpty)
				{
					key = ResourceDecoder.GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}
				des.Key = key;
				ResourceDecoder.decryptBuffer.Position = 0L;
				ICryptoTransform transform = des.CreateDecryptor();
				int inputBlockSize = transform.InputBlockSize;
				byte[] outputBlock = new byte[transform.OutputBlockSize];
				byte[] inputBlock = new byte[transform.InputBlockSize];
				int position = (int)input.Position;
				// Full blocks go through TransformBlock while more than one block's worth of input
				// remains, so the last block, whether full or partial, reaches
				// TransformFinalBlock.
				while (position + inputBlockSize < input.Length)
				{
					input.Read(inputBlock, 0, inputBlockSize);
					int written = transform.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
					ResourceDecoder.decryptBuffer.Write(outputBlock, 0, written);
					position += inputBlockSize;
				}
				input.Read(inputBlock, 0, (int)(input.Length - position));
				byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
				ResourceDecoder.decryptBuffer.Write(finalBlock, 0, finalBlock.Length);
				source = ResourceDecoder.decryptBuffer;
				source.Position = 0L;
				output = ResourceDecoder.decryptBuffer;
			}
			// Inflates from the decrypted buffer when decryption ran, otherwise from the input
			// just past the header. Any exception is swallowed, and output stays as the decryption
			// stage left it.
			if ((flags & 8) != 0)
			{
				try
				{
					ResourceDecoder.inflateBuffer.Position = 0L;
					DeflateStream deflate = new DeflateStream(source, CompressionMode.Decompress);
					int chunkSize = 1000;
					byte[] chunk = new byte[chunkSize];
					int read;
					do
					{
						read = deflate.Read(chunk, 0, chunkSize);
						if (read > 0)
						{
							ResourceDecoder.inflateBuffer.Write(chunk, 0, read);
						}
					}
					while (read >= chunkSize);
					output = ResourceDecoder.inflateBuffer;
				}
				catch (Exception)
				{
				}
			}
			// When neither stage produced output, the unread remainder of the input is returned
			// unchanged.
			if (output != null)
			{
				return output.ToArray();
			}
			byte[] rest = new byte[(int)(input.Length - input.Position)];
			input.Read(rest, 0, rest.Length);
			return rest;
		}
	}
}
