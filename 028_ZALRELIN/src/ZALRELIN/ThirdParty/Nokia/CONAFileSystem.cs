/*
 * Marshaling structs and DllImport entry points for the file-system functions of the ConnAPI
 * library. PCSuitSDK calls only the version, initialize and terminate functions. The rest take the
 * fsHandle returned by CONAOpenFS until CONACloseFS. LPWStr fields are copied into managed strings
 * when a struct is marshaled, while IntPtr fields stay raw native pointers.
 */
using System;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;
using System.Security;


namespace ZALRELIN.ThirdParty.Nokia
{
    /// <summary>
    /// A file of the phone. iAttributes bits 256, 512 and 1024 are read-only, hidden and system.
    /// </summary>
    struct CONAPI_FILE_INFO
    {
        /// <summary>
        /// The marshaler does not set this; Marshal.SizeOf of this struct gives the size of the
        /// layout declared here, as the PCSuitFormat helpers do for their own structs.
        /// </summary>
        public int iSize;
        public int iAttributes;
        /// <summary>
        /// FILETIME counts 100-nanosecond intervals since 1601 UTC, split into two 32-bit halves;
        /// combine them as ((long)dwHighDateTime &lt;&lt; 32) | (uint)dwLowDateTime before calling
        /// DateTime.FromFileTimeUtc.
        /// </summary>
        public FILETIME tFileTime;
        /// <summary>
        /// A signed 32-bit size, so it can hold at most 2^31 - 1 bytes.
        /// </summary>
        public int iFileSize;
        /// <summary>
        /// Marshaled as a pointer to a zero-terminated UTF-16 string, and copied into a managed
        /// string when the struct is read back.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrMIMEType;
    }

    /// <summary>
    /// A folder of the phone, with the memory ("DEV", "MMC") it lies on.
    /// </summary>
    struct CONAPI_FOLDER_INFO
    {
        public int iSize;
        public int iAttributes;
        public FILETIME tFolderTime;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrLabel;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrMemoryType;
    }

    /// <summary>
    /// The longer folder record: CONAPI_FOLDER_INFO's fields, then the memory figures and whether
    /// the folder holds files and folders.
    /// </summary>
    struct CONAPI_FOLDER_INFO2
    {
        public int iSize;
        public int iAttributes;
        public FILETIME tFolderTime;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrLabel;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrMemoryType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrID;
        /// <summary>
        /// Memory figures are 64-bit, unlike the 32-bit file size in CONAPI_FILE_INFO.
        /// </summary>
        public long lFreeMemory;
        public long lTotalMemory;
        public long lUsedMemory;
        public int iContainFiles;
        public int iContainFolders;
    }

    /// <summary>
    /// What a folder holds, as CONAGetFolderInfo counts it.
    /// </summary>
    struct CONAPI_FOLDER_CONTENT
    {
        public int iSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrLabel;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrMemoryType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrID;
        /// <summary>
        /// A 64-bit total, unlike the 32-bit per-file size.
        /// </summary>
        public long lTotalSize;
        public int iNumberOfFiles;
        public int iNumberOfSubFolderContent;
        /// <summary>
        /// The marshaler does not follow these pointers; their targets have to be read with
        /// Marshal.PtrToStructure, as PCSuitSDK reads its device records.
        /// </summary>
        public IntPtr pFileInfo;
        public IntPtr pSubFolderContent;
        public IntPtr pParent;
    }

    /// <summary>
    /// Called by CONAReadFileInBlocks with each block read; a non-zero result stops the read.
    /// </summary>
    delegate int CONAFileDataCallback(int iFSFunction, ref int iState, int iSizeOfFileDataBlockBuffer, ref int iFileDataBlockLength, IntPtr pFileDataBlock);

    /// <summary>
    /// The file system part of the connectivity library (ConnAPI): a handle per device, files,
    /// folders, searches and memory values.
    /// </summary>
    static class CONAFileSystem
    {
        /// <summary>
        /// The name has no extension, so the loader searches for ConnAPI.dll, and PCSuitSDK puts
        /// the SDK folder at the front of Path for that. CharSet.Unicode passes strings as UTF-16,
        /// ExactSpelling stops the search for A or W suffixed names, and SetLastError keeps the
        /// error for Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int FSAPI_GetAPIVersion();

        /// <summary>
        /// PCSuitSDK passes version 32 and IntPtr.Zero.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int FSAPI_Initialize(int version, IntPtr reserved);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int FSAPI_Terminate(IntPtr reserved);

        /// <summary>
        /// media and deviceId go both ways by ref, and the handle comes back through out.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAOpenFS(string serialNumber, ref int media, out IntPtr fsHandle, ref int deviceId);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONACloseFS(IntPtr fsHandle);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONARefreshDeviceMemoryValues(IntPtr fsHandle);

        /// <summary>
        /// The three memory values come back as 64-bit numbers for the memory type named by the
        /// string.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAGetMemoryValues(IntPtr fsHandle, string memoryType, out long freeMemory, out long totalMemory, out long usedMemory);

        /// <summary>
        /// The find handle comes back by ref and is passed to the next-file and next-folder calls,
        /// then to CONAFindEnd.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFindBegin(IntPtr fsHandle, int options, ref IntPtr findHandle, string targetPath);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFindNextFile(int findHandle, IntPtr fileInfo);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFindNextFolder(IntPtr findHandle, IntPtr folderInfo);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFindEnd(IntPtr findHandle);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAGetFileInfo(IntPtr fsHandle, string fileName, IntPtr fileInfo, string targetPath);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFreeFileInfoStructure(IntPtr fileInfo);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFreeFolderInfoStructure(IntPtr folderInfo);

        /// <summary>
        /// Two overloads share one entry point: this one copies the struct in and out, strings
        /// included, while the IntPtr one below passes caller-managed memory untouched.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAGetFolderInfo(IntPtr fsHandle, int options, string folderName, string targetPath, ref CONAPI_FOLDER_CONTENT folderContent, Delegate callback);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAGetFolderInfo(IntPtr fsHandle, int options, string folderName, string targetPath, IntPtr folderContent, Delegate callback);

        /// <summary>
        /// Matching pair of overloads for releasing a folder-content struct, by ref or by raw
        /// pointer.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFreeFolderContentStructure(ref CONAPI_FOLDER_CONTENT folderContent);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFreeFolderContentStructure(IntPtr folderContent);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONACreateFolder(IntPtr fsHandle, string folderName, string targetPath);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONADeleteFolder(IntPtr fsHandle, string folderName, int options, string targetPath);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONADeleteFile(IntPtr fsHandle, string fileName, string targetPath);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONARenameFile(IntPtr fsHandle, string oldName, string newName, string targetPath);

        /// <summary>
        /// Copy and move share one shape: an options value, the file name, and the source and
        /// target folders.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONACopyFile(IntPtr fsHandle, int options, string fileName, string sourcePath, string targetPath);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAMoveFile(IntPtr fsHandle, int options, string fileName, string sourcePath, string targetPath);

        /// <summary>
        /// The file's data comes in one block the library allocates; CONAFreeFileDataMemory frees
        /// it.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAReadFile(IntPtr fsHandle, ref CONAPI_FILE_INFO fileInfo, out IntPtr fileData, int options, string targetPath);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFreeFileDataMemory(IntPtr fileData);

        /// <summary>
        /// Writes fileInfo.iFileSize bytes of fileData as the file fileInfo.pstrName in targetPath;
        /// option 0x100 writes over an existing file.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAWriteFile(IntPtr fsHandle, int options, ref CONAPI_FILE_INFO fileInfo, IntPtr fileData, string targetPath);

        /// <summary>
        /// The delegate is kept alive only for the duration of the call; if the library keeps it
        /// afterwards, the caller must hold a reference, as PCSuitSDK does with its notify
        /// delegate.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAReadFileInBlocks(IntPtr fsHandle, ref CONAPI_FILE_INFO fileInfo, int options, CONAFileDataCallback callback, int blockSize, string targetPath);
    }
}
