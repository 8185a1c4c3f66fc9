/*
 * Symbian connection manager that works out status from the device's BlueSync node and the
 * connectivity software's install folder, and reaches the phone through one CFAPIWrapper per
 * manager. EstablishConnection creates that wrapper on first use and restarts the shared native
 * layers, so it has to run before the database overload, Wrapper users or DisableProtocol's task
 * touch _cfApi. DisableProtocol resets the protocol and, for the three sync types, runs a task
 * that either connects at once or waits until the device at the USB location is reported
 * available.
 */
using ZALRELIN;
using ZALRELIN.Connect;
using ZALRELIN.Core;
using ZALRELIN.Device;
using ZALRELIN.Protocol;
using ZALRELIN.Protocol.DataSync;
using ZALRELIN.Protocol.Sync;
using ZALRELIN.Tasks;
using System;
using System.IO;
using System.Diagnostics;

using ConnAPI;

namespace ZALRELIN.Connect
{
	internal class SymbianConnectionManager : ConnectionManager
	{
        #region Fields

        private CFAPIWrapper _cfApi;

        #endregion // Fields

        public SymbianConnectionManager(IDevice device): base(device)
		{
		}

        /// <summary>
        /// Gets the connection status, also through the BlueSync node of the device.
        /// </summary>
        public override ConnectionStatus GetConnectionStatus()
        {
            // The status is worked out only when no protocol is active; with one active, every
            // flag is reported.
            if (ProtocolMode == ProtocolMode.None)
            {
                ConnectionStatus status = 0;

                DeviceNode bcm = Device.GetBlueSyncNode();
                if (bcm != null)
                {
                    status |= ConnectionStatus.Available;

                    // UserDisabledAvailable needs both the connect node and the BlueSync node
                    // disabled.
                    if (Device.ConnectNode.Status == DeviceNodeStatus.Disabled)
                    {
                        if (bcm.Status == DeviceNodeStatus.Disabled)
                        {
                            status |= ConnectionStatus.UserDisabledAvailable;
                        }
                    }
                }
                else if (Device.Available())
                {
                    status |= ConnectionStatus.Available;
                }

                // Reading InstallationPath repeats the registry lookup if none has succeeded yet;
                // Enable and SoftwareAvailable are added only when CoreApi.dll is in that folder.
                string sConnApiPath = CFAPIWrapper.InstallationPath;
                if (!String.IsNullOrEmpty(sConnApiPath))
                {					
                    if (File.Exists(Path.Combine(CFAPIWrapper.InstallationPath, "CoreApi.dll")))
                    {
                        status |= ConnectionStatus.Enable | ConnectionStatus.SoftwareAvailable;
                    }
                }
                else
                {
                    // S/W needs to be installed, so we will show the available through 
                    // installing the software
                    status |= ConnectionStatus.Available;
                }

                return status;
            }

            return ConnectionStatus.Enable | ConnectionStatus.Available | 
                ConnectionStatus.UserDisabledAvailable |
                ConnectionStatus.SoftwareAvailable;
        }

		public override bool ChangeProtocol(Protocol protocol, bool queue)
		{
            // Prepares the native layers before the base class switches protocol.
            this.EstablishConnection();
			return base.ChangeProtocol( protocol, queue );
		}

        internal bool EstablishConnection()
        {
            if ( (_cfApi == null) || (! CFAPIWrapper.Available ) )
            {
                // Initialize CFAPI
                try
                {
                    if (_cfApi == null)
                    {
                        // The constructor already calls Initialize; the explicit call below
                        // matters when the wrapper exists but the shared layers went down.
                        _cfApi = new CFAPIWrapper();
                    }

                    CFAPIWrapper.Initialize();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("SymbianConnectionManager.EstablishConnection(): ex.Message: "+ex.Message);
                }
            }
            return (_cfApi != null && CFAPIWrapper.Available);
        }

	    public bool EstablishConnection(string database, ref string deviceId)
		{
			// Needs _cfApi, which stays null until EstablishConnection() has run.
			return _cfApi.FindDevice(database, ref deviceId);
		}

        protected override bool DisableProtocol(Protocol protocol, ProtocolType type, SyncState state)
        {
            bool succ = ResetProtocol(protocol, -1);
            bool cnv = this.EstablishConnection();
            string sDLComponentPath = ((SymbianDevice)this.Device).UsbLocation;
            switch (type)
            {
                case ProtocolType.ActiveSync:
                case ProtocolType.SymbianNativeSync:
                case ProtocolType.BlueSync:
                    // Wait for device to arrive
                    SymbianConnectTask task = new SymbianConnectTask(_cfApi, ((SymbianDevice)Device).Database,
                        ((SymbianDevice)Device).UsbLocation, null, null);
                    return protocol.PerformTask(task);
                default:
                    return false;
            }
        }

        protected override bool EnableProtocol(Protocol protocol, object state)
        {
            // ResetDevice always returns true, so the base enable always runs after the selected
            // device is forgotten.
            return _cfApi.ResetDevice() && base.EnableProtocol(protocol, state);
        }

        internal CFAPIWrapper Wrapper
        {
            get { return _cfApi; }
        }

        /// <summary>
        /// Waits until the device holding the database is connected.
        /// </summary>
        private class SymbianConnectTask : SyncWaitTask
        {
            private CFAPIWrapper _cfApi;
            private string _database;
            private string _usbLocation;

            public SymbianConnectTask(CFAPIWrapper cfApi, string database, string usbLocation,
                SyncCompletedHandler completedHandler, object state)
                : base(completedHandler, state)
            {
                _cfApi = cfApi;
                _database = database;
                _usbLocation = usbLocation;
                // The static event holds this task's handler, so every device arrival from now on
                // is checked against _usbLocation.
                CFAPIWrapper.DeviceChanged += new DeviceChangedEventHandler(OnUsbDeviceChange);
            }

            private void OnUsbDeviceChange(object sender, UsbDeviceEventArgs e)
            {
                if(e.Available)
                {
                    // The location is compared ignoring case; removals and other devices are
                    // ignored.
                    if(String.Equals(e.DeviceLocation, _usbLocation, StringComparison.OrdinalIgnoreCase))
                    {
                        SetCompleted();
                    }
                }
            }

            protected override bool Execute(object state)
            {
                // Connect may replace _usbLocation with the id of the device whose item matches
                // the database, and that value is what OnUsbDeviceChange compares later; if
                // Connect fails, the task waits for SetCompleted from that handler.
                if (_cfApi.Connect(_database, ref _usbLocation))
                {
                    return true;
                }
                return WaitForCompletion();
            }
        }
	}

}
