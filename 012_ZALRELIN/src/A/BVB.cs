using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace A {
	internal partial class BVB {
		private byte[] fg;
		private byte[] fh;
		private byte[] AB;
		private byte[] BB;
		private byte fi;
		private byte[] CB;
		private byte fj;
		private byte[] DB;
		private byte[] EB;
		private byte[] FB;
		private byte[] GB;
		public byte[] I(int version, byte[] payload, BaseIOSNoteAttachmentRecord[] items) {
			return this.I(this.Z(version, payload, items));
		}

		/// <summary>
		/// The GZip stream is disposed before ToArray so its footer has been flushed into the
		/// buffer.
		/// </summary>
		private byte[] I(byte[] data) {
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream()) {
				using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress)) {
					gZipStream.Write(data, 0, data.Length);
				}

				result = memoryStream.ToArray();
			}

			return result;
		}

		/// <summary>
		/// Layout: fh, length prefix, payload, then one item header or the multi-item header, then
		/// each item. With 3 items, fi = 4 and fj = 5. Both fields are overwritten on each call.
		/// </summary>
		private byte[] I(byte[] payload, BaseIOSNoteAttachmentRecord[] items) {
			List<byte> list = new List<byte>();
			list.AddRange(this.fh);
			list.AddRange(this.I(payload.Length));
			list.AddRange(payload);
			if (items.Length == 1) {
				list.AddRange(this.AB);
			} else {
				// The cast to byte wraps once there are more than 128 items.
				this.fi = (byte)(2 * (items.Length - 1));
				this.fj = (byte)(this.fi + 1);
				list.AddRange(this.BB);
				list.Add(this.fi);
				list.AddRange(this.CB);
				list.Add(this.fj);
				list.AddRange(this.DB);
			}

			BaseIOSNoteAttachmentRecord[] array = items;
			for (int i = 0; i < array.Length; i++) {
				BaseIOSNoteAttachmentRecord item = array[i];
				list.AddRange(this.I(item));
			}

			return list.ToArray();
		}

		/// <summary>
		/// Lengths below 128 take one byte. Larger lengths take two bytes, low byte with its
		/// top bit set first, and lengths of 16384 or more a third byte, the second byte then
		/// taking its top bit too, as the reader expects.
		/// </summary>
		private byte[] I(int length) {
			List<byte> list = new List<byte>();
			int num = length % 2;
			byte item = 0;
			byte[] bytes = BitConverter.GetBytes(length);
			// For example, 300 gives 172 and then 2, and 301 gives 173 and then 2.
			if (length >= 128) {
				byte b = bytes[0];
				if (b < 128) {
					b += 128;
				}

				if (num > 0) {
					item = (byte)((length - (int)b) / 128 + num);
				} else {
					item = (byte)((length - (int)b + 128) / 128);
				}

				list.Add(b);
				if (length >= 16384) {
					list.Add((byte)(item | 128));
					item = (byte)(length >> 14);
				}

				list.Add(item);
			} else {
				item = bytes[0];
				list.Add(item);
			}

			return list.ToArray();
		}
	}
}
