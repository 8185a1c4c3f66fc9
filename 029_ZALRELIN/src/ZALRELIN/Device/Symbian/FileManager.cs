/*
 * Provides file operations on a Symbian device through the CONAFileSystem native API. The
 * constructor initializes that API and Dispose, also reached from the finalizer, terminates it.
 * Delete, rename, move, folder and info operations each open a handle with OpenFileSystem, split
 * the path with SymbianPath into a folder part and a name part, make one native call, and close
 * the handle in a finally block. A non-negative native result counts as success. Listings walk
 * CONAFindBegin, CONAFindNext… and CONAFindEnd, and copy each native structure into a managed
 * FileInfo before freeing it. Whole-file reads go through an asynchronous SymbianFileReader or a
 * SymbianFileStream, and each of these opens its own handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.ThirdParty.Nokia;

namespace ZALRELIN.Device.Symbian
{
	/// <summary>
	/// Description of FileManager.
	/// </summary>
	class FileManager : IFileManager, IDisposable, IMobileResManager
	{		
        /// <summary>
        /// Its DeviceInfo.PSN identifies the phone to every CONAOpenFS call made here, and the
        /// Device property returns it.
        /// </summary>
        private SymbianDevice device;
        /// <summary>
        /// Set to true in the constructor and never changed here. While it is true, every
        /// CONAFindBegin call gets the find option 128 instead of 0.
        /// </summary>
        private bool useCache;

        /// <summary>
        /// Initializes the native API with the version the API reports for itself. The return code
        /// is ignored and any exception is only traced, so construction never fails on an
        /// initialization error.
        /// </summary>
        public FileManager(SymbianDevice device)
        {
            try
            {
                useCache = true;
                this.device = device;
                int ret = CONAFileSystem.FSAPI_Initialize(CONAFileSystem.FSAPI_GetAPIVersion(), IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Terminates the native API that the constructor initialized and traces any exception. It
        /// then suppresses finalization so the finalizer does not terminate the API a second time.
        /// </summary>
        public void Dispose()
        {
            try
            {
                CONAFileSystem.FSAPI_Terminate(IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.StackTrace);
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only when Dispose was not called, and then terminates the native API from the
        /// finalizer thread.
        /// </summary>
        ~FileManager()
        {
            Dispose();
        }

        /// <summary>
        /// Opens a native file-system handle for the connected device. The CONAOpenFS result is not
        /// checked, so callers get whatever handle it produced and must pass it to CloseFileSystem.
        /// The source value 16 is the one every CONAOpenFS call in these files uses.
        /// </summary>
        internal IntPtr OpenFileSystem()
        {
            int _FileSource = 16;
            int _iReserved = 0;
            IntPtr _fsHandle = IntPtr.Zero;
            CONAFileSystem.CONAOpenFS(device.Connection.DeviceInfo.PSN, ref _FileSource, out       _fsHandle, ref _iReserved);
            return _fsHandle;
        }

        /// <summary>
        /// A zero handle counts as nothing to close and reports success. Otherwise success means
        /// CONACloseFS returned 0.
        /// </summary>
        internal bool CloseFileSystem(IntPtr fsHandle)
        {
            if (fsHandle != IntPtr.Zero)
            {
                int _iReturn = 0;
                _iReturn = CONAFileSystem.CONACloseFS(fsHandle);
                return (_iReturn == 0);
            }
            return true;
        }

        public bool CopyFromDevice(string sourceOnDevice, Stream dectinationOnPC, ProgressChangedEventHandler progress)
        {
            return false;
        }

        public bool CopyToDevice(Stream sourceStream, string dectinationOnDevice, ProgressChangedEventHandler progress)
        {
            return false;
        }

        /// <summary>
        /// Deletes one file, passing the bare name and the folder with its trailing backslash:
        /// "C:\data\a.txt" gives "a.txt" and "C:\data\". Any exception, including one for a path
        /// without a backslash, gives false, and the handle is closed in every case.
        /// </summary>
        public bool Delete(string path)
        {
            IntPtr fsHandle = OpenFileSystem();
            try
            {
                SymbianPath symbianPath = new SymbianPath(path);
                int _iResult = CONAFileSystem.CONADeleteFile(fsHandle, symbianPath.File, symbianPath.Folder);
                return (_iResult >= 0);
            }
            catch
            {
                return false;
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// Passes only the file-name part of destFileName, together with the source folder. For
        /// example, "C:\a\x.txt" and "D:\b\y.txt" give source "x.txt", new name "y.txt" and folder
        /// "C:\a\".
        /// </summary>
        public bool Rename(string sourceFileName, string destFileName)
        {
            IntPtr fsHandle = OpenFileSystem();
            try
            {
                SymbianPath symbianSourcePath = new SymbianPath(sourceFileName);
                SymbianPath symbianNewPath = new SymbianPath(destFileName);
                int _iResult = CONAFileSystem.CONARenameFile(fsHandle, symbianSourcePath.File, symbianNewPath.File, symbianSourcePath.Folder);
                return (_iResult >= 0);
            }
            catch
            {
                return false;
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// Copy and move both use the native flag 24. The source is split into name and folder,
        /// while the destination is passed as its full path (folder plus name). Exceptions give
        /// false.
        /// </summary>
        public bool Move(string sourceFileName, string destFileName, bool copy)
        {
            IntPtr fsHandle = OpenFileSystem();
            try
            {
                int flag = 24;

                SymbianPath symbianSourcePath = new SymbianPath(sourceFileName);
                SymbianPath symbianNewPath = new SymbianPath(destFileName);
                int _iResult;
                if (copy)
                {
                    _iResult = CONAFileSystem.CONACopyFile(fsHandle, flag, symbianSourcePath.File, symbianSourcePath.Folder, symbianNewPath.FullPath);
                }
                else
                {
                    _iResult = CONAFileSystem.CONAMoveFile(fsHandle, flag, symbianSourcePath.File, symbianSourcePath.Folder, symbianNewPath.FullPath);
                }
                return (_iResult >= 0);
            }
            catch
            {
                return false;
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// Runs the move synchronously before returning, then wraps the result in a DummyAsyncTask
        /// together with the completion handler and the user state.
        /// </summary>
        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            bool ret = Move(srcFileName, destFileName, copy);
            return new DummyAsyncTask(ret, completed, userState);
        }

        /// <summary>
        /// Returns 0 both for an empty file and when GetFileInfoInner gives null, which happens for
        /// a folder path or a negative native result. Exceptions from GetFileInfoInner pass
        /// through.
        /// </summary>
        public long FileSize(string path)
        {
            FileInfo fileInfo = GetFileInfoInner(path);
            if (fileInfo != null)
            {
                return fileInfo.Length;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Accepts only folder paths that end in a backslash. For "C:\data\new\" the native call
        /// gets the name "new" and the parent "C:\data\". Any exception becomes a
        /// NokiaPCSDKException carrying the last native result, which is 0 if the failure came
        /// before the call.
        /// </summary>
        public bool CreateDirectory(string path)
        {
            IntPtr fsHandle = OpenFileSystem();

            int _iResult = 0;
            try
            {
                SymbianPath symbianPath = new SymbianPath(path);
                if (symbianPath.IsFolder)
                {
                    _iResult = CONAFileSystem.CONACreateFolder(fsHandle, symbianPath.Foldername, symbianPath.FolderPath);
                    return (_iResult >= 0);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw new NokiaPCSDKException(_iResult);
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// The non-recursive overload: it passes 0 as the recursion flag and uses the same
        /// name/parent split and exception mapping as CreateDirectory.
        /// </summary>
        public bool DeleteDirectory(string path)
        {
            IntPtr fsHandle = OpenFileSystem();

            int _iResult = 0;
            try
            {
                SymbianPath symbianPath = new SymbianPath(path);
                if (symbianPath.IsFolder)
                {
                    _iResult = CONAFileSystem.CONADeleteFolder(fsHandle, symbianPath.Foldername, 0, symbianPath.FolderPath);
                    return (_iResult >= 0);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw new NokiaPCSDKException(_iResult);
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// Each recursive call opens its own handle while this one stays open. The first failing
        /// child ends the method with false before this folder is deleted.
        /// </summary>
        public bool DeleteDirectory(string path, bool recursive)
        {
            IntPtr fsHandle = OpenFileSystem();

            int _iResult = 0;
            try {
                SymbianPath symbianPath = new SymbianPath(path);
                if (symbianPath.IsFolder)
                {
                    int _recursive = 0;
                    if(recursive)
                    {
                        _recursive = 1;
                    }

                    // When recursive is true, subfolders are deleted depth-first before this
                    // folder. The flag also reaches CONADeleteFolder.
                    IDeviceFileInfo[] fileInfos = GetDirectories(path, 	fsHandle);
                    // Because the recursive test sits in the loop condition, the subfolder listing
                    // is always fetched, but it is walked only when recursive is true.
                    for(int i = 0; recursive && i < fileInfos.Length; i++)
                    {
                        // The child path is built as path + name + "\\", so it is again a folder
                        // path. This works because IsFolder has already shown that path ends in a
                        // backslash.
                        bool success = DeleteDirectory(path + fileInfos[i].Name + "\\", recursive);
                        if(!success)
                        {
                            return success;
                        }
                    }

                    _iResult = CONAFileSystem.CONADeleteFolder(fsHandle, symbianPath.Foldername, _recursive, symbianPath.FolderPath);
                    return (_iResult >= 0);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw new NokiaPCSDKException(_iResult);
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// Probes a folder with CONAGetFolderInfo and a file with CONAGetFileInfo. The returned
        /// native structure is freed only when the call returned exactly 0.
        /// </summary>
        public bool Exists(string path)
        {
            IntPtr fsHandle = OpenFileSystem();
            int iResult = 0;
            try
            {
                SymbianPath symbianPath = new SymbianPath(path);
                iResult = 0;
                if (symbianPath.IsFolder)
                {
                    CONAPI_FOLDER_CONTENT _oFolderContent = new CONAPI_FOLDER_CONTENT();
                    _oFolderContent.iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(CONAPI_FOLDER_CONTENT));

                    iResult = CONAFileSystem.CONAGetFolderInfo(fsHandle, 1, null,
                                           symbianPath.Folder, ref _oFolderContent, null);

                    if (iResult == 0)
                    {
                        CONAFileSystem.CONAFreeFolderContentStructure(ref _oFolderContent);
                    }
                }
                else
                {
                    // This buffer only receives the native file info, and it is freed whether or
                    // not the call succeeded.
                    IntPtr pInfo = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CONAPI_FILE_INFO)));
                    iResult = CONAFileSystem.CONAGetFileInfo(fsHandle, symbianPath.File, pInfo, symbianPath.Folder);

                    if (iResult == 0)
                    {
                        CONAFileSystem.CONAFreeFileInfoStructure(pInfo);
                    }

                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pInfo);
                }

                // These two codes are the only ones mapped to false. Any other negative code
                // throws, and the catch below rethrows that exception, or any other, as a new
                // NokiaPCSDKException with the same iResult.
                if (iResult == -2143289340 || iResult == -2142240763)
                {
                    return false;
                }
                else if (iResult >= 0)
                {
                    return true;
                }
                else
                {
                    throw new NokiaPCSDKException(iResult);
                }
            }
            catch
            {
                throw new NokiaPCSDKException(iResult);
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// Returns a managed FileInfo for a file path, or null for a folder path or a negative
        /// native result. The structure is copied with PtrToStructure and turned into a FileInfo
        /// before any native memory is released.
        /// </summary>
        public FileInfo GetFileInfoInner(string path)
        {
            IntPtr fsHandle = OpenFileSystem();

            int iResult = 0;
            try
            {
                SymbianPath symbianPath = new SymbianPath(path);
                iResult = 0;
                if (!symbianPath.IsFolder)
                {
                    CONAPI_FILE_INFO _oInfo;
                    IntPtr pInfo = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CONAPI_FILE_INFO)));
                    iResult = CONAFileSystem.CONAGetFileInfo(fsHandle, symbianPath.File, pInfo, symbianPath.Folder);

                    // Both paths free the buffer, and a filled native structure is freed too. A
                    // negative result gives null.
                    if (iResult >= 0)
                    {
                        _oInfo = (CONAPI_FILE_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(pInfo,
                                                   typeof(CONAPI_FILE_INFO));
                        FileInfo fileInfo = new FileInfo(_oInfo, path);
                        CONAFileSystem.CONAFreeFileInfoStructure(pInfo);
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pInfo);
                        return fileInfo;
                    }

                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pInfo);
                }

                return null;
            }
            catch
            {
                throw new NokiaPCSDKException(iResult);
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }
        }

        /// <summary>
        /// The interface form of GetFileInfoInner, with the same null and exception behavior.
        /// </summary>
        public IDeviceFileInfo GetFileInfo(string path)
        {
            return GetFileInfoInner(path);
        }

        /// <summary>
        /// Opens a handle, lists the files in it and closes it. Any exception is only traced, so
        /// the caller receives null rather than an empty array.
        /// </summary>
        public IDeviceFileInfo[] GetFiles(string path)
        {
            IDeviceFileInfo[] fileInfos = null;
            IntPtr fsHandle = IntPtr.Zero;

            try
            {
                fsHandle = OpenFileSystem();
                fileInfos = GetFiles(path, fsHandle);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.StackTrace);
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }

            return fileInfos;
        }

        /// <summary>
        /// Has the same open, list and close shape as GetFiles(path), and likewise returns null
        /// after a traced exception.
        /// </summary>
        public IDeviceFileInfo[] GetDirectories(string path)
        {
            IDeviceFileInfo[] fileInfos = null;
            IntPtr fsHandle = IntPtr.Zero;

            try
            {
                fsHandle = OpenFileSystem();
                fileInfos = GetDirectories(path, fsHandle);

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.StackTrace);
            }
            finally
            {
                CloseFileSystem(fsHandle);
            }

            return fileInfos;
        }

        /// <summary>
        /// One stateless path helper, shared by every FileManager and returned by the Path
        /// property.
        /// </summary>
        static DevicePath devicePath = new DevicePath();
        /// <summary>
        /// Defines the path rules for device paths: backslash as the separator, and
        /// Utilities.PathCombile for joining two parts.
        /// </summary>
        private class DevicePath : IDevicePath
        {
            public string Combine(string path1, string path2)
            {
                return Utilities.PathCombile(path1, path2);
            }

            public char DirectorySeparatorChar
            {
                get
                {
                    return '\\';
                }
            }
        }

        /// <summary>
        /// Lists the files directly in path on a handle the caller opened and still owns. A failing
        /// CONAFindBegin gives an empty array instead of an exception. The finally block releases
        /// the info buffer and the find handle even when the loop throws.
        /// </summary>
        public IDeviceFileInfo[] GetFiles(string path, IntPtr fsHanlde)
        {
            List<FileInfo> array = new List<FileInfo>();
            int _iState = 0;
            IntPtr _hList = IntPtr.Zero;

            if(useCache)
            {
                _iState = 128;
            }

            int _iReturn = CONAFileSystem.CONAFindBegin(fsHanlde, _iState, ref _hList, path);

            if (_iReturn >= 0)
            {
                CONAPI_FILE_INFO _oFileInfo;
                IntPtr pFileInfo = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(CONAPI_FILE_INFO)));

                _iReturn = CONAFileSystem.CONAFindNextFile((int)_hList, pFileInfo);
                try
                {
                    // This code ends the enumeration without error, so on the first call it
                    // returns an empty array. Any other negative first result matches neither
                    // branch, and the method also returns an empty array.
                    if (_iReturn == -2144337920)
                    {
                        return array.ToArray();
                    }
                    else if (_iReturn >= 0)
                    {
                        _oFileInfo = (CONAPI_FILE_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(pFileInfo, typeof(CONAPI_FILE_INFO));

                        while (_iReturn >= 0)
                        {
                            // Each entry name is joined onto path, and the entry's native
                            // structure is freed before the same buffer is filled again.
                            string filePath = Utilities.PathCombile(path, _oFileInfo.pstrName);
                            FileInfo fileInfo = new FileInfo(_oFileInfo, filePath);
                            array.Add(fileInfo);
                            _iReturn = CONAFileSystem.CONAFreeFileInfoStructure(pFileInfo);

                            if (_iReturn < 0)
                            {
                                throw new NokiaPCSDKException(_iReturn);
                            }

                            _iReturn = CONAFileSystem.CONAFindNextFile((int)_hList, pFileInfo);
                            _oFileInfo = (CONAPI_FILE_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(pFileInfo,
                                                           typeof(CONAPI_FILE_INFO));

                            // Any other negative code after the first entry throws, which discards
                            // the entries already collected.
                            if (_iReturn == -2144337920)
                            {
                                break;
                            }
                            else if (_iReturn < 0)
                            {
                                throw new NokiaPCSDKException(_iReturn);
                            }
                        }
                    }
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pFileInfo);
                    _iReturn = CONAFileSystem.CONAFindEnd(_hList);
                }
            }

            return array.ToArray();
        }

        /// <summary>
        /// Reports whether path holds at least one subfolder by asking only for the first folder
        /// entry. It opens and closes its own handle rather than using OpenFileSystem. A negative
        /// CONAFindBegin result throws NokiaPCSDKException.
        /// </summary>
        public bool GetHasChildFolder(string path)
        {
            List<FileInfo> array = new List<FileInfo>();
            int _iState = 0;
            IntPtr _hList = IntPtr.Zero;
            IntPtr fsHandle = IntPtr.Zero;

            int _FileSource = 16;
            int _iReserved = 0;

            int _iReturn = CONAFileSystem.CONAOpenFS(device.DeviceInfo.PSN, ref _FileSource, out       fsHandle, ref _iReserved);
            if(useCache)
            {
                _iState = 128;
            }

            _iReturn = CONAFileSystem.CONAFindBegin(fsHandle, _iState, ref _hList, path);

            if (_iReturn < 0) {
                throw new NokiaPCSDKException(_iReturn);
            }

            IntPtr pFolderInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(CONAPI_FOLDER_INFO)));
            _iReturn = CONAFileSystem.CONAFindNextFolder(_hList, pFolderInfo);

            try
            {
                // Only exactly 0 counts as true; every other result, including other non-negative
                // ones, gives false.
                if (_iReturn == 0)
                {
                    return true;
                }
            }
            finally
            {
                _iReturn = CONAFileSystem.CONAFindEnd(_hList);
                CONAFileSystem.CONACloseFS(fsHandle);
                Marshal.FreeCoTaskMem(pFolderInfo);
            }

            return false;
        }

        /// <summary>
        /// Lists the subfolders of path on a handle the caller owns. For each subfolder it makes an
        /// extra CONAGetFolderInfo call with content type 2, so the FileInfo can record whether
        /// iNumberOfSubFolderContent is greater than zero. Listing N folders therefore costs N
        /// extra native calls.
        /// </summary>
        public IDeviceFileInfo[] GetDirectories(string path, IntPtr fsHandle)
        {
            int _iState = 0;
            // get dir first
            IntPtr _hList = IntPtr.Zero;

            List<FileInfo> array = new List<FileInfo>();

            if(useCache)
            {
                _iState = 128;
            }

            int _iReturn = CONAFileSystem.CONAFindBegin(fsHandle, _iState, ref _hList, path);

            if (_iReturn >= 0)
            {
                CONAPI_FOLDER_INFO _oFolderInfo;
                IntPtr pFolderInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(CONAPI_FOLDER_INFO2)));
                IntPtr pContentInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(CONAPI_FOLDER_CONTENT)));

                try
                {
                    // The loop stops at the first negative result from CONAFindNextFolder,
                    // whatever that result is, so an error cuts the listing short instead of
                    // throwing.
                    while ((_iReturn = CONAFileSystem.CONAFindNextFolder(_hList, pFolderInfo)) >= 0)
                    {
                        _oFolderInfo = (CONAPI_FOLDER_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(pFolderInfo, typeof(CONAPI_FOLDER_INFO));

                        string subPath = Utilities.PathCombile(path, _oFolderInfo.pstrName);

                        int _ContentType = 2;
                        // The content structure is reset on every pass with only iSize set, then
                        // copied into the reusable native buffer before the query.
                        CONAPI_FOLDER_CONTENT _oInfo = new CONAPI_FOLDER_CONTENT();
                        _oInfo.iSize = Marshal.SizeOf(typeof(CONAPI_FOLDER_CONTENT));
                        Marshal.StructureToPtr(_oInfo, pContentInfo, false);
                        _iReturn = CONAFileSystem.CONAGetFolderInfo(fsHandle, _ContentType, null, subPath,
                                              pContentInfo, null);

                        // If the query fails, _oInfo keeps its reset zero count, so the folder is
                        // reported as having no subfolder content.
                        if (_iReturn == 0)
                        {
                            _oInfo = (CONAPI_FOLDER_CONTENT)System.Runtime.InteropServices
                                     .Marshal.PtrToStructure(pContentInfo, typeof(CONAPI_FOLDER_CONTENT));

                            CONAFileSystem.CONAFreeFolderContentStructure(pContentInfo);
                        }
                        FileInfo fileInfo = new FileInfo(_oFolderInfo, subPath, _oInfo.iNumberOfSubFolderContent > 0);
                        array.Add(fileInfo);
                        // Freed on every pass because the next CONAFindNextFolder fills the same
                        // native buffer again.
                        CONAFileSystem.CONAFreeFolderInfoStructure(pFolderInfo);
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(pContentInfo);
                    Marshal.FreeCoTaskMem(pFolderInfo);
                    _iReturn = CONAFileSystem.CONAFindEnd(_hList);
                }
            }

            return array.ToArray();
        }

        /// <summary>
        /// Puts files first and then folders, each listing on its own handle. If either listing
        /// returns null, AddRange throws ArgumentNullException.
        /// </summary>
        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            List<IDeviceFileInfo> result = new List<IDeviceFileInfo>();

            result.AddRange(this.GetFiles(path));
            result.AddRange(this.GetDirectories(path));

            return result.ToArray();
        }

        /// <summary>
        /// Only a path ending in a backslash can qualify, and the &amp;&amp; skips the device query
        /// for file paths. Exists can still throw for native errors it does not map.
        /// </summary>
        public bool IsDirectory(string path)
        {
            SymbianPath symPath = new SymbianPath(path);
            return (symPath.IsFolder && Exists(path));
        }

        public IAsyncTask PutFile(string deviceFile, IFileProvider sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Starts the block-wise read at once and returns the running task. The reader opens its
        /// own handle from the device's PSN rather than sharing one with this manager.
        /// </summary>
        public IAsyncTask GetFile(string deviceFile, IFileConsumer destStream, SyncCompletedHandler completed, object userState)
        {
            SymbianFileReader oper = new SymbianFileReader(device.DeviceInfo.PSN, deviceFile, destStream, completed, userState);
            oper.Start();
            return oper;
        }

        /// <summary>
        /// A background task that reads one device file into a stream created by an IFileConsumer.
        /// It reports progress as a percentage and checks for cancellation on every block. OnWork
        /// and Dispose share the handle field.
        /// </summary>
        private sealed class SymbianFileReader : AsyncTask
        {
            private string deviceSn;
            private IFileConsumer storage;
            private Stream destStream;
            private SymbianPath path;
            private IntPtr handle;

            public SymbianFileReader(string deviceSn, string deviceFilePath, IFileConsumer storage, SyncCompletedHandler completed, object userState)
                : base(completed, userState)
            {

                this.deviceSn = deviceSn;
                this.storage = storage;
                this.path = new SymbianPath(deviceFilePath);
            }

            /// <summary>
            /// Zeroes the handle after closing it, so a second call does nothing.
            /// </summary>
            void CloseHandle()
            {
                if (handle != IntPtr.Zero)
                {
                    int _iReturn = 0;
                    _iReturn = CONAFileSystem.CONACloseFS(handle);
                    handle = IntPtr.Zero;
                }
            }

            protected override void Dispose(bool disposing)
            {
                // Cancel stops a running read at its next callback; the running work then closes
                // its own handle, so the handle is closed here only when no work runs.
                this.Cancel();
                if (this.State != AsyncTaskState.Working)
                    CloseHandle();

                base.Dispose(disposing);
            }

            /// <summary>
            /// Opens its own handle, reads the file info, creates the destination stream and sizes
            /// it to the file, then reads through Callback with a 64 KiB (65,536-byte) block
            /// argument. It returns true only if the block read returned 0. The stream is disposed
            /// in finally, and the handle is closed afterwards.
            /// </summary>
            protected override bool OnWork(object workUserState)
            {
                int FileSource = 16;
                int iReserved = 0;

                int iReturn = CONAFileSystem.CONAOpenFS(deviceSn, ref FileSource, out handle, ref iReserved);
                if (iReturn == 0)
                {
                    CONAPI_FILE_INFO tFileInfo;
                    IntPtr pFileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CONAPI_FILE_INFO)));
                    iReturn = CONAFileSystem.CONAGetFileInfo(handle, path.File, pFileInfo, path.Folder);
                    if (iReturn == 0)
                    {
                        Stream _stream = destStream = storage.Create(FileOptions.SequentialScan);
                        try
                        {
                            tFileInfo = (CONAPI_FILE_INFO)Marshal.PtrToStructure(pFileInfo, typeof(CONAPI_FILE_INFO));
                            // Presizing sets Length to the file size, which Callback divides by.
                            // With a 200,000-byte file, progress after the first 65,536 bytes is
                            // 65536*100/200000 = 32.
                            destStream.SetLength(tFileInfo.iFileSize);

                            iReturn = CONAFileSystem.CONAReadFileInBlocks(handle, ref tFileInfo,
                                                      100663296,
                                                      Callback, 1024 * 64, path.Folder);
                        }
                        finally
                        {
                            if (_stream != null)
                                _stream.Dispose();
                        }
                        CONAFileSystem.CONAFreeFileInfoStructure(pFileInfo);
                    }
                    Marshal.FreeHGlobal(pFileInfo);
                }

                CloseHandle();
                return iReturn == 0;
            }

            /// <summary>
            /// Called by the native reader for each block. It copies iFileDataBlockLenght bytes
            /// from the native buffer into destStream one byte at a time, then reports progress.
            /// </summary>
            unsafe private int Callback(int iFSFunction, ref int iState, int iSizeOfFileDataBlockBuffer, ref int iFileDataBlockLenght, IntPtr pFileDataBlock)
            {
                try
                {
                    byte* p = (byte*)pFileDataBlock;
                    for (int i = 0; i < iFileDataBlockLenght; i++)
                    {
                        destStream.WriteByte(*p);
                        p++;
                    }
                    // The product is formed in long arithmetic before the int cast, so
                    // Position*100 does not overflow for large files.
                    this.OnProgress((int)((destStream.Position * 100) / destStream.Length));
 
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Symbian ReadFile Error:" + ex.Message);
                    return -2146435040;
                }

                // Returning the cancel code makes CONAReadFileInBlocks stop. A write error is
                // traced and also returns it, so the transfer stops.
                return IsCancelled ? -2146435040 : 0;
            }
        }

        /// <summary>
        /// Copies a device file to a PC path with native flag 2. A failed open or copy throws
        /// NokiaPCSDKException, but the catch turns every exception, those included, into an
        /// ArgumentException with fixed text, so the native code does not reach the caller. The PC
        /// path must also contain a backslash for SymbianPath.
        /// </summary>
        public void CopyFromDevice(string sourceOnDevice, string dectinationOnPC)
        {
            IntPtr fsHandle = IntPtr.Zero;

            try
            {
                int _iFlag = 2;

                SymbianPath sourcePath = new SymbianPath(sourceOnDevice);
                SymbianPath destPath = new SymbianPath(dectinationOnPC);

                int _FileSource = 16;
                int _iReserved = 0;

                int _iReturn = CONAFileSystem.CONAOpenFS(this.device.DeviceInfo.PSN, ref _FileSource, out       fsHandle, ref _iReserved);
                if (_iReturn != 0)
                {
                    throw new NokiaPCSDKException(_iReturn);
                }
                _iReturn = CONAFileSystem.CONACopyFile(fsHandle, _iFlag, sourcePath.File,
                                   sourcePath.Folder, destPath.FullPath);
                if (_iReturn < 0)
                {
                    throw new NokiaPCSDKException(_iReturn);
                }
            }
            catch
            {
                throw new ArgumentException("读取异常！");
            }
            finally
            {
                CONAFileSystem.CONACloseFS(fsHandle);
            }
        }

        /// <summary>
        /// Only a request for RandomAccess without WriteThrough gets the stream wrapped by
        /// Common.FullBufferedStream.Buffered; every other request gets the raw stream.
        /// </summary>
        public Stream Open(string deviceFile, FileStreamAccess fileAccess, FileOptions options)
        {
            SymbianFileStream stream = new SymbianFileStream(device.DeviceInfo.PSN, deviceFile, fileAccess);
            if ((options & FileOptions.RandomAccess) == FileOptions.RandomAccess
                && (options & FileOptions.WriteThrough) == FileOptions.None)
            {
                return Common.FullBufferedStream.Buffered(stream);
            }
            return stream;
        }

        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer stream, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public string GetFileMd5(string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// As the photo and video managers, the file manager clears nothing on the phone.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public SymbianDevice Device
        {
            get
            {
                return device;
            }
        }

        public IDevicePath Path
        {
            get { return devicePath; }
        }
    }
}
