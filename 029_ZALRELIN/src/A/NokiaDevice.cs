/*
 * Wraps a connected LYJ device and hands out its feature modules through the CBI properties. The
 * constructor hooks the device's TD event and builds the file I/O, BBK, LogDataSource,
 * storage-space and statistics modules at once. The file manager, media, photo and resource
 * modules are built on first access and then reused; NB and LB pass RC through ZEK.I. Modules this
 * device lacks come back as null, or throw NotSupportedException. Dispose releases the underlying
 * device once, and the finalizer goes through the same path.
 */
using System;
using ZALRELIN.DeviceConnectionI;
using ZALRELIN.DeviceConnection;
using ZALRELIN.Utility;
using WUL.Localization;
using System.Drawing;

namespace A
{
	class NokiaDevice : CBI, IDisposable
    {
        /// <summary>
        /// Underlying connection. FC returns it, OnConnectionEstablished queries its GE member, and
        /// Dispose disposes it.
        /// </summary>
        private LYJ device;
        /// <summary>
        /// Set by the first Dispose, so the device is disposed at most once, whether Dispose is
        /// called directly or from the finalizer.
        /// </summary>
        private bool disposed;
        private RZJ mFileIO;
        private BBK mApplications;
        private LogDataSource mStorage;
        private MessageStatistics mDeviceSystemInfo;
        private NokiaFileManager mFilesystemAccess;
        private NokiaPhotoManager mMessageDirs;
        private NokiaMovieManager mMessages;
        private YCK mResources;
        private MessageStorageSpaceInfos mSamart;


        public NokiaDevice(LYJ dev)
        {
            this.device = dev;
            // Removing the handler before adding it leaves at most one subscription of this
            // instance's OnConnectionEstablished on the device.
            dev.TD -= new GWD(OnConnectionEstablished);
            dev.TD += new GWD(OnConnectionEstablished);

            // The same RZJ instance backs both SC properties and supplies the TB/XX values and the
            // task used by the file-system readiness check.
            mFileIO = new RZJ(this, dev.DE);
            mApplications = new BBK(this);
            mStorage = new LogDataSource(this);
            mSamart = new MessageStorageSpaceInfos(this);

            this.mDeviceSystemInfo = new MessageStatistics(this);
           
        }

        /// <summary>
        /// Calls Dispose only while the disposed flag is clear, so a run after an explicit Dispose
        /// does nothing.
        /// </summary>
        ~NokiaDevice()
        {
            if (!this.disposed)
            {
                this.Dispose();
            }
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                // The flag is set before the device is disposed, so a second call is skipped even
                // if the first device.Dispose throws.
                this.disposed = true;
                this.device.Dispose();
            }
        }

        /// <summary> 
        /// Waits until the file system of the connected device can be used.
        /// </summary>
        private void OnConnectionEstablished(object sender, HWD e)
        {
            KGK operation = e.I;
            // Makes at most 30 attempts. Each one reports the waiting status and skips the check
            // while operation.RB is set. It then asks the device whether the file I/O port is
            // ready, and if so runs the RZJ task. If every attempt fails, e.I keeps its previous
            // value.
            for (int i = 0; i < 30; i++)
            {
                bool reported = operation.XE(HDK.I(2826), NHK.WaitingForFileSystem);
                if (!operation.RB)
                {
                    if (device.GE.AB(mFileIO.TB, mFileIO.XX))
                    {
                        operation.IC(80, 0.1);
                        IDeviceTask task = mFileIO.Z(null, KEK.I);
                        if (operation.UE(task, HDK.I(2851), NHK.FileSystemReady, 0.2))
                        {
                            // This is the only place the connection is marked Connected, and the
                            // handler stops retrying here.
                            e.I = YVD.Connected;
                            return;
                        }
                    }
                }
                // Called after every attempt that did not return, including those skipped because
                // of operation.RB.
                operation.YE(3000);
            }
        }

        public QVD FC
        {
            get
            {
                return this.device;
            }
        }

        public IBI DB
        {
            get
            {
                // Constant; it does not depend on the connected device.
                return IBI.Symbian;
            }
        }

        public ICallLogModule QB
        {
            get
            {
                return null;
            }
        }

        public FZH EC
        {
            get
            {
                return this.mApplications;
            }
        }

        public Bitmap Z()
        {
            return null;
        }

        public FYH IB
        {
            get
            {
                return null;
            }
        }

        public EWH ZB
        {
            get
            {
                return null;
            }
        }

        public RZJ SC
        {
            get
            {
                return this.mFileIO;
            }
        }

        /// <summary>
        /// Explicit CBI implementation that returns the same RZJ as the public SC, typed as OWH.
        /// </summary>
        OWH CBI.SC
        {
            get
            {
                return this.mFileIO;
            }
        }

        /// <summary>
        /// Creates the file manager on first access. NB and LB read this property, so touching
        /// either of them also creates it.
        /// </summary>
        public RAI RC
        {
            get
            {
                if (this.mFilesystemAccess == null)
                {
                    this.mFilesystemAccess = new NokiaFileManager(this);
                }
                return this.mFilesystemAccess;
            }
        }
        
        
        public bool I
        {
            get
            {
                return this.CC.UQ != null && this.CC.UQ.I > 0L;
            }
        }

        public ADI NB
        {
            get
            {
                if (this.mResources == null)
                {
                    this.mResources = new YCK(ZEK.I(this.RC));
                }
                return this.mResources;
            }
        }

        public IMediaModule MB
        {
            get
            {
                if (this.mMessages == null)
                {
                    // Unlike NB and LB, the movie manager gets the file manager itself rather than
                    // the ZEK.I result.
                    this.mMessages = new NokiaMovieManager(this.RC);
                }
                return this.mMessages;
            }
        }

        public LDI LB
        {
            get
            {
                if (this.mMessageDirs == null)
                {
                    this.mMessageDirs = new NokiaPhotoManager(ZEK.I(this.RC));
                }
                return this.mMessageDirs;
            }
        }

        public UXH OB
        {
            get
            {
                return null;
            }
        }

        public WDI KB
        {
            get
            {
                return this.mStorage;
            }
        }

        public PEI AC
        {
            get
            {
                if (this.mDeviceSystemInfo == null)
                {
                    this.mDeviceSystemInfo = new MessageStatistics(this);
                }
                return this.mDeviceSystemInfo;
            }
        }

        public VEI CC
        {
            get
            {
                return this.mSamart;
            }
        }

        public MYH PB
        {
            get
            {
                return null;
            }
        }

        public TDI GB
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// RB through XB throw instead of returning null as QB, IB, ZB, OB, PB and GB do. Callers
        /// must not read these properties just to check whether a module exists.
        /// </summary>
        public WCI RB
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public YVH SB
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public INotesModule TB
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public YEI UB
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public CFI VB
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public QCI WB
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public SVH XB
        {
            get
            {
                throw new NotSupportedException();
            }
        }


    }
}
