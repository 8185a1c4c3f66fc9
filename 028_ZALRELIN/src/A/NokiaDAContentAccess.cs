/*
 * Declares P/Invoke signatures for the DAAPI content-access library and the ConnAPI
 * device-management library, together with integer code tables, bit-field helpers, error-code
 * bases and exception types used around them. Several managed overloads bind the same native entry
 * point with different parameter types, so one native function can be called with either a raw
 * pointer or a specific struct passed by ref. Native calls return int status codes. The two
 * managed wrappers in the device-management class obtain a native buffer, copy it into a managed
 * struct with PtrToStructure, and then hand the native memory back through the library's matching
 * free call.
 */
using System;
using System.Runtime.InteropServices;

namespace A
{
    class NokiaDAContentAccess
    {
        /// <summary>
        /// Three consecutive codes, 30 to 32; the device-management class declares the same three
        /// values as short.
        /// </summary>
        public const int ax = 30;

        public const int ay = 31;

        public const int az = 32;

        /// <summary>
        /// Every DAAPI binding sets SetLastError, so Marshal.GetLastWin32Error can be read after a
        /// call. ExactSpelling makes the runtime look up only the given entry point name, with no A
        /// or W suffix probing.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAAPI_Initialize")]
        public static extern int I(int version, int reserved);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAAPI_Terminate")]
        public static extern int I(int reserved);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAGetAPIVersion")]
        public static extern int Z();

        /// <summary>
        /// media is passed by ref, so the native side can change the caller's variable. The handle
        /// comes back through out as a pointer-sized value.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "DAOpenCA")]
        public static extern int I(string deviceId, ref int media, int target, out nint handle);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "DACloseCA")]
        public static extern int I(nint handle);

        /// <summary>
        /// Two bindings of CAGetFolderInfo: this one takes a raw pointer to memory the caller
        /// manages, the next lets the marshaler fill a BXJ struct in place.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAGetFolderInfo")]
        public static extern int AB(nint handle, nint folderInfo);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAGetFolderInfo")]
        public static extern int I(nint handle, ref BXJ folderInfo);

        /// <summary>
        /// Freeing is bound the same two ways as the call that fills the structure, so memory
        /// obtained through the pointer overload should be released through the pointer overload,
        /// and likewise for BXJ.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeFolderInfoStructure")]
        public static extern int Z(nint folderInfo);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeFolderInfoStructure")]
        public static extern int I(ref BXJ folderInfo);

        /// <summary>
        /// The ID list is filled by ref into a DXJ and released through the CAFreeIdListStructure
        /// binding, which takes the same struct by ref.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAGetIDList")]
        public static extern int I(nint handle, int target, int options, ref DXJ idList);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeIdListStructure")]
        public static extern int I(ref DXJ idList);

        /// <summary>
        /// The operation handle comes back through out; the item, field and folder bindings that
        /// follow take a handle of this kind as their first argument.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CABeginOperation")]
        public static extern int I(nint handle, int options, out nint operationHandle);

        /// <summary>
        /// CAReadItem is bound five times, differing only in the type of the data argument: a raw
        /// pointer or one of four structs by ref. The caller picks the overload whose struct
        /// matches what the native side writes for the dataType passed.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAReadItem")]
        public static extern int I(nint operationHandle, ref CXJ itemId, int options, int dataType, nint data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAReadItem")]
        public static extern int I(nint operationHandle, ref CXJ itemId, int options, int dataType, ref UWJ data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAReadItem")]
        public static extern int I(nint operationHandle, ref CXJ itemId, int options, int dataType, ref VWJ data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAReadItem")]
        public static extern int I(nint operationHandle, ref CXJ itemId, int options, int dataType, ref TWJ data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAReadItem")]
        public static extern int I(nint operationHandle, ref CXJ itemId, int options, int dataType, ref RWJ data);

        /// <summary>
        /// CAWriteItem has two bindings: a raw pointer for arbitrary data, or an RWJ passed by ref.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAWriteItem")]
        public static extern int Z(nint operationHandle, ref CXJ itemId, int options, int dataType, nint data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAWriteItem")]
        public static extern int Z(nint operationHandle, ref CXJ itemId, int options, int dataType, ref RWJ data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CADeleteItem")]
        public static extern int I(nint operationHandle, ref CXJ itemId, int options);

        /// <summary>
        /// CAWriteField and CADeleteField share one shape: the field is described by a QWJ passed
        /// by ref.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAWriteField")]
        public static extern int I(nint operationHandle, ref CXJ itemId, int options, ref QWJ field);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CADeleteField")]
        public static extern int Z(nint operationHandle, ref CXJ itemId, int options, ref QWJ field);

        /// <summary>
        /// Folder names are marshaled as null-terminated UTF-16 strings through the explicit LPWStr
        /// attribute.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CARenameFolder")]
        public static extern int I(nint operationHandle, ref CXJ folderId, [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CACreateFolder")]
        public static extern int Z(nint operationHandle, ref CXJ folderId, [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CADeleteFolder")]
        public static extern int I(nint operationHandle, ref CXJ folderId);

        /// <summary>
        /// Results are passed as a raw pointer, so any buffer behind it is allocated and read by
        /// the caller.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CACommitOperations")]
        public static extern int BB(nint operationHandle, nint results);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAEndOperation")]
        public static extern int AB(nint operationHandle);

        /// <summary>
        /// CAFreeItemData mirrors the CAReadItem overloads. [In] ref passes the struct's address to
        /// native code without copying changes back into the managed struct.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeItemData")]
        public static extern int Z(nint handle, int dataType, nint data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeItemData")]
        public static extern int I(nint handle, int dataType, [In] ref UWJ data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeItemData")]
        public static extern int I(nint handle, int dataType, [In] ref VWJ data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeItemData")]
        public static extern int I(nint handle, int dataType, [In] ref TWJ data);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CAFreeItemData")]
        public static extern int I(nint handle, int dataType, [In] ref RWJ data);

        /// <summary>
        /// The delegate is marshaled to a native function pointer. The caller must keep the
        /// delegate object referenced for as long as native code may invoke it, because marshaling
        /// alone does not keep it alive.
        /// </summary>
        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CARegisterNotifyCallback")]
        public static extern int I(nint handle, int state, EXJ callback);

        [DllImport("DAAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CARegisterOperationCallback")]
        public static extern int I(nint operationHandle, int state, FXJ callback);
    }

    class ZWJ
    {
        /// <summary>
        /// Codes 1 to 8 in sequence, followed by further groups that restart at 1.
        /// </summary>
        public const int I = 1;
        public const int Z = 2;
        public const int AB = 3;
        public const int BB = 4;
        public const int CB = 5;
        public const int DB = 6;
        public const int EB = 7;
        public const int FB = 8;

        /// <summary>
        /// Each value in this group is a distinct bit, so values can be combined with |, for
        /// example 1 | 8 | 256 = 265.
        /// </summary>
        public const int GB = 1;
        public const int HB = 2;
        public const int IB = 4;
        public const int JB = 8;
        public const int KB = 256;
        public const int LB = 512;
        public const int MB = 1024;

        public const int NB = 1;
        public const int OB = 2;
        public const int PB = 4;

        public const int QB = 1;

        public const int RB = 1;
        public const int SB = 2;
        public const int TB = 3;
        public const int UB = 4;
        public const int VB = 5;
        public const int WB = 6;
        public const int XB = 7;
        public const int YB = 8;
    }

    // conn interop
    class NokiaCONADeviceManagement
    {
        public const short bk = 30;

        public const short bl = 31;

        public const short bm = 32;

        /// <summary>
        /// This import uses Unicode while most ConnAPI imports use Ansi. With ExactSpelling set,
        /// CharSet changes only how unattributed string parameters are marshaled.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "DMAPI_Initialize")]
        public static extern int I(int version, int reserved);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "DMAPI_Terminate")]
        public static extern int I(int reserved);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "DMAPI_GetAPIVersion")]
        public static extern int Z();

        /// <summary>
        /// handle is passed by ref, so the native side writes the opened handle into the caller's
        /// variable.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAOpenDM")]
        public static extern int I(ref nint handle);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONACloseDM")]
        public static extern int I(nint handle);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAGetDeviceCount")]
        public static extern int I(nint handle, out int count);

        /// <summary>
        /// count is passed by ref, so the native side can both read it and update it. devices is a
        /// buffer supplied by the caller.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAGetDevices")]
        public static extern int I(nint handle, ref int count, nint devices);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAGetDevice")]
        public static extern int I(nint handle, [MarshalAs(UnmanagedType.LPWStr)] string serialNumber, nint device);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAFreeDeviceStructure")]
        public static extern int I(int count, nint devices);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONARefreshDeviceList")]
        public static extern int Z(nint handle, int options);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CONARenameFriendlyName")]
        public static extern int Z(nint handle, [MarshalAs(UnmanagedType.LPWStr)] string serialNumber, [MarshalAs(UnmanagedType.LPWStr)] string friendlyName);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONARegisterNotifyCallback")]
        public static extern int I(nint handle, int state, PXJ callback);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CONARegisterDMNotifyIF")]
        public static extern int I(nint handle, int state, CYJ notify);

        /// <summary>
        /// connections receives a native pointer and count an entry count; the pair is later handed
        /// together to CONAFreeConnectionInfoStructures.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CONASearchDevices")]
        public static extern int I(nint handle, int options, int timeout, QXJ callback, ref int count, ref nint connections);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAFreeConnectionInfoStructures")]
        public static extern int I(int count, ref nint connections);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAChangeDeviceTrustedState")]
        public static extern int I(nint handle, int trustedState, [MarshalAs(UnmanagedType.LPWStr)] string address, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string reserved);

        /// <summary>
        /// Although the import's CharSet is Ansi, the explicit LPWStr attribute still marshals
        /// serialNumber as UTF-16.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAGetDeviceInfo")]
        public static extern int I(nint handle, [MarshalAs(UnmanagedType.LPWStr)] string serialNumber, int infoType, ref nint info);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, EntryPoint = "CONAFreeDeviceInfoStructure")]
        public static extern int AB(int infoType, nint info);

        /// <summary>
        /// Allocates a COM task-memory buffer sized for the struct type returned by QYJ.I() and has
        /// CONAGetDevice fill it. On a non-negative status it copies the buffer into a managed JXJ,
        /// then passes the buffer with count 1 to the free binding. The finally block always
        /// releases the buffer itself with FreeCoTaskMem.
        /// </summary>
        public static int I(nint handle, string serialNumber, out JXJ device)
        {
            int result = 0;
            nint buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(Type.GetTypeFromHandle(QYJ.I())));
            try
            {
                result = NokiaCONADeviceManagement.I(handle, serialNumber, buffer);
                // Any non-negative status counts as success here, whereas the info wrapper below
                // requires exactly 0.
                if (result >= 0)
                {
                    device = (JXJ)Marshal.PtrToStructure(buffer, Type.GetTypeFromHandle(QYJ.I()));
                    NokiaCONADeviceManagement.I(1, buffer);
                }
                else
                {
                    // On failure the out value starts as default(JXJ) and RYJ.I then receives it
                    // by ref.
                    device = default(JXJ);
                    RYJ.I(ref device);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
            return result;
        }

        /// <summary>
        /// Here the library allocates the buffer and returns its address through ref. The struct is
        /// copied out first, and the buffer is then handed back through AB with the constant 65536
        /// as its type argument.
        /// </summary>
        public static int I(nint handle, string serialNumber, int infoType, out KXJ info)
        {
            nint buffer = IntPtr.Zero;
            int result = NokiaCONADeviceManagement.I(handle, serialNumber, infoType, ref buffer);
            if (result == 0)
            {
                // The copy uses the type handle from OYJ.I() and is cast to KXJ.
                info = (KXJ)Marshal.PtrToStructure(buffer, Type.GetTypeFromHandle(OYJ.I()));
                NokiaCONADeviceManagement.AB(65536, buffer);
            }
            else
            {
                // On any non-zero status, info starts as default(KXJ) and PYJ.I then receives it
                // by ref.
                info = default(KXJ);
                PYJ.I(ref info);
            }
            return result;
        }
    }

    class NokiaCADataDefinitions
    {
        /// <summary>
        /// Integer codes in small groups that mostly restart at 1; IB, JB and KB (16, 32, 64) are
        /// single bits.
        /// </summary>
        public const int b = 1;
        public const int c = 2;
        public const int d = 3;
        public const int f = 4;
        public const int g = 5;

        public const int h = 6;

        public const int EB = 1;

        public const int FB = 2;

        public const int GB = 1;

        public const int HB = 2;

        public const int IB = 16;

        public const int JB = 32;

        public const int KB = 64;

        public const int LB = 1;

        public const int MB = 3;

        public const int NB = 1;

        public const int OB = 2;

        public const int PB = 3;

        public const int QB = 4;

        public const int RB = 5;

        public const int SB = 6;

        public const int TB = 16;

        public const int UB = 1;

        public const int VB = 2;

        public const int WB = 2;

        public const int XB = 4;

        public const int YB = 5;

        public const int ZB = 6;

        public const int AC = 7;

        public const int CC = 9;

        public const int EC = 12;

        public const int FC = 1;

        public const int GC = 2;

        public const int HC = 1;

        public const int IC = 2;

        public const int JC = 3;

        public const int LC = 4;

        public const int MC = 5;

        public const int NC = 6;

        public const int OC = 7;

        public const int PC = 1;

        public const int QC = 2;

        public const int RC = 3;

        public const int SC = 4;

        public const int TC = 16;

        /// <summary>
        /// UC to YC run from 0 to 4; it is the only group here that starts at 0.
        /// </summary>
        public const int UC = 0;

        public const int VC = 1;

        public const int WC = 2;

        public const int XC = 3;

        public const int YC = 4;

        public const int ZC = 1;

        public const int AD = 2;

        public const int BD = 3;

        public const int CD = 1;

        public const int DD = 2;

        public const int ED = 1;

        public const int FD = 2;

        public const int GD = 3;

        public const int JD = 1;

        public const int KD = 2;

        public const int LD = 3;

        public const int MD = 4;

        public const int ND = 5;

        public const int OD = 6;

        public const int PD = 7;

        public const int QD = 8;

        public const int RD = 9;

        public const int TD = 10;

        public const int UD = 11;

        public const int VD = 12;

        public const int WD = 13;

        public const int XD = 14;

        public const int YD = 15;

        public const int ZD = 19;

        public const int AE = 20;

        /// <summary>
        /// BE to TE fall in steps of 16 that can be read with Z, which keeps bits 4-7 in place:
        /// Z(97) = 96 and Z(114) = 112.
        /// </summary>
        public const int BE = 32;

        public const int CE = 33;

        public const int DE = 34;

        public const int EE = 35;

        public const int FE = 36;

        public const int GE = 37;

        public const int HE = 48;

        public const int IE = 64;

        public const int JE = 65;

        public const int KE = 66;

        public const int LE = 80;

        public const int ME = 81;

        public const int NE = 82;

        public const int OE = 96;

        public const int PE = 97;

        public const int QE = 98;

        public const int RE = 112;

        public const int SE = 113;

        public const int TE = 114;

        /// <summary>
        /// From UE on, the values start at 256, 512 and 768, matching the 4-bit field in bits 8-11
        /// that AB extracts: AB(769) = 3, and AF = 272 gives AB = 1 and Z = 16.
        /// </summary>
        public const int UE = 256;

        public const int VE = 257;

        public const int WE = 258;

        public const int XE = 259;

        public const int YE = 260;

        public const int ZE = 261;

        public const int AF = 272;

        public const int CF = 273;

        public const int DF = 274;

        public const int EF = 288;

        public const int FF = 289;

        public const int GF = 304;

        public const int HF = 512;

        public const int IF = 513;

        public const int JF = 514;

        public const int KF = 515;

        public const int LF = 768;

        public const int MF = 769;

        public const int NF = 770;

        public const int OF = 771;

        public const int PF = 772;
        public static int I(int value)
        {
            return value & 15;
        }

        public static int Z(int value)
        {
            return value & 240;
        }

        public static int AB(int value)
        {
            return (value & 3840) >> 8;
        }

        public static int BB(int value)
        {
            return (value & 61440) >> 12;
        }

        /// <summary>
        /// The setters only OR bits in and never clear them, so a field must be zero beforehand or
        /// the old and new values merge: setting 3 over an existing 4 in bits 0-3 leaves 7.
        /// </summary>
        public static void I(ref int value, int part)
        {
            value |= part & 15;
        }

        /// <summary>
        /// part is masked with 240 without shifting, so it must already sit in bits 4-7: passing 3
        /// sets nothing, while passing 0x30 stores 3 in that field.
        /// </summary>
        public static void Z(ref int value, int part)
        {
            value |= part & 240;
        }

        /// <summary>
        /// part is cut to 4 bits before the shift, so 0x13 stores only 3 in bits 8-11.
        /// </summary>
        public static void AB(ref int value, int part)
        {
            value |= (part & 15) << 8;
        }

        public static void BB(ref int value, int part)
        {
            value |= (part & 15) << 12;
        }

        /// <summary>
        /// CB and DB split the low 16 bits into bytes: for 0x1234, CB gives 0x34 = 52 and DB gives
        /// 0x12 = 18.
        /// </summary>
        public static int CB(int value)
        {
            return value & 255;
        }

        /// <summary>
        /// Unlike the 4-bit setters, part is not masked, so a value above 255 spills into bits 8
        /// and up.
        /// </summary>
        public static void CB(ref int value, int part)
        {
            value |= part;
        }

        public static int DB(int value)
        {
            return (value >> 8) & 255;
        }

        public static void DB(ref int value, int part)
        {
            // part is shifted without a mask, so any bits above the low byte move into bits 16 and
            // up.
            value |= part << 8;
        }
    }

    public class FWJ
    {
        public static int I = -2145910784;

        public static int Z = I + 1;

        public static int AB = I + 2;

        public static int BB = I + 3;
    }
    // standard exceptions

    class DWJ : System.Exception
    {
        /// <summary>
        /// Formats the string at byte offset 1 of NYJ's table with errorCode as its single
        /// argument. errorCode is also stored as HResult so callers can test the numeric code
        /// rather than the text.
        /// </summary>
        internal DWJ(int errorCode) : base(string.Format(NYJ.I(1), errorCode))
        {
            base.HResult = errorCode;
        }

        internal DWJ(int errorCode, string message) : base(message)
        {
            base.HResult = errorCode;
        }
    }

    class EWJ : System.Exception
    {
        /// <summary>
        /// The message is the string at byte offset 86 of NYJ's table.
        /// </summary>
        internal EWJ() : base(NYJ.I(86))
        {
        }
    }

    /// <summary>
    /// Base of the three exceptions below, each of which fixes HResult to one of FWJ's derived
    /// codes and keeps the caller's message.
    /// </summary>
    public class GWJ : System.Exception
    {
        public GWJ(int errorCode, string message) : base(message)
        {
            base.HResult = errorCode;
        }
    }

    public class HWJ : GWJ
    {
        /// <summary>
        /// FWJ.Z is read when each constructor runs, so the HResult follows the field's current
        /// value.
        /// </summary>
        public HWJ(string message) : base(FWJ.Z, message)
        {
        }
    }

    public class IWJ : GWJ
    {
        public IWJ(string message) : base(FWJ.AB, message)
        {
        }
    }

    public class JWJ : GWJ
    {
        public JWJ(string message) : base(FWJ.BB, message)
        {
        }
    }
}
