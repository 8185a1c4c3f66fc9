namespace A
{
internal static class DGC { public static System.IO.StreamWriter I; }
internal static class DIC { public static System.Net.IWebProxy I; }
internal static class EIC { public static System.Net.HttpWebResponse I; }
internal static class FGC { public static System.IO.Stream I; }
internal static class FJC { public static System.Drawing.Image I; }
internal static class GIC { public static System.Xml.XmlDocument I; }
internal static class HIC { public static System.Collections.Specialized.NameValueCollection I; }
internal static class HJC { public static ZALRELIN.Device.BlackBerry.SmsRecord I; }
internal static class IHC { public static System.Collections.Generic.List<ZALRELIN.Device.BlackBerry.CalllogItem> I; }
internal static class JHC { public static object I; }
internal static class KHC { public static IDeviceTask I; }
internal static class KIC { public static System.IO.BinaryWriter I; }
internal static class LIC { public static System.IO.BinaryReader I; }
internal static class LJC { public static System.IO.FileInfo I; }
internal static class MFC { public static IBBBackupFileInfo I; }
internal static class MIC { public static System.Net.CookieCollection I; }
internal static class MJC { public static ZALRELIN.Device.BlackBerry.BB10SmsAttachRecord I; }
internal static class NHC { public static ContactGroup I; }
internal static class NJC { public static GFC I; }
/// <summary>
/// Storing an array here shares the reference, not a copy, so element changes made through any
/// other reference are seen by every reader of OGC.I.
/// </summary>
internal static class OGC { public static byte[] I; }
internal static class PGC { public static MZB I; }
internal static class PIC { public static System.EventHandler I; }
internal static class QGC { public static System.Text.StringBuilder I; }
internal static class QJC { public static System.IO.MemoryStream I; }
internal static class WIC { public static System.Collections.Generic.List<string> I; }
internal static class YFC { public static string I; }
internal static class YHC { public static ZKK I; }
internal static class ZHC { public static System.Data.SQLite.SQLiteParameter[] I; }

/// <summary>
/// Length helpers widen the non-negative int Length to nuint, which always fits. Passing a null
/// array throws NullReferenceException.
/// </summary>
internal static class AGC { public static nuint I(byte[] arr) => (nuint)arr.Length; }
/// <summary>
/// Helpers written with a cast, like this one, throw InvalidCastException when o holds an
/// incompatible type. Helpers written with as, such as HGC, return null instead.
/// </summary>
internal static class AHC { public static CAC I(object o) => (CAC)o; }
/// <summary>
/// Allocation helpers pass n straight to new: an n of zero gives an empty array, and a negative n
/// throws OverflowException.
/// </summary>
internal static class AIC { public static char[] I(int n) => new char[n]; }
internal static class AJC { public static FavoriteFolder I(object o) => (FavoriteFolder)o; }
/// <summary>
/// String + treats null operands as empty, so BGC.I(null, "a", "b") gives "ab" rather than
/// throwing.
/// </summary>
internal static class BGC { public static string I(string a, string b, string c) => a + b + c; }
internal static class BHC { public static System.Data.SQLite.SQLiteParameter[] I(int n) => new System.Data.SQLite.SQLiteParameter[n]; }
/// <summary>
/// string.Concat(object, object) calls ToString on each argument and turns null into nothing, so
/// BIC.I(3, "x") gives "3x".
/// </summary>
internal static class BIC { public static string I(object a, object b) => string.Concat(a, b); }
internal static class BJC { public static FavoriteItem I(object o) => (FavoriteItem)o; }
internal static class CGC { public static nuint I(MZB[] arr) => (nuint)arr.Length; }
internal static class CHC { public static BB10ReminderItem[] I(int n) => new BB10ReminderItem[n]; }
internal static class CIC { public static System.Net.HttpWebRequest I(object o) => (System.Net.HttpWebRequest)o; }
internal static class CJC { public static XDI I(object o) => (XDI)o; }
internal static class DHC { public static string[] I(int n) => new string[n]; }
internal static class DJC { public static HEC I(object o) => (HEC)o; }
internal static class EGC { public static JZB I(object o) => (JZB)o; }
/// <summary>
/// DateTime operators compare ticks only and ignore Kind. A UTC value and a local value with equal
/// ticks therefore count as equal here and in KGC and NGC, even though they name different
/// instants.
/// </summary>
internal static class EHC { public static bool I(System.DateTime a, System.DateTime b) => a != b; }
internal static class EJC { public static nuint I(ZALRELIN.Device.BlackBerry.BB10SmsAttachRecord[] arr) => (nuint)arr.Length; }
internal static class FHC { public static object[] I(int n) => new object[n]; }
internal static class FIC { public static System.Net.HttpWebResponse I(object o) => (System.Net.HttpWebResponse)o; }
internal static class GGC { public static MZB[] I(int n) => new MZB[n]; }
internal static class GHC { public static CZH I(object o) => (CZH)o; }
internal static class GJC { public static nuint I(ZALRELIN.Device.BlackBerry.SmsRecord[] arr) => (nuint)arr.Length; }
/// <summary>
/// as yields null rather than throwing when o is not an MZB, so the caller has to test the result
/// before using it.
/// </summary>
internal static class HGC { public static MZB I(object o) => o as MZB; }
internal static class HHC { public static CallItem I(object o) => (CallItem)o; }
internal static class IGC { public static NZB I(object o) => (NZB)o; }
internal static class IIC { public static System.Net.Cookie I(object o) => (System.Net.Cookie)o; }
internal static class IJC { public static ZALRELIN.Device.BlackBerry.BB10SmsAttachRecord[] I(int n) => new ZALRELIN.Device.BlackBerry.BB10SmsAttachRecord[n]; }
internal static class JGC { public static NZB I(object o) => o as NZB; }
/// <summary>
/// A null parts array throws ArgumentNullException, while null elements inside it are treated as
/// empty. For example, { "a", null, "b" } gives "ab".
/// </summary>
internal static class JIC { public static string I(string[] parts) => string.Concat(parts); }
internal static class JJC { public static JEI[] I(int n) => new JEI[n]; }
internal static class KGC { public static bool I(System.DateTime a, System.DateTime b) => a == b; }
/// <summary>
/// Resets the caller's own variable through ref. Assigning to value writes back into the caller's
/// storage, not into a copy.
/// </summary>
internal static class KJC { public static void I(ref JEI value) { value = default(JEI); } }
internal static class LGC { public static string I(object a, object b, object c) => string.Concat(a, b, c); }
internal static class LHC { public static Contact I(object o) => (Contact)o; }
internal static class MHC { public static ContactGroup I(object o) => (ContactGroup)o; }
internal static class NFC { public static string I(string a, string b) => a + b; }
internal static class NGC { public static bool I(System.DateTime a, System.DateTime b) => a < b; }
internal static class NIC { public static System.ComponentModel.ProgressChangedEventHandler I(object o) => (System.ComponentModel.ProgressChangedEventHandler)o; }
internal static class OFC { public static CZB I(object o) => (CZB)o; }
internal static class OHC { public static WBC I(object o) => (WBC)o; }
internal static class OIC { public static KMN I(object o) => (KMN)o; }
internal static class OJC { public static GFC I(object o) => (GFC)o; }
internal static class PFC { public static nuint I(string[] arr) => (nuint)arr.Length; }
internal static class PHC { public static YBC I(object o) => (YBC)o; }
/// <summary>
/// For Size the default is Width 0 and Height 0, the same as Size.Empty.
/// </summary>
internal static class PJC { public static void I(ref System.Drawing.Size value) { value = default(System.Drawing.Size); } }
internal static class QFC { public static System.Xml.XmlNode I(object o) => (System.Xml.XmlNode)o; }
internal static class QHC { public static BCC I(object o) => (BCC)o; }
internal static class QIC { public static System.EventHandler I(object o) => (System.EventHandler)o; }
/// <summary>
/// String == compares contents ordinally and case-sensitively, and two nulls compare equal. TFC is
/// its exact negation.
/// </summary>
internal static class RFC { public static bool I(string a, string b) => a == b; }
internal static class RGC { public static nuint I(BB10CalendarItem[] arr) => (nuint)arr.Length; }
internal static class RHC { public static CCC I(object o) => (CCC)o; }
internal static class RIC { public static ZALRELIN.Device.SyncCompletedHandler I(object o) => (ZALRELIN.Device.SyncCompletedHandler)o; }
/// <summary>
/// A null result means o does not implement IDisposable (or was null), so callers can dispose only
/// when the result is non-null.
/// </summary>
internal static class SFC { public static System.IDisposable I(object o) => o as System.IDisposable; }
internal static class SGC { public static nuint I(BB10CalendarEventItem[] arr) => (nuint)arr.Length; }
internal static class SHC { public static ZBC I(object o) => (ZBC)o; }
internal static class TFC { public static bool I(string a, string b) => a != b; }
internal static class TGC { public static NYH I(object o) => o as NYH; }
internal static class THC { public static DCC I(object o) => (DCC)o; }
internal static class TIC { public static FDC I(object o) => (FDC)o; }
internal static class UFC { public static string I(object o) => (string)o; }
internal static class UGC { public static VZB I(object o) => (VZB)o; }
internal static class UHC { public static ECC I(object o) => (ECC)o; }
internal static class UIC { public static JDC I(object o) => (JDC)o; }
internal static class VFC { public static nuint I(System.IO.FileInfo[] arr) => (nuint)arr.Length; }
internal static class VGC { public static YZB I(object o) => (YZB)o; }
internal static class VHC { public static FCC I(object o) => (FCC)o; }
internal static class VIC { public static HDC I(object o) => (HDC)o; }
internal static class WFC { public static byte[] I(int n) => new byte[n]; }
internal static class WGC { public static nuint I(BB10EventAttendeeItem[] arr) => (nuint)arr.Length; }
/// <summary>
/// Returns the object only when o is DBNull.Value and null otherwise, so a database field can be
/// tested for DBNull without throwing.
/// </summary>
internal static class WHC { public static System.DBNull I(object o) => o as System.DBNull; }
internal static class XFC { public static string I(string a, string b, string c, string d) => a + b + c + d; }
internal static class XGC { public static nuint I(BB10ReminderItem[] arr) => (nuint)arr.Length; }
internal static class XHC { public static System.Data.DataRow I(object o) => (System.Data.DataRow)o; }
internal static class XIC { public static PhotoFolder I(object o) => (PhotoFolder)o; }
internal static class YGC { public static VYH I(object o) => o as VYH; }
internal static class YIC { public static Photo I(object o) => (Photo)o; }
internal static class ZFC { public static MZB I(object o) => (MZB)o; }
internal static class ZGC { public static ZZB I(object o) => (ZZB)o; }
/// <summary>
/// Guid equality compares all 16 bytes of both values.
/// </summary>
internal static class ZIC { public static bool I(System.Guid a, System.Guid b) => a == b; }

/// <summary>
/// The underlying values rise in declaration order, so a numeric comparison of two kinds follows
/// the listed order. Casting an int outside 0 to 3 still compiles but gives a value that matches no
/// member.
/// </summary>
public enum VersionKind : int
{
    V10_2_0 = 0,
    V10_2_1 = 1,
    V10_3_0 = 2,
    V10_3_1 = 3,
}

/// <summary>
/// A handler of this shape receives the archive, the entry and a text message in one call. EGC.I
/// casts an object back to this delegate type and throws InvalidCastException on any other delegate
/// type.
/// </summary>
public delegate void JZB(KZB archive, MZB entry, string message);

/// <summary>
/// YCC uses the usual event-handler shape: the sender plus a ZCC argument object.
/// </summary>
public delegate void YCC(object sender, ZCC e);
}
