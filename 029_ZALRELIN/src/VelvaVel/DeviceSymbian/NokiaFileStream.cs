/*
 * Exposes one device file as a Stream. Reads copy bytes from a native buffer that DYJ.I loads on
 * the first read, and writes go into an in-memory buffer. Both paths share dy as the position and
 * dz as the length. Flush and Dispose run the partial class's AB.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using WUL.Localization;

namespace VelvaVel.DeviceSymbian
{
    internal partial class NokiaFileStream : Stream
	{
		string dn;
		string dp;
		ZIL dq;
		IntPtr dr;
		int ds;
		IntPtr dt;
		System.IO.MemoryStream du;
		bool dv;
		bool dw;
		bool dx;
		long dy;
        long dz;
        UXJ ea;
        NokiaPath eb;

		/// <summary>
		/// Flush runs first, while dr is still set, so CanRead and CanWrite still report the open
		/// mode during it. Each handle is zeroed after it is released, so a second Dispose skips
		/// it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.Flush();

			if (du != null)
				du.Close();

			if (dt != IntPtr.Zero)
			{
				int i = DYJ.JB(dt);
				dt = IntPtr.Zero;
			}

			if (dr != IntPtr.Zero)
			{
				int i = DYJ.Z(dr);
				dr = IntPtr.Zero;
			}

			base.Dispose(disposing);
		}

		public override void Flush()
		{
			this.AB();
		}

		/// <summary>
		/// Loads lazily on the first read. dv is reset to false when DYJ.I returns non-zero, so the
		/// next call tries again; without CanRead it stays false.
		/// </summary>
		bool I()
		{
			if (!this.dv)
			{
				if (CanRead)
				{
					dv = true;
					int i = DYJ.I(dr, ref ea, ref dt, 0, eb.Folder);
					dv = (i == 0);
					return dv;
				}
			}

			return dv;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.I())
			{
				int n = count;
				// Clamps the count to the bytes left: with dz 100, dy 90 and count 20, n becomes
				// 10 and the copy starts at dt plus 90. When dy equals dz, 0 is returned.
				if (dy + count > dz)
					n = (int)(dz - dy);

				if (n > 0)
				{
					Marshal.Copy(new IntPtr(dt.ToInt64() + dy), buffer, offset, n);
					dy += n;
				}

				return n;
			}

			return -1;
		}

		bool Z()
		{
			if (this.CanWrite)
			{
				du = new MemoryStream((int)dz);
				dw = true;
			}
			return false;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (CanWrite)
			{
				// The buffer is created on the first write with dz as its capacity. Each write
				// then goes at position dy; dz itself is not changed.
				if (!dw)
					Z();
				du.Position = dy;
				du.Write(buffer, offset, count);
				dy += count;
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (!this.CanSeek)
				throw new InvalidOperationException();

			long newpos = dy;
			switch (origin)
			{
				case SeekOrigin.Begin:
					newpos = offset;
					break;
				case SeekOrigin.Current:
					newpos += offset;
					break;
				case SeekOrigin.End:
					newpos = dz + offset;
					break;
			}

			// Negative targets become 0, and only writable streams may move past dz. For example,
			// Seek(20, End) on a read-only 100-byte stream lands on 100, while Seek(-10, End)
			// gives 90.
			if (newpos < 0)
				newpos = 0;
			else if (newpos > dz && !CanWrite)
				newpos = dz;

			dy = newpos;
			return dy;
		}

		public override void SetLength(long value)
		{
			dz = value;
		}

		public override bool CanRead
		{
			get { return dr != IntPtr.Zero && (dq == ZIL.Read || dq == ZIL.Read_Write); }
		}

		public override bool CanWrite
		{
			get { return dr != IntPtr.Zero && (dq == ZIL.Write || dq == ZIL.Read_Write); }
		}

		public override bool CanSeek
		{
			get { return dr != IntPtr.Zero; }
		}

		public override long Position
		{
			get { return dy; }
			set { long pos = this.Seek(value, SeekOrigin.Begin); }
		}

		public override long Length
		{
			get { return dz; }
		}
	}
}
