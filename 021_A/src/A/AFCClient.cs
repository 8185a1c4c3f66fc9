/*
 * Implements a client for a packet-based request/reply protocol over an AppleSocket. Each request
 * is a header of five 8-byte fields, followed by argument bytes and optional bulk data, and each
 * reply is read back as a header plus a payload. Requests go out either as a marshalled
 * PacketHeader through SendHeader followed by a request struct, or as a byte array built by
 * PacketHeader.Write in BuildPacket and sent by SendPacket. Each header built increments
 * packetNumber, and the receive overloads compare the reply's number against it. For that reason,
 * the path and handle operations send their request and read the reply inside one lock on
 * syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace A
{
	public class AFCClient
	{
		/// <summary>
		/// Sequential layout makes Marshal.SizeOf and the marshalled field order match the wire
		/// order that Write uses: magic, entire length, this length, packet number, operation.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class PacketHeader
		{
			public const ulong MagicValue = 4702127774209492547uL;

			public ulong Magic;

			public long EntireLength;

			public long ThisLength;

			public long PacketNumber;

			public BCF Operation;

			/// <summary>
			/// Used as the receive target: the fields are overwritten by the read, and Magic is
			/// later checked against MagicValue.
			/// </summary>
			public PacketHeader(BCF operation)
			{
				Magic = 4702127774209492547uL;
				Operation = operation;
				EntireLength = 0L;
				ThisLength = 0L;
				PacketNumber = 0L;
			}

			/// <summary>
			/// EntireLength counts header, arguments and data; ThisLength counts header and
			/// arguments only.
			/// </summary>
			public PacketHeader(BCF operation, uint packetNumber, int entireLength, int thisLength)
			{
				Magic = 4702127774209492547uL;
				EntireLength = entireLength;
				ThisLength = thisLength;
				PacketNumber = packetNumber;
				Operation = operation;
			}

			/// <summary>
			/// Writes the same five fields into a byte array at offsets 0, 8, 16, 24 and 32
			/// relative to offset, so the buffer needs 40 bytes from offset.
			/// </summary>
			public static void Write(BCF operation, uint packetNumber, int entireLength, int thisLength, byte[] buffer, int offset)
			{
				JPK.I(4702127774209492547uL, buffer, offset, 8);
				offset += 8;
				JPK.I((ulong)(long)entireLength, buffer, offset, 8);
				offset += 8;
				JPK.I((ulong)(long)thisLength, buffer, offset, 8);
				offset += 8;
				JPK.I(packetNumber, buffer, offset, 8);
				offset += 8;
				JPK.I((ulong)operation, buffer, offset, 8);
			}

			/// <summary>
			/// Every field passes through QNK before marshalling. FromWireOrder applies the
			/// matching QNK calls after a read, so the two must be called in pairs.
			/// </summary>
			public void ToWireOrder()
			{
				Magic = QNK.ZB(Magic);
				EntireLength = QNK.WB(EntireLength);
				ThisLength = QNK.WB(ThisLength);
				PacketNumber = QNK.WB(PacketNumber);
				Operation = (BCF)QNK.WB((long)Operation);
			}

			public void FromWireOrder()
			{
				Magic = QNK.TB(Magic);
				EntireLength = QNK.QB(EntireLength);
				ThisLength = QNK.QB(ThisLength);
				PacketNumber = QNK.QB(PacketNumber);
				Operation = (BCF)QNK.QB((long)Operation);
			}
		}

		/// <summary>
		/// These request structs are marshalled whole and sent right after a SendHeader, so their
		/// field order is the order on the wire.
		/// </summary>
		private struct ReadRequest
		{
			public long Handle;

			public long Length;
		}

		private struct LockRequest
		{
			public long Handle;

			public long Operation;
		}

		/// <summary>
		/// Whence comes before Offset on the wire, whatever order the fields are assigned in.
		/// </summary>
		private struct SeekRequest
		{
			public long Handle;

			public long Whence;

			public long Offset;
		}

		private struct SetSizeRequest
		{
			public long Handle;

			public long Size;
		}

		private AppleSocket connection;

		/// <summary>
		/// Pre-incremented for each header built, so the first request carries 1. Replies must echo
		/// the most recent value.
		/// </summary>
		private volatile uint packetNumber;

		private object syncRoot = new object();

		/// <summary>
		/// Reports false when no connection was given. Otherwise it returns the connection's BB
		/// value.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				if (connection != null)
				{
					return connection.BB;
				}
				return false;
			}
		}

		public AFCClient(AppleSocket connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// The header's ThisLength covers header plus arguments, so the caller must send exactly
		/// argumentLength bytes next. For example, a 16-byte request struct with a 40-byte header
		/// gives ThisLength 56.
		/// </summary>
		private CCF SendHeader(BCF operation, int argumentLength, int dataLength)
		{
			CCF result = CCF.Z;
			int headerSize = Marshal.SizeOf(typeof(PacketHeader));
			PacketHeader header = new PacketHeader(operation, ++packetNumber, headerSize + argumentLength + dataLength, headerSize + argumentLength);
			header.ToWireOrder();
			// Succeeds only if the full marshalled header size was written. A short write yields
			// CCF.DB.
			if (connection.Z(header, 0) == headerSize)
			{
				connection.BB();
				result = CCF.I;
			}
			else
			{
				connection.BB();
				result = CCF.DB;
			}
			return result;
		}

		private CCF SendBuffer(byte[] buffer, int offset, int count)
		{
			CCF result = CCF.Z;
			// A partial write counts as failure: the byte count must equal count.
			if (connection.Z(buffer, offset, count, 0) == count)
			{
				connection.BB();
				result = CCF.I;
			}
			else
			{
				connection.BB();
				result = CCF.DB;
			}
			return result;
		}

		private CCF SendPacket(BCF operation, byte[] arguments, int offset, int count)
		{
			return SendPacket(operation, arguments, offset, count, null, 0, 0);
		}

		/// <summary>
		/// For example, the path "abc" is sent with count 4 (three bytes plus one). That gives
		/// ThisLength 44 and, with 100 data bytes, EntireLength 144.
		/// </summary>
		private byte[] BuildPacket(BCF operation, byte[] arguments, int offset, int count, int dataLength)
		{
			int headerSize = 8 + 8 * 4;
			byte[] packet = ZDF.I(headerSize + count);
			PacketHeader.Write(operation, ++packetNumber, headerSize + count + dataLength, headerSize + count, packet, 0);
			if (count > 0)
			{
				// Copies at most the array's length. The extra terminator byte counted by path
				// callers is therefore left as allocated by ZDF.I, not copied.
				Array.Copy(arguments, offset, packet, headerSize, Math.Min((int)YDF.I(arguments), count));
			}
			return packet;
		}

		private CCF SendPacket(BCF operation, byte[] arguments, int offset, int count, byte[] data, int dataOffset, int dataLength)
		{
			CCF result = CCF.Z;
			byte[] packet = BuildPacket(operation, arguments, offset, count, dataLength);
			result = SendBuffer(packet, 0, (int)YDF.I(packet));
			// Bulk data follows as a second write only if the header-and-arguments write
			// succeeded. Its length was already counted into EntireLength by BuildPacket.
			if (result == CCF.I && data != null && dataLength > 0)
			{
				result = SendBuffer(data, dataOffset, dataLength);
			}
			return result;
		}

		/// <summary>
		/// Reads one reply header and derives the payload sizes. For example, if headerSize is 40,
		/// EntireLength 60 and ThisLength 48 give payloadLength 20 and argumentLength 8.
		/// </summary>
		public CCF I(out BCF operation, out int payloadLength, out int argumentLength)
		{
			payloadLength = 0;
			argumentLength = 0;
			operation = BCF.I;
			CCF result = CCF.CB;
			int headerSize = Marshal.SizeOf(typeof(PacketHeader));
			PacketHeader header = new PacketHeader(BCF.I);
			int received = connection.AB(header, 0);
			if (received == headerSize)
			{
				header.FromWireOrder();
				operation = header.Operation;
				result = CCF.I;
				if (header.Magic != 4702127774209492547uL)
				{
					result = CCF.WB;
				}
				if (header.PacketNumber != packetNumber)
				{
					result = CCF.AB;
				}
				else if (header.ThisLength < headerSize)
				{
					result = CCF.AB;
				}
				else if (header.ThisLength == headerSize)
				{
					if (header.Operation == BCF.AB)
					{
						result = CCF.I;
					}
					else
					{
						result = CCF.SB;
					}
				}
				// Rejects headers whose lengths are inconsistent or too large for an int before
				// any subtraction, so the payload sizes are never negative and never overflow.
				if (header.ThisLength < headerSize || header.EntireLength < header.ThisLength || header.EntireLength > int.MaxValue)
				{
					result = CCF.AB;
				}
				else
				{
					payloadLength = (int)header.EntireLength - headerSize;
					argumentLength = (int)header.ThisLength - headerSize;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads a reply payload directly into the caller's buffer, for the handle read operation.
		/// </summary>
		public CCF I(byte[] buffer, int offset, int count, out int bytesRead)
		{
			bytesRead = 0;
			CCF result = I(out BCF operation, out int payloadLength, out int _);
			if (result == CCF.I && payloadLength > 0)
			{
				if (payloadLength > 0)
				{
					int received = connection.Z(buffer, offset, Math.Min(count, payloadLength));
					if (received != payloadLength)
					{
						result = CCF.YB;
						return result;
					}
					bytesRead += received;
					byte[] scratch = ZDF.I(4096);
					while (bytesRead < payloadLength && (received = connection.Z(scratch, 0, Math.Min(received, (int)YDF.I(scratch)))) > 0)
					{
						bytesRead += received;
					}
				}
				// A reply with operation BCF.Z carries a status in its leading bytes, and that
				// value replaces the result.
				if (operation == BCF.Z && bytesRead >= Marshal.SizeOf(Type.GetTypeFromHandle(LIF.I())))
				{
					long status = JPK.I(buffer, 0);
					result = (CCF)(int)status;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the whole payload into a new array: first the argument part, then the remainder at
		/// offset argumentLength. A short read on either part gives CCF.YB. length ends up equal to
		/// payloadLength on success.
		/// </summary>
		public CCF I(out BCF operation, out byte[] data, out int length)
		{
			data = null;
			length = 0;
			CCF result = I(out operation, out int payloadLength, out int argumentLength);
			if (result == CCF.I && payloadLength > 0)
			{
				data = ZDF.I(payloadLength);
				if (argumentLength > 0)
				{
					int received = connection.Z(data, 0, argumentLength);
					if (received != argumentLength)
					{
						result = CCF.YB;
						return result;
					}
					length += received;
				}
				int remaining = payloadLength - argumentLength;
				if (remaining > 0)
				{
					int received = connection.Z(data, argumentLength, remaining);
					if (received != remaining)
					{
						result = CCF.YB;
						return result;
					}
					length += received;
				}
				// As in the buffer overload, a BCF.Z reply turns its leading status value into the
				// returned code, so callers get the status rather than CCF.I.
				if (operation == BCF.Z && length >= Marshal.SizeOf(Type.GetTypeFromHandle(LIF.I())))
				{
					long status = JPK.I(data, 0);
					result = (CCF)(int)status;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads and discards a reply, keeping only its result code. Most operations use this to
		/// collect their acknowledgement.
		/// </summary>
		public CCF I()
		{
			BCF operation;
			byte[] data;
			int length;
			return I(out operation, out data, out length);
		}

		public CCF Z(out BCF operation)
		{
			byte[] data;
			int length;
			return I(out operation, out data, out length);
		}

		public CCF I(string path)
		{
			lock (syncRoot)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(path);
				// Count is the encoded length plus one, so ThisLength reserves a terminator byte
				// after the path.
				CCF result = SendPacket(BCF.GB, bytes, 0, (int)YDF.I(bytes) + 1);
				if (result == CCF.I)
				{
					result = I();
				}
				return result;
			}
		}

		public CCF Z(string oldPath, string newPath)
		{
			lock (syncRoot)
			{
				int oldPathLength = Encoding.UTF8.GetByteCount(oldPath) + 1;
				int newPathLength = Encoding.UTF8.GetByteCount(newPath) + 1;
				// Both paths are stored back to back, each followed by one reserved byte. The
				// second path starts at oldPathLength.
				byte[] arguments = ZDF.I(oldPathLength + newPathLength);
				Encoding.UTF8.GetBytes(oldPath, 0, oldPath.Length, arguments, 0);
				Encoding.UTF8.GetBytes(newPath, 0, newPath.Length, arguments, oldPathLength);
				CCF result = SendPacket(BCF.WB, arguments, 0, oldPathLength + newPathLength, null, 0, 0);
				if (result == CCF.I)
				{
					result = I();
				}
				return result;
			}
		}

		public CCF Z(string path)
		{
			lock (syncRoot)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(path);
				CCF result = SendPacket(BCF.HB, bytes, 0, (int)YDF.I(bytes) + 1);
				if (result == CCF.I)
				{
					result = I();
				}
				return result;
			}
		}

		/// <summary>
		/// Splits the reply text on GEF.I(1) and pairs the parts alternately as key and value. For
		/// example, parts a,1,b,2 give a=1 and b=2. A pair with an empty key is skipped, and an
		/// unpaired trailing key is dropped. info stays null on an empty reply.
		/// </summary>
		private CCF ReadDictionary(out TQK info)
		{
			info = null;
			CCF result = I(out BCF _, out byte[] data, out int length);
			if (result == CCF.I && data != null)
			{
				string text = Encoding.UTF8.GetString(data, 0, length);
				if (!string.IsNullOrEmpty(text))
				{
					info = new TQK();
					string[] parts = text.Split(GEF.I(1));
					int index = 0;
					string key = YHF.I;
					foreach (string part in parts)
					{
						if ((index & 1) == 0)
						{
							key = part;
						}
						else
						{
							string value = part;
							if (!string.IsNullOrEmpty(key))
							{
								info[key] = value;
							}
							key = YHF.I;
						}
						index++;
					}
				}
			}
			return result;
		}

		public CCF I(string path, out TQK info)
		{
			lock (syncRoot)
			{
				info = null;
				byte[] bytes = Encoding.UTF8.GetBytes(path);
				CCF result = SendPacket(BCF.IB, bytes, 0, (int)YDF.I(bytes) + 1);
				if (result == CCF.I)
				{
					result = ReadDictionary(out info);
				}
				return result;
			}
		}

		/// <summary>
		/// Sends a header with no arguments and reads the reply as a key/value dictionary.
		/// </summary>
		public CCF Z(out TQK info)
		{
			lock (syncRoot)
			{
				info = null;
				CCF result = SendHeader(BCF.JB, 0, 0);
				if (result == CCF.I)
				{
					result = ReadDictionary(out info);
				}
				return result;
			}
		}

		/// <summary>
		/// Arguments are the mode in modeSize bytes, followed by the path and a terminator byte.
		/// The reply's leading bytes become handle, and a reply too short for that gives CCF.YB.
		/// </summary>
		public CCF I(string path, IYE mode, out long handle)
		{
			lock (syncRoot)
			{
				handle = 0L;
				int pathLength = Encoding.UTF8.GetByteCount(path) + 1;
				int modeSize = Marshal.SizeOf(Type.GetTypeFromHandle(MIF.I()));
				byte[] arguments = ZDF.I(modeSize + pathLength);
				JPK.I((ulong)mode, arguments, 0, modeSize);
				Encoding.UTF8.GetBytes(path, 0, path.Length, arguments, modeSize);
				CCF result = SendPacket(BCF.LB, arguments, 0, modeSize + pathLength, null, 0, 0);
				if (result == CCF.I)
				{
					result = I(out BCF _, out byte[] data, out int length);
					if (result == CCF.I)
					{
						if (length >= Marshal.SizeOf(Type.GetTypeFromHandle(LIF.I())))
						{
							handle = JPK.I(data, 0);
						}
						else
						{
							result = CCF.YB;
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Sends a header sized for ReadRequest, then the struct itself, then reads the reply
		/// payload into buffer. Length asks for count bytes.
		/// </summary>
		public CCF I(long handle, byte[] buffer, int offset, int count, out int bytesRead)
		{
			lock (syncRoot)
			{
				bytesRead = 0;
				ReadRequest request = default(ReadRequest);
				request.Handle = QNK.WB(handle);
				request.Length = QNK.WB((long)count);
				int requestSize = Marshal.SizeOf(request);
				CCF result = SendHeader(BCF.NB, requestSize, 0);
				if (result == CCF.I)
				{
					result = CCF.DB;
					if (connection.Z(request, 0) == requestSize)
					{
						result = I(buffer, offset, count, out bytesRead);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// The handle goes in the arguments and the buffer goes as bulk data. bytesWritten is set
		/// to the full count only when the acknowledgement succeeds, and is never a partial count.
		/// </summary>
		public CCF Z(long handle, byte[] buffer, int offset, int count, out int bytesWritten)
		{
			lock (syncRoot)
			{
				bytesWritten = 0;
				byte[] arguments = JPK.Z(handle);
				CCF result = SendPacket(BCF.OB, arguments, 0, (int)YDF.I(arguments), buffer, offset, count);
				if (result == CCF.I)
				{
					result = I();
				}
				if (result == CCF.I)
				{
					bytesWritten = count;
				}
				return result;
			}
		}

		public CCF I(long handle)
		{
			lock (syncRoot)
			{
				byte[] arguments = JPK.Z(handle);
				CCF result = SendPacket(BCF.SB, arguments, 0, (int)YDF.I(arguments), null, 0, 0);
				if (result == CCF.I)
				{
					result = I();
				}
				return result;
			}
		}

		public CCF I(long handle, ACF operation)
		{
			lock (syncRoot)
			{
				LockRequest request = default(LockRequest);
				request.Handle = QNK.WB(handle);
				request.Operation = QNK.WB((long)operation);
				int requestSize = Marshal.SizeOf(request);
				CCF result = SendHeader(BCF.ZB, requestSize, 0);
				if (result == CCF.I)
				{
					result = CCF.DB;
					if (connection.Z(request, 0) == requestSize)
					{
						result = I();
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Passes origin through as its numeric value in Whence.
		/// </summary>
		public CCF I(long handle, SeekOrigin origin, long offset)
		{
			lock (syncRoot)
			{
				SeekRequest request = default(SeekRequest);
				request.Handle = QNK.WB(handle);
				request.Offset = QNK.WB(offset);
				request.Whence = QNK.WB((long)origin);
				int requestSize = Marshal.SizeOf(request);
				CCF result = SendHeader(BCF.PB, requestSize, 0);
				if (result == CCF.I)
				{
					result = CCF.DB;
					if (connection.Z(request, 0) == requestSize)
					{
						result = I();
					}
				}
				return result;
			}
		}

		/// <summary>
		/// As with opening a path, the reply's leading bytes carry the value, and a short reply
		/// gives CCF.YB.
		/// </summary>
		public CCF I(long handle, out long position)
		{
			lock (syncRoot)
			{
				position = 0L;
				byte[] arguments = JPK.Z(handle);
				CCF result = SendPacket(BCF.QB, arguments, 0, (int)YDF.I(arguments));
				if (result == CCF.I)
				{
					result = I(out BCF _, out byte[] data, out int length);
					if (result == CCF.I)
					{
						if (length >= Marshal.SizeOf(Type.GetTypeFromHandle(LIF.I())))
						{
							position = JPK.I(data, 0);
						}
						else
						{
							result = CCF.YB;
						}
					}
				}
				return result;
			}
		}

		public CCF AB(long handle, long size)
		{
			lock (syncRoot)
			{
				SetSizeRequest request = default(SetSizeRequest);
				request.Handle = QNK.WB(handle);
				request.Size = QNK.WB(size);
				int requestSize = Marshal.SizeOf(request);
				CCF result = SendHeader(BCF.TB, requestSize, 0);
				if (result == CCF.I)
				{
					result = CCF.DB;
					if (connection.Z(request, 0) == requestSize)
					{
						result = I();
					}
				}
				return result;
			}
		}

		/// <summary>
		/// The size bytes and the terminated path are sent as two separate writes after the header.
		/// Both must be written in full before the reply is read.
		/// </summary>
		public CCF I(string path, long size)
		{
			lock (syncRoot)
			{
				byte[] sizeBytes = JPK.Z(size);
				byte[] pathBytes = Encoding.UTF8.GetBytes(path + "\0");
				CCF result = SendHeader(BCF.FB, (int)YDF.I(sizeBytes) + (int)YDF.I(pathBytes), 0);
				if (result == CCF.I)
				{
					result = CCF.DB;
					if (connection.Z(sizeBytes, 0, (int)YDF.I(sizeBytes), 0) == (int)YDF.I(sizeBytes) && connection.Z(pathBytes, 0, (int)YDF.I(pathBytes), 0) == (int)YDF.I(pathBytes))
					{
						result = I();
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Arguments are the link type bytes, then target, one reserved byte, then linkPath and one
		/// more reserved byte. position skips the reserved byte between the two strings.
		/// </summary>
		public CCF I(DCF linkType, string target, string linkPath)
		{
			lock (syncRoot)
			{
				byte[] typeBytes = JPK.Z((long)linkType);
				byte[] targetBytes = Encoding.UTF8.GetBytes(target);
				byte[] linkPathBytes = Encoding.UTF8.GetBytes(linkPath);
				byte[] arguments = ZDF.I(typeBytes.Length + targetBytes.Length + 1 + linkPathBytes.Length + 1);
				int position = 0;
				Buffer.BlockCopy(typeBytes, 0, arguments, position, typeBytes.Length);
				position += typeBytes.Length;
				Buffer.BlockCopy(targetBytes, 0, arguments, position, targetBytes.Length);
				position += targetBytes.Length + 1;
				Buffer.BlockCopy(linkPathBytes, 0, arguments, position, linkPathBytes.Length);
				CCF result = SendPacket(BCF.AC, arguments, 0, (int)YDF.I(arguments));
				if (result == CCF.I)
				{
					result = I();
				}
				return result;
			}
		}

		public CCF Z(string path, long time)
		{
			lock (syncRoot)
			{
				byte[] timeBytes = JPK.Z(time);
				byte[] pathBytes = Encoding.UTF8.GetBytes(path);
				byte[] arguments = ZDF.I(timeBytes.Length + pathBytes.Length + 1);
				int position = 0;
				Buffer.BlockCopy(timeBytes, 0, arguments, position, timeBytes.Length);
				position += timeBytes.Length;
				Buffer.BlockCopy(pathBytes, 0, arguments, position, pathBytes.Length);
				CCF result = SendPacket(BCF.EC, arguments, 0, (int)YDF.I(arguments));
				if (result == CCF.I)
				{
					result = I();
				}
				return result;
			}
		}

		/// <summary>
		/// Every part of the split reply is kept, including empty ones. entries stays null when the
		/// reply text is empty.
		/// </summary>
		public CCF I(string path, out ICollection<string> entries)
		{
			lock (syncRoot)
			{
				entries = null;
				byte[] bytes = Encoding.UTF8.GetBytes(path);
				CCF result = SendPacket(BCF.BB, bytes, 0, (int)YDF.I(bytes) + 1);
				if (result == CCF.I)
				{
					result = I(out BCF _, out byte[] data, out int _);
					if (result == CCF.I && data != null)
					{
						string text = Encoding.UTF8.GetString(data);
						if (!string.IsNullOrEmpty(text))
						{
							List<string> list = new List<string>();
							string[] parts = text.Split(GEF.I(1));
							foreach (string item in parts)
							{
								list.Add(item);
							}
							entries = list;
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Only a reply with operation BCF.AB yields a hash. Any other successful reply is reported
		/// as CCF.Z with hash left null.
		/// </summary>
		public CCF I(string path, out byte[] hash)
		{
			lock (syncRoot)
			{
				hash = null;
				byte[] bytes = Encoding.UTF8.GetBytes(path);
				CCF result = SendPacket(BCF.CC, bytes, 0, (int)YDF.I(bytes) + 1);
				if (result == CCF.I)
				{
					result = I(out BCF operation, out byte[] data, out int _);
					if (result == CCF.I)
					{
						if (operation == BCF.AB)
						{
							hash = data;
						}
						else
						{
							result = CCF.Z;
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Arguments start with rangeStart and rangeEnd, followed by the path. The reply is handled
		/// as in the whole-path overload.
		/// </summary>
		public CCF Z(string path, long rangeStart, long rangeEnd, out byte[] hash)
		{
			lock (syncRoot)
			{
				hash = null;
				byte[] startBytes = JPK.Z(rangeStart);
				byte[] endBytes = JPK.Z(rangeEnd);
				byte[] pathBytes = Encoding.UTF8.GetBytes(path);
				byte[] arguments = ZDF.I(startBytes.Length + endBytes.Length + 1 + pathBytes.Length + 1);
				int position = 0;
				Buffer.BlockCopy(startBytes, 0, arguments, position, startBytes.Length);
				position += startBytes.Length;
				Buffer.BlockCopy(endBytes, 0, arguments, position, endBytes.Length);
				position += endBytes.Length;
				Buffer.BlockCopy(pathBytes, 0, arguments, position, pathBytes.Length);
				CCF result = SendPacket(BCF.FC, arguments, 0, (int)YDF.I(arguments));
				if (result == CCF.I)
				{
					result = I(out BCF operation, out byte[] data, out int _);
					if (result == CCF.I)
					{
						if (operation == BCF.AB)
						{
							hash = data;
						}
						else
						{
							result = CCF.Z;
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Takes no lock itself. It relies on the locked byte-array overload and converts its bytes
		/// with MOK.I only on success.
		/// </summary>
		public CCF I(string path, out string hash)
		{
			hash = null;
			CCF result = I(path, out byte[] data);
			if (result == CCF.I)
			{
				hash = MOK.I(data, true);
			}
			return result;
		}

		public CCF Z(string path, long rangeStart, long rangeEnd, out string hash)
		{
			hash = null;
			CCF result = Z(path, rangeStart, rangeEnd, out byte[] data);
			if (result == CCF.I)
			{
				hash = MOK.I(data, true);
			}
			return result;
		}
	}
}
