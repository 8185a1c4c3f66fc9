/*
 * Exposes an IMediaCache entry as a readable data source, with optional caching of its content
 * stream and progress forwarding. When caching is on, the first QF call without WriteThrough or
 * SequentialScan wraps the cache's stream and stores it as a QSK, and from then on every QF call
 * is served from that QSK. Until then, each call gets a fresh stream that is buffered or raw
 * depending on the options. YGB copies the content into a target, and Dispose releases the held
 * QSK.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace A
{
	public class DeviceFileProvider : HJL, SJL, IDataSource, KJL, OJL, PJL, LJL, JJL, IDisposable
	{
		/// <summary>
		/// Serializes the check-and-create of cachedStream in QF so two threads cannot build two
		/// cached streams.
		/// </summary>
		private readonly object syncRoot = new object();

		private ProgressChangedEventHandler progressChanged;

		private IMediaCache source;

		private readonly bool useCache;

		private QSK cachedStream;

		public DeviceFileProvider(IMediaCache I, bool Z = false)
		{
			source = I;
			useCache = Z;
		}

		~DeviceFileProvider()
		{
			RS(I: false);
		}

		public void Dispose()
		{
			RS(I: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clearing the field before disposing means a later QF builds a new cached stream instead
		/// of handing out a disposed one.
		/// </summary>
		protected virtual void RS(bool I)
		{
			QSK cached = cachedStream;
			if (cached != null)
			{
				cachedStream = null;
				cached.Dispose();
			}
		}

		public string BE => QE.KB(source.Title, ' ') + TWB.I(22234) + source.MB;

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

		public Stream QF(FileOptions I)
		{
			Stream result;
			lock (syncRoot)
			{
				QSK cached = cachedStream;
				if (cached == null)
				{
					Stream stream = source.EB(ZIL.I, I);
					// These options only matter while nothing is cached; once cachedStream exists,
					// every call is served from it whatever its options.
					if (!useCache || (I & (FileOptions.WriteThrough | FileOptions.SequentialScan)) != 0)
					{
						long num = 0L;
						try
						{
							// If the stream cannot report Length, the size known to the cache (QB)
							// sizes the buffer instead.
							num = stream.Length;
						}
						catch (Exception)
						{
							num = source.QB;
						}
						if ((I & (FileOptions.WriteThrough | FileOptions.SequentialScan)) == 0)
						{
							// The size is clamped to 1..4096 and rounded up to a multiple of 1024:
							// 100 bytes gives (100+1023)/1024*1024 = 1024, 0 gives 1024, and 10000
							// gives 4096.
							result = new BufferedStream(stream, (int)((Math.Max(1L, Math.Min(4096L, num)) + 1023) / 1024 * 1024));
							return result;
						}
						result = stream;
						return result;
					}
					Stream stream2 = TRK.NHB(stream, I);
					// NHB is handed to FQK.I with the wrapped stream, and NHB re-raises whatever
					// it receives to KAB subscribers.
					FQK.I(stream2, NHB);
					cachedStream = cached = new QSK(stream2, true);
				}
				result = cached.QF(I);
			}
			return result;
		}

		protected void NHB(object I, ProgressChangedEventArgs Z)
		{
			progressChanged?.Invoke(I, Z);
		}

		public void DF()
		{
		}

		public void GF()
		{
			source.GF();
			source.AB(null, YWB.I);
		}

		public RJL QE => JNK.I;

		public TJL HAB
		{
			get
			{
				if (useCache)
				{
					return TJL.AB;
				}
				return TJL.I;
			}
		}

		public NJL KZ => NJL.I;

		public AJL IAB => null;

		public AJL UB => null;

		public bool JAB => true;

		public void YGB(IJL I, bool Z)
		{
			Stream stream = VRK.AB((IDataTarget)I);
			try
			{
				using (Stream input = QF(FileOptions.SequentialScan))
				{
					KSK.I(input, stream);
				}
			}
			finally
			{
				if (stream != null)
				{
					stream.Dispose();
				}
			}
		}

		public event ProgressChangedEventHandler KAB
		{
			add
			{
				// Lock-free subscription: the swap is retried until no other thread changed
				// progressChanged between the read and the CompareExchange.
				ProgressChangedEventHandler progressChangedEventHandler = progressChanged;
				ProgressChangedEventHandler progressChangedEventHandler2;
				do
				{
					progressChangedEventHandler2 = progressChangedEventHandler;
					progressChangedEventHandler = Interlocked.CompareExchange(ref progressChanged, YXB.I(Delegate.Combine(progressChangedEventHandler2, value)), progressChangedEventHandler);
				}
				while (progressChangedEventHandler != progressChangedEventHandler2);
			}
			remove
			{
				ProgressChangedEventHandler progressChangedEventHandler = progressChanged;
				ProgressChangedEventHandler progressChangedEventHandler2;
				do
				{
					progressChangedEventHandler2 = progressChangedEventHandler;
					progressChangedEventHandler = Interlocked.CompareExchange(ref progressChanged, YXB.I(Delegate.Remove(progressChangedEventHandler2, value)), progressChangedEventHandler);
				}
				while (progressChangedEventHandler != progressChangedEventHandler2);
			}
		}
	}
}
