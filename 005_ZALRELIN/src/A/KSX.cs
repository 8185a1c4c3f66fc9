namespace A
{
  using System;
  using System.ComponentModel.Design;
  using ZALRELIN.Device;

  /// <summary>
  /// This class presents a usable abstraction layer to the services available for a given device object.
  /// </summary>
  public class KSX : IDisposable, KMW
  {

    /// <summary>
    /// Set only through property I, whose setter also builds or retargets the native wrapper and
    /// registers the services.
    /// </summary>
    private YMP device = null;
    /// <summary>
    /// Created once, on the first assignment of I, and reused afterwards. Only its handle Z is
    /// replaced after that.
    /// </summary>
    private QOX nativer = null;
    private JVX developInterface = null;
    private OVX restoreLogMgr = null;


    /// <summary>
    /// Constructor
    /// </summary>
    public KSX(YMP device)
    {
      // Goes through the property setter so that service registration and the reconnect
      // subscription happen here too.
      this.I = device;
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~KSX()
    {
      // The finalizer passes false, so QL must not touch other managed objects on this path.
      this.QL(false);
    }

    /// <summary>
    /// Runs on the device's JQ event. Only the two YUQ states tested below re-read the handle, and
    /// all other states leave it unchanged.
    /// </summary>
    private void Device_Connected(object sender, VDB e)
    {
      // on re-connections

      if (e.I == YUQ.WL || e.I == YUQ.LL)
      {
        // A reconnection can produce a new native handle. Without this copy, nativer would keep
        // using the old one.
        JVL mgr = (XRX.I(this.device.VW)).BB;
        nativer.Z = mgr.I; // reset device handle
      }
    }

    #region Dispose pattern
    /// <summary>
    /// CleanUp
    /// </summary>
    public void Dispose()
    {
      // remove listeners - and hence the device object
      ((IServiceContainer)device.VW).RemoveService(typeof(KMW));
      ((IServiceContainer)device.VW).RemoveService(typeof(FMW));
      ((IServiceContainer)device.VW).RemoveService(typeof(CMW));
      ((TUQ)device.VW).JQ -= new BDB(Device_Connected);

      // clean-up device wrapper nativer
      if (nativer != null)
      {
        // The service registrations are removed before nativer is disposed. Removal needs device,
        // so a null device throws here.
        nativer.Dispose();
      }

      // After QL runs, the finalizer is suppressed so cleanup does not run a second time.
      QL(true);
      GC.SuppressFinalize(this);
    }

    internal QOX c_
    {
      get
      {
        return nativer;
      }
    }

    /// <summary>
    /// From MSDN:
    /// Dispose(bool disposing) executes in two distinct scenarios. 
    /// If disposing equals true, the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed. 
    /// If disposing equals false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. 
    /// Only unmanaged resources can be disposed. 
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void QL(bool disposing)
    {
    }
    #endregion Dispose pattern

    #region Properties
    /// <summary>
    /// Gets or sets the wrapped device object and registers this object's services with it.
    /// </summary>
    public YMP I
    {
      get
      {	// ## get the raw object reference to our encapsulated device wrapper ##
        return device;
      }

      set
      {
        // Reassigning the same device is a no-op, which prevents registering the services or the
        // event handler twice. A null value throws, because device.VW is dereferenced below.
        if (value != device)
        {
          this.device = value;

          // The first assignment creates the wrapper. Later assignments only retarget its handle,
          // so the JVX and OVX objects already holding nativer keep working.
          if (nativer == null)
          {
            this.nativer = new QOX((XRX.I(device.VW)).BB);
          }
          else
          {
            // The handler subscription that follows is undone in Dispose.
            nativer.Z = (XRX.I(device.VW)).BB.I;
          }

          ((IServiceContainer)device.VW).AddService(typeof(KMW), this);

          ((IServiceContainer)device.VW).AddService(typeof(FMW), new ServiceCreatorCallback(CreateService));
          ((IServiceContainer)device.VW).AddService(typeof(CMW), new ServiceCreatorCallback(CreateService));

          ((TUQ)device.VW).JQ += new BDB(Device_Connected);
        }
      }
    }

    public OXP Z
    {
      get
      {
        return device.AW;
      }
    }

    public RUQ DL
    {
      get
      {	// ## get the reference to the underlying device object ##
        return device.VW;
      }
    }


    #region Service Objects

    /// <summary>
    /// Gets a Service Object with developer-readiness.
    /// </summary>
    public FMW LL
    {
      get
      {
        // create a service object on demand
        if (developInterface == null)
        {
          // Built on first access and then cached, with no locking. Concurrent first reads could
          // each create an instance.
          developInterface = new JVX(this, nativer);
        }

        return developInterface;
      }
    }

    public CMW WL
    {
      get
      {
        // create a service object on demand
        if (restoreLogMgr == null)
        {
          // Captures the current nativer. Since the wrapper is reused rather than replaced, its
          // later handle changes still reach this object.
          restoreLogMgr = new OVX(nativer);
        }

        return restoreLogMgr;
      }
    }

    /// <summary>
    /// Service objects, and which have setting objects too...
    /// </summary>
    /// <param name="c"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    private object CreateService(IServiceContainer c, Type type)
    {
      if (type == (typeof(FMW))
        )
      {
        return LL;
      }

      if (type == (typeof(CMW))
        )
      {
        return WL;
      }

      // Any type other than FMW or CMW gets null.
      return null;
    }

    #endregion // Service Objects

    #endregion // Properties

  }	// End class KSX : IDisposable, KMW
}	// End namespace A
