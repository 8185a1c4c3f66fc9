using System;
using WUL.Localization;
using System.Windows.Forms;
using Forms = System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.IO.IsolatedStorage;

using ZALRELIN = Mobile.MobileDevice;
using WUL.Logging;
using WUL.Settings;

using A;
using B;
using C;
using D;
using E;
using F;
using G;
using H;
using I;
using J;
using K;
using L;
using M;
using N;
using O;


namespace A
{
    partial class SymbianPhoneDevice : LTB
    {
        /// <summary>
        /// Source of the XX value and, when non-null, the gate for sending name changes to the
        /// phone.
        /// </summary>
        NokiaDevice connection;
        internal string customName;

        #region Operator methods

        //---------------------------------------------------------------------
        public SymbianPhoneDevice(NokiaDevice connection, SUD owner)
            : base(owner)
        {
            this.connection = connection;
            SyncState = ZGK.I;
        }
        //---------------------------------------------------------------------
        public override IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            SyncState = ZGK.Z;
            return new SyncOperation(this, handler, state);
        }
        //---------------------------------------------------------------------
        #region Another methods
        //---------------------------------------------------------------------
        protected void CompleteSync(
            bool succeeded,
            object state)
        {
            // Incremented on every completion, successful or not, before the state and events
            // change.
            SyncVersion++;

            ZGK newState;

            // Success maps to ZGK.DB and failure to ZGK.EZ, and the args below use IHK.I and IHK.Z
            // the same way.
            if (succeeded == true)
                newState = ZGK.DB;
            else
                newState = ZGK.EZ;

            SyncState = newState;

            ZALRELIN.Device.SyncCompletedEventArgs args = new ZALRELIN.Device.SyncCompletedEventArgs(
                state,
                succeeded == false ? IHK.Z : IHK.I,
                0,
                string.Empty);

            OnSyncCompleted(args);
            SyncCompleted(args);
        }
        #endregion Another methods
        #endregion Operator methods


        #region Properties
        //---------------------------------------------------------------------
        public string XX
        {
            get
            {
                return connection.FC.DE.XX;
            }
        }
        //---------------------------------------------------------------------
        public override string CustomName
        {
            get
            {
                return customName;
            }

            set
            {
                // Stops when IDK.I returns false for the new and current names, so no device call
                // or event happens.
                if (IDK.I(value, customName) == false)
                    return;

                // The null check runs first, so XX, which reads through connection, is never read
                // when connection is null, and the name is then kept only locally. A nonzero
                // result leaves the old name in place and raises no event.
                if (connection != null && NokiaCONADeviceManagement.Z(GYJ.I, XX, value) != 0)
                    return;

                customName = value;
                OnDeviceInfoChanged(EventArgs.Empty);
            }
        }
        #endregion Properties

        class SyncOperation : ITK
        {
            private SymbianPhoneDevice device;

            public SyncOperation(SymbianPhoneDevice device, ZALRELIN.Device.SyncCompletedHandler handler, object state) : base(handler, state)
            {
                this.device = device;

                bool started = IB();
            }

            protected override bool I(object state)
            {
                bool succeeded = false;

                JC(10);

                // The NHB result is both the outcome passed to CompleteSync and this method's
                // return value, and AsyncState carries the state that was given to Z.
                succeeded = device.NHB();

                device.CompleteSync(succeeded, AsyncState);

                return succeeded;
            }
        }
    }
}
