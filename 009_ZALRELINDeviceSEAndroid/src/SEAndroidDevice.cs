/*
 * Adapts an AndroidDevice to the wipe interfaces. It registers itself as IWipeDevice and registers
 * OnGetManager as the IWipeManager provider in the connection's service container. Dispose removes
 * both registrations, and the Device setter moves them to the new device's connection. The wipe
 * manager is created lazily and is bound to whichever device is current at that time.
 */
using System;
using System.ComponentModel.Design;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.SEAndroid {
    public class SEAndroidDevice : IDisposable, IWipeDevice {
        private AndroidDevice device;

        /// <summary>
        /// The cast throws if the device is not an AndroidDevice, and the connection must implement
        /// IServiceContainer. IWipeManager is registered as a callback, so the container asks
        /// OnGetManager for the instance when the service is requested.
        /// </summary>
        public SEAndroidDevice(IMobileDevice device) {
            this.device = (AndroidDevice)device;
            ((IServiceContainer)this.device.Connection).AddService(typeof(IWipeDevice), this);
            ((IServiceContainer)this.device.Connection).AddService(typeof(IWipeManager), OnGetManager);
        }

        /// <summary>
        /// The finalizer only calls Dispose(false); the service registrations are removed only by
        /// the public Dispose.
        /// </summary>
        ~SEAndroidDevice() {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose() {
            ((IServiceContainer)this.device.Connection).RemoveService(typeof(IWipeDevice));
            ((IServiceContainer)this.device.Connection).RemoveService(typeof(IWipeManager));
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        /// Container callback registered only for IWipeManager; the IScanManager branch would yield
        /// the ScanManager property, which returns null.
        /// </summary>
        private object OnGetManager(IServiceContainer container, Type serviceType) {
            if(serviceType == typeof(IWipeManager)) {
                return WipeManager;
            } else if(serviceType == typeof(IScanManager)) {
                return ScanManager;
            }
            return null;
        }

        #region IDevice Members

        public IMobileDevice Device {
            get {
                return device;
            }
            // Assigning a different device re-registers both services on that device's connection
            // and drops the wipe manager bound to the old one.
            set {
                // The removal must run before device is reassigned, because it uses the old
                // device's connection.
                if(value != device) {
                    ((IServiceContainer)this.device.Connection).RemoveService(typeof(IWipeDevice));
                    ((IServiceContainer)this.device.Connection).RemoveService(typeof(IWipeManager));
                    device = (AndroidDevice)value;
                    wipeManager = null;
                    ((IServiceContainer)this.device.Connection).AddService(typeof(IWipeDevice), this);
                    ((IServiceContainer)this.device.Connection).AddService(typeof(IWipeManager), OnGetManager);
                }
            }
        }

        public IDeviceInfo DeviceInfo {
            get {
                return device.DeviceInfo;
            }
        }

        public IDeviceConnection Connection {
            get {
                return device.Connection;
            }
        }

        /// <summary>
        /// Created on first use and then reused until the Device setter assigns another device.
        /// </summary>
        private WipeManager wipeManager;
        public IWipeManager WipeManager {
            get {
                if(wipeManager == null) {
                    wipeManager = new WipeManager(device);
                }
                return wipeManager;
            }
        }

        public IScanManager ScanManager {
            get {
                return null;
            }
        }


        #endregion
    }
}
