using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZALRELIN.ThirdParty.Nokia
{
    #region common struct

    struct CA_DATA_ADDRESS
    {
        public int iSize;
        public int iAddressInfo;
        /// <summary>
        /// Kept as a raw pointer, so its UTF-16 buffer is allocated and freed by managed code
        /// rather than by the marshaler.
        /// </summary>
        public IntPtr pstrAddress;
    }

    struct CA_DATA_BOOKMARK
    {
        public int iSize; //structure size
        [MarshalAs(UnmanagedType.LPWStr)]
        // title of the bookmark
        public string pstrTitle;
        [MarshalAs(UnmanagedType.LPWStr)]
        // URL of the bookmark
        public string pstrBookMarkUrl;
        [MarshalAs(UnmanagedType.LPWStr)]
        // Alias for bookmark
        public string pstrUrlShortcut;
    }

    #endregion common struct

    #region Contact struct
    // for Contact notification.
    delegate int CANotifyCallback(
        IntPtr hCAHandle,     //Indicates the handle of DM session
        int iReason,       //Indicates Notify Message
        int iParam,       //Indicates Added, Changed, Deleted
        ref CA_ITEM_ID pItemID);

    // for read,writecomplete callback.
    delegate int CAOperationCallback(
        IntPtr hOperHandle,
        int iOperation,  //Type of operation (READ, WRITE, DELETE)
        int iCurrent,   //Identifier number of current item
        int iTotalAmount, //A total amout of items to handle
        int iStatus,
        IntPtr pItemID);
    #endregion
}
