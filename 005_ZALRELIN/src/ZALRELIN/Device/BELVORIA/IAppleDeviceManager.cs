/*
 * Wraps a mobile device so that it serves wipe and scan functions through its connection's service
 * container. Assigning Device builds or retargets a SmartDevice around the connection's base
 * device. It then registers this object as IWipeDevice, registers a factory callback for
 * IWipeManager and IScanManager, and subscribes to EndConnected. The managers are created lazily
 * and share that SmartDevice, and on reconnect the handler copies the fresh native handle into it.
 * Dispose removes the three services and the subscription, then disposes the SmartDevice.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using ZALRELIN.Device.BELVORIA.COM;
using ZALRELIN.Device.IOS;


namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// The values match emDevFileOperateType (0x1, 0x2, 0x3, 0x5), so a mode converts between the
    /// two enums by a plain cast with no lookup.
    /// </summary>
    public enum OpenMode
    {
        None = 0,
        ReadOnly = 0x01,
        ReadWrite = 0x02,
        WriteNew = 0x03,
        Additional = 0x05,
    }

    public class PelmeVia : IDisposable,IWipeDevice
    {
        IMobileDevice device;
        SmartDevice baseDevice;        
        IOSWipeManager wipeManager;
        IOSScanManager scanManager;
        
        public PelmeVia(IMobileDevice device)
        {
            this.Device = device;
        }

        /// <summary>
        /// Runs after each connection attempt. Only on a normal or DFU connection does it copy the
        /// new native handle into the existing SmartDevice, so managers that already hold
        /// baseDevice keep working without being recreated.
        /// </summary>
        void OnEndConnected(object sender, DeviceConnectingEventArgs e)
        {
            if(e.Status == DeviceConnectionStatus.Connected || e.Status == DeviceConnectionStatus.DFUConnected)
            {
                var aDevice =((IIOSDeviceConnection)device.Connection).BaseDevice;
                baseDevice.Handle = aDevice.Handle;
            }
        }

        /// <summary>
        /// The finalizer calls only Dispose(false), which does nothing here. The service and event
        /// cleanup happens only when Dispose() is called.
        /// </summary>
        ~PelmeVia()
        {
            this.Dispose(false);
        }


        /// <summary>
        /// This method dereferences device, so Device must have been set first. The services are
        /// removed and the handler unhooked before baseDevice is disposed.
        /// </summary>
        public void Dispose()
        {
            device.Connection.RemoveService(typeof(IWipeDevice));
            device.Connection.RemoveService(typeof(IWipeManager));
            device.Connection.RemoveService(typeof(IScanManager));
            device.Connection.EndConnected -= new DeviceConnectingEventHandler(OnEndConnected);
            if(baseDevice != null)
            {
                baseDevice.Dispose();
            }
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// A single ServiceCreatorCallback serves both manager types. It returns the lazily created
        /// manager that matches serviceType and null for any other type.
        /// </summary>
        object OnGetManager(IServiceContainer container, Type serviceType)
        {
            if(serviceType == typeof(IWipeManager))
            {
                return this.WipeManager;
            }

            if(serviceType == typeof(IScanManager))
            {
                return this.ScanManager;
            }
            return null;
        }        

        #region IAppleDevice Members

        public IMobileDevice Device
        {
            get
            {                
                return device;
            }
            set
            {
                // Assigning the same device again is ignored, which keeps the services and the
                // EndConnected handler from being registered twice on one connection.
                if (value != device)
                {
                    device = value;                
                    // The first assignment creates the SmartDevice; later assignments retarget the
                    // same object, so managers created earlier keep a valid reference.
                    if(baseDevice == null)
                    {
                        baseDevice =new SmartDevice(((IIOSDeviceConnection)device.Connection).BaseDevice);
                    }
                    else
                    {
                        baseDevice.Device = ((IIOSDeviceConnection)device.Connection).BaseDevice;
                    }
                   
                    device.Connection.AddService(typeof(IWipeDevice), this);
                    device.Connection.AddService(typeof(IWipeManager), new ServiceCreatorCallback(OnGetManager));
                    device.Connection.AddService(typeof(IScanManager), new ServiceCreatorCallback(OnGetManager));
                    device.Connection.EndConnected +=new DeviceConnectingEventHandler(OnEndConnected);
                }
            }
        }
        /// <summary>
        /// Gets the device information interface .
        /// </summary>
        public IDeviceInfo DeviceInfo
        {
            get { return device.DeviceInfo; }
        }
        /// <summary>
        /// Gets the device information connection interface.
        /// </summary>
        public IDeviceConnection Connection
        {
            get { return device.Connection; }
        }


        #endregion            
        
        /// <summary>
        /// Created on first access and cached. It receives this wrapper and the shared SmartDevice,
        /// so it follows handle updates made by OnEndConnected.
        /// </summary>
        public IWipeManager WipeManager
        {
            get
            {
                if (wipeManager == null)
                {
                    wipeManager = new IOSWipeManager(this, baseDevice);
                }
                return wipeManager;
            }
        }

        /// <summary>
        /// Created lazily on first access and bound to the shared SmartDevice instance rather than
        /// to this wrapper.
        /// </summary>
        public IScanManager ScanManager
        {
            get
            {
                if(scanManager == null)
                {
                    scanManager = new IOSScanManager(baseDevice);
                }
                return scanManager;
            }
        }
       
        internal SmartDevice BaseDevice
        {
            get
            {
                return baseDevice;
            }
        }
       
    }
}
