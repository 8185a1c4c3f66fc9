/*
 * Exposes device identity for a Windows Phone 8 backup device as a DeviceInfoField. The
 * constructor fills the display name and IMEI from the connection right away. GetRecord starts an
 * async result whose worker, LoadDeviceInfo, refreshes manufacturer, model, alias and display
 * name, then raises SyncCompleted. Progress events, cancellation and OS version are fixed values
 * rather than tracked ones.
 */
using System;
using System.Runtime.Serialization.Json;
using ZALRELIN.Core.I18n;
using ZALRELIN.Device.WinPhone.Backup;
using ZALRELIN.Device;
using ZALRELIN.Business.Tunnel;

namespace ZALRELIN.Device.WinPhone.Wp8
{
    #region Wp8DeviceInfoDev

    internal class Wp8DeviceInfoDev : DeviceInfoField, IDevicemIGet, IDevicemISendBackupData
    {
        private WP8BackupDevice _backupDevice;
        protected TransferResult _transferResult;

        public Wp8DeviceInfoDev( WP8BackupDevice backupDevice )
        {
            // The transfer result starts with zero totals and empty send and speed entries;
            // nothing in this class updates it afterwards.
            _transferResult = new TransferResult( ) { { "TotalBytes", "0MB" },
                { "SendByte", "" },
                { "TransferSpeed", "" },
                { "TotalNumber", "0" } };
            _backupDevice = backupDevice;
            Model = string.Empty;
            Manufacturer = string.Empty;
            // Set before any load so the device has a name and IMEI even if GetRecord is never
            // called; Model and Manufacturer stay empty until then.
            DisplayName = backupDevice.Connection.DeviceInfo.Win32DeviceName;
            IMEI = backupDevice.Connection.DeviceInfo.ProductID;
        }

        public void OnGeneralBackup( DeviceEventArgs e )
        {
        }

        public DeviceBatteryStatus BatteryStatus { get; private set; }

        public ITransferArgument Argument
        {
            get { return _transferResult; }
        }

        public IDeviceAsyncResult GetRecord( SyncCompletedHandler callback, object state )
        {
            // The result is returned without checking what Start reports.
            WP8DataGetAsyncResult result = BuildGetDeviceDataResult( callback, state );

            bool completed = result.Start( );
            return result;
        }

        public WP8DataGetAsyncResult BuildGetDeviceDataResult( SyncCompletedHandler callback, object state )
        {
            return new WP8DataGetAsyncResult( new AsyncWorkHandler( LoadDeviceInfo ), null, callback, state );
        }

        private bool LoadDeviceInfo( WP8DataGetAsyncResult result, object state )
        {
            // Always reports success once the refresh has run.
            UpdateDeviceInfo( );
            OnSyncCompleted( result.CreateCompletedEventArgs( true ) );
            return true;
        }

        private void UpdateDeviceInfo( )
        {
            Manufacturer = _backupDevice.Connection.DeviceInfo.Manufacturer;
            Model = _backupDevice.Connection.DeviceInfo.Model;
            Alias = _backupDevice.Connection.DeviceInfo.Alias;

            // With UseWin32DeviceName set, the Win32 name is used. Otherwise the friendly name is
            // preferred, and the Win32 name fills in whenever DisplayName ends up empty, including
            // when the info is not a WpDeviceInfo and DisplayName was already empty.
            if ( AppSettings.UseWin32DeviceName )
            {
                DisplayName = _backupDevice.Connection.DeviceInfo.Win32DeviceName;
            }
            else
            {
                WpDeviceInfo deviceInfo = _backupDevice.Connection.DeviceInfo as WpDeviceInfo;
                if ( deviceInfo != null )
                {
                    DisplayName = deviceInfo.Properties.FriendlyName;
                }

                if ( string.IsNullOrEmpty( DisplayName ) )
                {
                    DisplayName = _backupDevice.Connection.DeviceInfo.Win32DeviceName;
                }
            }
        }

        private void OnSyncCompleted( SyncCompletedEventArgs e )
        {
            // Copying the delegate first means a handler removed by another thread between the
            // check and the call cannot cause a null invocation.
            SyncCompletedHandler handler = SyncCompleted;
            if ( handler != null )
            {
                handler( this, e );
            }
        }

        private void OnDataChanged( EventArgs e )
        {
            EventHandler handler = DataChanged;
            if ( handler != null )
            {
                handler( this, e );
            }
        }

        public bool CanCancel( )
        {
            return false;
        }

        public SyncStatus SyncState { get; private set; }

        public int SyncVersion { get; private set; }

        public DeviceCategory Category
        {
            get { return DeviceCategory.WinPhone8; }
            set { }
        }

        public FeatureType FeatureType
        {
            get { return FeatureType.DeviceInfo; }
        }

        public event SyncCompletedHandler SyncCompleted;

        public event EventHandler DataChanged;

        /// <summary>
        /// Subscriptions are discarded, so this feature never reports progress.
        /// </summary>
        public event DeviceProgressHandler ProgressChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// The getter always returns 8.0; the setter ignores its value and records 8.0 in
        /// OSVersionCode instead.
        /// </summary>
        public Version OSVersion
        {
            get { return new Version( "8.0" ); }
            set { OSVersionCode = "8.0"; }
        }
    }

    #endregion

    #region Wp8DeviceStub

    internal class Wp8DeviceStub
    {
    }

    #endregion
}
