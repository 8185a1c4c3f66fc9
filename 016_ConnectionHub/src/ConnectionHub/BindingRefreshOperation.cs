using System.Security.Cryptography;
using System.Timers;
using System.Collections.Generic;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    class BindingRefreshOperation : ITK
    {
        private bool mRemoveConnection;
        private List<string> mBoundDevices;

        public BindingRefreshOperation(bool removeConnection, ZALRELIN.Device.SyncCompletedHandler callback, object state)
            : base(callback,state)
        {

            mRemoveConnection =removeConnection;

        }

        public readonly static HGK Descriptor = new VUK();

        protected override bool I(object state)
        {

            bool result = false;

            // When requested, UE receives DriverInstallerUtils.RescanDrivers(string.Empty) before the refresh.
            if (mRemoveConnection)
            {
                base.UE(DriverInstallerUtils.RescanDrivers(string.Empty));
            }


            VPK.I(EmbeddedStrings.Get(1199), UPK.LOG_MSG_INFO);
            mBoundDevices = RXD.I();
            // The return value is false on every path; callers read the list through DB or
            // BoundDevices.
            return result;
        }
        public override object DB
        {
            get
            {
                return mBoundDevices;
            }
        }
        public List<string> BoundDevices
        {
            get
            {
                return mBoundDevices;
            }
        }
    }
}
