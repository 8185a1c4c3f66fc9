using System;
using System.Data;
using System.Data.SQLite;
using WUL;
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Actions;
using ZALRELIN.Players;

namespace A
{
	internal sealed class AXB
	{
		/// <summary>
		/// An as-cast returns null instead of throwing when the argument is null or of another
		/// type, so callers must test the result. Every as-cast wrapper below behaves the same way.
		/// </summary>
		internal static AWH I(object I)
		{
			return I as AWH;
		}
	}
	internal sealed class AZB
	{
		/// <summary>
		/// A direct cast throws InvalidCastException when the argument is of another type. A null
		/// argument comes back as null because the target is a class.
		/// </summary>
		internal static IOSVoicemailRecord I(object I)
		{
			return (IOSVoicemailRecord)I;
		}
	}
	internal sealed class BXB
	{
		/// <summary>
		/// Allocates an array of the given length with every slot null. Zero gives an empty array
		/// and a negative length throws OverflowException. The byte and char allocators below start
		/// zero-filled instead.
		/// </summary>
		internal static SQLiteParameter[] I(int I)
		{
			return new SQLiteParameter[I];
		}
	}
	internal sealed class BYB
	{
		internal static VAI I(object I)
		{
			return (VAI)I;
		}
	}
	internal sealed class CXB
	{
		internal static IWritableIntIdentifiable I(object I)
		{
			return (IWritableIntIdentifiable)I;
		}
	}
	internal sealed class CYB
	{
		internal static QWH I(object I)
		{
			return I as QWH;
		}
	}
	internal sealed class DXB
	{
		internal static string[] I(int I)
		{
			return new string[I];
		}
	}
	internal sealed class DYB
	{
		internal static SWH I(object I)
		{
			return (SWH)I;
		}
	}
	internal sealed class EYB
	{
		internal static string I(object I)
		{
			return (string)I;
		}
	}
	internal sealed class FXB
	{
		/// <summary>
		/// Ordinal, case-sensitive value comparison. Two nulls compare equal, and null never equals
		/// a non-null string.
		/// </summary>
		internal static bool I(string I, string Z)
		{
			return I == Z;
		}
	}
	internal sealed class FYB
	{
		internal static object[] I(int I)
		{
			return new object[I];
		}
	}
	internal sealed class GXB
	{
		/// <summary>
		/// Converts the array length to UIntPtr through uint, so a 3-element array yields 3. A null
		/// array throws NullReferenceException.
		/// </summary>
		internal static UIntPtr I(string[] I)
		{
			return (UIntPtr)(uint)I.Length;
		}
	}
	internal sealed class GYB
	{
		internal static bool I(string I, string Z)
		{
			return I != Z;
		}
	}
	internal sealed class HXB
	{
		internal static UIntPtr I(int[] I)
		{
			return (UIntPtr)(uint)I.Length;
		}
	}
	internal sealed class HYB
	{
		/// <summary>
		/// Null operands count as empty, so ("a", null, "b") yields "ab".
		/// </summary>
		internal static string I(string I, string Z, string AB)
		{
			return I + Z + AB;
		}
	}
	internal sealed class IXB
	{
		internal static byte[] I(int I)
		{
			return new byte[I];
		}
	}
	internal sealed class IYB
	{
		internal static string I(string I, string Z, string AB, string BB)
		{
			return I + Z + AB + BB;
		}
	}
	internal sealed class JXB
	{
		internal static char[] I(int I)
		{
			return new char[I];
		}
	}
	internal sealed class JYB
	{
		internal static QDI I(object I)
		{
			return (QDI)I;
		}
	}
	internal sealed class KXB
	{
		/// <summary>
		/// DateTime comparison uses only Ticks and ignores Kind, so a UTC value and a Local value
		/// with equal ticks compare equal. The other DateTime wrappers behave alike.
		/// </summary>
		internal static bool I(DateTime I, DateTime Z)
		{
			return I == Z;
		}
	}
	internal sealed class LXB
	{
		internal static bool I(DateTime I, DateTime Z)
		{
			return I > Z;
		}
	}
	internal sealed class LYB
	{
		internal static SyncItemCompletedHandler I(object I)
		{
			return (SyncItemCompletedHandler)I;
		}
	}
	internal sealed class MXB
	{
		internal static bool I(DateTime I, DateTime Z)
		{
			return I <= Z;
		}
	}
	internal sealed class NYB
	{
		internal static IMediaCache I(object I)
		{
			return I as IMediaCache;
		}
	}
	internal sealed class OXB
	{
		internal static DataRow I(object I)
		{
			return (DataRow)I;
		}
	}
	internal sealed class OYB
	{
		internal static bool I(DateTime I, DateTime Z)
		{
			return I != Z;
		}
	}
	internal sealed class PXB
	{
		internal static IDisposable I(object I)
		{
			return I as IDisposable;
		}
	}
	internal sealed class PYB
	{
		internal static ICategorizedMedia I(object I)
		{
			return I as ICategorizedMedia;
		}
	}
	internal sealed class QXB
	{
		internal static IWritableIntIdentifiable I(object I)
		{
			return I as IWritableIntIdentifiable;
		}
	}
	internal sealed class QYB
	{
		internal static IPlayableMediaInfo I(object I)
		{
			return I as IPlayableMediaInfo;
		}
	}
	internal sealed class RXB
	{
		internal static RSB I(object I)
		{
			return (RSB)I;
		}
	}
	internal sealed class RYB
	{
		internal static SyncItemCompletedHandler I(object I)
		{
			return I as SyncItemCompletedHandler;
		}
	}
	internal sealed class SXB
	{
		internal static string I(string I, string Z)
		{
			return I + Z;
		}
	}
	internal sealed class SYB
	{
		internal static INoteFolder I(object I)
		{
			return I as INoteFolder;
		}
	}
	internal sealed class TXB
	{
		internal static BaseDeviceFileSystemInfo I(object I)
		{
			return (BaseDeviceFileSystemInfo)I;
		}
	}
	internal sealed class TYB
	{
		internal static UIntPtr I(BaseIOSNoteAttachmentRecord[] I)
		{
			return (UIntPtr)(uint)I.Length;
		}
	}
	internal sealed class UWB
	{
		internal static UIntPtr I(byte[] I)
		{
			return (UIntPtr)(uint)I.Length;
		}
	}
	internal sealed class UXB
	{
		internal static KWH I(object I)
		{
			return (KWH)I;
		}
	}
	internal sealed class UYB
	{
		/// <summary>
		/// Versions compare component by component, and an unset build or revision ranks below
		/// zero, so 9.0 &gt;= 9.0.0 is false.
		/// </summary>
		internal static bool I(Version I, Version Z)
		{
			return I >= Z;
		}
	}
	internal sealed class VWB
	{
		internal static EventHandler I(object I)
		{
			return (EventHandler)I;
		}
	}
	internal sealed class VXB
	{
		internal static MWH I(object I)
		{
			return (MWH)I;
		}
	}
	internal sealed class VYB
	{
		internal static string I(string[] I)
		{
			// A null element adds nothing, so {"a", null, "b"} yields "ab". A null array throws
			// ArgumentNullException.
			return string.Concat(I);
		}
	}
	internal sealed class WXB
	{
		internal static IDeviceItem I(object I)
		{
			return (IDeviceItem)I;
		}
	}
	internal sealed class WYB
	{
		internal static string I(object I, object Z)
		{
			// Each object is converted with ToString and null becomes empty, so (1, null) yields
			// "1".
			return string.Concat(I, Z);
		}
	}
	internal sealed class XWB
	{
		internal static SyncCompletedHandler I(object I)
		{
			return (SyncCompletedHandler)I;
		}
	}
	internal sealed class XYB
	{
		internal static bool I(Version I, Version Z)
		{
			return I < Z;
		}
	}
	internal sealed class YXB
	{
		internal static System.ComponentModel.ProgressChangedEventHandler I(object I)
		{
			return (System.ComponentModel.ProgressChangedEventHandler)I;
		}
	}
	internal sealed class YYB
	{
		internal static SEI I(object I)
		{
			return I as SEI;
		}
	}
	internal sealed class ZWB
	{
		internal static JGK I(object I)
		{
			return I as JGK;
		}
	}
	internal sealed class ZYB
	{
		internal static TBI I(object I)
		{
			return I as TBI;
		}
	}
}
