/*
 * Provides small static helpers and shared static slots for the rest of namespace A. Each class is
 * sealed and exposes one static member named I. In most classes it is a method that wraps a single
 * cast, type test, array allocation, length conversion, comparison, string concatenation or
 * default reset; in the rest it is a field holding one shared value. The methods keep no state, so
 * their behaviour on null or bad input is that of the operator they wrap. The field classes form
 * process-wide state: every field starts as null, and nothing here synchronizes access to it.
 */
namespace A
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;

  internal sealed class AIX
  {
    /// <summary>
    /// The as test yields null when value is not a DBNull, including when value is itself null; it
    /// never throws.
    /// </summary>
    internal static DBNull I(object value) { return value as DBNull; }
  }

  internal sealed class AXX
  {
    /// <summary>
    /// Returns the runtime handle of the COM interface XBX, the same value as
    /// typeof(XBX).TypeHandle, without needing an instance.
    /// </summary>
    internal static RuntimeTypeHandle I() { return typeof(XBX).TypeHandle; }
  }

  internal sealed class BIX
  {
    /// <summary>
    /// Converts the array length to a pointer-sized unsigned value: an empty array gives zero and a
    /// null array throws NullReferenceException. The other length helpers below follow the same
    /// pattern.
    /// </summary>
    internal static UIntPtr I(UMW[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class BNX
  {
    internal static string I(string first, string second, string third) { return first + second + third; }
  }

  internal sealed class CXX
  {
    /// <summary>
    /// Wraps a raw pointer as IntPtr without dereferencing it; a null pointer gives IntPtr.Zero.
    /// </summary>
    internal static unsafe IntPtr I(void* pointer) { return new IntPtr(pointer); }
  }

  internal sealed class DIX
  {
    internal static LPX I(object value) { return value as LPX; }
  }

  internal sealed class DNX
  {
    internal static UIntPtr I(string[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class DRX
  {
    /// <summary>
    /// A direct cast: a non-null object that does not implement CPX throws InvalidCastException,
    /// while null passes through as null. The as-based helpers return null instead of throwing.
    /// </summary>
    internal static CPX I(object value) { return (CPX)value; }
  }

  internal sealed class EIX
  {
    /// <summary>
    /// Allocates a zero-filled array; a negative length throws OverflowException, and zero gives an
    /// empty array.
    /// </summary>
    internal static int[] I(int length) { return new int[length]; }
  }

  internal sealed class ENX
  {
    internal static List<UMW> I(object value) { return value as List<UMW>; }
  }

  internal sealed class EXX
  {
    /// <summary>
    /// Returns the raw address held by the IntPtr; the pointer is only usable while the memory it
    /// points to stays valid.
    /// </summary>
    internal static unsafe void* I(IntPtr value) { return value.ToPointer(); }
  }

  internal sealed class FIX
  {
    internal static UPX I(object value) { return (UPX)value; }
  }

  internal sealed class FXX
  {
    internal static string I(object value) { return value as string; }
  }

  internal sealed class GIX
  {
    internal static UIntPtr I(int[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class GXX
  {
    internal static SBX I(object value) { return value as SBX; }
  }

  internal sealed class HIX
  {
    internal static BPX I(object value) { return (BPX)value; }
  }

  internal sealed class HXX
  {
    internal static RuntimeTypeHandle I() { return typeof(NBX).TypeHandle; }
  }

  internal sealed class IIX
  {
    internal static char[] I(int length) { return new char[length]; }
  }

  internal sealed class INX
  {
    internal static UIntPtr I(Process[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class IRX
  {
    internal static RuntimeTypeHandle I() { return typeof(FMW).TypeHandle; }
  }

  internal sealed class JIX
  {
    internal static ERX I(object value) { return (ERX)value; }
  }

  internal sealed class JNX
  {
    internal static ushort[] I(int length) { return new ushort[length]; }
  }

  internal sealed class JXX
  {
    /// <summary>
    /// String concatenation treats a null operand as empty, so two nulls give an empty string, not
    /// null.
    /// </summary>
    internal static string I(string first, string second) { return first + second; }
  }

  internal sealed class KIX
  {
    internal static YPX I(object value) { return (YPX)value; }
  }

  internal sealed class LIX
  {
    /// <summary>
    /// The string operators compare content with ordinal, case-sensitive rules; two nulls are
    /// equal, and null differs from the empty string.
    /// </summary>
    internal static bool I(string left, string right) { return left != right; }
  }

  internal sealed class LNX
  {
    internal static bool I(string left, string right) { return left == right; }
  }

  internal sealed class MIX
  {
    internal static FRX I(object value) { return (FRX)value; }
  }

  internal sealed class MNX
  {
    internal static UIntPtr I(ushort[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class NIX
  {
    /// <summary>
    /// Version == compares component values and accepts null on either side, so two nulls compare
    /// equal.
    /// </summary>
    internal static bool I(Version left, Version right) { return left == right; }
  }

  internal sealed class NNX
  {
    internal static UIntPtr I(DriveInfo[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class NRX
  {
    internal static RuntimeTypeHandle I() { return typeof(KMW).TypeHandle; }
  }

  internal sealed class OIX
  {
    internal static bool I(IntPtr left, IntPtr right) { return left != right; }
  }

  internal sealed class ONX
  {
    internal static byte[] I(int length) { return new byte[length]; }
  }

  internal sealed class ORX
  {
    /// <summary>
    /// DateTime comparison looks only at the tick count and ignores Kind, so a local and a UTC
    /// value with the same ticks are treated as equal.
    /// </summary>
    internal static bool I(DateTime left, DateTime right) { return left != right; }
  }

  internal sealed class PIX
  {
    internal static bool I(IntPtr left, IntPtr right) { return left == right; }
  }

  internal sealed class PNX
  {
    internal static UIntPtr I(byte[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class PRX
  {
    /// <summary>
    /// Overwrites the caller's variable in place with default(SSX); the ref lets the change reach
    /// the caller rather than a local copy.
    /// </summary>
    internal static void I(ref SSX value) { value = default(SSX); }
  }

  internal sealed class QIX
  {
    internal static UMW[] I(int length) { return new UMW[length]; }
  }

  internal sealed class QNX
  {
    internal static string I(string first, string second, string third, string fourth) { return first + second + third + fourth; }
  }

  internal sealed class QRX
  {
    /// <summary>
    /// Unlike WRX, this cast throws InvalidCastException for a non-null object that is not a byte
    /// array.
    /// </summary>
    internal static byte[] I(object value) { return (byte[])value; }
  }

  internal sealed class RRX
  {
    internal static RuntimeTypeHandle I() { return typeof(CMW).TypeHandle; }
  }

  internal sealed class SRX
  {
    /// <summary>
    /// The same reset for NSX, whose default has every numeric field at zero; the ISX constructor
    /// uses it to initialise its embedded record.
    /// </summary>
    internal static void I(ref NSX value) { value = default(NSX); }
  }

  internal sealed class TIX
  {
    internal static EventHandler I(object value) { return (EventHandler)value; }
  }

  internal sealed class TNX
  {
    internal static object[] I(int length) { return new object[length]; }
  }

  internal sealed class TXX
  {
    internal static XBX I(object value) { return value as XBX; }
  }

  internal sealed class UXX
  {
    internal static string[] I(int length) { return new string[length]; }
  }

  internal sealed class VIX
  {
    internal static RuntimeTypeHandle I() { return typeof(YVX).TypeHandle; }
  }

  internal sealed class VNX
  {
    internal static UIntPtr I(GBX[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class VRX
  {
    internal static bool I(DateTime left, DateTime right) { return left == right; }
  }

  internal sealed class WIX
  {
    /// <summary>
    /// string.Concat treats null elements as empty but throws ArgumentNullException when the array
    /// itself is null.
    /// </summary>
    internal static string I(string[] parts) { return string.Concat(parts); }
  }

  internal sealed class WNX
  {
    /// <summary>
    /// The object overload turns each argument into text with ToString, and null arguments add
    /// nothing.
    /// </summary>
    internal static string I(object first, object second, object third) { return string.Concat(first, second, third); }
  }

  internal sealed class WRX
  {
    internal static byte[] I(object value) { return value as byte[]; }
  }

  internal sealed class XNX
  {
    /// <summary>
    /// A direct cast; FXX gives null instead of throwing when the value is not a string.
    /// </summary>
    internal static string I(object value) { return (string)value; }
  }

  internal sealed class XRX
  {
    internal static LDV I(object value) { return (LDV)value; }
  }

  internal sealed class YIX
  {
    internal static UIntPtr I(char[] items) { return new UIntPtr((uint)items.Length); }
  }

  internal sealed class YXX
  {
    internal static NBX I(object value) { return value as NBX; }
  }

  internal sealed class ZIX
  {
    internal static string I(object first, object second) { return string.Concat(first, second); }
  }

  internal sealed class ZXX
  {
    internal static RuntimeTypeHandle I() { return typeof(SBX).TypeHandle; }
  }

  internal sealed class ANX
  {
    /// <summary>
    /// A process-wide slot that stays null until it is assigned; readers must handle the unset
    /// case.
    /// </summary>
    internal static WVX I;
  }

  internal sealed class BRX
  {
    internal static Microsoft.Win32.RegistryKey I;
  }

  internal sealed class CIX
  {
    /// <summary>
    /// Holds only a Thread reference; storing it here neither starts the thread nor waits for it.
    /// </summary>
    internal static System.Threading.Thread I;
  }

  internal sealed class CNX
  {
    internal static XVX I;
  }

  internal sealed class FNX
  {
    internal static EVX I;
  }

  internal sealed class GNX
  {
    internal static ZALRELIN.Device.SyncCompletedEventArgs I;
  }

  internal sealed class HNX
  {
    internal static ushort[] I;
  }

  internal sealed class KNX
  {
    /// <summary>
    /// Holds one SQLiteConnection reference shared by all callers; this class neither opens nor
    /// disposes it.
    /// </summary>
    internal static System.Data.SQLite.SQLiteConnection I;
  }

  internal sealed class KXX
  {
    internal static string I;
  }

  internal sealed class LRX
  {
    internal static AsyncCallback I;
  }

  internal sealed class MRX
  {
    internal static MemoryStream I;
  }

  internal sealed class RIX
  {
    internal static FRX I;
  }

  internal sealed class RNX
  {
    internal static LPX I;
  }

  internal sealed class SIX
  {
    internal static CVX I;
  }

  internal sealed class SNX
  {
    /// <summary>
    /// Typed as object, so readers must cast the value before use.
    /// </summary>
    internal static object I;
  }

  internal sealed class UIX
  {
    internal static CPX I;
  }

  internal sealed class UNX
  {
    internal static IVX I;
  }

  internal sealed class XIX
  {
    internal static Version I;
  }

  internal sealed class YNX
  {
    /// <summary>
    /// A single slot, so each assignment replaces the Exception stored earlier.
    /// </summary>
    internal static Exception I;
  }

  internal sealed class ZNX
  {
    internal static byte[] I;
  }
}
