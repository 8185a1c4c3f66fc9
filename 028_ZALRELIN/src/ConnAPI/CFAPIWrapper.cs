/*
 * Loads and drives the phone connectivity libraries through static state shared by every instance.
 * The static constructor creates the notify delegate and adds the registry install folder to a
 * process environment variable; Initialize starts the device manager, glue, utility and file
 * system layers and opens one device manager handle, and Terminate tears them down. FindDevice and
 * SelectDevice both refresh the device list, copy it into a CoTaskMem buffer and match each
 * device's first item file against the end of a database path. Native device notifications reach
 * subscribers of the static DeviceChanged event through OnDeviceNotify.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace ConnAPI
{
    /// <summary>
    /// Wrapper for the connectivity libraries of the phone.
    /// </summary>
    internal class CFAPIWrapper : IDisposable
    {
        #region Fields

        /// <summary>
        /// Device manager handle from OpenDeviceManager; IntPtr.Zero means no handle is open, and
        /// both Initialize's return value and Available test it.
        /// </summary>
        private static IntPtr s_hCAHandle;
        /// <summary>
        /// One flag per layer, so Terminate shuts down only the layers that were started; Available
        /// needs all three flags true.
        /// </summary>
        private static bool s_bCommInitialized;
        private static bool s_bUtilInitialized;
        private static bool s_bFsInitialized;
        /// <summary>
        /// Id of the device chosen by SelectDevice for this instance; set to null before each
        /// search and to an empty string by ResetDevice.
        /// </summary>
        private string _connectedDevice;
        /// <summary>
        /// Cached registry value; while it is null or empty, SetupPath reads the registry again on
        /// each call.
        /// </summary>
        private static string s_installationPath;
        /// <summary>
        /// Kept in a static field so the delegate given to native code through
        /// RegisterNotifyCallback stays reachable, and so Terminate can pass the same object back.
        /// </summary>
        private static DeviceNotifyCallback s_notifyCallback;

        #endregion // Fields

        /// <summary>
        /// Raised when a device is added or removed.
        /// </summary>
        public static event DeviceChangedEventHandler DeviceChanged;

        static CFAPIWrapper()
        {
            // Runs before any member is used, so the installation folder is on the environment
            // variable before the first native call.
            s_notifyCallback = new DeviceNotifyCallback(OnDeviceNotify);
            SetupPath();
        }

        public CFAPIWrapper()
        {
            // All instances share the static handle, so a second instance reuses an open device
            // manager instead of opening another.
            Initialize();
        }

        ~CFAPIWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Initializes the connectivity libraries and opens the device manager.
        /// </summary>
        /// <returns>True, if the device manager is open.</returns>
        public static bool Initialize()
        {
            // Nothing is done while all layers and the handle are up; otherwise any partial state
            // is torn down first so each layer starts again from the beginning.
            if (!Available)
            {
                try
                {
                    Terminate();
                    SetupPath();
                    DeviceManagerApi.GetApiVersion();
                    // s_bCommInitialized follows this result, while the utility and file system
                    // flags below are set whenever their Initialize calls return without throwing.
                    int res = DeviceManagerApi.Initialize(32, 0);
                    s_bCommInitialized = res == 0;
                    res = CFAPIGlue.Initialize(CFAPIGlue.SE_CAPI_VERSION, IntPtr.Zero);
                    UtilityApi.GetApiVersion();
                    res = UtilityApi.Initialize(32, 0);
                    s_bUtilInitialized = true;
                    FileSystemApi.GetApiVersion();
                    res = FileSystemApi.Initialize(32, IntPtr.Zero);
                    s_bFsInitialized = true;
                    // The handle is opened only after all four layers are started, and the
                    // callback is registered on it with code 16; Terminate passes 32 with the same
                    // delegate.
                    DeviceManagerApi.OpenDeviceManager(ref s_hCAHandle);
                    res = DeviceManagerApi.RegisterNotifyCallback(s_hCAHandle, 16, s_notifyCallback);
                }
                catch (Exception ex)
                {
                    // An exception stops the sequence where it happened; layers already flagged
                    // stay flagged, and the next call, seeing Available false, terminates them
                    // before retrying.
                    Trace.WriteLine("SymbianConnectionManager.EstablishConnection(): ex.Message: " + ex.Message);
                }
            }
            // True whenever a handle is open, even if a layer flag is false and Available would
            // report false.
            return s_hCAHandle != IntPtr.Zero;
        }

        private static void Terminate()
        {
            // Shuts down in roughly the reverse order of Initialize: callback, handle, file
            // system, utility, device manager, then glue. One try covers every step, so an
            // exception skips the steps after it.
            try
            {
                if (s_notifyCallback != null)
                {
                    DeviceManagerApi.RegisterNotifyCallback(s_hCAHandle, 32, s_notifyCallback);
                }
                if (s_hCAHandle != IntPtr.Zero)
                {
                    DeviceManagerApi.CloseDeviceManager(s_hCAHandle);
                    s_hCAHandle = IntPtr.Zero;
                }
                if (s_bFsInitialized)
                {
                    // Each flag is cleared before its Terminate call, so the flag is false even if
                    // that call throws.
                    s_bFsInitialized = false;
                    FileSystemApi.Terminate(IntPtr.Zero);
                }
                if (s_bUtilInitialized)
                {
                    s_bUtilInitialized = false;
                    UtilityApi.Terminate(0);
                }
                if (s_bCommInitialized)
                {
                    s_bCommInitialized = false;
                    DeviceManagerApi.Terminate(0);
                }
                CFAPIGlue.Terminate(IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Trace.Write(StringTable.Get(182) + ex.Message);
            }
        }

        private static int OnDeviceNotify(int iStatus, [MarshalAs(UnmanagedType.LPWStr)] string pszDevice)
        {
            // 0x10010001 maps to the device becoming available and 32 to it going away; every
            // other status is ignored, and 0 is always returned to the native caller.
            if (iStatus == 0x10010001)
            {
                RaiseDeviceChanged(pszDevice, true);
            }
            else if (iStatus == 32)
            {
                RaiseDeviceChanged(pszDevice, false);
            }
            return 0;
        }

        private static void AddToPath(params string[] paths)
        {
            if (paths.Length > 0)
            {
                // Prepends the given folders to the variable for this process only; with ';' as
                // separator, paths {"C:\a"} and a current value "X;Y" give "C:\a;X;Y". An empty
                // current value gives just the joined folders, and a value already starting with a
                // separator gets no second one.
                string joined = string.Join(Path.PathSeparator.ToString(), paths);
                StringBuilder path = new StringBuilder(Environment.GetEnvironmentVariable(StringTable.Get(233), EnvironmentVariableTarget.Process));
                if (path.Length > 0)
                {
                    if (path[0] != Path.PathSeparator)
                    {
                        path.Insert(0, Path.PathSeparator);
                    }
                }
                path.Insert(0, joined);
                Environment.SetEnvironmentVariable(StringTable.Get(233), path.ToString(), EnvironmentVariableTarget.Process);
            }
        }

        private static void SetupPath()
        {
            // The registry lookup runs only until a non-empty path has been found; a missing key
            // or value leaves the field empty, so later calls try again.
            if (string.IsNullOrEmpty(s_installationPath))
            {
                try
                {
                    // Opened read-only under HKEY_LOCAL_MACHINE; registry errors are traced and
                    // swallowed, leaving the path unset.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(StringTable.Get(242), false))
                    {
                        if (key != null)
                        {
                            object value = key.GetValue(StringTable.Get(309));
                            if (value != null)
                            {
                                s_installationPath = value.ToString();
                                if (!string.IsNullOrEmpty(s_installationPath))
                                {
                                    AddToPath(s_installationPath);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(StringTable.Get(334) + ex.Message);
                }
            }
        }

        /// <summary>
        /// Installation folder of the connectivity software.
        /// </summary>
        public static string InstallationPath
        {
            get
            {
                // Calling SetupPath here fills the value on first read even if the static
                // constructor found nothing at that time.
                SetupPath();
                return s_installationPath;
            }
        }

        public static IntPtr Handle
        {
            get { return s_hCAHandle; }
        }

        public static bool Available
        {
            get
            {
                return s_bCommInitialized && s_bUtilInitialized && s_bFsInitialized && s_hCAHandle != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Finds the connected device which holds the database.
        /// </summary>
        /// <param name="database">Path of the database.</param>
        /// <param name="deviceId">Receives the id of the device.</param>
        /// <returns>True, if a device was found.</returns>
        public unsafe bool FindDevice(string database, ref string deviceId)
        {
            // Returns false at once when no device manager handle can be opened; deviceId changes
            // only on the true return below.
            if (!Initialize())
            {
                return false;
            }

            int res = DeviceManagerApi.RefreshDeviceList(s_hCAHandle, 0);
            int conflicts = 0;
            // conflicts receives the number of devices; GetDevices takes it by reference and may
            // change it.
            res = DeviceManagerApi.GetDeviceCount(s_hCAHandle, out conflicts);
            if (res >= 0 && conflicts > 0)
            {
                CFINT_DEVICE_INFO[] rOutPairs = new CFINT_DEVICE_INFO[conflicts];

                // Buffer for conflicts native CFINT_DEVICE_INFO records filled by GetDevices; the
                // finally block hands it to FreeDevices before releasing the memory, also on
                // returns from inside the loop.
                IntPtr rOutPairsPtr = Marshal.AllocCoTaskMem(conflicts * Marshal.SizeOf(typeof(CFINT_DEVICE_INFO)));
                try
                {
                    res = DeviceManagerApi.GetDevices(s_hCAHandle, ref conflicts, rOutPairsPtr);
                    if (res < 0)
                    {
                        // Freed and zeroed here so the finally block neither calls FreeDevices on
                        // an unfilled buffer nor frees it a second time.
                        Marshal.FreeCoTaskMem(rOutPairsPtr);
                        rOutPairsPtr = IntPtr.Zero;
                        return false;
                    }

                    byte* pt = (byte*)rOutPairsPtr.ToPointer();
                    for (int i = 0; i < conflicts; i++)
                    {
                        // Record i starts i times the marshalled struct size past the buffer
                        // start; with a 24-byte record, the third device (i = 2) is read at offset
                        // 48.
                        var ptr = pt + i * Marshal.SizeOf(typeof(CFINT_DEVICE_INFO));
                        CFINT_DEVICE_INFO structure = (CFINT_DEVICE_INFO)Marshal.PtrToStructure(new IntPtr(ptr), typeof(CFINT_DEVICE_INFO));
                        rOutPairs[i] = structure;

                        // Only the first item info of each device is read and compared.
                        if (structure.iItemInfoCount > 0)
                        {
                            CFINT_ITEM_INFO item = (CFINT_ITEM_INFO)
                                Marshal.PtrToStructure(structure.pItemInfo, typeof (CFINT_ITEM_INFO));
                            string db = item.pszFile;
                            if (!String.IsNullOrEmpty(db))
                            {
                                // When the item path begins with a backslash, its first two
                                // characters are dropped before the suffix test.
                                if( db.StartsWith(@"\", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    db = db.Remove(0, 2);
                                }
                            }
                            // A device matches when the database path ends with its item path,
                            // ignoring case; the first match decides the result, and a match on a
                            // device with no id returns false without looking further.
                            if (database.EndsWith(db, StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (!String.IsNullOrEmpty( structure.pszDevice ))
                                {
                                    deviceId = structure.pszDevice;
                                    return true;
                                }
                                return false;
                            }
                        }
                    }
                }
                finally
                {
                    if (rOutPairsPtr != IntPtr.Zero)
                    {
                        DeviceManagerApi.FreeDevices(conflicts, rOutPairsPtr);
                        Marshal.FreeCoTaskMem(rOutPairsPtr);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the connected device which holds the database or has the given id.
        /// </summary>
        /// <param name="database">Path of the database.</param>
        /// <param name="deviceId">Id of the wanted device.</param>
        /// <returns>True, if a device was selected.</returns>
        public unsafe bool SelectDevice(string database, string deviceId)
        {
            Trace.WriteLine(StringTable.Get(376) + deviceId);
            int res = 0;
            try
            {
                Initialize();
                res = DeviceManagerApi.RefreshDeviceList(s_hCAHandle, 0);
                Trace.TraceInformation("CFAPI_SetOption = {0}", s_hCAHandle);
                if (res < 0)
                {
                    Trace.TraceError("{0} Could not set Agenda alarm policy. Error code: {1}", MethodBase.GetCurrentMethod(), res);
                }

                int conflicts = 0;
                CFINT_DEVICE_INFO[] rOutPairs = null;

                // A negative result throws SymbianError, which the catch at the end turns into a
                // false return.
                res = DeviceManagerApi.GetDeviceCount(s_hCAHandle, out conflicts);
                if (res < 0)
                {
                    throw new SymbianError(res);
                }
                if (conflicts > 0)
                {
                    rOutPairs = new CFINT_DEVICE_INFO[conflicts];
                    _connectedDevice = null;

                    IntPtr rOutPairsPtr = Marshal.AllocCoTaskMem(conflicts * Marshal.SizeOf(typeof(CFINT_DEVICE_INFO)));
                    try
                    {
                        res = DeviceManagerApi.GetDevices(s_hCAHandle, ref conflicts, rOutPairsPtr);
                        if (res < 0)
                        {
                            Marshal.FreeCoTaskMem(rOutPairsPtr);
                            rOutPairsPtr = IntPtr.Zero;
                            throw new SymbianError(res);
                        }

                        byte* pt = (byte*)rOutPairsPtr.ToPointer();
                        for (int i = 0; i < conflicts; i++)
                        {
                            var ptr = pt + i * Marshal.SizeOf(typeof(CFINT_DEVICE_INFO));
                            CFINT_DEVICE_INFO structure = (CFINT_DEVICE_INFO)Marshal.PtrToStructure(new IntPtr(ptr), typeof(CFINT_DEVICE_INFO));
                            rOutPairs[i] = structure;

                            // For each device the database match is tested first, then an empty
                            // deviceId, then an id match, and the first device passing any test
                            // ends the loop. With an empty deviceId the loop never gets past
                            // device 0, which is chosen whether or not its database matches.
                            if (structure.iItemInfoCount > 0)
                            {
                                CFINT_ITEM_INFO item = (CFINT_ITEM_INFO)
                                    Marshal.PtrToStructure(structure.pItemInfo, typeof (CFINT_ITEM_INFO));
                                string db = item.pszFile;
                                if (!String.IsNullOrEmpty(db))
                                {
                                    if( db.StartsWith(@"\", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        db = db.Remove(0, 2);
                                    }
                                }
                                if (database.EndsWith(db, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    _connectedDevice = structure.pszDevice;
                                    break;
                                }
                            }
                            if (String.IsNullOrEmpty(deviceId))
                            {
                                Trace.WriteLine(StringTable.Get(567));
                                _connectedDevice = structure.pszDevice;
                                break;
                            }
                            if (structure.pszDevice == deviceId)
                            {
                                Trace.WriteLine(StringTable.Get(620));
                                _connectedDevice = deviceId;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (rOutPairsPtr != IntPtr.Zero)
                        {
                            DeviceManagerApi.FreeDevices(conflicts, rOutPairsPtr);
                            Marshal.FreeCoTaskMem(rOutPairsPtr);
                        }
                    }
                    // _connectedDevice is cleared before the search, so only a device found above
                    // satisfies this check.
                    if (String.IsNullOrEmpty(_connectedDevice))
                    {
                        Trace.WriteLine(StringTable.Get(733));
                        // The catch below names SymbianError, so this exception is handled there
                        // only if its type derives from SymbianError.
                        throw new SymbianException(StringTable.Get(913));
                    }
                }
                else
                {
                    Trace.WriteLine(StringTable.Get(966));
                    // Having no devices at all gives a plain false, without an exception.
                    return false;
                }
            }
            catch (SymbianError e)
            {
                Trace.WriteLine(string.Format("SymbianConnectionManager.SetConnectionRules():ex.Message: {0}", e.Message));
                return false;
            }
            // Reached only after a device was selected, when res holds a non-negative GetDevices
            // result, so this is true.
            return res >= 0;
        }

        /// <summary>
        /// Forgets the selected device.
        /// </summary>
        public bool ResetDevice()
        {
            // Always succeeds; the connection manager's EnableProtocol chains on this true result.
            _connectedDevice = string.Empty;
            return true;
        }

        private static void RaiseDeviceChanged(string deviceLocation, bool available)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation; sender is null because the event is static.
            DeviceChangedEventHandler handler = DeviceChanged;
            if (handler != null)
            {
                handler(null, new UsbDeviceEventArgs(deviceLocation, available));
            }
        }

        /// <summary>
        /// Reads the version of the device.
        /// </summary>
        /// <param name="deviceId">Id of the device.</param>
        /// <returns>Version of the device, or an empty version.</returns>
        public Version GetDeviceVersion(string deviceId)
        {
            CFINT_OPER_INFO info;
            int res = DeviceManagerApi.GetDeviceInfo(s_hCAHandle, deviceId, 65536, out info);
            if (res >= 0)
            {
                // System.Version parses the string and throws if it is not in at least major.minor
                // form; a failed native call gives version 0.0 below.
                return new Version(info.pszVersion);
            }
            return new Version();
        }

        private bool ConnectDevice(string database, ref string deviceId)
        {
            if (Initialize())
            {
                // The FindDevice result is ignored; GetDevice decides the outcome, using deviceId
                // as found or, if no device matched, as passed in.
                FindDevice(database, ref deviceId);
                CFINT_DEVICE_INFO device;
                return DeviceManagerApi.GetDevice(s_hCAHandle, deviceId, out device) >= 0;
            }
            return false;
        }

        /// <summary>
        /// Connects the device which holds the database.
        /// </summary>
        /// <param name="database">Path of the database.</param>
        /// <param name="deviceId">Receives the id of the device.</param>
        /// <returns>True, if the device is connected.</returns>
        public bool Connect(string database, ref string deviceId)
        {
            try
            {
                // Any exception from setup or the native calls is traced and reported as false.
                return ConnectDevice(database, ref deviceId);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(StringTable.Get(1167) + ex.Message);
                return false;
            }
        }
    }
}
