using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace A
{
    /// <summary>
    /// This class provides methods that wrap up the unsafe
    /// interface functions of the connection library, which are
    /// used internally by the other classes of this namespace.
    /// Note : This class hides all the callback functions, which are
    /// called by the connection library.
    /// </summary>
    partial class NokiaPIMContentSDK : IDisposable
    {
        #region Member variable

        private DBK progressCallback;                   //Callback used to report progress
        private EBK statusCallback;                     //Callback used to report the status of an operation
        protected string PortName;                      //Port name with which the phone is connected
        protected IntPtr PortHandle;                    //Handle of the connected port
        protected int OperationType;                    //Operation type the port was opened with
        private List<NokiaPIMFolder> fileSystemItems;              //Holds the content of the phone memory
        private BXJ rootInfo;                           //Root information of the opened port
        private EXJ functionCallback;                   //Callback registered at the connection library
        private int sessionRefCount;                    //Reference count, used to safely handle the session handle
        private IntPtr sessionHandle;                   //Handle of the current session
        private bool sessionStarted;                    //True if a session was started explicitly

        #endregion Member variable

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Phone port name</param>
        /// <param name="operationType">Operation type, 0 opens no port</param>
        public NokiaPIMContentSDK(string name, int operationType)
        {
            PortName = name;
            fileSystemItems = new List<NokiaPIMFolder>();
            // The delegate is kept in a field so it stays reachable while the connection library
            // holds it; ClosePortConnection unregisters it before dropping the reference.
            functionCallback = new EXJ(OnFunctionStatus);
            if (operationType != 0)
            {
                ChangeOperationType(operationType);
            }
        }

        ~NokiaPIMContentSDK()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the port and all resources bound to it.
        /// </summary>
        /// <param name="disposing">dispose true</param>
        protected virtual void Dispose(bool disposing)
        {
            ClosePortConnection();
        }

        #region Port handling

        private void ClosePortConnection()
        {
            if (ODK.I(PortHandle, IntPtr.Zero))
            {
                // The session is ended before the callback is unregistered and the port closed,
                // because the session handle belongs to this port.
                EndSession();
                UnregisterCallback(PortHandle);
                int result = NokiaDAContentAccess.I(ref rootInfo);
                ClosePort(PortHandle);
                // Once this is null, a later ChangeOperationType creates a new callback before
                // registering it.
                functionCallback = null;
                PortHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reopens the port with the given operation type, if it differs from the current one.
        /// </summary>
        /// <param name="type">Operation type</param>
        protected void ChangeOperationType(int type)
        {
            // Reopening happens only when the type changes, so calling this again with the current
            // type keeps the port, callback and session as they are.
            if (type != OperationType)
            {
                // The old port is closed first so its session and callback registration are
                // released before the handle field is overwritten.
                ClosePortConnection();
                OperationType = type;
                PortHandle = OpenPort(PortName, type);
                if (functionCallback == null)
                {
                    functionCallback = new EXJ(OnFunctionStatus);
                }
                RegisterCallback(PortHandle);
                ReadRootInfo();
                // The constructor path always takes one session reference here, which the
                // EndSession in ClosePortConnection releases.
                AcquireSession(out sessionHandle);
            }
        }

        private IntPtr OpenPort(string name, int type)
        {
            IntPtr handle = IntPtr.Zero;
            int mode = 1;
            int result = NokiaDAContentAccess.I(name, ref mode, type, ref handle);
            return handle;
        }

        private void ClosePort(IntPtr handle)
        {
            int result = NokiaDAContentAccess.I(handle);
        }

        private void RegisterCallback(IntPtr handle)
        {
            NokiaDAContentAccess.I(handle, 16, functionCallback);
        }

        private void UnregisterCallback(IntPtr handle)
        {
            int result = NokiaDAContentAccess.I(handle, 32, functionCallback);
        }

        private void ReadRootInfo()
        {
            // The size field is set before the call so the library knows which structure layout is
            // passed.
            rootInfo.I = Marshal.SizeOf(rootInfo);
            int result = NokiaDAContentAccess.I(PortHandle, ref rootInfo);
        }

        #endregion Port handling

        #region Session handling

        /// <summary>
        /// Opens a session on the port, or reuses the open one.
        /// </summary>
        /// <param name="handle">Handle of the session</param>
        /// <returns>True if a session is available</returns>
        protected bool AcquireSession(out IntPtr handle)
        {
            int result;
            // A new session is opened only for the first reference on an open port; later callers
            // share the existing handle.
            if (sessionRefCount == 0 && ODK.I(PortHandle, IntPtr.Zero))
            {
                result = NokiaDAContentAccess.I(PortHandle, 0, ref sessionHandle);
                // A negative result means failure; the handle is cleared so the reference count is
                // not raised below.
                if (result < 0)
                {
                    sessionHandle = IntPtr.Zero;
                }
            }
            bool acquired = ODK.I(sessionHandle, IntPtr.Zero);
            if (acquired)
            {
                sessionRefCount++;
            }
            handle = sessionHandle;
            return acquired;
        }

        protected bool EndSession()
        {
            return ReleaseSession(true);
        }

        /// <summary>
        /// Releases one reference of the session and closes it when the last one is gone.
        /// </summary>
        /// <param name="commit">Commits the session before closing it</param>
        /// <returns>False if committing failed</returns>
        private bool ReleaseSession(bool commit)
        {
            bool succeeded = true;
            if (ODK.I(sessionHandle, IntPtr.Zero))
            {
                // Every successful AcquireSession must be matched by one release, otherwise the
                // session is never closed.
                sessionRefCount--;
                if (sessionRefCount == 0)
                {
                    sessionStarted = false;
                    int result = 0;
                    // With commit false the result stays 0, so an uncommitted release always
                    // reports success.
                    if (commit)
                    {
                        result = NokiaDAContentAccess.BB(sessionHandle, IntPtr.Zero);
                    }
                    succeeded = result >= 0;
                    result = NokiaDAContentAccess.AB(sessionHandle);
                    sessionHandle = IntPtr.Zero;
                }
            }
            return succeeded;
        }

        /// <summary>
        /// Starts a session, if none was started yet.
        /// </summary>
        public bool BB()
        {
            // Calls made while a session is already started return true without taking another
            // reference.
            if (!sessionStarted)
            {
                sessionStarted = true;
                // A reference is taken only when no session handle exists yet; if one is already
                // open, the flag is set without changing the count.
                if (QEK.I(sessionHandle, IntPtr.Zero))
                {
                    IntPtr handle;
                    sessionStarted = AcquireSession(out handle);
                    return sessionStarted;
                }
            }
            return true;
        }

        /// <summary>
        /// Ends the session without committing it.
        /// </summary>
        public void hw()
        {
            bool released = ReleaseSession(false);
        }

        /// <summary>
        /// Ends the session and commits it.
        /// </summary>
        public bool CB()
        {
            return ReleaseSession(true);
        }

        #endregion Session handling

        #region Callback Functions

        private void RaiseStatus(int status, CXJ info)
        {
            // The handler is copied first so it cannot become null between the check and the call.
            EBK handler = statusCallback;
            if (handler != null)
            {
                handler((FBK)status, info);
            }
        }

        /// <summary>
        /// Callback function called by the connection library.
        /// </summary>
        private int OnFunctionStatus(IntPtr handle, int status, int length, ref CXJ info)
        {
            // Statuses 2 to 6 are passed to the status callback, 7 and 8 are only traced, and 1
            // and any other value are ignored; the library always receives 0.
            switch (status)
            {
                case 1:
                    break;
                case 2:
                    Trace.TraceInformation(HDK.I(1342));
                    RaiseStatus(status, info);
                    break;
                case 3:
                    RaiseStatus(status, info);
                    Trace.TraceInformation(HDK.I(1419));
                    break;
                case 4:
                    RaiseStatus(status, info);
                    Trace.TraceInformation(HDK.I(1500));
                    break;
                case 5:
                    RaiseStatus(status, info);
                    Trace.TraceInformation(HDK.I(1581));
                    break;
                case 6:
                    RaiseStatus(status, info);
                    Trace.TraceInformation(HDK.I(1658));
                    break;
                case 8:
                    Trace.TraceInformation(HDK.I(1741));
                    break;
                case 7:
                    Trace.TraceInformation(HDK.I(1822));
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Report progress to the registered progress callback
        /// </summary>
        /// <param name="progress">Progress value in number format</param>
        protected void ReportProgress(int progress)
        {
            if (progressCallback != null)
            {
                progressCallback(progress);
            }
        }

        /// <summary>
        /// Called for every object reported by the connection library.
        /// Sub classes handle the objects here.
        /// </summary>
        /// <param name="info">Information structure filled up</param>
        /// <param name="data">Pointer to the object data</param>
        protected virtual void RaiseFunctionCallback(CXJ info, IntPtr data)
        {
        }

        #endregion Callback Functions

        #region FileSystem interaction

        /// <summary>
        /// Starts the enumeration of the given storage and folder.
        /// </summary>
        public bool DB(int storageId, int parentId)
        {
            return BB(rootInfo, storageId, parentId);
        }

        /// <summary>
        /// Writes an object to the phone and returns its id.
        /// </summary>
        protected int TransferObject(CXJ info, string path)
        {
            if (QEK.I(PortHandle, IntPtr.Zero))
            {
                return 0;
            }
            int result;
            IntPtr session;
            if (AcquireSession(out session))
            {
                // A non-zero id in AB selects a different library call than a zero id.
                if (info.AB != 0)
                {
                    result = NokiaDAContentAccess.I(session, ref info, path);
                }
                else
                {
                    result = NokiaDAContentAccess.Z(session, ref info, path);
                }
                EndSession();
            }
            // The id is looked up by path even if no session could be acquired, so the returned id
            // reflects the phone's state rather than the write result.
            info.AB = GetObjectId(path);
            return info.AB;
        }

        private int GetObjectId(string path)
        {
            int id = AB(rootInfo, path);
            return id;
        }

        protected bool RequestObject(CXJ info)
        {
            if (QEK.I(PortHandle, IntPtr.Zero))
            {
                return false;
            }
            int result = -1;
            IntPtr session;
            if (AcquireSession(out session))
            {
                result = NokiaDAContentAccess.I(session, ref info);
                EndSession();
            }
            return result >= 0;
        }

        protected bool RequestObjectData(CXJ info)
        {
            if (QEK.I(PortHandle, IntPtr.Zero))
            {
                return false;
            }
            int result = -1;
            IntPtr session;
            if (AcquireSession(out session))
            {
                // Returns false when the port is closed or no session is available, because result
                // stays -1.
                result = NokiaDAContentAccess.I(session, ref info, 0);
                EndSession();
            }
            return result >= 0;
        }

        /// <summary>
        /// Gets the total size of all objects below the root.
        /// </summary>
        public int hv()
        {
            int total = 0;
            AddStorageSize(rootInfo, ref total);
            return total;
        }

        /// <summary>
        /// Walks the child array pointed to by info.AB, info.BB entries long, depth first, adding
        /// the size of every node.
        /// </summary>
        private unsafe void AddStorageSize(BXJ info, ref int total)
        {
            BXJ* child = (BXJ*)XDK.I(info.AB);
            for (int i = 0; i < info.BB; i++)
            {
                BXJ current = *child;
                AddStorageSize(current, ref total);
                child++;
            }
            // For operation types 4 and 5, a node whose Z is 0 is skipped and not measured.
            if (!((OperationType == 4 || OperationType == 5) && info.Z == 0))
            {
                AddObjectSize(info, ref total);
            }
        }

        private void AddObjectSize(BXJ info, ref int total)
        {
            int result = 0;
            DXJ objectInfo = default(DXJ);
            PEK.I(ref objectInfo);
            objectInfo.I = Marshal.SizeOf(objectInfo);
            result = NokiaDAContentAccess.I(PortHandle, info.Z, 0, ref objectInfo);
            if (result >= 0)
            {
                // The info structure is passed back to the library only after a successful read.
                total = total + objectInfo.Z;
                NokiaDAContentAccess.I(ref objectInfo);
            }
        }

        #endregion FileSystem interaction

        #region Properties

        public List<NokiaPIMFolder> Items
        {
            get { return fileSystemItems; }
        }

        public DBK ProgressCallback
        {
            get { return progressCallback; }
            set { progressCallback = value; }
        }

        public EBK StatusCallback
        {
            get { return statusCallback; }
            set { statusCallback = value; }
        }

        public bool EB
        {
            get { return sessionStarted; }
        }

        #endregion Properties
    }
}
