/*
 * Presents one IMediaCache entry through a set of item, source and target interfaces by forwarding
 * every read to that cache. Text, size and date values come straight from the cache, with JZ
 * falling back from SB to RB. Attributes are fixed at FileAttributes.Normal, and the date and
 * attribute setters throw NotSupportedException. Streams are opened only through the cache's EB,
 * so FF, QF and EB differ only in the ZIL value they pass.
 */
using System;
using System.IO;

namespace A
{
	public class DeviceFileConsumer : IJL, OJL, PJL, KJL, QJL, MJL, HJL, JJL, LJL, IDataSource, IDataTarget
	{
		private IMediaCache source;

		public DeviceFileConsumer(IMediaCache I)
		{
			source = I;
		}

		public string BE => source.KB;

		public string SG => source.LB;

		public string GZ => source.LB;

		public string MB => source.MB;

		public long GAB => source.QB;

		public string NB => source.NB;

		public DateTime HZ
		{
			get
			{
				return source.RB;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public DateTime IZ
		{
			get
			{
				return source.SB;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public DateTime JZ
		{
			get
			{
				DateTime result = source.SB;
				// DateTime.MinValue marks an unset SB, so the value from RB is reported instead.
				if (result == DateTime.MinValue)
				{
					result = source.RB;
				}
				return result;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public FileAttributes OB
		{
			get
			{
				return FileAttributes.Normal;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public bool FJ
		{
			get
			{
				if (source != null && source.FAB == IWH.Z)
				{
					return true;
				}
				return source.FAB == IWH.B;
			}
		}

		public bool LZ => true;

		public NJL KZ => NJL.I;

		public bool JAB => false;

		AJL PJL.IAB => null;

		public EJL IAB => null;

		public AJL UB => null;

		public void DF()
		{
		}

		public RJL QE => JNK.I;

		public void GF()
		{
			source.GF();
			source.AB(null, YWB.I);
		}

		public Stream FF(FileOptions I)
		{
			return source.EB(ZIL.BB, I);
		}

		public Stream QF(FileOptions I)
		{
			return source.EB(ZIL.I, I);
		}

		public Stream EB(ZIL I, FileOptions Z)
		{
			return source.EB(I, Z);
		}
	}
}
