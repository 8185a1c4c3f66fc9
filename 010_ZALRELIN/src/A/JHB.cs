using System;
using System.Text;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class JHB
	{
		static readonly object syncRoot;
		static readonly int decryptCapacity;
		static readonly int inflateCapacity;
		static readonly System.IO.MemoryStream decryptBuffer;
		static readonly System.IO.MemoryStream inflateBuffer;
		static readonly byte reserved;

		static JHB()
		{
			decryptBuffer = A.RMB.I;
			inflateBuffer = A.RMB.I;
			decryptCapacity = Int32.MaxValue;
			inflateCapacity = Int32.MinValue;
			decryptBuffer = new System.IO.MemoryStream(0);
			inflateBuffer = new System.IO.MemoryStream(0);
			syncRoot = new object();
		}

		static string GetAssemblyName(System.Reflection.Assembly assembly)
		{
			string name = assembly.FullName;
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				name = name.Substring(0, comma);
			}
			return name;
		}

		static byte[] GetPublicKeyToken(System.Reflection.Assembly assembly)
		{
			try
			{
				string name = assembly.FullName;
				int index = name.IndexOf("PublicKeyToken=");
				if (index < 0)
				{
					index = name.IndexOf("publickeytoken=");
				}

				if (index < 0)
				{
					return A.SMB.I;
				}
				index += 15;

				if (name[index] == 'n' || name[index] == 'N')
				{
					return A.SMB.I;
				}
				string tokenText = name.Substring(index, 16);
				long token = Int64.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);
				byte[] tokenBytes = BitConverter.GetBytes(token);
				System.Array.Reverse(tokenBytes);
				return tokenBytes;
			}
			catch
			{
			}
			return null;
		}

		internal static byte[] I(System.IO.Stream stream)
		{
			byte[] result;
			lock (syncRoot)
			{
				result = Z(97, stream);
			}
			return result;
		}

		internal static byte[] I(long code, System.IO.Stream stream)
		{
			try
			{
				return A.JHB.I(stream);
			}
			catch (System.Security.HostProtectionException)
			{
				return A.JHB.Z(97, stream);
			}
		}

		internal static byte[] Z(long code, System.IO.Stream stream)
		{
			System.IO.Stream source = stream;
			System.IO.MemoryStream result = A.RMB.I;

			ushort flags = (ushort)stream.ReadByte();
			flags = (ushort)~flags;
			for (int i = 1; i < 4; i++)
			{	//	Reserve
				int skipped = stream.ReadByte();
			}

			if ((flags & 2) != 0)
			{
				System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
				byte[] iv = A.OKB.I(8);
				stream.Read(iv, 0, 8);
				des.IV = iv;
				byte[] key = A.OKB.I(8);
				int keyRead = stream.Read(key, 0, 8);
				bool keyEmpty = true;
				byte[] keyBytes = key;
				for (int i = 0; i < A.PKB.I(keyBytes); i++)
				{
					byte value = keyBytes[i];
					if (value != 0)
					{
						keyEmpty = false;
						break;
					}
				}
				if (keyEmpty)
				{
					key = GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly());
				}
				des.Key = key;

				if (decryptBuffer == null)
				{
					if (decryptCapacity == Int32.MaxValue)
					{
						decryptBuffer.Capacity = (int)stream.Length;
					}
					else
					{
						decryptBuffer.Capacity = decryptCapacity;
					}
				}
				decryptBuffer.Position = 0;

				System.Security.Cryptography.ICryptoTransform decryptor = des.CreateDecryptor();

				int inputBlockSize = decryptor.InputBlockSize;
				int outputBlockSize = decryptor.OutputBlockSize;
				byte[] outputBlock = A.OKB.I(decryptor.OutputBlockSize);
				byte[] inputBlock = A.OKB.I(decryptor.InputBlockSize);
				int position = (int)stream.Position;
				while (position + inputBlockSize < stream.Length)
				{
					int read = stream.Read(inputBlock, 0, inputBlockSize);
					int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
					decryptBuffer.Write(outputBlock, 0, written);
					position += inputBlockSize;
				}

				int lastRead = stream.Read(inputBlock, 0, (int)(stream.Length - position));
				byte[] lastBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(stream.Length - position));
				decryptBuffer.Write(lastBlock, 0, (int)A.PKB.I(lastBlock));
				source = decryptBuffer;
				source.Position = 0;
				result = decryptBuffer;
			}

			if ((flags & 8) != 0)
			{
				try
				{
					if (inflateBuffer == null)
					{
						if (inflateCapacity == Int32.MinValue)
						{
							inflateBuffer.Capacity = (int)source.Length * 2;
						}
						else
						{
							inflateBuffer.Capacity = inflateCapacity;
						}
					}
					inflateBuffer.Position = 0;

					System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress);
					int bufferSize = 1000;
					byte[] buffer = A.OKB.I(bufferSize);
					int read;
					do
					{
						read = inflater.Read(buffer, 0, bufferSize);
						if (read > 0)
						{
							inflateBuffer.Write(buffer, 0, read);
						}
					} while (read >= bufferSize);
					result = inflateBuffer;
				}
				catch (System.Exception) { }
			}

			if (result != null)
			{
				return result.ToArray();
			}

			byte[] remaining = A.OKB.I((int)(stream.Length - stream.Position));
			int remainingRead = stream.Read(remaining, 0, (int)A.PKB.I(remaining));
			return remaining;
		}
	}
}
