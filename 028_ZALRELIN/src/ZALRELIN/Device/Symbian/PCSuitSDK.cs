/*
 * Wraps the native device-management, common-function, content-access and file-system libraries
 * behind process-wide static state: one device-manager handle, three init flags and one callback
 * delegate, shared by every instance. The static constructor finds the SDK folder in the registry
 * and puts it at the front of the process Path, so the DllImport libraries can be found on first
 * call. Init terminates and then re-initializes the libraries, opens the handle and registers the
 * callback, and the callback turns native status codes into the static DeviceNotify event. FixPSN,
 * Connect and CheckDeviceExists each copy the native device array into managed structs and match a
 * caller's device id against each device's first connection address. PCSuitFormat converts between
 * DateTime and CA_DATA_DATE, and builds and frees the CoTaskMem arrays that contact, meeting and
 * message fields are written through.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using ZALRELIN.ThirdParty.Nokia;
using ZALRELIN.Tasks;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Symbian
{
    #region DeviceNotifyEventHandler

    /// <summary>
    /// Signature of the static DeviceNotify event; when PCSuitSDK raises it, the sender is always
    /// null.
    /// </summary>
    delegate void DeviceNotifyEventHandler(object sender, DeviceNotifyEventArgs e);

    #endregion DeviceNotifyEventHandler

    #region DeviceNotifyEventArgs

    /// <summary>
    /// Carries what the native callback reported: the device's serial number, and whether the
    /// status was 0x10010001 (Arrival true) or 32 (Arrival false).
    /// </summary>
    class DeviceNotifyEventArgs : EventArgs
    {
        private string sn;
        private bool arrival;

        public DeviceNotifyEventArgs(string sn, bool arrival)
        {
            this.sn = sn;
            this.arrival = arrival;
        }

        #region Properties

        public string DeviceSerialNumber
        {
            get { return sn; }
        }

        public bool Arrival
        {
            get { return arrival; }
        }

        #endregion Properties
    }

    #endregion DeviceNotifyEventArgs

    /// <summary>
    /// Only deviceSN belongs to an instance; the handle, flags and delegate are static, so every
    /// instance works on the same native session.
    /// </summary>
    class PCSuitSDK : IDisposable
    {
        /// <summary>
        /// Zero means no device-manager session is open; Init's return value and IsInitialized both
        /// test it.
        /// </summary>
        private static IntPtr dmHandle = IntPtr.Zero;
        /// <summary>
        /// Set by Init and cleared by Close. initDM is set only when DMAPI_Initialize returns 0,
        /// while initCA and initFS are set true once their initialize calls return, whatever their
        /// codes.
        /// </summary>
        private static bool initDM = false;
        private static bool initCA = false;
        private static bool initFS = false;
        /// <summary>
        /// The serial number Connect settled on; DisConnect replaces it with an empty string.
        /// </summary>
        private string deviceSN = null;
        /// <summary>
        /// Filled once from the registry; while it stays null or empty, each InitSdkPath call looks
        /// it up again.
        /// </summary>
        private static string pcSuitPath = null;
        /// <summary>
        /// Held in a static field so the delegate handed to native code stays reachable; a delegate
        /// that is only referenced from native code can be collected by the garbage collector while
        /// native code still calls it.
        /// </summary>
        private static DeviceNotifyCallbackDelegate deviceNotify;

        /// <summary>
        /// Runs before any static member is used, so the SDK folder is on Path (when the registry
        /// names one) before the first native call loads a library.
        /// </summary>
        static PCSuitSDK()
        {
            deviceNotify = new DeviceNotifyCallbackDelegate(OnDeviceNotify);
            InitSdkPath();
        }

        /// <summary>
        /// The result of Init is ignored, so construction succeeds even when the SDK is missing;
        /// IsInitialized tells whether it worked.
        /// </summary>
        public PCSuitSDK()
        {
            Init();
        }

        #region Public Properties

        public static string SDKPath
        {
            get
            {
                // Calling InitSdkPath on each read lets an install registered after startup be
                // found; the value stays null while the registry value is missing.
                InitSdkPath();
                return pcSuitPath;
            }
        }

        /// <summary>
        /// Device manager handle
        /// </summary>
        public static IntPtr DMHandle
        {
            get { return dmHandle; }
        }

        /// <summary>
        /// Returns the SDK initialization status
        /// </summary>
        public static bool IsInitialized
        {
            // All three flags and a non-zero handle are required; a partly finished Init leaves
            // this false, and the next Init then starts over.
            get { return initDM && initCA && initFS && dmHandle != IntPtr.Zero; }
        }

        #endregion Public Properties

        #region Destructor

        ~PCSuitSDK()
        {
            Dispose(false);
        }

        #endregion Destructor

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members

        #region IDisposable implementation

        /// <summary>
        /// Called by IDispose interface.
        /// </summary>
        /// <param name="disposing">false if called by a destructor.</param>
        private void Dispose(bool disposing)
        {
        }


        #endregion IDisposable implementation

        #region Public Functions

        /// <summary>
        /// When already initialized, this skips the body and returns true. Otherwise it closes
        /// whatever is open, makes sure of the path, then initializes device management, common
        /// functions, content access and file system in that order (each after a version query),
        /// opens the handle and registers the callback. Any exception, such as a library that
        /// cannot be loaded, is traced and swallowed, and the result is just whether the handle is
        /// non-zero.
        /// </summary>
        public static bool Init()
        {
            if (!IsInitialized)
            {
                try
                {
                    // An earlier attempt may have left some flags set with a zero handle; Close
                    // terminates those libraries before they are initialized again.
                    Close();
                    InitSdkPath();

                    CONADeviceManagement.DMAPI_GetAPIVersion();
                    // Only this code decides initDM; the codes returned by the later initialize
                    // calls are overwritten without being tested.
                    int errCode = CONADeviceManagement.DMAPI_Initialize(32, 0);
                    initDM = errCode == 0;

                    errCode = CommonFunction.CFAPI_Initialize(10, IntPtr.Zero);

                    DAContentAccess.CAGetAPIVersion();
                    errCode = DAContentAccess.CAAPI_Initialize(32, 0);
                    initCA = true;


                    CONAFileSystem.FSAPI_GetAPIVersion();
                    errCode = CONAFileSystem.FSAPI_Initialize(32, IntPtr.Zero);
                    initFS = true;

                    // The handle is filled by ref and stays Zero when the open fails, which makes
                    // Init return false.
                    CONADeviceManagement.CONAOpenDM(ref dmHandle);
                    // The callback is registered with state 16; Close passes the same delegate
                    // with state 32.
                    errCode = CONADeviceManagement.CONARegisterNotifyCallback(dmHandle, 16, deviceNotify);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Init PCSuitSDK Error: " + ex.Message);
                }
            }
            return dmHandle != IntPtr.Zero;
        }

        /// <summary>
        /// Undoes Init in reverse order: callback call, handle, file system, content access, device
        /// management, common functions. Each flag is cleared before its terminate call, so a
        /// throwing terminate does not leave the flag set. All steps share one try block, so an
        /// exception skips the remaining steps and is only traced.
        /// </summary>
        private static void Close()
        {
            try
            {
                if (deviceNotify != null)
                {
                    // deviceNotify is set by the static constructor, so this call is made on every
                    // Close, even when dmHandle is Zero.
                    CONADeviceManagement.CONARegisterNotifyCallback(dmHandle, 32, deviceNotify);
                }
                if (dmHandle != IntPtr.Zero)
                {
                    CONADeviceManagement.CONACloseDM(dmHandle);
                    dmHandle = IntPtr.Zero;
                }
                if (initFS)
                {
                    initFS = false;
                    CONAFileSystem.FSAPI_Terminate(IntPtr.Zero);
                }
                if (initCA)
                {
                    initCA = false;
                    DAContentAccess.CAAPI_Terminate(0);
                }
                if (initDM)
                {
                    initDM = false;
                    CONADeviceManagement.DMAPI_Terminate(0);
                }
                // No flag tracks the common-function library, so it is terminated on every Close.
                CommonFunction.CFAPI_Terminate(IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Trace.Write("Finalize PCSuitSDK Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Native callback: status 0x10010001 raises DeviceNotify with arrival true, status 32
        /// raises it with arrival false, and any other status is ignored. It returns 0 in every
        /// case.
        /// </summary>
        private static int OnDeviceNotify(int iStatus, [MarshalAs(UnmanagedType.LPWStr)] string pstrSerialNumber)
        {
            switch (iStatus)
            {
                case 0x10010001:
                    OnDeviceNotify(pstrSerialNumber, true);
                    break;
                case 32:
                    OnDeviceNotify(pstrSerialNumber, false);
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Puts the given folders in front of the process-level Path. For example, paths {"C:\A",
        /// "C:\B"} with Path "X;Y" gives "C:\A;C:\B;X;Y". An empty array changes nothing. A missing
        /// Path gives an empty builder, so Path becomes just the joined folders.
        /// </summary>
        private static void AppendEnvironmentPath(params string[] paths)
        {
            if (paths.Length > 0)
            {
                // Join the paths together using the platform-specific path separator.
                string joinedPaths = string.Join(Path.PathSeparator.ToString(), paths);

                StringBuilder path = new StringBuilder(Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Process));

                // A separator is added only when Path is non-empty and does not already start with
                // one, so the joined folders never run into the first existing entry.
                if (path.Length > 0 && path[0] != Path.PathSeparator)
                    path.Insert(0, Path.PathSeparator);

                path.Insert(0, joinedPaths);

                Environment.SetEnvironmentVariable("Path", path.ToString(), EnvironmentVariableTarget.Process);
            }
        }

        /// <summary>
        /// Reads the PlatformPath value from a read-only key under HKEY_LOCAL_MACHINE. A non-empty
        /// value is stored and put in front of Path. A missing key or value leaves pcSuitPath null,
        /// and a registry exception is traced. Because the lookup runs only while pcSuitPath is
        /// empty, Path is extended once per process.
        /// </summary>
        private static void InitSdkPath()
        {
            if (string.IsNullOrEmpty(pcSuitPath))
            {
                try
                {
                    //справедливо для компьютера с установленой PC Suite
                    using (RegistryKey symbianPCSuiteKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PC Connectivity Solution", false))
                    {
                        if (symbianPCSuiteKey != null)
                        {
                            object oValue = symbianPCSuiteKey.GetValue("PlatformPath");
                            if (oValue != null)
                            {
                                pcSuitPath = oValue.ToString();
                                if (!string.IsNullOrEmpty(pcSuitPath))
                                {
                                    AppendEnvironmentPath(pcSuitPath);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("PC suit not Found:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Finds the serial number of the listed device whose first connection address is a suffix
        /// of deviceId, comparing without regard to case. Returns false when Init fails, when the
        /// list is empty or cannot be read, when nothing matches, or when the first match has an
        /// empty serial; that match stops the search. psn is changed only on success.
        /// </summary>
        public bool FixPSN(string deviceId, ref string psn)
        {
            if (!Init())
            {
                return false;
            }
            // The refresh result is overwritten unchecked; only the count call's code decides
            // whether the list is read.
            int errorCode = CONADeviceManagement.CONARefreshDeviceList(dmHandle, 0);
            int nCount = 0;
            errorCode = CONADeviceManagement.CONAGetDeviceCount(dmHandle, out nCount);
            if (errorCode >= 0 && nCount > 0)
            {
                CONAPI_DEVICE[] deviceList = new CONAPI_DEVICE[nCount];

                // One CoTaskMem block sized for nCount native CONAPI_DEVICE records;
                // CONAGetDevices fills it and may lower nCount by ref.
                IntPtr ptrDevices = Marshal.AllocCoTaskMem(nCount * Marshal.SizeOf(typeof(CONAPI_DEVICE)));
                try
                {
                    errorCode = CONADeviceManagement.CONAGetDevices(dmHandle, ref nCount, ptrDevices);
                    // The block is freed and the pointer zeroed here, so the finally block skips
                    // CONAFreeDeviceStructure for a block that was never filled.
                    if (errorCode < 0)
                    {
                        Marshal.FreeCoTaskMem(ptrDevices);
                        ptrDevices = IntPtr.Zero;
                        return false;
                    }
                    unsafe
                    {
                        byte* pDevices = (byte*)ptrDevices;
                        for (int i = 0; i < nCount; i++)
                        {
                            // Element i starts i record sizes into the block: if the struct
                            // marshals to s bytes, the third device is read at byte 2*s.
                            byte* pDevice = pDevices + i * Marshal.SizeOf(typeof(CONAPI_DEVICE));

                            CONAPI_DEVICE itemDevice = (CONAPI_DEVICE)Marshal.PtrToStructure((IntPtr)pDevice, typeof(CONAPI_DEVICE));
                            deviceList[i] = itemDevice;

                            if (itemDevice.iNumberOfItems > 0)
                            {
                                // Only the first connection entry of each device is read. For
                                // example, address @"0\ABC" becomes "ABC" and matches deviceId
                                // "XYZ\ABC". An empty address matches any deviceId, because every
                                // string ends with the empty string.
                                CONAPI_CONNECTION_INFO conn = (CONAPI_CONNECTION_INFO)Marshal.PtrToStructure(itemDevice.pItems, typeof(CONAPI_CONNECTION_INFO));
                                string address = conn.pstrAddress;
                                if (!String.IsNullOrEmpty(address) && address.StartsWith(@"0\", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    address = address.Remove(0, 2);
                                }
                                if (deviceId.EndsWith(address, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (!String.IsNullOrEmpty(itemDevice.pstrSerialNumber))
                                    {
                                        psn = itemDevice.pstrSerialNumber;
                                        // Returning from inside try still runs the finally block,
                                        // which frees the device records.
                                        return true;
                                    }
                                    else
                                    {
                                        //过滤掉空PSN外设
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (ptrDevices != IntPtr.Zero)
                    {
                        // The record contents are released with the library call first, then the
                        // CoTaskMem block that holds them.
                        CONADeviceManagement.CONAFreeDeviceStructure(nCount, ptrDevices);
                        Marshal.FreeCoTaskMem(ptrDevices);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Calls Init, then refreshes and counts devices. A refresh error is only traced, while
        /// negative count or list codes throw an exception that the catch below turns into false.
        /// With no devices it returns false. Otherwise it picks a device into this.deviceSN, or
        /// throws SymbianConnectDeviceException when none is picked.
        /// </summary>
        public bool Connect(string deviceId, string deviceSN)
        {
            Trace.WriteLine("Current mobile's deviceSerialNumber：" + deviceSN);
            int errorCode = 0;
            try
            {
                Init();
                errorCode = CONADeviceManagement.CONARefreshDeviceList(dmHandle, 0);
                Trace.TraceInformation("DMHandle: {0}", dmHandle);

                if (errorCode < 0)
                {
                    Trace.TraceError("{0} CONARefreshDeviceList, Error Code:0x{1:X}",
                        MethodInfo.GetCurrentMethod(), errorCode);
                }

                int nCount = 0;
                CONAPI_DEVICE[] deviceList = null;

                errorCode = CONADeviceManagement.CONAGetDeviceCount(dmHandle, out nCount);
                if (errorCode < 0)
                {
                    throw new NokiaPCSDKException(errorCode);
                }

                if (nCount > 0)
                {
                    deviceList = new CONAPI_DEVICE[nCount];
                    // Cleared first, so a search that picks nothing leaves it empty and reaches
                    // the throw below.
                    this.deviceSN = null;

                    IntPtr ptrDevices = Marshal.AllocCoTaskMem(nCount * Marshal.SizeOf(typeof(CONAPI_DEVICE)));
                    try
                    {
                        errorCode = CONADeviceManagement.CONAGetDevices(dmHandle, ref nCount, ptrDevices);
                        if (errorCode < 0)
                        {
                            // Freed and zeroed before throwing, so the finally block does not hand
                            // an unfilled block to CONAFreeDeviceStructure.
                            Marshal.FreeCoTaskMem(ptrDevices);
                            ptrDevices = IntPtr.Zero;
                            throw new NokiaPCSDKException(errorCode);
                        }

                        unsafe
                        {
                            byte* pDevices = (byte*)ptrDevices;

                            for (int i = 0; i < nCount; i++)
                            {
                                byte* pDevice = pDevices + i * Marshal.SizeOf(typeof(CONAPI_DEVICE));
                                CONAPI_DEVICE itemDevice = (CONAPI_DEVICE)
                                    Marshal.PtrToStructure((IntPtr)pDevice, typeof(CONAPI_DEVICE));
                                deviceList[i] = itemDevice;

                                if (itemDevice.iNumberOfItems > 0)
                                {
                                    CONAPI_CONNECTION_INFO conn =
                                        (CONAPI_CONNECTION_INFO)
                                        Marshal.PtrToStructure(itemDevice.pItems, typeof(CONAPI_CONNECTION_INFO));
                                    string address = conn.pstrAddress;
                                    if (!String.IsNullOrEmpty(address) && address.StartsWith(@"0\", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        address = address.Remove(0, 2);
                                    }

                                    // An address match takes that device's serial and ends the
                                    // loop; the deviceSN parameter is overwritten too.
                                    if (deviceId.EndsWith(address, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        this.deviceSN = itemDevice.pstrSerialNumber;
                                        deviceSN = itemDevice.pstrSerialNumber;
                                        break;
                                    }
                                }


                                // Reached when a device does not match by address. With an empty
                                // deviceSN argument, the loop stops at the first device and takes
                                // its serial, so later devices are never tried. With a non-empty
                                // argument, the loop goes on until some device's serial equals it
                                // exactly.
                                if (String.IsNullOrEmpty(deviceSN))
                                {
                                    Trace.WriteLine("deviceSerialNumber is null");
                                    this.deviceSN = itemDevice.pstrSerialNumber;
                                    break;
                                }
                                else if (itemDevice.pstrSerialNumber == deviceSN)
                                {
                                    Trace.WriteLine(@"deviceSerialNumber isn't null, and connect successfully!");
                                    this.deviceSN = deviceSN;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (ptrDevices != IntPtr.Zero)
                        {
                            CONADeviceManagement.CONAFreeDeviceStructure(nCount, ptrDevices);
                            Marshal.FreeCoTaskMem(ptrDevices);
                        }
                    }

                    // Still empty when nothing matched, or when the picked device had an empty
                    // serial.
                    if (String.IsNullOrEmpty(this.deviceSN))
                    {
                        Trace.WriteLine("Can't Find Special Device!, current deviceSerialNumber which is used to connect is wrong!");
                        throw new SymbianConnectDeviceException("Can't Find Special Device!");
                    }
                }
                else
                {
                    Trace.WriteLine("current mobile can't be recognized！ Can't Find connecting Special Device!");
                    return false;
                }
            }
            catch (NokiaPCSDKException ex)
            {
                // Only the exception type thrown on negative SDK codes in this method becomes
                // false; SymbianConnectDeviceException and any other exception reach the caller.
                Trace.WriteLine(String.Format("Connect Device Failed! {0}", ex.Message));
                return false;
            }

            // errorCode here comes from CONAGetDevices, whose negative results have already
            // thrown, so reaching this line returns true.
            return errorCode >= 0;
        }

        /// <summary>
        /// 和设备断开连接
        /// </summary>
        public bool DisConnect()
        {
            // Only clears the instance's serial; the shared native session stays open.
            deviceSN = String.Empty;
            return true;
        }

        #endregion Public Functions

        #region Public Static Events

        /// <summary>
        /// Static, so every subscriber sees every device's notifications, whichever instance it
        /// came from; WaitOnlineTask subscribes and unsubscribes per wait.
        /// </summary>
        public static event DeviceNotifyEventHandler DeviceNotify;

        #endregion Public Static Events

        #region Private Methods

        private static void OnDeviceNotify(string sn, bool arrival)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            DeviceNotifyEventHandler handler = DeviceNotify;
            if (handler != null)
                handler(null, new DeviceNotifyEventArgs(sn, arrival));
        }

        /// <summary>
        /// Uses dmHandle as it is, without calling Init. On a non-negative code it parses
        /// pstrSWVersion, and Version's constructor throws when that text is not in a dotted
        /// numeric form. On a negative code it returns Version(), which is 0.0.
        /// </summary>
        public Version GetDeviceVersion(string sn)
        {
            CONAPI_DEVICE_GEN_INFO info;
            int nCode = CONADeviceManagement.CONAGetDeviceInfo(dmHandle, sn,
                0x00010000, out info);

            return nCode >= 0 ? new Version(info.pstrSWVersion) : new Version();
        }

        /// <summary>
        /// FixPSN may replace psn with the serial matched by address, and its own false result is
        /// ignored, so the existence check then runs on the caller's psn. Whether a device exists
        /// comes only from CONAGetDevice's code.
        /// </summary>
        private bool CheckDeviceExistsWorker(string deviceId, ref  string psn)
        {
            if (Init())
            {
                FixPSN(deviceId, ref psn);
                CONAPI_DEVICE itemDevice;
                int errorCode = CONADeviceManagement.CONAGetDevice(dmHandle, psn, 
                    out itemDevice);
                return errorCode >= 0;

            }
            return false;
        }

        /// <summary>
        /// Any exception, including a failed library load or a missing device, becomes false after
        /// a trace line.
        /// </summary>
        public bool CheckDeviceExists(string deviceId, ref string psn)
        {
            try
            {
                return CheckDeviceExistsWorker(deviceId, ref psn);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CheckDeviceExists Error:" + ex.Message);
                return false;
            }
        }

        #endregion Private Methods
    }

    class PCSuitFormat
    {
        public PCSuitFormat()
        {
        }

        /// <summary>
        /// Serializes obj with BinaryFormatter into a memory stream; a type not marked serializable
        /// makes Serialize throw.
        /// </summary>
        public static byte[] ObjectToBytes<T>(T obj)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.Serialize(ms, obj);
                    return ms.GetBuffer();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reverses ObjectToBytes; the cast throws InvalidCastException when the stored object is
        /// not a T.
        /// </summary>
        public static T BytesToObject<T>(byte[] arrBytes)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(arrBytes))
                {
                    System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    return (T)formatter.Deserialize(ms);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 转换日期格式
        /// </summary>
        /// <param name="dateCurrent">DateTime格式的日期</param>
        /// <param name="pimDate">CA_DATA_DATE结构体</param>
        public static void ConvertDateTime2CADataDate(DateTime dateCurrent, ref CA_DATA_DATE pimDate)
        {
            // The local value is kept because the daylight-saving and offset lookups need local
            // time, while the struct fields store UTC.
            DateTime dateLocal = dateCurrent;
            // A DateTime whose Kind is Utc is returned unchanged, so UTC input also works.
            dateCurrent = TimeZone.CurrentTimeZone.ToUniversalTime(dateCurrent);
            pimDate.iSize = Marshal.SizeOf(pimDate);
            pimDate.wYear = (ushort)dateCurrent.Year;
            pimDate.bMonth = (byte)dateCurrent.Month;
            pimDate.bDay = (byte)dateCurrent.Day;
            pimDate.bHour = (byte)dateCurrent.Hour;
            pimDate.bMinute = (byte)dateCurrent.Minute;
            pimDate.bSecond = (byte)dateCurrent.Second;
            if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(dateLocal))
            {
                pimDate.lBias = 60;
            }
            else
            {
                pimDate.lBias = 0;
            }
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(dateLocal);
            // Example: in a zone at UTC+2 during daylight time, lBias is 60 and lTimeZoneBias is
            // 120 - 60 = 60, the zone's standard offset in minutes.
            pimDate.lTimeZoneBias = (int)(utcOffset.TotalMinutes) - pimDate.lBias;
        }

        /// <summary>
        ///  获取联系人GENERAL数据
        /// </summary>
        /// <param name="iCount">GENERAL数据项的个数</param>
        /// <param name="strNote">Note</param>
        /// <returns>返回联系人GENERAL数据</returns>
        public static IntPtr GetContactGeneralBuffer(int iCount, string strNote)
        {
            // Builds an array of iCount fields in which only the first is filled, with a note,
            // when strNote is non-empty; the rest stay zeroed. All iCount entries are copied into
            // one CoTaskMem block, and the note string is a separate CoTaskMem copy.
            // FreeCADataItems releases both. iCount must be at least 1 when strNote is non-empty,
            // and a null strNote throws.
            CA_DATA_ITEM[] fields = new CA_DATA_ITEM[iCount];
            int itemCount = 0;

            if (strNote.Length > 0)
            {
                fields[itemCount].iSize = Marshal.SizeOf(typeof(CA_DATA_ITEM));
                fields[itemCount].iFieldType = (int)CA_FieldType.GENERAL;
                fields[itemCount].iFieldSubType = (int)CA_FieldSubType.GENERAL_NOTE;
                fields[itemCount].pCustomData = Marshal.StringToCoTaskMemUni(strNote);
                itemCount++;
            }

            unsafe
            {
                // alloc CA_DATA_ITEMs
                int nItemsSize = iCount * Marshal.SizeOf(typeof(CA_DATA_ITEM));
                // The caller owns this block; the four arrays of a CA_DATA_CONTACT are released
                // together by FreeContactWriteBuffers.
                CA_DATA_ITEM* pItems = (CA_DATA_ITEM*)Marshal.AllocCoTaskMem(nItemsSize);
                CA_DATA_ITEM* p = pItems;
                for (int i = 0; i < iCount; i++)
                {
                    *p = fields[i];
                    p++;
                }

                return (IntPtr)pItems;
            }
        }

        /// <summary>
        /// Frees every non-zero pCustomData among the first count entries, then the block itself; a
        /// zero pointer does nothing. Entries must hold CoTaskMem allocations, such as those made
        /// by the builder methods here.
        /// </summary>
        private static void FreeCADataItems(IntPtr pfields, int count)
        {
            unsafe
            {
                CA_DATA_ITEM* pField = (CA_DATA_ITEM*)pfields;

                if (pField != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        IntPtr pData = pField->pCustomData;
                        if (pData != IntPtr.Zero)
                        {
                            Marshal.FreeCoTaskMem(pData);
                        }
                        pField++;
                    }

                    Marshal.FreeCoTaskMem(pfields);
                }
            }
        }

        public static void FreeContactWriteBuffers(ref CA_DATA_CONTACT dataContact)
        {
            // Each count is the byte field stored next to its pointer, so a contact's four arrays
            // are freed with the same counts the library was given.
            FreeCADataItems(dataContact.pPIFields, dataContact.bPICount);
            FreeCADataItems(dataContact.pAddressFields, dataContact.bAddressCount);
            FreeCADataItems(dataContact.pGeneralFields, dataContact.bGeneralCount);
            FreeCADataItems(dataContact.pNumberFields, dataContact.bNumberCount);
        }

        /// <summary>
        /// All date fields and both biases must be zero; iSize is not compared, so a struct sized
        /// by the helpers above still counts as empty.
        /// </summary>
        public static bool IsEmptyPIMDate(CA_DATA_DATE pimDate)
        {
            if (pimDate.bDay == 0
                && pimDate.lTimeZoneBias == 0
                && pimDate.bHour == 0
                && pimDate.bMinute == 0
                && pimDate.bMonth == 0
                && pimDate.bSecond == 0
                && pimDate.lBias == 0
                && pimDate.wYear == 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 转换PIM日期格式 通用
        /// </summary>
        /// <param name="pimDate"></param>
        /// <returns></returns>
        public static DateTime ConvertPIMDataDate(CA_DATA_DATE pimDate)
        {
            // An empty date maps to default(DateTime). Otherwise the fields are taken as UTC and
            // converted to local time, and both bias fields are ignored. A month or day of 0 with
            // other fields set makes the DateTime constructor throw ArgumentOutOfRangeException.
            if (IsEmptyPIMDate(pimDate))
            {
                return new DateTime();
            }
            DateTime dt = new DateTime(Convert.ToInt32(pimDate.wYear), pimDate.bMonth, pimDate.bDay,
                        pimDate.bHour, pimDate.bMinute, pimDate.bSecond, DateTimeKind.Utc);
            dt = dt.ToLocalTime();
            return dt;
        }

        /// <summary>
        /// 得到系统时间CA_DATA_DATE结构体
        /// </summary>
        /// <param name="pimDate"></param>
        public static void GetCurrentPIMDate(ref CA_DATA_DATE pimDate)
        {
            // Same layout as ConvertDateTime2CADataDate, for the current moment: UTC fields, with
            // the bias values taken from the local time.
            DateTime dateTime = DateTime.UtcNow;
            pimDate.iSize = Marshal.SizeOf(pimDate);
            pimDate.wYear = (ushort)dateTime.Year;
            pimDate.bMonth = (byte)dateTime.Month;
            pimDate.bDay = (byte)dateTime.Day;
            pimDate.bHour = (byte)dateTime.Hour;
            pimDate.bMinute = (byte)dateTime.Minute;
            pimDate.bSecond = (byte)dateTime.Second;
            pimDate.lBias = TimeZone.CurrentTimeZone.IsDaylightSavingTime(dateTime.ToLocalTime()) ? 60 : 0;
            pimDate.lTimeZoneBias = (int)TimeZone.CurrentTimeZone.GetUtcOffset(dateTime.ToLocalTime()).TotalMinutes - pimDate.lBias;
        }

        /// <summary>
        /// 获取PIM数据Buffer中字符串
        /// </summary>
        /// <param name="pimData"></param>
        /// <returns></returns>
        public static string GetStringFromPIMData(CA_DATA_ITEM pimData)
        {
            // Reads a zero-terminated UTF-16 string; a zero pointer gives null.
            return Marshal.PtrToStringUni(pimData.pCustomData);
        }

        /// <summary>
        /// 获取PIM数据Buffer中的图片
        /// </summary>
        /// <param name="pimData"></param>
        /// <returns></returns>
        public static CA_DATA_PICTURE GetPictureFromPIMData(CA_DATA_ITEM pimData)
        {
            // The caller must choose this reader after the field type, since PtrToStructure
            // reinterprets whatever pCustomData points to.
            return (CA_DATA_PICTURE)Marshal.PtrToStructure(pimData.pCustomData, typeof(CA_DATA_PICTURE));
        }

        /// <summary>
        /// 获取PIM数据Buffer中的日期 
        /// </summary>
        /// <param name="pimData"></param>
        /// <returns></returns>
        public static CA_DATA_DATE GetDateFromPIMData(CA_DATA_ITEM pimData)
        {
            return (CA_DATA_DATE)Marshal.PtrToStructure(pimData.pCustomData, typeof(CA_DATA_DATE));
        }

        /// <summary>
        /// 获取PIM数据Buffer中的的国家地区
        /// </summary>
        /// <param name="pimData"></param>
        /// <returns></returns>
        public static CA_DATA_POSTAL_ADDRESS GetAddressFromPIMData(CA_DATA_ITEM pimData)
        {
            CA_DATA_POSTAL_ADDRESS postalAddr = (CA_DATA_POSTAL_ADDRESS)Marshal.PtrToStructure(pimData.pCustomData, typeof(CA_DATA_POSTAL_ADDRESS));
            return postalAddr;
        }

        /// <summary>
        /// 获取会议Description和Location
        /// </summary>
        /// <param name="strDescription"></param>
        /// <param name="strLocation"></param>
        /// <param name="iCount"></param>
        /// <returns></returns>
        public static IntPtr GetMeetingDescriptionLocationBuffer(string strDescription, string strLocation, int iCount)
        {
            // Fills description first, then location, skipping empty ones. For example, with an
            // empty description and location "Room", "Room" goes in entry 0. iCount must be at
            // least the number of non-empty strings, and entries past them stay zeroed. The block
            // and strings are CoTaskMem allocations for FreeCADataItems to release.
            CA_DATA_ITEM[] fields = new CA_DATA_ITEM[iCount];
            int itemCount = 0;

            if (!string.IsNullOrEmpty(strDescription))
            {
                fields[itemCount].iSize = Marshal.SizeOf(typeof(CA_DATA_ITEM));
                fields[itemCount].iFieldType = (int)CA_FieldType.CA_EVENT;
                fields[itemCount].iFieldSubType = (int)CA_FieldSubType.EVENT_DESCRIPTION;
                fields[itemCount].pCustomData = Marshal.StringToCoTaskMemUni(strDescription);
                itemCount++;
            }

            if (!string.IsNullOrEmpty(strLocation))
            {
                fields[itemCount].iSize = Marshal.SizeOf(typeof(CA_DATA_ITEM));
                fields[itemCount].iFieldType = (int)CA_FieldType.CA_EVENT;
                fields[itemCount].iFieldSubType = (int)CA_FieldSubType.EVENT_LOCATION;
                fields[itemCount].pCustomData = Marshal.StringToCoTaskMemUni(strLocation);
                itemCount++;
            }

            unsafe
            {
                // alloc CA_DATA_ITEMs
                int nItemsSize = iCount * Marshal.SizeOf(typeof(CA_DATA_ITEM));
                CA_DATA_ITEM* pItems = (CA_DATA_ITEM*)Marshal.AllocCoTaskMem(nItemsSize);
                CA_DATA_ITEM* p = pItems;
                for (int i = 0; i < iCount; i++)
                {
                    *p = fields[i];
                    p++;
                }

                return (IntPtr)pItems;
            }
        }

        /// <summary>
        /// 通过电话号码信息获取CA_DATA_ADDRESS
        /// </summary>
        /// <param name="numbers"></param>
        /// <returns></returns>
        public static IntPtr GetSMSAddressBufferFromNumbers(string[] numbers)
        {
            // One GSM address entry per number, each string copied to CoTaskMem and pointed to
            // from pstrAddress. An empty array allocates a zero-size block, and a null array
            // throws. The strings and the block are freed with FreeCoTaskMem.
            int nAddressSize = Marshal.SizeOf(typeof(CA_DATA_ADDRESS));
            unsafe
            {
                // alloc CA_DATA_ADDRESS
                CA_DATA_ADDRESS* pAddresses = (CA_DATA_ADDRESS*)Marshal.AllocCoTaskMem(numbers.Length * nAddressSize);
                CA_DATA_ADDRESS* p = pAddresses;
                for (int i = 0; i < numbers.Length; i++)
                {
                    p->iSize = nAddressSize;
                    p->iAddressInfo = (int)CAPI_SMS_ADDRESS_INFO.GSM_ADDRESS_INFO;
                    p->pstrAddress = Marshal.StringToCoTaskMemUni(numbers[i]);
                    p++;
                }

                return (IntPtr)pAddresses;
            }
        }

    }
}
