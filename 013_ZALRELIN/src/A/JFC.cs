/*
 * Presents one file on disk as a device item. The constructor reads the path's name parts, size
 * and timestamps into an IFC record held in base.BT, and most properties simply forward to fields
 * of that record, so setters change only the in-memory record and never the file. Data leaves the
 * item in two ways: FB copies the file at LB into a target, and EB opens that same path for
 * reading. The other sync operations throw NotSupportedException instead of returning a task.
 */
using A;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using ZALRELIN.Device;

namespace A
{
	internal class JFC : GTB<JFC.IFC>, BDI, IObjectIdentifiable, IPictureDimensions, IEditableTitle, IRecordTitle, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IPlayableMediaInfo, ICategorizedMedia, IMediaTypeAndSize, IMediaCache, ITimestampedItem
	{
		/// <summary>
		/// The int id is widened to long and becomes the item key returned by TB and IObjectIdentifiable.TB.
		/// </summary>
		public JFC(GFC owner, int id, string path)
		{
			this.owner = owner;
			base.BT = new JFC.IFC(path, (long)id);
		}

		/// <summary>
		/// AB, GB, HB and IB all throw NotSupportedException, so a caller asking for them gets an
		/// exception rather than a task; FB is the only working transfer.
		/// </summary>
		public IDeviceTask AB(SyncItemCompletedHandler handler, object state)
		{
			throw new NotSupportedException();
		}

		public IDeviceTask GB(IDataSource target, SyncCompletedHandler handler, object state)
		{
			throw new NotSupportedException();
		}

		public IDeviceTask HB(IDataTarget context, Size size, SyncCompletedHandler handler, object state)
		{
			throw new NotSupportedException();
		}

		public IDeviceTask IB(IDataSource target, SyncCompletedHandler handler, object state)
		{
			throw new NotSupportedException();
		}

		public IDeviceTask FB(IDataTarget context, SyncCompletedHandler handler, object state)
		{
			// The source is built from LB as it is at call time. IB is called on the task before
			// it is returned, so that step runs even if the caller ignores the returned task.
			ITK task = XRK.I((IDataSource)new OSK(this.LB), context, handler, state);
			task.IB();
			return task;
		}

		public Stream EB(ZIL access, FileOptions options)
		{
			// The access and options arguments are ignored. The file is always opened read-only
			// with FileShare.Read, so other readers may open it too but writers are refused while
			// the stream is open. A missing file throws FileNotFoundException, and the caller owns
			// and must dispose the stream.
			return File.Open(this.LB, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public Size QM
		{
			get
			{
				return base.BT.I;
			}
		}

		public double PM
		{
			get
			{
				return base.BT.os;
			}
		}

		public string NB
		{
			get
			{
				return base.BT.CB;
			}
		}

		public string SM
		{
			get
			{
				return base.BT.EB;
			}
			set
			{
				base.BT.EB = value;
			}
		}

		public string TM
		{
			get
			{
				return base.BT.DB;
			}
			set
			{
				base.BT.DB = value;
			}
		}

		public string UM
		{
			get
			{
				return base.BT.FB;
			}
			set
			{
				base.BT.FB = value;
			}
		}

		public int WM
		{
			get
			{
				return base.BT.oz;
			}
			set
			{
				base.BT.oz = value;
			}
		}

		public string Title
		{
			get
			{
				return base.BT.oq;
			}
			set
			{
				base.BT.oq = value;
			}
		}

		public string KB
		{
			get
			{
				return base.BT.Z;
			}
		}

		/// <summary>
		/// Changing LB redirects later FB and EB calls to the new path, but the name, extension,
		/// size and timestamps captured by the constructor stay as they were.
		/// </summary>
		public string LB
		{
			get
			{
				return base.BT.BB;
			}
			set
			{
				base.BT.BB = value;
			}
		}

		public string MB
		{
			get
			{
				return base.BT.AB;
			}
		}

		public long QB
		{
			get
			{
				return base.BT.ot;
			}
		}

		public DateTime RB
		{
			get
			{
				return base.BT.ox;
			}
		}

		public DateTime SB
		{
			get
			{
				return base.BT.oy;
			}
		}

		public PXH JB
		{
			get
			{
				return base.BT.ou;
			}
		}

		public MediaType PB
		{
			get
			{
				return base.BT.ov;
			}
		}

		public QXH OB
		{
			get
			{
				return this.details;
			}
		}

		public MediaCategoryType RM
		{
			get
			{
				return base.BT.ow;
			}
		}

		public long TB
		{
			get
			{
				return base.BT.op;
			}
		}

		/// <summary>
		/// The explicit IObjectIdentifiable.TB returns the same id as TB, boxed as object.
		/// </summary>
		object IObjectIdentifiable.TB
		{
			get
			{
				return base.BT.op;
			}
		}

		public ADC NHB
		{
			get
			{
				// This reads through the container field, so IAB must be set before NHB is used.
				return this.container.NHB;
			}
		}

		public BDC IAB
		{
			get
			{
				return this.container;
			}
			internal set
			{
				this.container = value;
			}
		}

		private GFC owner;

		private QXH details;

		private BDC container;

		internal class IFC : HTB
		{
			public IFC()
			{
				// These defaults are repeated in the path constructor: no picture size, the File
				// media kind and the Other category.
				Size empty = Size.Empty;
				this.I = empty;
				this.CB = string.Empty;
				this.ou = PXH.File;
				this.ov = MediaType.File;
				this.ow = MediaCategoryType.Other;
			}

			public IFC(string path, long id)
			{
				Size empty = Size.Empty;
				this.I = empty;
				this.CB = string.Empty;
				this.ou = PXH.File;
				this.ov = MediaType.File;
				this.ow = MediaCategoryType.Other;
				this.op = id;
				// For a path such as pics/photo.jpg this gives oq photo, Z photo.jpg and AB jpg,
				// because TrimStart drops the leading dot that GetExtension keeps.
				this.oq = Path.GetFileNameWithoutExtension(path);
				this.BB = path;
				this.Z = Path.GetFileName(path);
				this.AB = Path.GetExtension(path).TrimStart(new char[]
				{
					'.'
				});
				// Size and times are read from disk once, here, so the file must exist when the
				// item is built (Length throws FileNotFoundException otherwise). Later changes to
				// the file are not reflected.
				FileInfo fileInfo = new FileInfo(path);
				this.ot = fileInfo.Length;
				this.ox = fileInfo.CreationTime;
				this.oy = fileInfo.LastWriteTime;
			}

			public Size I;

			public long op;

			public string oq;

			public string Z;

			public string AB;

			public string BB;

			public double os;

			public long ot;

			public string CB;

			public PXH ou;

			public MediaType ov;

			public MediaCategoryType ow;

			public DateTime ox;

			public DateTime oy;

			public string DB;

			public string EB;

			public string FB;

			public int oz;
		}
	}
}
