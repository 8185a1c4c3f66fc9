/*
 * Carries out file and folder operations on the connected device through native DYJ calls, with
 * NokiaPath splitting each path at its last backslash. Most operations open a short-lived explorer
 * handle with OpenFileSystem, make one DYJ call and close the handle in a finally block; a
 * negative native result means failure. hy and the two-argument copy open their device handle
 * directly instead. Folder paths must end in a backslash. File reads run through the nested
 * SymbianFileReader task, streams through NokiaFileStream, and LB hands out the shared
 * backslash-based DevicePath.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using ZALRELIN.Utility;
using System.ComponentModel;
using System.Collections.Generic;

namespace A
{
	partial class NokiaFileManager : RAI, IDisposable, IDeviceModule
    {
        /// <summary>
        /// Source of the port name (SC.XX or FC.DE.XX) used every time a native handle is opened;
        /// PS exposes it.
        /// </summary>
        private NokiaDevice connection;
        /// <summary>
        /// Set to true in the constructor; while true, hy passes 128 as its store-type flag.
        /// </summary>
        private bool useInternalStorage;
        public NokiaFileManager(NokiaDevice connection)
        {
            try
            {
                this.useInternalStorage = true;
                this.connection = connection;
                // Both fields are assigned before this native call, so if it throws the object is
                // still usable; the exception is only traced.
                int num = DYJ.I(DYJ.I(), IntPtr.Zero);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.StackTrace);
            }
            
        }

        /// <summary>
        /// Static, so every instance returns the same DevicePath from LB.
        /// </summary>
        static NokiaFileManager.DevicePath pathHelper = new NokiaFileManager.DevicePath();

        public void Dispose()
        {
            try
            {
                // A failure here is only traced. Finalization is suppressed afterwards, so the
                // finalizer does not repeat this call after an explicit Dispose.
                int result = DYJ.I(IntPtr.Zero);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.StackTrace);
            }
            GC.SuppressFinalize(this);
        }

        ~NokiaFileManager()
        {
            this.Dispose();

        }

        /// <summary>
        /// Opens File explorer handle for future operation (file or folder )
        /// </summary>
        /// <returns>Returns the explorer handle</returns>
        internal IntPtr OpenFileSystem()
        {
            //open an explorer Handle for dir and file ops
            int val = 16;
            int result = 0;
            IntPtr pHandle = IntPtr.Zero;
            // The native return code is not checked, so pHandle can still be IntPtr.Zero. Callers
            // always pass the handle to CloseFileSystem in a finally block.
            result = DYJ.I(connection.FC.DE.XX, ref val, ref pHandle, ref result);

            return pHandle;
        }

        /// <summary>
        /// Closes resource if required.
        /// </summary>
        /// <param name="handle">Handle to memory explored</param>
        /// <returns>False if closing the handle failed</returns>
        internal bool CloseFileSystem(IntPtr handle)
        {
            // DYJ.Z is only called when ODK.I(handle, IntPtr.Zero) holds; otherwise the method
            // reports true without a native call.
            if (ODK.I(handle, IntPtr.Zero))
            {
                //close handle
                return DYJ.Z(handle) == 0;
            }

            return true;
        }



        /// <summary>
        /// Neither stream transfer overload is implemented; both return false without touching the
        /// device.
        /// </summary>
        public bool NHB(string remoteFile, Stream data, ProgressChangedEventHandler progressCallback)
        {
            return false;
        }


        public bool OHB(Stream data, string remoteFile, ProgressChangedEventHandler progressCallback)
        {
            return false;
        }

        public bool GF(string path)
        {
            IntPtr ph = this.OpenFileSystem();
            try
            {
                //Create path 

                NokiaPath qFile = new NokiaPath(path);
                // For "C:\Data\New", the call receives File "New" and Folder "C:\Data\". Any
                // exception becomes false instead of propagating.
                int val = DYJ.DB(ph, qFile.File, qFile.Folder);	//Make dir	
                return val >= 0;
            }
            catch
            {
                return false;
            }
            finally
            {

                bool hPh = this.CloseFileSystem(ph);
            }
        }

        /// <summary>
        /// Only the name part of newPath is passed on; its folder part is ignored, and oldPath's
        /// folder is sent instead.
        /// </summary>
        public bool BK(string oldPath, string newPath)
        {
            IntPtr ph = this.OpenFileSystem();
            try
            {
                NokiaPath oFile=new NokiaPath(oldPath);
                NokiaPath nFile=new NokiaPath(newPath);

                // The new name and the folder are passed as NokiaPath splits them.
                int val = DYJ.AB(ph, oFile.File, nFile.File, oFile.Folder);	//Rename
                return val >= 0;
            }
            catch
            {
                return false;
            }
            finally
            {
                this.CloseFileSystem(ph);
            }
        }

        public bool NHB(string oldPath, string newPath, bool copy)
        {
            IntPtr ph = this.OpenFileSystem();
            try
            {
                // The same option value is used for both branches. Copy calls DYJ.Z and move calls
                // DYJ.I, with the destination rebuilt from NokiaPath as Folder plus File.
                int addCopyOption = 24;
                NokiaPath oFile = new NokiaPath(oldPath);
                NokiaPath nFile = new NokiaPath(newPath);

                int val=0;
                if (copy)
                {
                    val = DYJ.Z(ph, addCopyOption, oFile.File, oFile.Folder, nFile.FullPath);
                }
                else
                {
                    val = DYJ.I(ph, addCopyOption, oFile.File, oFile.Folder, nFile.FullPath);
                }

                return val >= 0;				
            }
            catch
            {
                return false;
            }
            finally
            {
                bool hPh = this.CloseFileSystem(ph);
            }
        }

       
        /// <summary>
        /// The copy or move finishes synchronously before the TTK task is created; the task only
        /// carries the bool result to the callback.
        /// </summary>
        public IDeviceTask CK(string sourcePath, string destinationPath, bool copy, ZALRELIN.Device.SyncCompletedHandler callback, object pvUserParameter)
        {
            bool res = this.NHB(sourcePath,destinationPath,copy);
            return new TTK(res, callback, pvUserParameter);
        }


        /// <summary>
        /// Returns 0 for folder paths and for failed queries, because NHB returns null in those
        /// cases. A 0 result therefore cannot be told apart from an empty file.
        /// </summary>
        public long FK(string absFilePath)
        {
            NokiaFileInfo fInfo = this.NHB(absFilePath);
            if (fInfo != null)
            {
                return fInfo.AB;
            }
            return 0L;

        }

        /// <summary>
        /// Only folder paths are accepted. For "C:\Data\New\", Foldername is "New" and FolderPath
        /// is "C:\Data\"; a file path returns false with no native call. Any exception is replaced
        /// by a DWJ carrying val, which is still 0 if the native call itself threw.
        /// </summary>
        public bool GK(string path)
        {
            IntPtr ph = this.OpenFileSystem();
            int val = 0;
            try
            {
     
                NokiaPath qFile = new NokiaPath(path);
                if (qFile.IsFolder)
                {
                	
                    val = DYJ.CB(ph, qFile.Foldername, qFile.FolderPath);
                    return val >= 0;
                }
                return false;
            }
            catch 
            {
                throw new DWJ(val);
                
            }
            finally
            {
                bool t = this.CloseFileSystem(ph);
            }

        }

        /// <summary>
        /// Same folder-only rule and exception handling as GK, but calls DYJ.AB with flag 0.
        /// </summary>
        public bool IK(string path)
        {
            IntPtr ph = this.OpenFileSystem();
			int val =0;
            try
            {
                //Create path 

                NokiaPath qFile = new NokiaPath(path);
                if (qFile.IsFolder)
                {
                    //Attempt to delete File
                     val = DYJ.AB(ph, qFile.Foldername, 0, qFile.FolderPath);
                    return val >= 0;
                }
                return false;
            }
            catch {

                throw new DWJ(val);
            }
            finally
            {

                bool t = this.CloseFileSystem(ph);
            }
        }

        /// <summary>
        /// forceDel selects flag 1 and deletes the children first, each through a recursive call
        /// that opens its own handle. The child listing is fetched with this call's handle even
        /// when forceDel is false, but the loop is then skipped. An exception from a child reaches
        /// the caller as a DWJ carrying this call's val, which is still 0 at that point.
        /// </summary>
        public bool IK(string path, bool forceDel)
        {
            IntPtr ph = this.OpenFileSystem();
            int val =0;
            try
            {
                //Create path 

                NokiaPath qFile = new NokiaPath(path);
                if (qFile.IsFolder)
                {
                    //Attempt to delete File
                    int removeDir = 0;//All files and folders have to be removed seperetly
                    if (forceDel)
                    {
                        removeDir = 1;//All the folder will be deleted.
                    }

                    // With forceDel, children are deleted one by one before the folder itself,
                    // and the first failure stops the walk and is returned.
                    ABI[] data = this.KK(path, ph);
                   
                    for(int i=0; forceDel && i<data.Length;i++)
                    {
                        bool res;
                        // A trailing backslash is appended so the child is treated as a folder
                        // path by NokiaPath.
                        res=this.IK(path + data[i].I + @"\", forceDel);
                        if (!res)
                        {
                            return res;
                        }

                    }

                    val = DYJ.AB(ph, qFile.Foldername, removeDir, qFile.FolderPath);
                    return val >= 0;
                }
                return false;

            }
            catch
            {
                throw new DWJ(val);
            }
            finally
            {
                this.CloseFileSystem(ph);
            }
        }

        /// <summary>
        /// Checks whether the path exists. Folders are queried with a WXJ structure initialised by
        /// DFK.I and released by DYJ.I when the result is 0. Files use an unmanaged UXJ buffer,
        /// released by DYJ.FB on 0 and always freed afterwards. Two specific error codes map to
        /// false, any other negative code becomes DWJ, and non-negative means true.
        /// </summary>
        public bool FJ(string path)
        {
            IntPtr ph = this.OpenFileSystem();
			int val =0;
            NokiaPath qFile;
            WXJ sInfo=default(WXJ);
            try
            {
                //Create path 
                qFile = new NokiaPath(path);
                val = 0;
                if (qFile.IsFolder)
                {
                    DFK.I(ref sInfo);
                    sInfo.I = Marshal.SizeOf(typeof(WXJ));

                    val = DYJ.I(ph, 1, null, qFile.Folder,ref sInfo, EFK.I);
                    if (val == 0)
                    {
                        DYJ.I(ref sInfo);
                    }                    

                }
                else
                {
                    IntPtr pointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(UXJ)));

                    val = DYJ.AB(ph, qFile.File, pointer, qFile.Folder);
                    if (val == 0)
                    {
                        DYJ.FB(pointer);
                    }

                    Marshal.FreeCoTaskMem(pointer);

                }

                if (val == -2143289340 || val == -2142240763)
                {
                    return false;
                }
                else if (val >= 0)
                {
                    return true;
                }
                else
                {
                    throw new DWJ(val);
                }
            }
            catch
            {
                throw new DWJ(val);
            }
            finally
            {
                bool hPh = this.CloseFileSystem(ph);
            }
        }

        public NokiaFileInfo NHB(string path)
        {
            IntPtr ph = this.OpenFileSystem();
			int val =0;
            try
            {
                //Create path 
                NokiaPath qFile = new NokiaPath(path);
                val = 0;
                // Folder paths return null with no native call, so this only describes files.
                if (!qFile.IsFolder)
                {
                    IntPtr pointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(UXJ)));
                    UXJ dirInfo;

                    val = DYJ.AB(ph, qFile.File, pointer, qFile.Folder);

                    // The structure is copied out and freed only when the query succeeded.
                    if (val >= 0)
                    {
                        dirInfo = (UXJ)Marshal.PtrToStructure(pointer, typeof(UXJ));
                        NokiaFileInfo fInfo = new NokiaFileInfo(dirInfo, path);
                        DYJ.FB(pointer);
                        Marshal.FreeCoTaskMem(pointer);
                        return fInfo;
                    }
                    Marshal.FreeCoTaskMem(pointer);

                }
                return null;
            }
            catch
            {
                throw new DWJ(val);
            }
            finally
            {
                bool hPh = this.CloseFileSystem(ph);
            }
        }


        public ABI EK(string path)
        {
            return this.NHB(path);
        }

        /// <summary>
        /// Opens its own handle and delegates to the two-argument overload. Errors are only traced
        /// and an empty array is returned, so a failure looks like an empty listing.
        /// </summary>
        public ABI[] JK(string path)
        {
            IntPtr h=IntPtr.Zero;
            ABI[] ret = new ABI[] { };
            try
            {
                h = this.OpenFileSystem();
                ret = this.JK(path, h);
            }
            catch(Exception e)
            {
                Trace.WriteLine(e.StackTrace);
            }
            finally
            {
                bool hPh = this.CloseFileSystem(h);
            }
            return ret;
        }

        /// <summary>
        /// Same handle and error pattern as JK, calling the two-argument KK overload.
        /// </summary>
        public ABI[] KK(string path)
        {
            IntPtr h = IntPtr.Zero;
            ABI[] ret = new ABI[] { };
            try
            {
                h = this.OpenFileSystem();
                ret = this.KK(path, h);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.StackTrace);
            }
            finally
            {
                bool hPh = this.CloseFileSystem(h);
            }
            return ret;
        }


        /// <summary>
        /// Opens a device handle from SC.XX rather than through OpenFileSystem, then gets a folder
        /// handle for absFolderPath and queries it into a buffer sized from the CFK.I() type. A
        /// negative folder-open result throws DWJ. Otherwise the result is true only when the query
        /// returns 0, and the finally block closes both handles and frees the buffer.
        /// </summary>
        public bool hy(string absFolderPath)
        {
            int explStoreTypeflag = 0;

            IntPtr result = IntPtr.Zero;
			IntPtr ph = IntPtr.Zero;
            int val=16;
            int storeType = 0;
            int res = DYJ.I(this.connection.SC.XX, ref val, ref ph, ref storeType);	//Device handle

            if (this.useInternalStorage)
            {
                explStoreTypeflag = 128;
            }

            res = DYJ.I(ph, explStoreTypeflag, ref result, absFolderPath);	//Get folder Handle	From the passed path.

            if (res < 0)
            {
                //There is something wrong. We should throw an error
                throw new DWJ(res);
            }

            IntPtr tmp = Marshal.AllocCoTaskMem(Marshal.SizeOf(Type.GetTypeFromHandle(CFK.I())));
            res = DYJ.Z(result, tmp);
            try
            {
                if (res == 0)
                {
                    return true;
                }
            }
            finally
            {
                res = DYJ.BB(result);
                int closed = DYJ.Z(ph);
                Marshal.FreeCoTaskMem(tmp);
            }
            return false;
        }

        /// <summary>
        /// JK entries come first, then KK entries. Each call opens its own handle, and a failure in
        /// either one just contributes nothing.
        /// </summary>
        public ABI[] LK(string absFilePath)
        {
            List<ABI> infoCol = new List<ABI>();
            infoCol.AddRange(this.JK(absFilePath));
            infoCol.AddRange(this.KK(absFilePath));

            return infoCol.ToArray();
        }

        /// <summary>
        /// A file path short-circuits to false, so FJ, which can throw, only runs for folder paths.
        /// </summary>
        public bool MK(string path)
        {
            NokiaPath qFile = new NokiaPath(path);
            return qFile.IsFolder && this.FJ(path);
        }

        public IDeviceTask WJ(string absSourcePath, IDataSource destFileSystem, ZALRELIN.Device.SyncCompletedHandler callback, object pvUserParameter)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Starts reading a file from the device
        /// </summary>
        public IDeviceTask IF(string absSourcePath, IDataTarget fileType, ZALRELIN.Device.SyncCompletedHandler iaSyncCallback, object pvUserParameter)
        {
            // The reader is started by IB and then returned as the IDeviceTask.
            NokiaFileManager.SymbianFileReader copyOperation = new NokiaFileManager.SymbianFileReader(this.connection.SC.XX, absSourcePath, fileType, iaSyncCallback, pvUserParameter);
            bool ret = copyOperation.IB();

			return copyOperation;
        }

        /// <summary>
        /// Copies a file on the device
        /// </summary>
        public void NHB(string oFile,string nFile)
        {
            // Copies with operation 2 through a directly opened device handle. Every failure,
            // including a DWJ carrying a native code, is replaced by an ArgumentException with a
            // fixed message, so the native code is lost. The handle is passed to DYJ.Z in the
            // finally block even if opening it failed.
            IntPtr h = IntPtr.Zero;
			try
            {
				int intOp = 2;
				NokiaPath from = new NokiaPath(oFile);
				NokiaPath to = new NokiaPath(nFile);
				
				int arg = 16;
				int result = 0;
                int res = DYJ.I(this.connection.SC.XX, ref arg, ref h, ref result);//Device Handle
                if (res < 0)
                {
                    throw new DWJ(res);
                }
                res = DYJ.Z(h, intOp, from.File, from.Folder, to.FullPath);
                if (res < 0)
                {
                    throw new DWJ(res);
                }
			}
			catch
            {
				throw new ArgumentException(HDK.I(2871));
			} 
			finally
			{
                int hp = DYJ.Z(h);
			}
             
        }

        public Stream EB(string absFilePath, ZIL fileAccessToStream, FileOptions options)
        {
            NokiaFileStream stream = new NokiaFileStream(this.connection.SC.XX, absFilePath, fileAccessToStream);
            // The stream is wrapped by TRK.NHB only when RandomAccess is requested without
            // WriteThrough. RandomAccess alone gives a wrapped stream; RandomAccess together with
            // WriteThrough gives the raw NokiaFileStream.
            if ((options & FileOptions.RandomAccess) == FileOptions.RandomAccess && (options & FileOptions.WriteThrough) == 0)
            {
                return TRK.NHB(stream);
            }
            return stream;
        }

        public IDeviceTask AK(string absSourcePath, string destinationPath, ZALRELIN.Device.SyncCompletedHandler callback, LBI adviseCallback, object pvUserParameter)
        {
            throw new System.NotSupportedException();
        }

        public IDeviceTask HB(IDataTarget filetype, string destinationPath, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler callback, object pvUserParameter)
        {
            throw new System.NotSupportedException();
        }

        public string DK(string remoteFile)
        {
            throw new System.NotSupportedException();
        }

        public NokiaDevice PS
        {
            get
            {
                return this.connection;
            }
        }

        public ZAI LB
        {
            get
            {
                return pathHelper;
            }
        }

        /// <summary>
        /// Read task built on ITK. It keeps the port name, the data target, the path split by
        /// NokiaPath and the native file handle, which it closes when disposed.
        /// </summary>
        private sealed class SymbianFileReader : ITK
        {
            private string portName;
            private IDataTarget fileType;
            private System.IO.Stream targetStream;
            private NokiaPath remotePath;
            private IntPtr fileHandle;
            public SymbianFileReader(string portName, string path, IDataTarget fileType, ZALRELIN.Device.SyncCompletedHandler callback, object userParameter) : base(callback, userParameter)
            {
                this.portName = portName;
                this.fileType = fileType;
                this.remotePath = new NokiaPath(path);
            }
            
            //Closes the file handle on the device, if it is open
            private void CloseFileHandle()
            {
                // The handle is zeroed after closing, so repeated calls do nothing.
                if (ODK.I(this.fileHandle, IntPtr.Zero))
                {
                    int val = DYJ.Z(this.fileHandle);
                    this.fileHandle = IntPtr.Zero;
                }
            }

            protected override void Z(bool disposing)
            {
                
                // Runs base AB() first, then closes the device file handle, and only then lets the
                // base class finish disposing.
                this.AB();
                this.CloseFileHandle();
                base.Z(disposing);
                
            }
            //[start/read status,pObjInfo,struct objinfo_size,pValue,pData,struct datalength) copyfile (read start operation) 
            private unsafe int OnReadData(int status, ref int objectInfo, int objectInfoSize, ref int length, IntPtr data)
            {
                // Copies length bytes one by one from the native buffer into targetStream, then
                // reports Position*100/Length as progress; for example, 512 of 2048 bytes reports
                // 25. Any exception, including division by zero when the stream length is 0,
                // returns the error code; so does a set base.RB. Otherwise it returns 0.
                try
                {
                        byte* buffer = (byte*)XDK.I(data);
                        for (int i = 0; i < length; i++)
                        {
                            this.targetStream.WriteByte(buffer[i]);
                        }

                        base.JC((int)((this.targetStream.Position * 100L) / this.targetStream.Length));
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(NDK.I(HDK.I(2882), ex.Message));
                    return -2146435040;
                }
                if (base.RB)
                {
                    return -2146435040;
                }
                return 0;
            }
        }

        /// <summary>
        /// Path helper shared through LB. It joins a path and a name with FDK.I and uses backslash
        /// as separator, the same character NokiaPath splits on.
        /// </summary>
        private class DevicePath : ZAI
        {
            public DevicePath()
            {
            }

            public string I(string path, string name)
            {
                return FDK.I(path, name);
            }

            public char Z
            {
                get
                {
                    return '\\';
                }
            }
        }
    }
}
