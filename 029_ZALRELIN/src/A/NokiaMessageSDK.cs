using ZALRELIN.DeviceConnectionI;
using System.Collections.Generic;
using System.Diagnostics;

namespace A
{
	partial class NokiaMessageSDK : NokiaPIMContentSDK
    {
        private LogDataSource m_Device;
        private List<LogItem> m_lstStorage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">Underlying phone reference</param>
        /// <param name="type">Operation type</param>
        public NokiaMessageSDK(LogDataSource device, GEI type) : base(device.PS.FC.DE.XX,0)
        {
            this.m_Device = device;
            this.m_lstStorage = new List<LogItem>();        
            AB(type);
        }

        /// <summary>
        /// Dispose all the objects declared here, which requires clean up.
        /// </summary>
        /// <param name="disposing">dispose true</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            m_lstStorage.Clear();
        }

        /// <summary>
        /// Method to set operation types of the underlying object.
        /// </summary>
        /// <param name="type">Operation type</param>
        public void AB(GEI type)
        {
            int operationType = 0;
            // Enumeration maps to operation type 4 and ReadFile to 5; any other value maps to 0.
            if (type == GEI.Enumeration)
            {
                operationType = 4;
            }
            else if (type == GEI.ReadFile)
            {
                operationType = 5;
            }
            base.ChangeOperationType(operationType);
        }

        /// <summary>
        /// Mehtod to enumerate all the storages of the connected device.
        /// </summary>
        /// <param name="parentId">Storage id of the parent (Normally 0 is used)</param>
        /// <param name="storageType">Storage type</param>
        /// <returns>collection of storages</returns>
        public List<LogItem> AB(int parentId, int storageType)
        {
            try
            {
                Trace.WriteLine("Start GetStorageInfo(int parentId, int storageType)");
                DB(parentId,storageType);
                Trace.WriteLine("Done GetStorageInfo(int parentId, int storageType)");
            }
            catch( System.Exception ex)
            {
                Trace.WriteLine("Error GetStorageInfo(int parentId, int storageType) -- " + ex.Message + HDK.I(2363));
            }
            // The same list instance is returned every time and keeps growing, because storages
            // from earlier calls are never cleared before a new enumeration.
            return m_lstStorage;
        }

        /// <summary>
        /// Transfers the storage, depending on its operation type.
        /// </summary>
        /// <param name="stor">Information about the storage</param>
        /// <returns>Result of the operation</returns>
        public bool AB(LogItem stor)
        {
            if (stor.NP == GEI.Enumeration)
            {
                return CB(stor);
            }
            if (stor.NP == GEI.ReadFile)
            {
                return DB(stor);
            }
            return false;
        }

        /// <summary>
        /// Transfers the storage, depending on its operation type,
        /// starting with a reset progress.
        /// </summary>
        /// <param name="stor">Information about the storage</param>
        /// <returns>Result of the operation</returns>
        public bool BB(LogItem stor)
        {
            stor.PGB = 0;
            if (stor.NP == GEI.Enumeration)
            {
                return CB(stor);
            }
            if (stor.NP == GEI.ReadFile)
            {
                return DB(stor);
            }
            return false;
        }

        /// <summary>
        /// Dispatches the callback depending on the operation type.
        /// </summary>
        /// <param name="infoObject">Information structure</param>
        /// <param name="data">Pointer to the object data</param>
        protected override void RaiseFunctionCallback(CXJ infoObject, System.IntPtr data)
        {
            int type = this.OperationType;

            // Type 4 dispatches objects to AB and type 5 to ReadStorageInfo; objects under any
            // other type are dropped.
            if (type != 4)
            {
                if (type == 5)
                {
                    ReadStorageInfo(infoObject, data);
                }
            }
            else
            {
                AB(infoObject, data);
            }
        }

        /// <summary>
        /// Reads the storage information and adds the storage to the collection.
        /// </summary>
        /// <param name="infoObject">Informaion structure filled up</param>
        /// <param name="data">Storage data</param>
        /// <returns>True if the storage information was read</returns>
        private bool ReadStorageInfo(CXJ infoObject, System.IntPtr data)
        {
            VWJ storage = default(VWJ);
            VEK.I(ref storage);
            storage.I = System.Runtime.InteropServices.Marshal.SizeOf(storage);
            int ret = NokiaDAContentAccess.I(data, ref infoObject, 0, 1, ref storage);
            bool status = ret >= 0;

            if (status)
            {
                LogItem pck = new LogItem(storage, infoObject);
                this.m_lstStorage.Add(pck);
            }
            // The storage structure is handed back to the library whether or not the read
            // succeeded; a failure there is only traced.
            ret = NokiaDAContentAccess.I(this.PortHandle, 1, ref storage);
            if (ret < 0)
            {
                Trace.TraceError("[{0}]-{1}", new object[]
				{
					System.Reflection.MethodBase.GetCurrentMethod(),
					ret
				});
            }
            return status;
        }
    }
}
