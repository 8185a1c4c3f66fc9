/*
 * Base for device modules that wrap one DMG device: Connection and Device expose its VC member
 * under two interface types, Database reaches VC's UB member, and subclasses release resources by
 * overriding RS, which both Dispose and the finalizer call.
 */
using System;
namespace A
{
    using System;
    using System.Data.SQLite;

    using MediaTagLib;
    using WUL.Multimedia;
    using WUL.Utilities;
    using ZALRELIN.Device;
    internal class APG : FHK, IDisposable
    {
        protected DMG ps;
        public APG(DMG device)
        {
            ps = device;
        }
        /// <summary>
        /// Passes false, so an override should touch other managed objects only when RS receives
        /// true, as it does from Dispose.
        /// </summary>
        ~APG()
        {
            RS(false);
        }
        protected virtual void RS(bool disposing)
        {
        }
        public void Dispose()
        {
            RS(true);
        }
        public DMG PS
        {
            get
            {
                return ps;
            }
        }
        public HGK Connection
        {
            get
            {
                return ps.VC;
            }
        }
        public YUK Device
        {
            get
            {
                return ps.VC;
            }
        }
        /// <summary>
        /// Yields null instead of throwing when the device has no VC value.
        /// </summary>
        public VMG Database
        {
            get
            {
                if (ps.VC != null)
                {
                    return ps.VC.UB;
                }
                return null;
            }
        }
        /// <summary>
        /// Makes the same Z call as UE; the literal true is returned whenever that call does not
        /// throw.
        /// </summary>
        public bool TE()
        {
            Database.Z();
            return true;
        }
        public void UE()
        {
            Database.Z();
        }
        public IDeviceTask VE(int value, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return Connection.Z(value, completed, state);
        }
        public bool WE
        {
            get
            {
                return Device.Z;
            }
        }
        /// <summary>
        /// Fixed at 100 unless a subclass overrides it.
        /// </summary>
        public virtual int XE
        {
            get
            {
                return 100;
            }
        }
    }
}
