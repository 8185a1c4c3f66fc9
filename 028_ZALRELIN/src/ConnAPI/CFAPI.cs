using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.IO;
using Microsoft.Win32;

namespace ConnAPI
{
    #pragma warning disable 1591

    #region Structures

    /// <summary>
    /// Extended information of time.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_TIME
    {
        /// <summary>
        /// Size of structure.
        /// </summary>
        public int m_nSize;

        /// <summary>
        /// Year of time.
        /// </summary>
        public UInt16 m_wYear;

        /// <summary>
        /// Month of time
        /// </summary>
        public byte m_bMonth;

        /// <summary>
        /// Day of month.
        /// </summary>
        public byte m_bDay;

        /// <summary>
        /// Hours
        /// Range: 0-23
        /// </summary>
        public byte m_bHour;

        /// <summary>
        /// Minutes
        /// Range: 0-59
        /// </summary>
        public byte m_bMinute;

        /// <summary>
        /// Seconds.
        /// </summary>
        public byte m_bSecond;

        /// <summary>
        /// GMT offset in minutes.
        /// </summary>
        public int m_nOffset;

        /// <summary>
        /// Extended GMT offset in minutes.
        /// </summary>
        public int m_nExtendedOffset;
    } // StructLayout CFINT_TIME

    /// <summary>
    /// Item information.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_ITEM_INFO
    {
        /// <summary>
        /// Set to the marshalled size of this structure before passing it in, as the other CFINT
        /// structures do with their size fields.
        /// </summary>
        public int iSizeOfStruct;
        public int iFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszTitle;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszFile;
        public int iStatus;
    }

    /// <summary>
    /// Item id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_ITEM_ID
    {
        /// <summary>
        /// The id bytes are pointed to by pItemID, with their length in iItemIDSize; the structure
        /// itself holds no copy of them.
        /// </summary>
        public int iSizeOfStruct;
        public int iFlags;
        public int iFolderSymbol;
        public int iItemType;
        public IntPtr pItemID;
        public int iItemIDSize;
    }

    /// <summary>
    /// Layout must match the native array header exactly, because it is filled through a raw
    /// pointer in CreateItemIdArray.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_ITEM_ID_ARRAY
    {
        public int iSize;
        public int iCount;
        public IntPtr lpItemIDs;
    }

    /// <summary>
    /// Block of native data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_DATA_BLOCK
    {
        public int iSize;
        public int iDataLength;
        public IntPtr pData;
    }

    /// <summary>
    /// For version number reading.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_OPER_INFO
    {
        /// <summary>
        /// Size of structure.
        /// </summary>
        public int iSize;

        /// <summary>
        /// Version of device.
        /// </summary>
        public int iDevVersion;

        /// <summary>
        /// Name of the device.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszDeviceName;

        /// <summary>
        /// Version string of the device.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszVersion;

        /// <summary>
        /// Description of the device
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszDeviceDescription;

        /// <summary>
        /// Number of items.
        /// </summary>
        public int iNumberOfItems;

        /// <summary>
        /// Maximum size of phone time adjustment.
        /// </summary>
        public int iMaxTimeAdjust;
    }

    /// <summary>
    /// Information of folder.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_FOLDER_INFO
    {
        /// <summary>
        /// Size of stucture.
        /// </summary>
        public int iSize;

        /// <summary>
        /// Possible folder flags.
        /// </summary>
        public int iFlags;

        /// <summary>
        /// Possible symbol folder id, e.g. Inbox.
        /// </summary>
        public int iFolderSymbol;

        /// <summary>
        /// The full path tof folder.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszFullPath;

        /// <summary>
        /// Full path to parent folder.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszParentFolder;

        /// <summary>
        /// Number of items in folder.
        /// </summary>
        public int iNumberOfItems;

        /// <summary>
        /// iFFolderSymbol numbers that fetching items returns.
        /// </summary>
        public IntPtr piFolderSymbols;

        /// <summary>
        /// Reserved.
        /// </summary>
        public IntPtr pReserved;
    }

    /// <summary>
    /// Parameters of an operation.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_OPER_PARAMS
    {
        /// <summary>
        /// Source, target and options are native pointers, so whoever allocates them keeps
        /// ownership and must free them after the operation.
        /// </summary>
        public int iSize;
        public int iFlags;
        public int iOperation;
        public IntPtr pSource;
        public IntPtr pTarget;
        public int iOptionCount;
        public IntPtr pOptions;
        public IntPtr pReserved;
    }

    /// <summary>
    /// Information of a connected device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_DEVICE_INFO
    {
        /// <summary>
        /// The marshaller reads these strings from native memory; the native block is released
        /// separately through FreeDevices.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszDevice;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszFriendlyName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszModel;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszManufacturer;
        /// <summary>
        /// When this count is above zero, pItemInfo points to at least one CFINT_ITEM_INFO, and
        /// only that first entry is read when matching a database.
        /// </summary>
        public int iItemInfoCount;
        public IntPtr pItemInfo;
    }

    /// <summary>
    /// Native string with size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_STRING
    {
        public int iSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszString;
    }

    /// <summary>
    /// Information of a file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_FILE_INFO
    {
        public int iSize;
        public int iFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszFileName;
        public int iFileSize;
        public IntPtr pFileData;
    }

    /// <summary>
    /// Named value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct CFINT_NAMED_VALUE
    {
        public int iSize;
        public int iFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszName;
        public int iValue;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszValue;
    }

    #endregion // Structures

    #region Delegates

    // Util callback functions
    internal delegate int CFAPI_FSDataCallBack(int iFSFunction, ref int iState, int iSizeOfFileDataBlockBuffer, ref int iFileDataBlockLenght, IntPtr pFileDataBlock);

    /// <summary>
    /// The native library calls these delegates, so any instance handed over must stay referenced
    /// for as long as it may be called.
    /// </summary>
    internal delegate int CFAPI_OperProgressCallBack(IntPtr hOperHandle, int iOperation, int iCurrent, int iTotalAmount, int iStatus, IntPtr pItemID);

    internal delegate int CFAPI_EventCallBack(IntPtr hCAHandle, int iReason, int iParam, ref CFINT_ITEM_ID pItemID);

    internal delegate int CFAPI_FolderCallBack(IntPtr pFolderInfo);

    internal delegate void DeviceChangedEventHandler(object sender, UsbDeviceEventArgs e);

    #endregion

    /// <summary>
    /// Notifications of the connectivity library.
    /// </summary>
    internal interface ICFAPINotify
    {
        [PreserveSig]
        void Reset();

        [PreserveSig]
        void OnDeviceAdded([MarshalAs(UnmanagedType.LPWStr)] string pszDevice, int iStatus);

        [PreserveSig]
        void OnDeviceRemoved([MarshalAs(UnmanagedType.LPWStr)] string pszDevice, int iStatus);

        [PreserveSig]
        void OnDeviceChanged([MarshalAs(UnmanagedType.LPWStr)] string pszDevice, int iStatus);
    }

    /// <summary>
    /// CFAPIGlue - glue for the Symbian Connect API.
    /// </summary>
    internal static class CFAPIGlue
    {
        /// <summary>
        /// Version number passed to CFAPI_Initialize.
        /// </summary>
        public const int SE_CAPI_VERSION = 10;

        [DllImport("ConnAPI", EntryPoint="CFAPI_Initialize",
            CharSet=CharSet.Ansi, ExactSpelling=true, SetLastError=true)]
        public static extern int Initialize(int iVersion, IntPtr pDllInst);


        [DllImport("ConnAPI", EntryPoint="CFAPI_Terminate",
            CharSet=CharSet.Ansi, ExactSpelling=true, SetLastError=true)]
        public static extern int Terminate(IntPtr hCAHandle);


        [DllImport("ConnAPI", EntryPoint="CFAPI_GetAPIVersion",
            CharSet =CharSet.Ansi, ExactSpelling=true, SetLastError=true)]
        public static extern int GetAPIVersion();
    } // class CFAPIGlue

    #region Event Args

    /// <summary>
    /// Carries the device location as the native notification reported it, and whether the device
    /// arrived (true) or was removed (false).
    /// </summary>
    internal class UsbDeviceEventArgs : EventArgs
    {
        private string _deviceLocation;
        private bool _available;
        public UsbDeviceEventArgs(string sUsbLocation, bool bAvailable)
        {	
            _deviceLocation = sUsbLocation;
            _available = bAvailable;
        }
        public string DeviceLocation
        {
            get{return _deviceLocation;}
        }
        public bool Available
        {
            get{return _available;}
        }
    }

    #endregion // Event Args


    /// <summary>
    /// Class serializes/de-serializes custom class.
    /// </summary>
    internal class CFAPIUtil
    {
        /// <summary>
        /// Takes a class and serializes it to a byte array to be saved to persistant storage.
        /// </summary>
        /// <param name="objectToBeSerialized">This is the object that you want serialized. Make sure the class is defined as serializable first.</param>
        /// <returns>Returns an array of bytes containing the serialized data.</returns>
        public static byte[] Serialize<T>(T objectToBeSerialized)
        {
            // A rethrow with "throw ex" resets the stack trace to this method.
            try
            {
                using(MemoryStream memoryStream = new MemoryStream())
                {
                    // The type must be a data contract or serializable type; otherwise WriteObject
                    // throws.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                    serializer.WriteObject(memoryStream, objectToBeSerialized);
                    return memoryStream.ToArray();
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Using a byte array that was generated from Serialize() this method will de-serialize the data back into an object.
        /// </summary>
        /// <param name="SerializedObject">Byte array that was generated by Serialize since this generic method requires you to define class.</param>
        /// <returns>Returns a copy of the object that was serialized.</returns>
        public static T DeSerialize<T>(byte[] SerializedObject)
        {
            try
            {
                // A null array makes the MemoryStream constructor throw ArgumentNullException.
                using(MemoryStream memoryStream = new MemoryStream(SerializedObject))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                    object returnobject = serializer.ReadObject(memoryStream);
                    // The cast throws InvalidCastException when the bytes hold a different root
                    // type than T.
                    T obj = (T)returnobject;
                    return obj;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Native Structure FILETIME to .NET Date/Time octets
        /// </summary>
        /// <param name="dtDateTime">Date and time that is saved into wTime parameter</param>
        /// <param name="wTime">Native Type extended time for date and GMT information.</param>
        public static void ToNativeTime(DateTime dtDateTime, ref CFINT_TIME wTime)
        {
            // The native fields hold UTC, and the offsets below record how local time relates to
            // it.
            DateTime localTime = dtDateTime;
            dtDateTime = TimeZone.CurrentTimeZone.ToUniversalTime(dtDateTime);
            wTime.m_nSize = Marshal.SizeOf(wTime);
            wTime.m_wYear = (UInt16)dtDateTime.Year;
            wTime.m_bMonth = (byte) dtDateTime.Month;
            wTime.m_bDay = (byte) dtDateTime.Day;
            wTime.m_bHour = (byte) dtDateTime.Hour;
            wTime.m_bMinute = (byte) dtDateTime.Minute;
            wTime.m_bSecond = (byte) dtDateTime.Second;
            // The daylight check is made on the value before it was converted to UTC.
            if(TimeZone.CurrentTimeZone.IsDaylightSavingTime(localTime))
            {
                // While daylight saving is in effect, a fixed 60 minutes is kept apart from the
                // base offset.
                wTime.m_nExtendedOffset = 60;
            }
            else
            {
                wTime.m_nExtendedOffset = 0;
            }

            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(localTime);
            // Example: at UTC+2 in summer the offset is 120 minutes, giving m_nOffset 60 and
            // m_nExtendedOffset 60.
            wTime.m_nOffset = (int)offset.TotalMinutes - wTime.m_nExtendedOffset;
        }

        /// <summary>
        /// Creates CFINT_OPTION_PAIR structure array.
        /// </summary>
        /// <param name="iParamCount">Number of parameters.</param>
        /// <param name="pszFolder">Folder path of the destination folder.</param>
        /// <returns>Pointer to created list</returns>
        public static unsafe IntPtr CreateOptionList(int iParamCount, string pszFolder)
        {
            // Slots beyond the filled ones stay zeroed, so their pOption is IntPtr.Zero and
            // ReleaseOptionList skips them.
            CFINT_OPTION_PAIR[] optionList = new CFINT_OPTION_PAIR[iParamCount];
			
            // set params
            int i = 0;
            // A null folder throws NullReferenceException here; an empty folder leaves every slot
            // zeroed. iParamCount must be at least 1 when a folder is given.
            if(pszFolder.Length > 0)
            {
                optionList[i].iSize = Marshal.SizeOf(typeof(CFINT_OPTION_PAIR));
                optionList[i].lFlags = 4;
                optionList[i].iPairType = 512;
                optionList[i].pOption = Marshal.StringToCoTaskMemUni(pszFolder);
                i++;
            }

            // Caller owns this block and each option string; free both through
            // ReleaseOptions/ReleaseOptionList with the same count.
            IntPtr pListToRelease = Marshal.AllocCoTaskMem(iParamCount * Marshal.SizeOf(typeof(CFINT_OPTION_PAIR)));
            CFINT_OPTION_PAIR *nativePtr = (CFINT_OPTION_PAIR *) pListToRelease.ToPointer();

            // The managed array is copied into native memory slot by slot, so the pOption pointers
            // are shared between them and must be freed only once.
            for(int j = 0; j < iParamCount; j++)
            {
                *nativePtr = optionList[j];
                nativePtr++;
            }

            return pListToRelease;
        }

        /// <summary>
        /// Releases native CFINT_OPTION_PAIR array.
        /// </summary>
        /// <param name="list">Native array pointer.</param>
        /// <param name="iParamCount">Number of parameters.</param>
        private static unsafe void ReleaseOptionList(IntPtr list, int iParamCount)
        {
            CFINT_OPTION_PAIR *nativePtr = (CFINT_OPTION_PAIR *) list.ToPointer();
            // A null list is skipped, so releasing options that were never created is allowed.
            if(nativePtr != null)
            {
                for(int i = 0; i < iParamCount; i++)
                {
                    // Every slot is read, so iParamCount must not be larger than the count the
                    // list was allocated with.
                    IntPtr pParam = (*nativePtr).pOption;
                    if(pParam != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(pParam);
                    }
                    nativePtr++;
                }
                Marshal.FreeCoTaskMem(list);
            }
        }


        /// <summary>
        /// Releases the native option lists of an operation.
        /// </summary>
        /// <param name="info">Options of the operation.</param>
        public static void ReleaseOptions(ref CFINT_OPER_OPTIONS info)
        {
            // Every list is freed here, so the structure must not be released twice or used after
            // this call.
            ReleaseOptionList(info.pReadOptions, (int)info.iReadOptionCount);
            ReleaseOptionList(info.pWriteOptions, (int)info.iWriteOptionCount);
            ReleaseOptionList(info.pDeleteOptions, (int)info.iDeleteOptionCount);
            ReleaseOptionList(info.pGeneralOptions, (int)info.iGeneralOptionCount);
        }

        /// <summary>
        /// Checks if WINCE structure is empty
        /// </summary>
        /// <param name="wTime">Time structure.</param>
        /// <returns>True, if all fields of the time are zero.</returns>
        public static bool IsEmpty(CFINT_TIME wTime)
        {
            // m_nSize is not checked, so a structure with only its size set still counts as empty.
            if( wTime.m_bDay == 0
                && wTime.m_nOffset == 0	
                && wTime.m_bHour == 0
                && wTime.m_bMinute == 0
                && wTime.m_bMonth == 0
                && wTime.m_bSecond == 0
                && wTime.m_nExtendedOffset == 0
                && wTime.m_wYear == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Converts WINCE time string to Date.
        /// </summary>
        /// <param name="wTime">GMT time structure.</param>
        /// <returns>Object which has attribute for datetime.</returns>
        public static DateTime ToDateTime(CFINT_TIME wTime)
        {
            // DateTime with zero ticks is the "no date" value returned for empty input.
            DateTime dtDate = new DateTime(0);
        
            // Return empty date, if time is empty
            if(IsEmpty(wTime))
            {
                return dtDate;
            }

            // Throws ArgumentOutOfRangeException when a non-empty structure holds an invalid date,
            // such as month 0.
            dtDate = new DateTime(
                Convert.ToInt32(wTime.m_wYear),         // int year
                (int)wTime.m_bMonth,			// int month
                (int)wTime.m_bDay,				// int day
                (int)wTime.m_bHour,				// int hour
                (int)wTime.m_bMinute,			// int minute
                (int)wTime.m_bSecond,			// int second
                DateTimeKind.Utc				// DateTimeKind kind
                );
            // Native time is UTC; callers get local time.
            dtDate = dtDate.ToLocalTime();

            return dtDate;
        }

        /// <summary>
        /// Gets the current time in CE format.
        /// </summary>
        /// <param name="wTime">Time structure that receives the current time.</param>
        public static void GetCurrentTime(ref CFINT_TIME wTime)
        {
            // The native fields hold UTC, and the offsets record how local time relates to it, as
            // in ToNativeTime.
            DateTime utcTime = DateTime.UtcNow;
            DateTime localTime = utcTime.ToLocalTime();
            wTime.m_nExtendedOffset = TimeZone.CurrentTimeZone.IsDaylightSavingTime(localTime) ? 60 : 0;
            wTime.m_nOffset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(localTime).TotalMinutes - wTime.m_nExtendedOffset;

            wTime.m_nSize = Marshal.SizeOf(wTime);
            wTime.m_wYear = (UInt16)utcTime.Year;
            wTime.m_bMonth = (byte) utcTime.Month;
            wTime.m_bDay = (byte) utcTime.Day;
            wTime.m_bHour = (byte) utcTime.Hour;
            wTime.m_bMinute = (byte) utcTime.Minute;
            wTime.m_bSecond = (byte) utcTime.Second;
        }

        /// <summary>
        /// Gets string by specific item detail type
        /// </summary>
        /// <param name="detail">Item details structure.</param>
        /// <returns>Detail as string.</returns>
        public static string GetDetailString(CFINT_OPTION_PAIR detail)
        {
            // Returns null when pOption is IntPtr.Zero.
            return Marshal.PtrToStringUni(detail.pOption);
        }
    
        /// <summary>
        /// The detail must actually point to a calendar structure; the pair type is not checked.
        /// </summary>
        public static CFINT_ITEM_CALENDAR GetCalendarDetail(CFINT_OPTION_PAIR detail)
        {
            return (CFINT_ITEM_CALENDAR) Marshal.PtrToStructure(detail.pOption, typeof(CFINT_ITEM_CALENDAR));
        }

        public static CFINT_TIME GetTimeDetail(CFINT_OPTION_PAIR detail)
        {
            // The detail must point to a CFINT_TIME; the pair type is not checked.
            CFINT_TIME t = (CFINT_TIME) Marshal.PtrToStructure(detail.pOption, typeof(CFINT_TIME));
            return t;
        }

        public static CFINT_ITEM_MESSAGE GetMessageDetail(CFINT_OPTION_PAIR detail)
        {
            // The detail must point to a message structure; the pair type is not checked.
            CFINT_ITEM_MESSAGE message = (CFINT_ITEM_MESSAGE) Marshal.PtrToStructure(detail.pOption, typeof(CFINT_ITEM_MESSAGE));
            return message;
        }
        
        /// <summary>
        /// Creates CFINT_OPTION_PAIR structure array for renaming.
        /// </summary>
        /// <param name="pszOldName">Old name.</param>
        /// <param name="pszNewName">New name.</param>
        /// <param name="iParamCount">Number of parameters.</param>
        /// <returns>Pointer to created list</returns>
        public static unsafe IntPtr CreateRenameOptionList(string pszOldName, 
            string pszNewName,
            int iParamCount)
        {
            // iParamCount must cover every name given: 2 when both names are set, otherwise
            // indexing past the array throws.
            CFINT_OPTION_PAIR[] optionList = new CFINT_OPTION_PAIR[iParamCount];
			
            // set params
            int i = 0;
            // Old name goes first with pair type 768, new name next with 769; a missing name moves
            // the next one up a slot.
            if(!String.IsNullOrEmpty(pszOldName))
            {
                optionList[i].iSize = Marshal.SizeOf(typeof(CFINT_OPTION_PAIR));
                optionList[i].lFlags = 16;
                optionList[i].iPairType = 768;
                optionList[i].pOption = Marshal.StringToCoTaskMemUni(pszOldName);
                i++;
            }

            if(!String.IsNullOrEmpty(pszNewName))
            {
                optionList[i].iSize = Marshal.SizeOf(typeof(CFINT_OPTION_PAIR));
                optionList[i].lFlags = 16;
                optionList[i].iPairType = 769;
                optionList[i].pOption = Marshal.StringToCoTaskMemUni(pszNewName);
                i++;
            }
            // Caller owns the block and the name strings; release them with ReleaseOptionList
            // using the same count.
            IntPtr pListToRelease = Marshal.AllocCoTaskMem(iParamCount * Marshal.SizeOf(typeof(CFINT_OPTION_PAIR)));
            CFINT_OPTION_PAIR *nativePtr = (CFINT_OPTION_PAIR *) pListToRelease.ToPointer();

            for(int j = 0; j < iParamCount; j++)
            {
                *nativePtr = optionList[j];
                nativePtr++;
            }

            return pListToRelease;
        }

        /// <summary>
        /// Creates native CFINT_ITEM_ID_ARRAY of string items
        /// </summary>
        /// <param name="items"> String array containing items which needs converting
        ///  example many files</param>
        /// <returns> Native CFINT_ITEM_ID_ARRAY containg all items.</returns>
        public static unsafe IntPtr CreateItemIdArray(string[] items)
        {
            int structSize = Marshal.SizeOf(typeof(CFINT_ITEM_ID_ARRAY));
            // A null array throws NullReferenceException. An empty array still allocates a
            // zero-length block, and that block is returned.
            IntPtr pArray = Marshal.AllocCoTaskMem((int) items.LongLength * structSize);
            CFINT_ITEM_ID_ARRAY *iNativePtr = (CFINT_ITEM_ID_ARRAY*) pArray.ToPointer();
            for(int i = 0; i < (int) items.LongLength; i++)
            {
                (*iNativePtr).iSize = structSize;
                (*iNativePtr).iCount = 2;
                (*iNativePtr).lpItemIDs = Marshal.StringToCoTaskMemUni(items[i]);
                // One header is written per string, and its lpItemIDs owns a separate CoTaskMem
                // copy of that string.
                iNativePtr++;
            }
            return pArray;
        }
    } // class CFAPIUtil
}

#pragma warning restore 1591
