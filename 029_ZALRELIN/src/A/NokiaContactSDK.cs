using ZALRELIN.DeviceConnectionI;
using System.Collections.Generic;
using System.Diagnostics;

namespace A
{
	class NokiaContactSDK : NokiaPIMContentSDK
    {
        private BBK m_Device;
        private NokiaDevice m_MTPConn;
        List<TAK> pFSInfo;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="device">Underlying Phone reference</param>
        public NokiaContactSDK(BBK device) : base(device.PS.FC.DE.XX, 1)
        {
            m_Device = device;
            m_MTPConn = device.PS;
        }

        /// <summary>
        /// Get the File/Folder from the device.  This function does not return the complete tree structure.
        /// </summary>
        /// <param name="storageId">Storage ID where the folder reside</param>
        /// <param name="parentId">ParentID of the folder requested</param>
        /// <returns>Returns collection of the files and Folders from specified location</returns>
        public List<TAK> AB(int storageId, int parentId)
        {
            List<TAK> val = new List<TAK>();
            try
            {
                // The list is held in a field only during the enumeration, so callbacks raised
                // inside DB can fill it; it is cleared afterwards.
                this.pFSInfo = val;
                Trace.WriteLine("Start GetContentOfFolder(int storageId, int parentId)");
                DB(storageId, parentId);
                Trace.WriteLine("Done GetContentOfFolder(int storageId, int parentId)");
            }
            catch (System.Exception ex)
            {
                // Errors are traced, and whatever was gathered before the failure is still
                // returned.
                Trace.WriteLine("ERROR-GetContentOfFolder(int storageId, int parentId)--" + ex.Message + HDK.I(2363));
            }
            this.pFSInfo = null;
            return val;
        }

        /// <summary>
        /// Method to transfer the file or folder
        /// </summary>
        /// <param name="fex">Informaion about the file or folder</param>
        /// <returns>Operation result, if succeed true</returns>
        public bool AB(TAK fex)
        {
            bool status = TransferItem(fex);
            return status;
        }

        /// <summary>
        /// Method to transfer the file or folder, starting with a reset progress.
        /// </summary>
        /// <param name="fex">Informaion about the file or folder</param>
        /// <returns>Operation result, if succeed true</returns>
        public bool BB(TAK fex)
        {
            // Identical to the one-argument AB except that progress starts at zero.
            fex.PGB = 0;
            return TransferItem(fex);
        }

        private bool TransferItem(TAK fex)
        {
            RWJ context = fex.NHB();
            try
            {
                return base.AB(fex, context);
            }
            finally
            {
                // The context from NHB is released in finally, so it is freed even when the
                // transfer throws.
                JYJ.I(ref context);
            }
        }
    }
}
