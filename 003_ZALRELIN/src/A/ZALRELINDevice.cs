using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace A
{
	#region Public Interface

	/// <summary>
	/// None has the value 0, so a field or array slot of this type that was never assigned reads as
	/// None.
	/// </summary>
	public enum XEI
	{
		None,

		Unmounted,

		Mounted,

		Shared
	}

	/// <summary>
	/// Each member is a separate bit from 1 to 64, so values combine with bitwise OR; for example Z
	/// | BB gives 10, and all seven members together give 127.
	/// </summary>
	[Flags]
	public enum WXH : System.Int32
	{
		I = 1
		, Z = 2
		, AB = 4
		, BB = 8
		, CB = 16
		, DB = 32
		, EB = 64
	}

	[Flags]
	public enum YYH
	{
		I = 0,

		Z = 2,

		AB = 4,

		BB = 8
	}

	/// <summary>
	/// There is no Flags attribute and no member with the value 0, so default(ZCI) is 0, which
	/// matches none of the named members.
	/// </summary>
	public enum ZCI
	{
		I = 1,

		Z = 2,

		AB = 4
	}

	/// <summary>
	/// As a dual interface, COM clients can call it either through its vtable or through IDispatch.
	/// The fixed GUID is its interface ID, and COM clients bind to that ID.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("11A39658-33DC-40B9-8846-868B6480A280"), ComVisible(true)]
	public interface WWH : A.XWH {
		A.YWH I { get; }
		A.CBI Z { get; }
	}

	public interface WYH : System.Collections.Generic.ICollection<A.VYH>, System.Collections.Generic.IEnumerable<A.VYH>, System.Collections.IEnumerable {
		/// <summary>
		/// Items can be looked up either by a long or by an int; ICollection&lt;VYH&gt; supplies
		/// Add, Remove, Contains and Count.
		/// </summary>
		A.VYH I(System.Int64 I);
		void RemoveAt(int index);
		A.VYH OD(System.Int32 I);
		/// <summary>
		/// IndexerName gives the compiled indexer property the name SN instead of the default Item,
		/// so code in languages without indexer syntax calls it by that name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.VYH this[System.Int32 I] { get; }
	}

	/// <summary>
	/// Each sync method returns an IDeviceTask and also takes a completion handler plus an object argument.
	/// </summary>
	public interface XAI : A.VAI, A.IJL, A.IDeviceItem, A.PJL, A.ISyncItem, A.JJL, A.LJL, A.OJL, A.HJL, A.KJL, A.IDataSource, A.IDataTarget, A.MJL, A.QJL {
		A.IDeviceTask FB(A.IDataTarget I, ZALRELIN.Device.SyncCompletedHandler Z, System.Object AB);
		A.IDeviceTask GB(A.IDataSource I, ZALRELIN.Device.SyncCompletedHandler Z, System.Object AB);
		A.IDeviceTask PF(System.String I, bool Z, ZALRELIN.Device.SyncCompletedHandler AB, System.Object BB);
		/// <summary>
		/// HB is the only method here that also takes a System.Drawing.Size, passed between the
		/// target and the completion handler.
		/// </summary>
		A.IDeviceTask HB(A.IDataTarget I, System.Drawing.Size Z, ZALRELIN.Device.SyncCompletedHandler AB, System.Object BB);
	}

	public interface INotesModule : A.IDeviceModule, A.IEditable, A.ISyncVersioned, A.ICommittable {
		A.INoteFolderCollection MW { get; }
	}

	public interface XCI : System.Collections.ICollection, A.HWH, System.Collections.Generic.IEnumerable<A.YCI>, System.Collections.IEnumerable {
		A.YCI I(System.String I);
		void Clear();
		bool RN(A.YCI I);
		void RemoveAt(int index);
		A.YCI OD(System.Object I);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.YCI this[System.Int32 I] { get; }
	}

	/// <summary>
	/// Follows the sender-plus-event-args pattern, so handlers receive the raising object and a
	/// MessageEventArgs.
	/// </summary>
	public delegate void XDI(System.Object sender, A.MessageEventArgs e);

	public interface XXH : System.Collections.ICollection, A.HWH, System.Collections.IEnumerable {
		A.IPlayableMediaInfo I(System.String I, ZALRELIN.Device.MediaCategoryType Z);
		A.IPlayableMediaInfo OD(System.String I);
		/// <summary>
		/// The two OD overloads differ only in parameter type, so a call with a string argument
		/// binds to the string overload at compile time, and any other argument binds to the object
		/// overload.
		/// </summary>
		A.IPlayableMediaInfo OD(System.Object I);
		bool QN(A.IPlayableMediaInfo I);
		void Clear();
		bool RN(A.IPlayableMediaInfo I);
		void RemoveAt(int index);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.IPlayableMediaInfo this[System.Int32 I] { get; }
	}

	public interface XVH : A.LJL, A.OJL, A.JJL, A.KJL, A.MJL {
		System.String OS { get; }
		A.CBI PS { get; }
		bool QS { get; }
	}

	public interface ICallLogModule : A.IDeviceModule {
		A.ZYH GE { get; }
		/// <summary>
		/// HE takes only a completion handler, with no state object, unlike the methods of XAI.
		/// </summary>
		A.IDeviceTask HE(ZALRELIN.Device.SyncCompletedHandler I);
		event A.CZH IE;
		A.YYH IC { get; }
	}

	public interface XZH : A.RZH<A.KAI>, System.Collections.Generic.IList<A.KAI>, System.Collections.Generic.ICollection<A.KAI>, System.Collections.Generic.IEnumerable<A.KAI>, System.Collections.IEnumerable {
		A.KAI I(System.String I);
	}

	public interface YXH : System.Collections.ICollection, System.Collections.IEnumerable {
		bool I(A.ZXH I);

		[System.Runtime.CompilerServices.IndexerName("Z")]
		A.ZXH this[System.Int32 I] { get; }
	}

	public interface ZZH : A.TZH<A.GAI>, A.RZH<A.GAI>, System.Collections.Generic.IList<A.GAI>, System.Collections.Generic.ICollection<A.GAI>, System.Collections.Generic.IEnumerable<A.GAI>, System.Collections.IEnumerable {
		A.GAI I(System.String I, System.DateTime Z);
		A.GAI I(System.Int32 I, System.DateTime Z);
	}

	public interface YCI : A.IPlayableMediaInfo, A.ICategorizedMedia, A.IMusicTags, A.IObjectIdentifiable, A.IMediaCache, A.IMediaTypeAndSize, A.IDeviceItem, A.ISyncItem, A.IThumbnailSource, A.IEditableTitle, A.ITimestampedItem, A.IRecordTitle {
		A.ZCI UI { get; }
	}

	[InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("A70F62B8-F499-47B9-AA7E-598FC6F0F706"), ComVisible(true)]
	public interface XWH {
		
		event System.EventHandler AB;
		
		/// <summary>
		/// BB and CB share the ZWH delegate, so each of their handlers receives a CBI connection.
		/// AB uses the plain EventHandler signature.
		/// </summary>
		event A.ZWH BB;
		
		event A.ZWH CB;
		
		event A.BVD DB;

		event A.BVD EB;
	}

	public interface YAI : System.Collections.ICollection, A.HWH, A.ILoadable, System.Collections.IEnumerable, A.IEditable, A.ISyncVersioned, A.ICommittable {
		A.XAI VF(System.String I);
		A.WAI WF(System.String I);
		A.VAI OD(System.String I);
		bool QN(A.VAI I);
		void Clear();
		bool RN(A.VAI I);
		void RemoveAt(int index);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.VAI this[System.Int32 I] { get; }
	}

	public interface INoteCollection : System.Collections.ICollection, A.HWH, System.Collections.Generic.IEnumerable<A.INote>, System.Collections.IEnumerable {
		A.INote I(System.String I, System.String Z);
		void RemoveAt(int index);
		void Clear();
		A.INote OD(System.Int32 I);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.INote this[System.Int32 I] { get; }
	}

	public interface YEI : A.IDeviceModule, A.ILoadable, A.IFormatSupport, A.IEditable, A.ISyncVersioned, A.ICommittable {
		A.AFI LX { get; }
	}

	public interface YVH : A.IDeviceModule, A.IEditable, A.ISyncVersioned, A.ICommittable {
		A.ZVH SS { get; }
	}

	public interface ZAI {
		System.String I(System.String I, System.String Z);
		System.Char Z { get; }
	}

	public interface INoteAttachmentCollection : System.Collections.Generic.ICollection<A.INoteAttachmentItem>, A.HWH, System.Collections.Generic.IEnumerable<A.INoteAttachmentItem>, System.Collections.IEnumerable {
		A.INoteAttachmentItem I(System.String I);
		void RemoveAt(int index);
		A.INoteAttachmentItem OD(System.Int32 I);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.INoteAttachmentItem this[System.Int32 I] { get; }
	}

	public interface YZH : A.TZH<A.MAI>, A.RZH<A.MAI>, System.Collections.Generic.IList<A.MAI>, System.Collections.Generic.ICollection<A.MAI>, System.Collections.Generic.IEnumerable<A.MAI>, System.Collections.IEnumerable {
		A.MAI I(System.String I, System.String Z, System.String AB);
		A.MAI I(System.Int32 I, System.String Z, System.String AB);
	}

	public interface IThreadMessageCollection : System.Collections.ICollection, A.ILoadable, A.HWH, System.Collections.IEnumerable, A.IEditable, A.ISyncVersioned, A.ICommittable {
		A.IThreadMessage I(A.GEI I, System.String Z, System.String AB);
		A.IThreadMessage OD(System.Int32 I);
		void Clear();
		bool RN(A.IThreadMessage I);
		void RemoveAt(int index);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.IThreadMessage this[System.Int32 I] { get; }
	}

	/// <summary>
	/// Obsolete is used without a message or error flag, so any use of ZEI compiles with a warning
	/// rather than an error.
	/// </summary>
	[Obsolete]
	public interface ZEI : System.Collections.ICollection, A.HWH, System.Collections.Generic.IEnumerable<A.BFI>, System.Collections.IEnumerable {
		A.BFI I(System.String I);
		void Clear();
		bool RN(A.BFI I);
		void RemoveAt(int index);
		A.BFI OD(System.Object I);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.BFI this[System.Int32 I] { get; }
	}

	public interface ZVH : System.Collections.ICollection, A.ILoadable, A.HWH, System.Collections.Generic.IEnumerable<A.AWH>, System.Collections.IEnumerable, A.IEditable, A.ISyncVersioned, A.ICommittable {
		A.AWH I(System.String I, System.String Z, System.Int32 AB, A.BWH BB);
		void RemoveAt(int index);
		void Clear();
		A.AWH OD(System.Int32 I);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.AWH this[System.Int32 I] { get; }
	}

	/// <summary>
	/// Handlers receive only the CBI connection, with no sender argument.
	/// </summary>
	public delegate void ZWH(A.CBI connection);

	public interface ZXH : A.IRecordTitle, A.IIntIdentifiable {
		ZALRELIN.Device.MediaCategoryType BL { get; }
	}

	public interface ZYH : System.Collections.ICollection, A.ILoadable, A.HWH, System.Collections.IEnumerable, A.IEditable, A.ISyncVersioned, A.ICommittable {
		A.AZH I(System.String I, System.DateTime Z, System.TimeSpan AB, A.CallKind BB);
		A.AZH OD(System.Int32 I);
		bool QN(A.AZH I);
		void Clear();
		bool RN(A.AZH I);
		void RemoveAt(int index);
		[System.Runtime.CompilerServices.IndexerName("SN")]
		A.AZH this[System.Int32 I] { get; }
	}

	/// <summary>
	/// This interface extends both the generic ICollection&lt;CBI&gt; and the non-generic
	/// ICollection, so an implementation must supply the members of both, such as CopyTo(CBI[],
	/// int) and CopyTo(Array, int).
	/// </summary>
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual), System.Runtime.InteropServices.Guid("2DFAA780-EBC7-4BF3-A960-25C35D5C9DBC"), System.Runtime.InteropServices.ComVisible(true)]
	public interface YWH : System.Collections.Generic.ICollection<A.CBI>, System.Collections.ICollection, System.Collections.Generic.IEnumerable<A.CBI>, System.Collections.IEnumerable {
		/// <summary>
		/// This indexer is compiled under the name I, not SN as in the other collections.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("I")]
		A.CBI this[int I] { get; }
	}
	#endregion
}
