/*
 * Exposes an iTunes backup folder through the CBI interface and hands each data area to a service
 * object built on demand. The constructor wraps the given folder in an HWG connection and records
 * the access flag. VC reads the folder back from that connection, and the explicit CBI.VC returns
 * that folder's GE value. Most service getters create their object on first read, passing this
 * instance, and cache it in a field so that later reads return the same object. Other getters
 * return null or throw NotSupportedException for areas this class does not offer.
 */
using System;
using System.Drawing;
using DeviceConnection;
using A;
using ZALRELIN.Device;
using DORLAVIO.Localization;
using iTunesLibrary;
using IOSConnection;
namespace A
{
	internal class BackupDeviceMediator : CBI, System.IDisposable
	{
		private HWG connection;

		private MYG fileSystem;

		private BAH contactsService;

		private GWG messagesService;

		private DWG notesService;

		private ItunesEvents callLogService;

		private IWG mediaService;

		private QAH photoService;

		private PZG backupService;

		private OYG appService;

		private UCH bookmarkService;

		/// <summary>
		/// Set only by the constructor. It is passed inverted as MYG's second argument, and MB
		/// creates its PZG service only when it is true.
		/// </summary>
		private bool isFullAccess;

		private PYG calendarService;

		private ItunesBookmarks voiceMemoService;

		System.Version CBI.VC
		{
			get
			{
				return this.VC.GE;
			}
		}

		public ItunesBackupFolder VC
		{
			get
			{
				return this.connection.GE;
			}
		}

		public bool IsFullAccess
		{
			get
			{
				return this.isFullAccess;
			}
		}

		~BackupDeviceMediator()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Standard dispose pattern: the finalizer calls Dispose(false), and this method calls
		/// Dispose(true) and then suppresses finalization so the finalizer does not run again.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
		}

		public Bitmap Z()
		{
			return null;
		}

		public bool I
		{
			get
			{
				return true;
			}
		}

		public QVD FC
		{
			get
			{
				return this.connection;
			}
		}

		/// <summary>
		/// SC and the explicit CBI.SC share the fileSystem field, so whichever is read first
		/// creates the single MYG instance that both return.
		/// </summary>
		public MYG SC
		{
			get
			{
				if (this.fileSystem == null)
				{
					this.fileSystem = new MYG(this, !this.isFullAccess);
				}
				return this.fileSystem;
			}
		}

		OWH CBI.SC
		{
			get
			{
				if (this.fileSystem == null)
				{
					this.fileSystem = new MYG(this, !this.isFullAccess);
				}
				return this.fileSystem;
			}
		}

		public EWH ZB
		{
			get
			{
				return null;
			}
		}

		public IBI DB
		{
			get
			{
				if (!this.IsFullAccess)
				{
					return IBI.AndroidCIO_iTunesBackup;
				}
				return IBI.AndroidCIO_iTunesBackup;
			}
		}

		public TDI GB
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public PEI AC
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public VEI CC
		{
			get
			{
				if (this.bookmarkService == null)
				{
					this.bookmarkService = new UCH(this);
				}
				return this.bookmarkService;
			}
		}

		public RAI RC
		{
			get
			{
				if (this.appService == null)
				{
					this.appService = new OYG(this);
				}
				return this.appService;
			}
		}

		public IWG EC
		{
			get
			{
				if (this.mediaService == null)
				{
					this.mediaService = new IWG(this);
				}
				return this.mediaService;
			}
		}

		/// <summary>
		/// Forwards to the public EC, so both views share the one cached mediaService.
		/// </summary>
		FZH CBI.EC
		{
			get
			{
				return this.EC;
			}
		}

		public WDI KB
		{
			get
			{
				if (this.photoService == null)
				{
					this.photoService = new QAH(this);
				}
				return this.photoService;
			}
		}

		public LDI LB
		{
			get
			{
				if (this.contactsService == null)
				{
					this.contactsService = new BAH(this);
				}
				return this.contactsService;
			}
		}

		/// <summary>
		/// Without full access the field is never assigned, so this returns null. The flag cannot
		/// change after construction, so a null result stays null for the object's lifetime.
		/// </summary>
		public IMediaModule MB
		{
			get
			{
				if (this.backupService == null && this.isFullAccess)
				{
					this.backupService = new PZG(this);
				}
				return this.backupService;
			}
		}

		public ADI NB
		{
			get
			{
				if (this.messagesService == null)
				{
					this.messagesService = new GWG(this);
				}
				return this.messagesService;
			}
		}

		public FYH IB
		{
			get
			{
				return null;
			}
		}

		public ICallLogModule QB
		{
			get
			{
				if (this.notesService == null)
				{
					this.notesService = new DWG(this);
				}
				return this.notesService;
			}
		}

		public MYH PB
		{
			get
			{
				if (this.callLogService == null)
				{
					this.callLogService = new ItunesEvents(this);
				}
				return this.callLogService;
			}
		}

		public WCI RB
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public INotesModule TB
		{
			get
			{
				if (this.calendarService == null)
				{
					this.calendarService = new PYG(this);
				}
				return this.calendarService;
			}
		}

		public YVH SB
		{
			get
			{
				if (this.voiceMemoService == null)
				{
					this.voiceMemoService = new ItunesBookmarks(this);
				}
				return this.voiceMemoService;
			}
		}

		public YEI UB
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public CFI VB
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public QCI WB
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public SVH XB
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		/// <summary>
		/// fullAccess defaults to false. In that case MB yields null and MYG receives true as its
		/// second argument.
		/// </summary>
		public BackupDeviceMediator(ItunesBackupFolder device, bool fullAccess = false)
		{
			this.connection = new HWG(this, device);
			this.isFullAccess = fullAccess;
		}
	}
}
