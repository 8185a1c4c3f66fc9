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

    /// <summary>
    /// Identifies an item (or a folder) of the phone's content: its folder, its id for this
    /// session and its lasting UID, whose bytes stay in memory owned by whoever filled it.
    /// </summary>
    struct CA_ITEM_ID
    {
        public int iSize;
        public int iFolderId;
        public int iTemporaryID;
        public int iUidLen;
        public IntPtr pbUid;
        public int iStatus;
    }

    /// <summary>
    /// A content folder with its sub-folders, a native array of iSubFolderCount entries.
    /// </summary>
    struct CA_FOLDER_INFO2
    {
        public int iSize;
        public int iFolderId;
        public int iOptions;
        public IntPtr pstrName;
        public IntPtr pstrPath;
        public int iSubFolderCount;
        public IntPtr pSubFolders;
        public IntPtr pParent;
    }

    /// <summary>
    /// The items of a folder: pUIDs is a native array of iUIDCount CA_ITEM_ID entries.
    /// </summary>
    struct CA_ID_LIST
    {
        public int iSize;
        public int iFolderId;
        public int iOptions;
        public int iUIDCount;
        public IntPtr pUIDs;
    }

    /// <summary>
    /// One field of an item: its type and sub-type, and its data (a string, a date, a picture or a
    /// postal address, after the type).
    /// </summary>
    struct CA_DATA_ITEM
    {
        public int iSize;
        public int iFieldId;
        public int iFieldType;
        public int iFieldSubType;
        public IntPtr pCustomData;
    }

    struct CA_DATA_DATE
    {
        public int iSize;
        public ushort wYear;
        public byte bMonth;
        public byte bDay;
        public byte bHour;
        public byte bMinute;
        public byte bSecond;
        public int lTimeZoneBias;
        public int lBias;
    }

    struct CA_DATA_PICTURE
    {
        public int iSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFileName;
        public int iDataLen;
        public IntPtr pbData;
    }

    struct CA_DATA_POSTAL_ADDRESS
    {
        public int iSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrPOBox;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrPostalCode;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrStreet;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrCity;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrState;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrCountry;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrExtendedData;
    }

    /// <summary>
    /// A contact: four native arrays of CA_DATA_ITEM (personal, numbers, addresses, general), each
    /// with its count.
    /// </summary>
    struct CA_DATA_CONTACT
    {
        public int iSize;
        public byte bPICount;
        public IntPtr pPIFields;
        public byte bNumberCount;
        public IntPtr pNumberFields;
        public byte bAddressCount;
        public IntPtr pAddressFields;
        public byte bGeneralCount;
        public IntPtr pGeneralFields;
    }

    /// <summary>
    /// A text message: iInfoField packs format, coding, status and type (see CADataDefinitions);
    /// pAddress is a native array of bAddressCount CA_DATA_ADDRESS entries.
    /// </summary>
    struct CA_DATA_MSG
    {
        public int iSize;
        public int iInfoField;
        public int iDataLength;
        public IntPtr pbData;
        public byte bAddressCount;
        public IntPtr pAddress;
        public CA_DATA_DATE messageDate;
    }

    /// <summary>
    /// A multimedia message, its whole encoded data in pbData.
    /// </summary>
    struct CA_MMS_DATA
    {
        public int iSize;
        public int iInfoField;
        public byte bAddressCount;
        public IntPtr pAddress;
        public CA_DATA_DATE messageDate;
        public int iDataLength;
        public IntPtr pbData;
    }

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

    /// <summary>
    /// The content access library of the phone suite (DAAPI): folders, item id lists, items and
    /// batched operations. A read item is freed with CAFreeItemData and the same data type.
    /// </summary>
    static class DAContentAccess
    {
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAAPI_Initialize(int version, int reserved);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAAPI_Terminate(int reserved);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAGetAPIVersion();

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int DAOpenCA(string deviceSn, ref int media, int target, out IntPtr caHandle);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int DACloseCA(IntPtr caHandle);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAGetFolderInfo(IntPtr caHandle, ref CA_FOLDER_INFO2 folderInfo);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAFreeFolderInfoStructure(ref CA_FOLDER_INFO2 folderInfo);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAGetIDList(IntPtr caHandle, int folderId, int options, ref CA_ID_LIST idList);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAFreeIdListStructure(ref CA_ID_LIST idList);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CABeginOperation(IntPtr caHandle, int options, out IntPtr operationHandle);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAReadItem(IntPtr operationHandle, ref CA_ITEM_ID itemId, int options, int dataType, ref CA_DATA_CONTACT data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAReadItem(IntPtr operationHandle, ref CA_ITEM_ID itemId, int options, int dataType, ref CA_DATA_MSG data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAReadItem(IntPtr operationHandle, ref CA_ITEM_ID itemId, int options, int dataType, ref CA_MMS_DATA data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAWriteItem(IntPtr operationHandle, ref CA_ITEM_ID itemId, int options, int dataType, IntPtr data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAWriteItem(IntPtr operationHandle, ref CA_ITEM_ID itemId, int options, int dataType, ref CA_DATA_CONTACT data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CADeleteItem(IntPtr operationHandle, ref CA_ITEM_ID itemId, int options);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CARenameFolder(IntPtr operationHandle, ref CA_ITEM_ID folderId, [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CACreateFolder(IntPtr operationHandle, ref CA_ITEM_ID folderId, [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CADeleteFolder(IntPtr operationHandle, ref CA_ITEM_ID folderId);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CACommitOperations(IntPtr operationHandle, IntPtr results);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAEndOperation(IntPtr operationHandle);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAFreeItemData(IntPtr caHandle, int dataType, [In] ref CA_DATA_CONTACT data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAFreeItemData(IntPtr caHandle, int dataType, [In] ref CA_DATA_MSG data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CAFreeItemData(IntPtr caHandle, int dataType, [In] ref CA_MMS_DATA data);

        /// <summary>
        /// State 16 registers the callback, 32 removes it; the caller keeps the delegate alive in
        /// between.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CARegisterNotifyCallback(IntPtr caHandle, int state, CANotifyCallback callback);
    }
}
