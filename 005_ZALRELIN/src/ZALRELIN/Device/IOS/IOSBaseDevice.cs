using System;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The base device under the iPhone's player layer: its lockdown values, read in a session
    /// under its pair record (one session between BeginCopyValue and EndCopyValue), and its files
    /// through the file service. No track database engine is in any file, so it has no media
    /// database.
    /// </summary>
    internal class IOSBaseDevice : IDevice
    {
        private readonly AMDevice device;
        private readonly FileManager fileSystem;
        private readonly object syncObject = new object();
        private Session session;
        private int copyCount;

        public IOSBaseDevice(AMDevice device, FileManager fileSystem)
        {
            this.device = device;
            this.fileSystem = fileSystem;
        }

        public void BeginCopyValue()
        {
            lock (syncObject)
            {
                if (copyCount++ == 0)
                {
                    session = device.NewSession;
                    if (device.IsArrived && device.HavePairedRecord())
                    {
                        session.Client.StartSession(UserPref.ReadPairRecord(device.UDID), true);
                    }
                }
            }
        }

        public void EndCopyValue()
        {
            lock (syncObject)
            {
                if (--copyCount == 0)
                {
                    session.Client.StopSession();
                    session.Dispose();
                    session = null;
                }
            }
        }

        /// <summary>
        /// A domain's values (the device's own values for an empty domain); null when the phone
        /// gives none.
        /// </summary>
        public NSDictionary CopyValue(string domain)
        {
            return GetValue(string.IsNullOrEmpty(domain) ? null : domain, null) as NSDictionary;
        }

        private object GetValue(string domain, string key)
        {
            if (!device.IsArrived)
            {
                return null;
            }
            lock (syncObject)
            {
                BeginCopyValue();
                try
                {
                    object value;
                    return session.Client.GetValue(domain, key, out value) == LockdownErrorCode.Success ? value : null;
                }
                finally
                {
                    EndCopyValue();
                }
            }
        }

        public string DeviceName
        {
            get { return GetValue(null, "DeviceName") as string; }
            set
            {
                NSDictionary request = new NSDictionary();
                request["Request"] = "SetValue";
                request["Key"] = "DeviceName";
                request["Value"] = value;
                lock (syncObject)
                {
                    BeginCopyValue();
                    try
                    {
                        NSDictionary response;
                        session.Client.Request(request, out response);
                    }
                    finally
                    {
                        EndCopyValue();
                    }
                }
            }
        }

        /// <summary>
        /// The model's product type, "iPhone10,3": the product "iPhone", major 10, minor 3.
        /// </summary>
        public string ProductType
        {
            get { return device.Info.Model ?? string.Empty; }
        }

        public string Product
        {
            get { return ProductType.TrimEnd("0123456789,".ToCharArray()); }
        }

        public int ProductMajor
        {
            get { return ProductNumber(0); }
        }

        public int ProductMinor
        {
            get { return ProductNumber(1); }
        }

        private int ProductNumber(int index)
        {
            string[] numbers = ProductType.Substring(Product.Length).Split(',');
            int number;
            return numbers.Length > index && int.TryParse(numbers[index], out number) ? number : 0;
        }

        public string UDID
        {
            get { return device.UDID; }
        }

        public string SerialNumber
        {
            get { return GetValue(null, "SerialNumber") as string; }
        }

        public Version OSVersion
        {
            get { return device.Info.ProductVersion; }
        }

        public bool Jailbreaked
        {
            get { return false; }
        }

        public Capacitabilities Capacitabilities
        {
            get { return Capacitabilities.Memory; }
        }

        public IFileSystem FileSystem
        {
            get { return fileSystem; }
        }

        public IMediaDB MediaDB
        {
            get { return null; }
        }

        public void Dispose()
        {
        }
    }
}
