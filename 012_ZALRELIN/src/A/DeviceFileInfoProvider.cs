/*
 * Presents one file-system entry as a read-only data source. Metadata comes straight from the
 * entry, and the timestamp and attribute setters throw NotSupportedException. QF opens read
 * streams through the file system. With shared access on, the first QF call whose options include
 * neither WriteThrough nor SequentialScan wraps the opened stream, routes its progress to KAB and
 * caches it, and later QF calls are served from that cache until Dispose releases it. YGB copies
 * the content into a target stream.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace A
{
	public class DeviceFileInfoProvider : IDataSource, IDisposable, SJL, HJL, JJL, KJL, LJL, PJL, OJL
	{
		private RAI fileSystem;

		private ABI entry;

		private bool sharedAccess;

		private QSK sharedStream;

		private readonly object streamLock = new object();

		public string BE => entry.I;

		public string SG => entry.Z;

		public string GZ => entry.Z;

		public string MB => RPK.CB(entry.I);

		public long GAB => entry.AB;

		public string NB => HQK.I(entry.I);

		public DateTime HZ
		{
			get
			{
				return entry.CB;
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
				return entry.DB;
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
				// Falls back to CB when DB holds DateTime.MinValue.
				DateTime dateTime = entry.DB;
				if (dateTime == DateTime.MinValue)
				{
					dateTime = entry.CB;
				}
				return dateTime;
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

		public bool FJ => entry != ZXB.I;

		public bool LZ => true;

		public RJL QE => JNK.I;

		public TJL HAB
		{
			get
			{
				if (sharedAccess)
				{
					return TJL.ZD;
				}
				return TJL.I;
			}
		}

		public NJL KZ => NJL.ZD;

		public AJL IAB
		{
			get
			{
				return null;
			}
		}

		public AJL UB
		{
			get
			{
				return null;
			}
		}

		public bool JAB
		{
			get
			{
				return true;
			}
		}

		public event ProgressChangedEventHandler KAB;

		public DeviceFileInfoProvider(RAI I, ABI Z, bool AB = false)
		{
			fileSystem = I;
			entry = Z;
			sharedAccess = AB;
		}

		public void Dispose()
		{
			RS(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clears the field before disposing, so a second call finds null and does nothing; the
		/// argument is not read.
		/// </summary>
		protected virtual void RS(bool I)
		{
			QSK qSK = sharedStream;
			if (qSK != null)
			{
				sharedStream = null;
				qSK.Dispose();
			}
		}

		public Stream QF(FileOptions I)
		{
			lock (streamLock)
			{
				QSK qSK = sharedStream;
				if (qSK == null)
				{
					Stream stream = fileSystem.EB(entry.Z, ZIL.I, I);
					// WriteThrough or SequentialScan counts as direct: such a stream is returned
					// unbuffered, and no shared stream is cached for it.
					bool direct = (I & (FileOptions.WriteThrough | FileOptions.SequentialScan)) != 0;
					if (!sharedAccess || direct)
					{
						if (!direct)
						{
							// Both bounds are 4096, so Min(4096, Max(4096, length)) is 4096 for
							// any length, and (4096 + 1023) / 1024 * 1024 keeps it at 4096.
							return new BufferedStream(stream, ((int)Math.Min(4096L, Math.Max(4096L, entry.AB)) + 1023) / 1024 * 1024);
						}
						return stream;
					}
					stream = TRK.NHB(stream, I);
					FQK.I(stream, NHB);
					sharedStream = (qSK = new QSK(stream, true));
				}
				// Once cached, the shared stream serves every call, whatever options are passed.
				return qSK.QF(I);
			}
		}

		protected void NHB(object I, ProgressChangedEventArgs Z)
		{
			KAB?.Invoke(I, Z);
		}

		public void DF()
		{
		}

		public void GF()
		{
			fileSystem.GF(entry.Z);
		}

		/// <summary>
		/// The target stream is opened before the source, and the source is read with
		/// SequentialScan.
		/// </summary>
		public void YGB(IJL I, bool Z)
		{
			using (Stream stream = VRK.AB((IDataTarget)I))
			{
				using (Stream stream2 = QF(FileOptions.SequentialScan))
				{
					KSK.I(stream2, stream);
				}
			}
		}
	}
}
