/*
 * Attaches wipe and scan services to a device connection and declares the types that go with them:
 * COM interfaces, callback delegates, marshaled structs, enums, exceptions, and small static
 * helpers. PelmeVia is built around a CBI owner. It registers itself, plus factory callbacks for
 * the wipe and scan managers, in the owner's connection, which is cast to IServiceContainer. It
 * also keeps an NLJ tracker fed from the connection's EE state. That tracker is refreshed whenever
 * the connection's ND event reports one of two YVD results. Both managers are created lazily and
 * share that one tracker. Dispose undoes the registrations, so callers should dispose each
 * instance once they are done with the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
namespace A
{
    /// <summary>
    /// Value type holding two longs, ten ints and one string. With C#'s default sequential layout
    /// for structs, the field order here is the layout used when it is marshaled, so reordering
    /// fields changes what native code sees.
    /// </summary>
    public struct SNJ
    {
        public long I;
        public long Z;
        public int iu;
        public int iv;
        public int AB;
        public int BB;
        public int CB;
        public int DB;
        public int EB;
        public int FB;
        public int GB;
        public int HB;
        /// <summary>
        /// When the struct is marshaled, this string crosses the boundary as a COM BSTR rather than
        /// an ANSI or wide char pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string iw;
        /// <summary>
        /// The int argument is ignored. The constructor exists so callers can get an instance whose
        /// string is empty rather than null, since default(SNJ) would leave iw null. Every field
        /// has to be assigned here for the struct constructor to compile.
        /// </summary>
        public SNJ(int unused)
        {
            this.I = 0L;
            Z = 0L;
            iu = 0;
            iv = 0;
            AB = 0;
            BB = 0;
            CB = 0;
            DB = 0;
            EB = 0;
            FB = 0;
            GB = 0;
            iw = string.Empty;
            HB = 0;
        }
    }
    /// <summary>
    /// Reference type bundling a TNJ record with string fields that are each marked for BSTR
    /// marshaling.
    /// </summary>
    public class UNJ
    {
        public TNJ I;
        [MarshalAs(UnmanagedType.BStr)]
        public string jq;
        [MarshalAs(UnmanagedType.BStr)]
        public string Z;
        [MarshalAs(UnmanagedType.BStr)]
        public string AB;
        [MarshalAs(UnmanagedType.BStr)]
        public string BB;
        [MarshalAs(UnmanagedType.BStr)]
        public string CB;
        [MarshalAs(UnmanagedType.BStr)]
        public string DB;
        [MarshalAs(UnmanagedType.BStr)]
        public string EB;
        [MarshalAs(UnmanagedType.BStr)]
        public string FB;
        [MarshalAs(UnmanagedType.BStr)]
        public string GB;
        [MarshalAs(UnmanagedType.BStr)]
        public string HB;
        [MarshalAs(UnmanagedType.BStr)]
        public string IB;
        [MarshalAs(UnmanagedType.BStr)]
        public string JB;
        [MarshalAs(UnmanagedType.BStr)]
        public string KB;
        [MarshalAs(UnmanagedType.BStr)]
        public string LB;
        public UNJ()
        {
            I = default(TNJ);
            this.jq = string.Empty;
            this.Z = string.Empty;
            AB = string.Empty;
            BB = string.Empty;
            CB = string.Empty;
            DB = string.Empty;
            FB = string.Empty;
            GB = string.Empty;
            HB = string.Empty;
            IB = string.Empty;
            JB = string.Empty;
            KB = string.Empty;
            LB = string.Empty;
        }
    }
    /// <summary>
    /// General-purpose exception that only carries a message. It is unrelated to the GOJ hierarchy
    /// declared further down.
    /// </summary>
    public class EOJ : Exception
    {
        public EOJ(string message)
            : base(message)
        {
        }
    }
    /// <summary>
    /// Per-device adapter. Its lifetime is tied to the owner's service container, so one instance
    /// should exist per connection while it is registered.
    /// </summary>
    public class PelmeVia : IDisposable, IWipeDevice
    {
        /// <summary>
        /// Set only through the Device property. Dispose and DeviceInfo dereference it, so they
        /// assume it is non-null.
        /// </summary>
        private CBI owner;
        /// <summary>
        /// Shared by both managers. It is created on the first Device assignment and afterwards
        /// only has its Z state replaced.
        /// </summary>
        private NLJ tracker;
        /// <summary>
        /// Lazily created by WipeManager. It stays null until the property or the container
        /// callback first asks for it.
        /// </summary>
        private IOSWipeManager primaryService;
        private IOSScanManager secondaryService;
        /// <summary>
        /// Assigning a new owner does four things. It creates or updates the tracker with the
        /// owner's EE state, adds this object as IWipeDevice, adds CreateService as the factory for
        /// IWipeManager and IScanManager, and subscribes to ND.
        /// </summary>
        public CBI Device
        {
            get
            {
                return owner;
            }
            set
            {
                // Re-assigning the same owner returns early, so the services are not added twice
                // and the handler is not subscribed a second time.
                if (ReferenceEquals(value, owner))
                {
                    return;
                }
                owner = value;
                // The tracker is built once, on the first assignment (done by the constructor).
                // Later owners only swap in their EE state, so both managers keep holding the same
                // tracker instance.
                if (tracker == null)
                {
                    tracker = new NLJ(((AYE)owner.FC).EE);
                }
                else
                {
                    tracker.Z = ((AYE)owner.FC).EE;
                }
                ((IServiceContainer)owner.FC).AddService(typeof(IWipeDevice), this);
                ((IServiceContainer)owner.FC).AddService(typeof(IWipeManager), new ServiceCreatorCallback(CreateService));
                ((IServiceContainer)owner.FC).AddService(typeof(IScanManager), new ServiceCreatorCallback(CreateService));
                ((UVD)owner.FC).ND += new IWD(OnSyncCompleted);
            }
        }
        /// <summary>
        /// Passes through to the owner's SC, so it throws if no owner has been set.
        /// </summary>
        public OWH DeviceInfo
        {
            get
            {
                return owner.SC;
            }
        }
        public QVD Connection
        {
            get
            {
                return owner.FC;
            }
        }
        /// <summary>
        /// Built on first access and cached, so the property and the container callback hand out
        /// the same instance. It receives this adapter and the shared tracker.
        /// </summary>
        public IWipeManager WipeManager
        {
            get
            {
                if (primaryService == null)
                {
                    primaryService = new IOSWipeManager(this, tracker);
                }
                return primaryService;
            }
        }
        public IScanManager ScanManager
        {
            get
            {
                // Same lazy caching as WipeManager. This service gets the tracker but not the provider.
                if (secondaryService == null)
                {
                    secondaryService = new IOSScanManager(tracker);
                }
                return secondaryService;
            }
        }
        /// <summary>
        /// Internal access to the shared tracker for other code in this assembly.
        /// </summary>
        internal NLJ c_
        {
            get
            {
                return tracker;
            }
        }
        /// <summary>
        /// Goes through the Device setter, so registration and tracker setup happen during
        /// construction. An owner whose FC is not an AYE, an IServiceContainer and a UVD makes the
        /// constructor throw InvalidCastException.
        /// </summary>
        public PelmeVia(CBI owner)
        {
            this.Device = owner;
        }
        /// <summary>
        /// Runs whenever the connection raises ND.
        /// </summary>
        private void OnSyncCompleted(object sender, JWD e)
        {
            // Only the YVD.CB and YVD.BB results refresh the tracker. Every other value is
            // ignored.
            if (e.I == YVD.CB || e.I == YVD.BB)
            {
                // Re-reads EE from the connection rather than from the event args, so the tracker
                // picks up whatever state the connection holds at that moment.
                XYE deviceState = ((AYE)owner.FC).EE;
                tracker.Z = deviceState;
            }
        }
        /// <summary>
        /// Finalizer path. It only calls the DB hook with false, because the service registrations
        /// and the event subscription cannot be undone safely from the finalizer thread.
        /// </summary>
        ~PelmeVia()
        {
            DB(false);
        }
        /// <summary>
        /// Removes the three registrations and unsubscribes. The handler removal works because
        /// delegate equality compares target and method, so a fresh IWD delegate matches the one
        /// that was added.
        /// </summary>
        public void Dispose()
        {
            ((IServiceContainer)owner.FC).RemoveService(typeof(IWipeDevice));
            ((IServiceContainer)owner.FC).RemoveService(typeof(IWipeManager));
            ((IServiceContainer)owner.FC).RemoveService(typeof(IScanManager));
            ((UVD)owner.FC).ND -= new IWD(OnSyncCompleted);
            if (tracker != null)
            {
                tracker.Dispose();
            }
            // Gives subclasses their managed-cleanup hook after the base teardown.
            DB(true);
            // Dispose has already done the cleanup, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Empty extension point. disposing is true when called from Dispose and false when called
        /// from the finalizer.
        /// </summary>
        protected virtual void DB(bool disposing)
        {
        }
        /// <summary>
        /// The container calls this when IWipeManager or IScanManager is first requested.
        /// Delegating to the properties keeps a single cached instance per adapter.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            if (serviceType == typeof(IWipeManager))
            {
                return WipeManager;
            }
            if (serviceType == typeof(IScanManager))
            {
                return ScanManager;
            }
            // Any other requested type yields null, which a service container treats as the
            // service being unavailable.
            return null;
        }
    }
    /// <summary>
    /// Integer codes with explicit, unevenly spaced values. Switches and comparisons should use the
    /// members, not reconstructed numbers.
    /// </summary>
    public enum PNJ : int
    {
        I = 0, Z = 1, AB = 2, BB = 4, CB = 6, DB = 8, EB = 32, FB = 64, GB = 96, HB = 8196, IB = 8198, JB = 2105345, KB = 4194304, LB = 8388608, MB = 16384
    }
    public enum QNJ : int
    {
        I = 1297101600, Z = 1297101856
    }
    public enum ONJ : int
    {
        I = 0, Z = 1, AB = 2, BB = 3
    }
    /// <summary>
    /// Members are distinct powers of two (1, 2, 4), so they can be OR-ed together without
    /// overlapping, even though no Flags attribute is declared.
    /// </summary>
    public enum OLJ : int
    {
        I = 1, Z = 2, AB = 4
    }
    public enum MLJ : int
    {
        I = 0, Z = 1, AB = 2, BB = 3, CB = 5
    }
    public enum LLJ : int
    {
        I = 1, Z = 2, AB = 3, BB = 4, CB = 5, DB = 6, EB = 7, FB = 8, GB = 9
    }
    public enum CMJ : int
    {
        I = 0, Z = 1, AB = 2
    }
    public enum DMJ : int
    {
        I = 0, Z = 1
    }
    public enum BOJ : int
    {
        I = 1, Z = 2, AB = 3, BB = 5
    }
    public enum COJ : int
    {
        I = 0, Z = 1, AB = 2
    }
    public enum DOJ : int
    {
        I = 0, Z = 1, AB = 2
    }
    public enum AMJ : int
    {
        I = 0, Z = -1, AB = -2, BB = -3, CB = -4, DB = -5, EB = -6, FB = -7, GB = -8
    }
    /// <summary>
    /// Base exception for data-retrieval failures. JOJ derives from it, so catching GOJ also
    /// catches JOJ.
    /// </summary>
    public class GOJ : Exception
    {
        public GOJ(string message)
            : base(message)
        {
        }
    }
    /// <summary>
    /// Always carries the same fixed cancellation message and takes no arguments.
    /// </summary>
    public class HOJ : Exception
    {
        public HOJ()
            : base("The task was canceled")
        {
        }
    }
    /// <summary>
    /// Prefixes the detail with a fixed text, so the detail should not repeat it. For example,
    /// passing "timeout" gives "Failed to get data from iOS device: timeout".
    /// </summary>
    public class JOJ : GOJ
    {
        public JOJ(string detail)
            : base("Failed to get data from iOS device: " + detail)
        {
        }
    }
    /// <summary>
    /// COM interface identified by its GUID and derived directly from IUnknown, with no IDispatch.
    /// The methods must stay in this order, because COM calls them by vtable slot.
    /// </summary>
    [Guid("29F6781E-99D8-46d6-9BD8-8161B6E2344B")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface UJJ
    {
        /// <summary>
        /// PreserveSig means the raw HRESULT-style int is returned instead of a COMException being
        /// thrown, so callers must check it themselves. The callback delegate is passed as a native
        /// function pointer, so it has to be kept referenced for as long as native code may still
        /// call it.
        /// </summary>
        [PreserveSig]
        int I(RecoverDataType dataType, [MarshalAs(UnmanagedType.BStr)]
        string path, [MarshalAs(UnmanagedType.FunctionPtr)]
        QJJ callback);
        [PreserveSig]
        int Z();
        /// <summary>
        /// Accepts the path as a BSTR together with a RecoverDataType selector, and returns the
        /// status int unchanged.
        /// </summary>
        [PreserveSig]
        int AB([MarshalAs(UnmanagedType.BStr)]
        string path, RecoverDataType dataType);
    }
    /// <summary>
    /// Delegate whose string is marshaled as a BSTR and whose third argument is marshaled as a COM
    /// interface pointer.
    /// </summary>
    public delegate void AOJ(nint devAcess, [MarshalAs(UnmanagedType.BStr)]
    string psn, [MarshalAs(UnmanagedType.Interface)]
    object pInOutReceiver, YNJ connType);
    /// <summary>
    /// Another IUnknown-based COM interface. Its first argument in several methods is marshaled as
    /// an ANSI char pointer (LPStr), while the other strings go as BSTRs, so the encodings differ
    /// between parameters.
    /// </summary>
    [Guid("0DDCE7C5-2268-48c3-B93A-331A83072AAB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface SJJ
    {
        /// <summary>
        /// Takes an RJJ progress callback as a function pointer. Because of PreserveSig, failures
        /// show up only in the returned int.
        /// </summary>
        [PreserveSig]
        int I([MarshalAs(UnmanagedType.LPStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second, [MarshalAs(UnmanagedType.FunctionPtr)]
        RJJ callback);
        [PreserveSig]
        int Z([MarshalAs(UnmanagedType.LPStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second, [MarshalAs(UnmanagedType.BStr)]
        string third, [MarshalAs(UnmanagedType.FunctionPtr)]
        RJJ callback);
        [PreserveSig]
        int AB([MarshalAs(UnmanagedType.LPStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second, [MarshalAs(UnmanagedType.BStr)]
        string third);
        [PreserveSig]
        int BB([MarshalAs(UnmanagedType.LPStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second);
        [PreserveSig]
        int CB([MarshalAs(UnmanagedType.LPStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second);
        [PreserveSig]
        int DB([MarshalAs(UnmanagedType.BStr)]
        string first);
        [PreserveSig]
        int EB([MarshalAs(UnmanagedType.BStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second, [MarshalAs(UnmanagedType.BStr)]
        string third);
    }
    /// <summary>
    /// Three-method IUnknown COM interface taking BSTR strings and returning raw status codes.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    [Guid("739B3E1B-B482-40b2-BE6A-FC9452076EEE")]
    public interface TJJ
    {
        [PreserveSig]
        int I([MarshalAs(UnmanagedType.BStr)]
        string first);
        [PreserveSig]
        int Z([MarshalAs(UnmanagedType.BStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second);
        [PreserveSig]
        int AB([MarshalAs(UnmanagedType.BStr)]
        string first, [MarshalAs(UnmanagedType.BStr)]
        string second);
    }
    /// <summary>
    /// The classes from here on are one-method static wrappers around a single cast, allocation,
    /// concatenation, comparison or typeof. Classes that use "as" return null on a type mismatch,
    /// while those with a direct cast throw InvalidCastException.
    /// </summary>
    internal sealed class APJ
    {
        internal static RuntimeTypeHandle I()
        {
            return typeof(UJJ).TypeHandle;
        }
    }
    internal sealed class ARJ
    {
        internal static OMJ I(object value)
        {
            return (OMJ)value;
        }
    }
    internal sealed class BPJ
    {
        internal static RuntimeTypeHandle I()
        {
            return typeof(SJJ).TypeHandle;
        }
    }
    /// <summary>
    /// string.Concat treats null arguments as empty strings, so this never throws on null input.
    /// </summary>
    internal sealed class BRJ
    {
        internal static string I(object left, object right)
        {
            return string.Concat(left, right);
        }
    }
    internal sealed class CPJ
    {
        internal static SJJ I(object value)
        {
            return value as SJJ;
        }
    }
    /// <summary>
    /// The length-to-nuint wrappers throw NullReferenceException for a null array. An empty array
    /// gives 0.
    /// </summary>
    internal sealed class CRJ
    {
        internal static nuint I(int[] items)
        {
            return (nuint)items.Length;
        }
    }
    internal sealed class DPJ
    {
        internal static UJJ I(object value)
        {
            return value as UJJ;
        }
    }
    internal sealed class DRJ
    {
        internal static nuint I(char[] items)
        {
            return (nuint)items.Length;
        }
    }
    /// <summary>
    /// Unsafe pointer conversions, which require the assembly to be compiled with unsafe code
    /// enabled. They do not check the address at all.
    /// </summary>
    internal sealed class EPJ
    {
        internal unsafe static void* I(nint pointer)
        {
            return (void*)pointer;
        }
    }
    internal sealed class EQJ
    {
        internal static List<RecoverDataType> I(object value)
        {
            return value as List<RecoverDataType>;
        }
    }
    internal sealed class ERJ
    {
        internal static int[] I(int length)
        {
            return new int[length];
        }
    }
    internal sealed class FRJ
    {
        internal static ENJ I(object value)
        {
            return (ENJ)value;
        }
    }
    internal sealed class GPJ
    {
        internal static string I(object value)
        {
            return value as string;
        }
    }
    internal sealed class GRJ
    {
        internal static JNJ I(object value)
        {
            return (JNJ)value;
        }
    }
    internal sealed class HPJ
    {
        internal unsafe static nint I(void* pointer)
        {
            return (nint)pointer;
        }
    }
    internal sealed class IPJ
    {
        internal static string[] I(int length)
        {
            return new string[length];
        }
    }
    internal sealed class JPJ
    {
        internal static nuint I(string[] items)
        {
            return (nuint)items.Length;
        }
    }
    internal sealed class JQJ
    {
        internal static LMJ I(object value)
        {
            return value as LMJ;
        }
    }
    internal sealed class JRJ
    {
        internal static INJ I(object value)
        {
            return (INJ)value;
        }
    }
    /// <summary>
    /// String == compares values ordinally and accepts nulls on either side.
    /// </summary>
    internal sealed class KPJ
    {
        internal static bool I(string left, string right)
        {
            return left == right;
        }
    }
    internal sealed class KQJ
    {
        internal static bool I(string left, string right)
        {
            return left != right;
        }
    }
    internal sealed class LPJ
    {
        internal static string I(object first, object second, object third)
        {
            return string.Concat(first, second, third);
        }
    }
    internal sealed class LQJ
    {
        internal static string I(string[] parts)
        {
            return string.Concat(parts);
        }
    }
    internal sealed class LRJ
    {
        internal static byte[] I(object value)
        {
            return value as byte[];
        }
    }
    internal sealed class MPJ
    {
        internal static string I(string first, string second, string third, string fourth)
        {
            return first + second + third + fourth;
        }
    }
    internal sealed class MQJ
    {
        internal static RecoverDataType[] I(int length)
        {
            return new RecoverDataType[length];
        }
    }
    internal sealed class MRJ
    {
        internal static byte[] I(object value)
        {
            return (byte[])value;
        }
    }
    internal sealed class NPJ
    {
        internal static string I(string first, string second, string third)
        {
            return first + second + third;
        }
    }
    internal sealed class NQJ
    {
        internal static nuint I(RecoverDataType[] items)
        {
            return (nuint)items.Length;
        }
    }
    internal sealed class OPJ
    {
        internal static nuint I(DKJ[] items)
        {
            return (nuint)items.Length;
        }
    }
    internal sealed class OQJ
    {
        internal static RuntimeTypeHandle I()
        {
            return typeof(ELJ).TypeHandle;
        }
    }
    /// <summary>
    /// DateTime equality compares only Ticks, so two values with different Kind but the same ticks
    /// count as equal.
    /// </summary>
    internal sealed class ORJ
    {
        internal static bool I(DateTime left, DateTime right)
        {
            return left == right;
        }
    }
    internal sealed class PPJ
    {
        internal static byte[] I(int length)
        {
            return new byte[length];
        }
    }
    internal sealed class PQJ
    {
        internal static bool I(IntPtr left, nint right)
        {
            return left != right;
        }
    }
    internal sealed class PRJ
    {
        internal static bool I(DateTime left, DateTime right)
        {
            return left != right;
        }
    }
    internal sealed class QPJ
    {
        internal static nuint I(byte[] items)
        {
            return (nuint)items.Length;
        }
    }
    internal sealed class QQJ
    {
        internal static bool I(IntPtr left, nint right)
        {
            return left == right;
        }
    }
    internal sealed class QRJ
    {
        internal static void I(ref RNJ target)
        {
            target = default(RNJ);
        }
    }
    internal sealed class RRJ
    {
        internal static void I(ref TNJ target)
        {
            target = default(TNJ);
        }
    }
    /// <summary>
    /// The single-field classes hold process-wide static slots. They start as null or default and
    /// are shared across all threads without any locking.
    /// </summary>
    internal sealed class RPJ
    {
        internal static object I;
    }
    internal sealed class RQJ
    {
        internal static ILJ I;
    }
    internal sealed class SPJ
    {
        internal static string I(object value)
        {
            return (string)value;
        }
    }
    internal sealed class SRJ
    {
        internal static AYE I(object value)
        {
            return (AYE)value;
        }
    }
    internal sealed class TPJ
    {
        internal static nuint I(DriveInfo[] items)
        {
            return (nuint)items.Length;
        }
    }
    /// <summary>
    /// Version's == operator handles nulls and compares the components.
    /// </summary>
    internal sealed class TQJ
    {
        internal static bool I(Version left, Version right)
        {
            return left == right;
        }
    }
    internal sealed class TRJ
    {
        internal static RuntimeTypeHandle I()
        {
            return typeof(IWipeDevice).TypeHandle;
        }
    }
    internal sealed class UPJ
    {
        internal static nuint I(Process[] items)
        {
            return (nuint)items.Length;
        }
    }
    internal sealed class UQJ
    {
        internal static char[] I(int length)
        {
            return new char[length];
        }
    }
    internal sealed class URJ
    {
        internal static RuntimeTypeHandle I()
        {
            return typeof(IWipeManager).TypeHandle;
        }
    }
    internal sealed class VPJ
    {
        internal static LMJ I;
    }
    internal sealed class VQJ
    {
        internal static TQK I;
    }
    internal sealed class VRJ
    {
        internal static RuntimeTypeHandle I()
        {
            return typeof(IScanManager).TypeHandle;
        }
    }
    internal sealed class WPJ
    {
        internal static nuint I(ushort[] items)
        {
            return (nuint)items.Length;
        }
    }
    internal sealed class WQJ
    {
        internal static TQK I(object value)
        {
            return (TQK)value;
        }
    }
    internal sealed class WRJ
    {
        internal static MemoryStream I;
    }
    internal sealed class XOJ
    {
        internal static string I(string left, string right)
        {
            return left + right;
        }
    }
    internal sealed class XPJ
    {
        internal static ushort[] I(int length)
        {
            return new ushort[length];
        }
    }
    internal sealed class XQJ
    {
        internal static RQK I(object value)
        {
            return (RQK)value;
        }
    }
    internal sealed class YOJ
    {
        internal static RuntimeTypeHandle I()
        {
            return typeof(TJJ).TypeHandle;
        }
    }
    internal sealed class YQJ
    {
        internal static DBNull I(object value)
        {
            return value as DBNull;
        }
    }
    internal sealed class ZOJ
    {
        internal static TJJ I(object value)
        {
            return value as TJJ;
        }
    }
    internal sealed class ZPJ
    {
        internal static object[] I(int length)
        {
            return new object[length];
        }
    }
    internal sealed class ZQJ
    {
        internal static EventHandler I(object value)
        {
            return (EventHandler)value;
        }
    }
    internal sealed class AQJ
    {
        internal static ushort[] I;
    }
    internal sealed class BQJ
    {
        internal static byte[] I;
    }
    internal sealed class CQJ
    {
        internal static ZALRELIN.Device.SyncCompletedEventArgs I;
    }
    internal sealed class DQJ
    {
        internal static Exception I;
    }
    public enum EKJ : int
    {
        I = 0, Z = 1
    }
    /// <summary>
    /// Event-handler-shaped delegate whose args are an FNJ.
    /// </summary>
    public delegate void ENJ(object sender, FNJ args);
    internal sealed class FPJ
    {
        internal static string I;
    }
    internal sealed class FQJ
    {
        internal static SQLiteConnection I;
    }
    public enum GLJ : int
    {
        I = 0, Z = 1, AB = 2, BB = 3
    }
    internal sealed class GQJ
    {
        internal static FLJ I;
    }
    internal sealed class HQJ
    {
        internal static TKJ I;
    }
    internal sealed class HRJ
    {
        internal static Thread I;
    }
    /// <summary>
    /// Minimal interface with one parameterless method. JRJ and IRJ cast to it and store it.
    /// </summary>
    public interface INJ
    {
        void GD();
    }
    internal sealed class IQJ
    {
        internal static VKJ I;
    }
    internal sealed class IRJ
    {
        internal static INJ I;
    }
    public enum JKJ : int
    {
        I = 13, Z = 5, AB = 10, BB = 2
    }
    public enum JLJ : int
    {
        I = 0, Z = 1
    }
    internal sealed class NRJ
    {
        internal static RegistryKey I;
    }
    /// <summary>
    /// Internal contract pairing a setter-style method JC(int) with a read-only int NC.
    /// </summary>
    internal interface KMJ
    {
        void JC(int value);
        
        int NC
        {
            get;
        }
    }
    /// <summary>
    /// Aggregate task interface that combines the task, async-result, disposal and KMJ/LMJ
    /// contracts, and adds three plain EventHandler events. Implementers must satisfy every
    /// inherited interface.
    /// </summary>
    internal interface OMJ : IDeviceTask, INJ, LMJ, IAsyncResult, ZALRELIN.Device.IAsyncTaskEvents, BGK, IDisposable, KMJ
    {
        event EventHandler GC;

        event EventHandler ED;

        event EventHandler FD;
    }
    public delegate void KNJ();
    internal sealed class KRJ
    {
        internal static AsyncCallback I;
    }
    /// <summary>
    /// Extends KMJ with a parameterless method, read-only flag and object properties, and
    /// read/write CB, RC and SC properties.
    /// </summary>
    internal interface LMJ : KMJ
    {
        void OC();
        
        bool PC
        {
            get;
        }
        
        object QC
        {
            get;
        }
        
        string CB
        {
            get;
            set;
        }
        
        int RC
        {
            get;
            set;
        }
        
        IHK SC
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Native progress callback signature. Both info strings arrive as BSTRs, and the int result is
    /// handed back to the native caller.
    /// </summary>
    public delegate int QJJ(RecoverDataType datatype, int counts, int nProgress, int nSize, [MarshalAs(UnmanagedType.BStr)]
    string scaninfoone, [MarshalAs(UnmanagedType.BStr)]
    string scaninfotwo);
    /// <summary>
    /// Callback receiving only a progress value, passed to SJJ methods as a function pointer.
    /// </summary>
    public delegate int RJJ(int nProgress);
    /// <summary>
    /// Callback receiving a raw data pointer. The pointer is only meaningful during the call,
    /// according to whatever the native side provides.
    /// </summary>
    public delegate int RKJ(RecoverDataType datatype, nint pData, int progress);
    internal sealed class SQJ
    {
        internal static Version I;
    }
    public enum VJJ : int
    {
        I = 0, Z = 1
    }
    /// <summary>
    /// Sequentially laid-out record of two uints, a long and three BSTR strings.
    /// </summary>
    public struct VNJ
    {
        public uint I;
        public uint Z;
        public long jr;
        [MarshalAs(UnmanagedType.BStr)]
        public string js;
        [MarshalAs(UnmanagedType.BStr)]
        public string jt;
        [MarshalAs(UnmanagedType.BStr)]
        public string AB;
    }
    public struct WNJ
    {
        public uint I;
        public float ju;
        /// <summary>
        /// ByValTStr embeds a fixed 16-character buffer inside the struct. Longer strings are cut
        /// off so the marshaled value fits with its terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string jv;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Z;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AB;
    }
    /// <summary>
    /// Fixed-size record: a 304-character inline string followed by two ints and a ulong. Changing
    /// SizeConst shifts every field after it.
    /// </summary>
    public struct XNJ
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 304)]
        public string I;
        public int jw;
        public int Z;
        public ulong jx;
    }
    /// <summary>
    /// Large numeric record. Its field sequence defines the marshaled layout, and the constructor
    /// below zeroes it the same way default(TNJ) or RRJ does.
    /// </summary>
    public struct TNJ
    {
        public long I;
        public ulong ix;
        public ulong Z;
        public long iy;
        public ulong AB;
        public ulong BB;
        public ulong CB;
        public ulong DB;
        public ulong EB;
        public ulong FB;
        public ulong GB;
        public ulong HB;
        public ulong IB;
        public ulong JB;
        public uint iz;
        public uint ja;
        public uint jb;
        public uint jc;
        public uint jd;
        public int je;
        public uint jf;
        public uint jg;
        public uint jh;
        public uint ji;
        public uint jj;
        public uint jk;
        public uint jl;
        public uint KB;
        public uint LB;
        public uint MB;
        public short jm;
        public byte jn;
        public byte jo;
        public int jp;
        /// <summary>
        /// The argument is ignored. Every field is set explicitly to zero because a struct
        /// constructor must assign all fields before it returns.
        /// </summary>
        public TNJ(int unused)
        {
            this.I = 0L;
            ix = 0L;
            Z = 0L;
            iy = 0L;
            AB = 0L;
            BB = 0L;
            CB = 0L;
            DB = 0L;
            EB = 0L;
            FB = 0L;
            GB = 0L;
            HB = 0L;
            IB = 0L;
            JB = 0L;
            iz = 0;
            ja = 0;
            jb = 0;
            jc = 0;
            jd = 0;
            je = 0;
            jf = 0;
            jg = 0;
            jh = 0;
            ji = 0;
            jj = 0;
            jk = 0;
            jl = 0;
            KB = 0;
            LB = 0;
            MB = 0;
            jm = 0;
            jn = 0;
            jo = 0;
            jp = 0;
        }
    }
    public enum YNJ : int
    {
        I = 0, Z = 1
    }
    internal sealed class YPJ
    {
        internal static MKJ I;
    }
    public enum ZNJ : int
    {
        I = 0, Z = 1, AB = 2, BB = 3, CB = 4, DB = 5, EB = 6, FB = 7
    }
}
