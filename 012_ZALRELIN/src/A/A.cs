/*
 * Groups helpers and base types that run device work as asynchronous tasks and keep media metadata
 * in record objects. Work is wrapped as a USK delegate inside an ITK and reported through
 * completion handlers, with IB called on each task before it is handed back. The list bases MUB
 * and OUB set a sync state of 1 when Z begins a run, then 2 or 4 when it ends.
 * IMobileStatisticsHelper keeps at most one pending sync per OEI list in a locked static map.
 * FileMediaHelper and DeviceFileInfoConsumer hand out read, write and create streams over a local
 * file or a storage entry, and the media base classes store every property in the BT record, while
 * LUB counts acquisitions and runs a release task only when the count returns to zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZALRELIN.Device;

namespace A {
	[TNK]
	public static class IMobileStatisticsHelper {
		/// <summary>
		/// Guards every read and write of pending, and is held only for the dictionary operation
		/// itself, never while a sync is being started.
		/// </summary>
		private static readonly object syncRoot = new object();

		/// <summary>
		/// Maps each list to its running sync, so a second request for the same list gets the first
		/// request's task instead of starting another one; Register adds entries and
		/// PendingSync.OnCompleted removes them.
		/// </summary>
		private static Dictionary<OEI, IMobileStatisticsHelper.PendingSync> pending = new Dictionary<OEI, IMobileStatisticsHelper.PendingSync>();

		[TNK]
		public static IDeviceTask I(OEI list) {
			// Mode 1 is the default, so with this overload a list whose state object reports CB
			// false is not synced again.
			return IMobileStatisticsHelper.I(list, (YGK)1, null, YWB.I);
		}

		[TNK]
		public static IDeviceTask I(OEI list, YGK mode) {
			return IMobileStatisticsHelper.I(list, mode, null, YWB.I);
		}

		[TNK]
		public static IDeviceTask I(OEI list, YGK mode, SyncCompletedHandler completed, object userState) {
			IDeviceTask task = WWB.I;
			if (list != null) {
				task = IMobileStatisticsHelper.FindPending(list);
				if (task == null) {
					// When the list's state object reports CB false and mode is 1, no sync runs
					// and an already-completed task is returned at once.
					if (!list.WO.CB && (mode == (YGK)1)) {
						task = new TTK(true, completed, userState);
					} else {
						task = IMobileStatisticsHelper.Register(list, completed, userState);
					}
				}
			}
			return task;
		}

		private static IDeviceTask Register(OEI list, SyncCompletedHandler completed, object userState) {
			// The entry is stored before Start runs, so for a moment FindPending finds it while
			// its Result is still null and reports no pending task.
			IMobileStatisticsHelper.PendingSync sync = new IMobileStatisticsHelper.PendingSync(list);
			object lockObject = IMobileStatisticsHelper.syncRoot;
			Monitor.Enter(lockObject);
			try {
				pending[list] = sync;
			} finally {
				Monitor.Exit(lockObject);
			}
			// Start runs after the lock has been released, so syncRoot is not held while XO builds
			// and starts the task.
			return sync.Start(completed, userState);
		}

		private static IDeviceTask FindPending(OEI list) {
			object lockObject = IMobileStatisticsHelper.syncRoot;
			Monitor.Enter(lockObject);
			try {
				IMobileStatisticsHelper.PendingSync sync;
				if (pending.TryGetValue(list, out sync)) {
					// Returns the stored task, which is null until Start has assigned it; the
					// caller then treats the list as having nothing pending.
					return sync.Result;
				}
			} finally {
				Monitor.Exit(lockObject);
			}
			return null;
		}

		private static void RemovePending(OEI list) {
			object lockObject = IMobileStatisticsHelper.syncRoot;
			Monitor.Enter(lockObject);
			try {
				// Dictionary.Remove returns false without throwing when the key is absent, so
				// removing an already-removed list does nothing.
				pending.Remove(list);
			} finally {
				Monitor.Exit(lockObject);
			}
		}

		/// <summary>
		/// Ties one list to the task its sync returned, and removes that list from pending when the
		/// sync completes.
		/// </summary>
		private class PendingSync {
			private OEI list;

			public IDeviceTask Result;

			public PendingSync(OEI list) {
				this.list = list;
			}

			public IDeviceTask Start(SyncCompletedHandler completed, object userState) {
				// OnCompleted is placed ahead of the caller's handler in the combined delegate, so
				// the pending entry is dropped before the caller is notified; XO receives the
				// combination through XWB.I.
				this.Result = this.list.XO(XWB.I(System.Delegate.Combine(new SyncCompletedHandler(this.OnCompleted), completed)), userState);
				return this.Result;
			}

			private void OnCompleted(object sender, SyncCompletedEventArgs e) {
				IMobileStatisticsHelper.RemovePending(this.list);
			}
		}
	}

	[TNK]
	public static class IPhotoFolderListHelper {
		/// <summary>
		/// Returns the first element, converted by JYB.I, whose Category is 1, or null when the
		/// list is empty or nothing matches.
		/// </summary>
		[TNK]
		public static QDI I(RDI list) {
			foreach (object obj in list) {
				QDI item = JYB.I(obj);
				if (item.Category == (EYH)1) {
					return item;
				}
			}
			return null;
		}

		[TNK]
		public static QDI Z(RDI list) {
			foreach (object obj in list) {
				QDI item = JYB.I(obj);
				if (item.Category == (EYH)2) {
					return item;
				}
			}
			return null;
		}

		[TNK]
		public static QDI I(RDI list, object key) {
			foreach (object obj in list) {
				QDI item = JYB.I(obj);
				if (object.Equals(item.TB, key)) {
					return item;
				}
			}
			return null;
		}
	}

	[TNK]
	public static class XTB {
		[TNK]
		public static WEI I(VEI info) {
			WEI first = info.VQ;
			WEI second = info.UQ;
			WEI third = info.DD;
			if (first != null) {
				if (second == null || first.Z > second.Z) {
					if (third == null || first.Z > third.Z) {
						return first;
					}
				}
			}
			if (second != null) {
				if (third == null || second.Z > third.Z) {
					return second;
				}
			}
			return third;
		}

		[TNK]
		public static string jj(VEI info) {
			WEI latest = XTB.I(info);
			if (latest != null) {
				return latest.CB;
			}
			return string.Empty;
		}

		[TNK]
		public static WEI I(VEI info, PXH kind) {
			WEI first = info.VQ;
			WEI second = info.UQ;
			WEI third = info.DD;
			if (kind == (PXH)0) {
				return XTB.I(info);
			}
			if (second != null && kind == second.BB) {
				return second;
			}
			if (first != null && kind == first.BB) {
				return first;
			}
			if (third != null && kind == third.BB) {
				return third;
			}
			return second;
		}
	}

	[TNK]
	public static partial class SqliteHelperHelper {
		[TNK]
		public static int I(ZKK I, string Z, IWH AB, object BB) {
			return SqliteHelperHelper.I(I, Z, AB, (object)null, BB);
		}
	}

	/// <summary>
	/// Task that carries one device item and, after the normal completion, raises an item-level
	/// completion tagged with a JHK kind.
	/// </summary>
	public class ZTB : ITK {
		private JHK itemKind;

		private IDeviceItem item;

		private ZALRELIN.Device.SyncItemCompletedHandler itemCompleted;

		public ZTB(USK proc, object argument, ZALRELIN.Device.SyncCompletedHandler completed, object userState, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, JHK kind, IDeviceItem item) : base(proc, argument, completed, userState) {
			this.itemCompleted = itemCompleted;
			this.itemKind = kind;
			this.item = item;
			// VF on the base holds the same item as the private field.
			base.VF = item;
		}

		/// <summary>
		/// Derives the kind from item.FAB: 4 gives 1, 8 gives 2 and 16 gives 3. Any other value, or
		/// a null item, leaves itemKind at its default (JHK)0.
		/// </summary>
		public ZTB(USK proc, object argument, ZALRELIN.Device.SyncCompletedHandler completed, object userState, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, IDeviceItem item) : base(proc, argument, completed, userState) {
			this.item = item;
			this.itemCompleted = itemCompleted;
			base.VF = item;
			if (item != null) {
				switch (item.FAB) {
				case (IWH)4:
					this.itemKind = (JHK)1;
					break;
				case (IWH)16:
					this.itemKind = (JHK)3;
					break;
				case (IWH)8:
					this.itemKind = (JHK)2;
					break;
				}
			}
		}

		/// <summary>
		/// On result 1 the item's AU runs before base.HB and before the item event. The item event
		/// then repeats the user state, result and error data of e, adding the item and its kind.
		/// </summary>
		protected override void HB(ZALRELIN.Device.SyncCompletedEventArgs e) {
			if (this.item != null) {
				if (e.Result == (IHK)1) {
					this.item.AU();
				}
			}
			base.HB(e);
			ZALRELIN.Device.SyncItemCompletedHandler handler = this.itemCompleted;
			if (handler != null) {
				this.itemCompleted(this, new ZALRELIN.Device.SyncItemCompletedEventArgs(e.UserState, this.item, e.Result, e.ErrorCode, e.ErrorText, this.itemKind));
			}
		}

		public event ZALRELIN.Device.SyncItemCompletedHandler ItemCompleted {
			add {
				// Combines into the same field the constructor filled, so handlers given at
				// construction and handlers added later are all invoked by HB.
				this.itemCompleted = LYB.I(System.Delegate.Combine(this.itemCompleted, value));
			}
			remove {
				this.itemCompleted = LYB.I(System.Delegate.Remove(this.itemCompleted, value));
			}
		}

		public IDeviceItem Item {
			get {
				return this.item;
			}
		}

		public JHK ItemKind {
			get {
				return this.itemKind;
			}
		}
	}

	/// <summary>
	/// Wraps one local file path; mediaType is fixed at construction by GQK.I from the path and
	/// decides which route WriteThumbnail takes.
	/// </summary>
	public sealed class FileMediaHelper {
		private System.IO.FileInfo file;

		private MediaType mediaType;

		public FileMediaHelper(string path) {
			this.file = new System.IO.FileInfo(path);
			this.mediaType = GQK.I(path);
		}

		public System.IO.Stream I() {
			return this.file.OpenRead();
		}

		/// <summary>
		/// FileInfo.Create makes the file or truncates an existing one, so any previous content is
		/// lost.
		/// </summary>
		public System.IO.Stream Z() {
			return this.file.Create();
		}

		/// <summary>
		/// Mode 3 creates or truncates the file, 1 opens it read-only, and 2 opens the existing
		/// file read-write, with FileMode.Open throwing when the file is missing. Any other mode
		/// returns null rather than throwing, so callers have to check the result.
		/// </summary>
		public System.IO.Stream I(ZIL mode, FileOptions options) {
			switch (mode) {
			case (ZIL) 3 :
				return this.file.Create();
			case (ZIL) 1 :
				return this.file.OpenRead();
			case (ZIL) 2 :
				return this.file.Open(FileMode.Open, FileAccess.ReadWrite);
			default:
				return null;
			}
		}

		/// <summary>
		/// Builds a copy task with this file, wrapped in OSK, as source and target as destination;
		/// IB has already been called on the task that is returned.
		/// </summary>
		public IDeviceTask I(IDataTarget target, ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			ITK task = XRK.I(new OSK(this.file.FullName), target, completed, userState);
			task.IB();
			return task;
		}

		/// <summary>
		/// Reverse direction: source is copied into this file through a VMK wrapper.
		/// </summary>
		public IDeviceTask I(IDataSource source, ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			ITK task = XRK.I(source, new VMK(this.file), completed, userState);
			task.IB();
			return task;
		}

		/// <summary>
		/// Packs target and size into a ThumbnailJob, because USK receives only the task and one
		/// argument, and this task is given a null argument. When the task executes, the job's Run
		/// calls back into WriteThumbnail on this instance.
		/// </summary>
		public IDeviceTask I(IDataTarget target, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			FileMediaHelper.ThumbnailJob job = new FileMediaHelper.ThumbnailJob();
			job.Target = target;
			job.Size = size;
			job.Owner = this;
			USK proc = new USK(job.Run);
			ITK task = new ITK(proc, null, completed, userState);
			task.IB();
			return task;
		}

		private bool WriteThumbnail(ITK task, IDataTarget target, System.Drawing.Size size) {
			// Type 4 is drawn and saved as PNG and reports true; types 2 and 1 go through the
			// byte-array path, which reports true once the bytes are written.
			if (this.mediaType == (MediaType)4) {
				using (System.Drawing.Image image = this.I(size)) {
					// A null image, from a missing file or a failed load in I(Size), reports false
					// without opening the target.
					if (image != null) {
						using (System.IO.Stream stream = target.FF(System.IO.FileOptions.SequentialScan)) {
							image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
						}
						return true;
					}
				}
			} else if (this.mediaType == (MediaType)2 || this.mediaType == (MediaType)1) {
				byte[] data = null;
				// ARI.I fills data through ref. The target is opened only when ARI.I reports
				// success, and the byte count written comes from UWB.I(data).
				if (ARI.I(task, OSK.NHB(this.file), size, ref data)) {
					using (System.IO.Stream stream = target.FF(System.IO.FileOptions.SequentialScan)) {
						KSK.AB(stream, data, 0, (int)UWB.I(data));
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when the file does not exist, or when opening, decoding or FOK.I throws;
		/// the exception is logged through VPK.Z instead of propagating. The stream and the decoded
		/// image are both disposed on the way out, including after FOK.I returns.
		/// </summary>
		public System.Drawing.Image I(System.Drawing.Size size) {
			try {
				if (this.file.Exists) {
					using (System.IO.Stream stream = this.file.OpenRead()) {
						using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream)) {
							return FOK.I(image, size, (GOK)3, false);
						}
					}
				}
			} catch (Exception e) {
				VPK.Z(TWB.I(22321), e);
			}
			return null;
		}

		/// <summary>
		/// Holds the arguments for a single thumbnail run; each request builds its own instance, so
		/// concurrent requests do not share these fields.
		/// </summary>
		private sealed class ThumbnailJob {
			public IDataTarget Target;

			public System.Drawing.Size Size;

			public FileMediaHelper Owner;

			internal bool Run(ITK task, object argument) {
				return this.Owner.WriteThumbnail(task, this.Target, this.Size);
			}
		}
	}

	/// <summary>
	/// Exposes one storage entry as both a data source and a data target. Metadata comes from
	/// entry, and streams are opened through storage under the key entry.Z.
	/// </summary>
	public class DeviceFileInfoConsumer : IDataTarget, IDisposable, SJL, HJL, JJL, LJL, MJL, PJL, OJL, KJL, IDataSource {
		/// <summary>
		/// Serialises FF so that two callers cannot both create the shared progress stream.
		/// </summary>
		private readonly object syncRoot = new object();

		private RAI storage;

		private ABI entry;

		private bool trackProgress;

		/// <summary>
		/// Set only on the progress-tracking path of FF. Once it exists, later FF calls take their
		/// streams from it through XMK.FF instead of opening the entry again.
		/// </summary>
		private XMK sharedStream;

		private System.ComponentModel.ProgressChangedEventHandler progressChanged;

		public DeviceFileInfoConsumer(RAI storage, ABI entry, bool trackProgress = false) {
			this.storage = storage;
			this.entry = entry;
			this.trackProgress = trackProgress;
		}

		/// <summary>
		/// RS(true) releases the shared stream, and SuppressFinalize then skips finalization.
		/// </summary>
		public void Dispose() {
			this.RS(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void RS(bool disposing) {
			// Disposal goes through the TMK view of the stream; nothing happens when no shared
			// stream was ever made.
			XMK stream = this.sharedStream;
			if (stream != null) {
				this.sharedStream = MYB.I;
				((TMK)stream).Dispose();
			}
		}

		public string BE {
			get {
				return this.entry.I;
			}
		}

		public string SG {
			get {
				return this.entry.Z;
			}
		}

		public string GZ {
			get {
				return this.entry.Z;
			}
		}

		public string MB {
			get {
				return RPK.CB(this.entry.I);
			}
		}

		public long GAB {
			get {
				return this.entry.AB;
			}
		}

		public string NB {
			get {
				return HQK.I(this.entry.I);
			}
		}

		public DateTime HZ {
			get {
				return this.entry.CB;
			}
			// Timestamps and attributes cannot be changed here; each setter throws
			// NotSupportedException.
			set {
				throw new NotSupportedException();
			}
		}

		public DateTime IZ {
			get {
				return this.entry.DB;
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Returns DB, or CB instead when KXB.I holds for DB against DateTime.MinValue.
		/// </summary>
		public DateTime JZ {
			get {
				DateTime modified = this.entry.DB;
				if (KXB.I(modified, DateTime.MinValue)) {
					modified = this.entry.CB;
				}
				return modified;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public System.IO.FileAttributes OB {
			get {
				return System.IO.FileAttributes.Normal;
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// True whenever entry is a different object from ZXB.I.
		/// </summary>
		public bool FJ {
			get {
				return this.entry != ZXB.I;
			}
		}

		public bool LZ {
			get {
				return true;
			}
		}

		/// <summary>
		/// Opens the entry with mode 3 and then picks one of three results. With trackProgress
		/// false and neither WriteThrough nor SequentialScan set, the result is a 4096-byte
		/// BufferedStream: Min(4096, Max(4096, size)) is 4096 for any size, and (4096 + 1023) /
		/// 1024 * 1024 rounds back to 4096. With either flag set, the raw stream is returned. With
		/// trackProgress true and neither flag, a progress stream is built and kept in
		/// sharedStream. After that, every call returns shared.FF(options) whatever the options
		/// are.
		/// </summary>
		public Stream FF(FileOptions options) {
			lock (this.syncRoot) {
				XMK shared = this.sharedStream;
				Stream result;
				if (shared == null) {
					Stream stream = this.storage.EB(this.entry.Z, (ZIL)3, options);
					if (!this.trackProgress || (options & (FileOptions.WriteThrough | FileOptions.SequentialScan)) != 0) {
						if ((options & (FileOptions.WriteThrough | FileOptions.SequentialScan)) == 0) {
							result = new BufferedStream(stream, ((int)Math.Min(4096L, Math.Max(4096L, this.entry.AB)) + 1023) / 1024 * 1024);
						} else {
							result = stream;
						}
					} else {
						Stream progressStream = TRK.NHB(stream, options);
						// FQK.I attaches NHB, so progress reported by the stream reaches
						// subscribers of KAB.
						FQK.I(progressStream, new System.ComponentModel.ProgressChangedEventHandler(this.NHB));
						this.sharedStream = (shared = new XMK(progressStream, true));
						result = shared.FF(options);
					}
				} else {
					result = shared.FF(options);
				}
				return result;
			}
		}

		/// <summary>
		/// Copies the field first, so a concurrent unsubscribe cannot null it between the check and
		/// the call.
		/// </summary>
		protected void NHB(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
			System.ComponentModel.ProgressChangedEventHandler handler = this.progressChanged;
			if (handler != null) {
				handler(sender, e);
			}
		}

		public void DF() {
		}

		/// <summary>
		/// The storage GF call uses the same entry.Z key that FF, QF and EB open.
		/// </summary>
		public void GF() {
			this.storage.GF(this.entry.Z);
		}

		public RJL QE {
			get {
				return JNK.I;
			}
		}

		/// <summary>
		/// 2 when progress tracking was requested at construction, otherwise 0.
		/// </summary>
		public TJL HAB {
			get {
				return this.trackProgress ? (TJL)2 : (TJL)0;
			}
		}

		public NJL KZ {
			get {
				return (NJL) 2 ;
			}
		}

		public AJL IAB {
			get {
				return null;
			}
		}

		public AJL UB {
			get {
				return null;
			}
		}

		public bool JAB {
			get {
				return false;
			}
		}

		public void YGB(IJL target, bool overwrite) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Opens with mode 1, the value that FileMediaHelper maps to a read-only open.
		/// </summary>
		public Stream QF(FileOptions options) {
			return this.storage.EB(this.entry.Z, (ZIL)1, options);
		}

		public Stream EB(ZIL mode, FileOptions options) {
			return this.storage.EB(this.entry.Z, mode, options);
		}

		/// <summary>
		/// Lock-free subscribe: CompareExchange installs the combined delegate only if the field
		/// still holds the value that was read. If another thread changed it, the loop retries with
		/// the newer value, so a concurrent subscription is not lost.
		/// </summary>
		public event System.ComponentModel.ProgressChangedEventHandler KAB {
			add {
				System.ComponentModel.ProgressChangedEventHandler current = this.progressChanged;
				System.ComponentModel.ProgressChangedEventHandler previous;
				do {
					previous = current;
					current = Interlocked.CompareExchange<System.ComponentModel.ProgressChangedEventHandler>(ref this.progressChanged, YXB.I(System.Delegate.Combine(previous, value)), current);
				} while (!ReferenceEquals(current, previous));
			}
			remove {
				System.ComponentModel.ProgressChangedEventHandler current = this.progressChanged;
				System.ComponentModel.ProgressChangedEventHandler previous;
				do {
					previous = current;
					current = Interlocked.CompareExchange<System.ComponentModel.ProgressChangedEventHandler>(ref this.progressChanged, YXB.I(System.Delegate.Remove(previous, value)), current);
				} while (!ReferenceEquals(current, previous));
			}
		}
	}

	/// <summary>
	/// Base for file media objects. Every property reads or writes the BT record, cast to
	/// BaseObjectRecord or BaseFileMediaRecord to choose between the same-named fields these two
	/// types declare.
	/// </summary>
	public abstract class BaseFileMedia<TData> : BaseDeviceObject<TData>, HHK where TData : BaseFileMediaRecord, new() {
		protected QXH I;

		/// <summary>
		/// New objects start with el, exposed as JB, set to 2.
		/// </summary>
		public BaseFileMedia() {
			((BaseObjectRecord)this.BT).el = (PXH) 2 ;
		}

		public BaseFileMedia(TData data) : base(data) {
		}

		/// <summary>
		/// Chains to the default constructor first. The string fields come from RPK helpers applied
		/// to the path, and both timestamps are set to the same DateTime.Now even when path is null
		/// or empty.
		/// </summary>
		public BaseFileMedia(string path) : this() {
			if (!string.IsNullOrEmpty(path)) {
				BaseObjectRecord fileData = (BaseObjectRecord)this.BT;
				fileData.I = RPK.Z(path);
				BaseFileMediaRecord mediaData = (BaseFileMediaRecord)this.BT;
				mediaData.I = RPK.I(path);
				mediaData.Z = RPK.CB(path);
				this.BT.AB = path;
			}
			BaseObjectRecord timeData = (BaseObjectRecord)this.BT;
			timeData.Z = timeData.ek = DateTime.Now;
		}

		/// <summary>
		/// Copies ej, ei, the file record's Z and both timestamps from the IMediaCache that NYB.I
		/// gives for source; a null result leaves the record untouched. Each timestamp is copied
		/// only when OYB.I holds for it against DateTime.MinValue.
		/// </summary>
		public virtual void ND(object source) {
			IMediaCache info = NYB.I(source);
			if (info != null) {
				BaseObjectRecord data = (BaseObjectRecord)this.BT;
				data.ej = info.QB;
				data.ei = info.PB;
				((BaseFileMediaRecord)this.BT).Z = info.MB;
				if (OYB.I(info.RB, DateTime.MinValue)) {
					((BaseObjectRecord)this.BT).ek = info.RB;
				}
				if (OYB.I(info.SB, DateTime.MinValue)) {
					((BaseObjectRecord)this.BT).Z = info.SB;
				}
			}
		}

		public ZALRELIN.Device.MediaType PB {
			get {
				return ((BaseObjectRecord)this.BT).ei;
			}
			set {
				((BaseObjectRecord)this.BT).ei = value;
			}
		}

		public string MI {
			get {
				return ((BaseObjectRecord)this.BT).I;
			}
			set {
				((BaseObjectRecord)this.BT).I = value;
			}
		}

		public string KB {
			get {
				return ((BaseFileMediaRecord)this.BT).I;
			}
		}

		/// <summary>
		/// BT.AB binds to BaseFileMediaRecord.AB through the generic constraint, so LB keeps
		/// returning the path even when the record is a BasePlayableMediaRecord, whose own AB is a
		/// different field.
		/// </summary>
		public string LB {
			get {
				return this.BT.AB;
			}
		}

		public string MB {
			get {
				return ((BaseFileMediaRecord)this.BT).Z;
			}
		}

		public string NB {
			get {
				return this.BT.BB;
			}
		}

		public PXH JB {
			get {
				return ((BaseObjectRecord)this.BT).el;
			}
			set {
				((BaseObjectRecord)this.BT).el = value;
			}
		}

		public DateTime RB {
			get {
				return ((BaseObjectRecord)this.BT).ek;
			}
			set {
				((BaseObjectRecord)this.BT).ek = value;
			}
		}

		public DateTime SB {
			get {
				return ((BaseObjectRecord)this.BT).Z;
			}
			set {
				((BaseObjectRecord)this.BT).Z = value;
			}
		}

		public long QB {
			get {
				return ((BaseObjectRecord)this.BT).ej;
			}
			set {
				((BaseObjectRecord)this.BT).ej = value;
			}
		}

		public QXH OB {
			get {
				return this.I;
			}
			set {
				this.I = value;
			}
		}
	}

	public abstract class BaseMedia<TData> : BaseFileMedia<TData> where TData : BaseMediaRecord, new() {
		public BaseMedia() {
		}

		public BaseMedia(TData data) : base(data) {
		}

		public BaseMedia(string path) : base(path) {
		}

		/// <summary>
		/// Adds the category from PYB.I(source) after the base copy; a null result keeps the
		/// current category.
		/// </summary>
		public override void ND(object source) {
			base.ND(source);
			ICategorizedMedia category = PYB.I(source);
			if (category != null) {
				((BaseMediaRecord)this.BT).I = category.RM;
			}
		}

		public ZALRELIN.Device.MediaCategoryType RM {
			get {
				return ((BaseMediaRecord)this.BT).I;
			}
		}
	}

	public class BaseObjectRecord : HTB {
		public string I;

		public ZALRELIN.Device.MediaType ei;

		public long ej;

		public DateTime ek;

		public DateTime Z;

		public PXH el;
	}

	public class BaseFileMediaRecord : BaseObjectRecord {
		public string I;

		public string Z;

		public string AB;

		public string BB;
	}

	public class BaseMediaRecord : BaseFileMediaRecord {
		public ZALRELIN.Device.MediaCategoryType I;
	}

	public class BasePlayableMediaRecord : BaseMediaRecord {
		public long I;

		public double em;

		public string en;

		public string Z;

		public string AB;

		public int eo;
	}

	public abstract class BasePlayableMedia<TData> : BaseMedia<TData>, TBI, IDeviceItem where TData : BasePlayableMediaRecord, new() {
		public BasePlayableMedia() {
		}

		public BasePlayableMedia(TData data) : base(data) {
		}

		/// <summary>
		/// The category argument overwrites the record after base(path) has filled in the fields
		/// derived from the path.
		/// </summary>
		public BasePlayableMedia(string path, ZALRELIN.Device.MediaCategoryType category) : base(path) {
			((BaseMediaRecord)this.BT).I = category;
		}

		/// <summary>
		/// Copies five playable fields from QYB.I(source). TB is not among them, so ND leaves it
		/// unchanged.
		/// </summary>
		public override void ND(object source) {
			base.ND(source);
			IPlayableMediaInfo details = QYB.I(source);
			if (details != null) {
				((BasePlayableMediaRecord)this.BT).em = details.PM;
				((BasePlayableMediaRecord)this.BT).en = details.SM;
				((BasePlayableMediaRecord)this.BT).Z = details.TM;
				((BasePlayableMediaRecord)this.BT).AB = details.UM;
				((BasePlayableMediaRecord)this.BT).eo = details.WM;
			}
		}

		public long TB {
			get {
				return ((BasePlayableMediaRecord)this.BT).I;
			}
			set {
				((BasePlayableMediaRecord)this.BT).I = value;
			}
		}

		public double PM {
			get {
				return ((BasePlayableMediaRecord)this.BT).em;
			}
			set {
				((BasePlayableMediaRecord)this.BT).em = value;
			}
		}

		public string SM {
			get {
				return ((BasePlayableMediaRecord)this.BT).en;
			}
			set {
				((BasePlayableMediaRecord)this.BT).en = value;
			}
		}

		public string TM {
			get {
				return ((BasePlayableMediaRecord)this.BT).Z;
			}
			set {
				((BasePlayableMediaRecord)this.BT).Z = value;
			}
		}

		public string UM {
			get {
				return ((BasePlayableMediaRecord)this.BT).AB;
			}
			set {
				((BasePlayableMediaRecord)this.BT).AB = value;
			}
		}

		public int WM {
			get {
				return ((BasePlayableMediaRecord)this.BT).eo;
			}
			set {
				((BasePlayableMediaRecord)this.BT).eo = value;
			}
		}
	}

	public abstract class BaseDeviceObject<TData> : GTB<TData> where TData : class, ICloneable, new() {
		public BaseDeviceObject() {
		}

		public BaseDeviceObject(TData data) : base(data) {
		}
	}

	/// <summary>
	/// Reference-counted hold: BB acquires and DB releases, and only the transitions from 0 to 1
	/// and from 1 to 0 do any work.
	/// </summary>
	public abstract class LUB : GBI {
		/// <summary>
		/// Current acquisition count; Z reports true while it is above zero.
		/// </summary>
		protected int ep;

		private EventHandler acquired;

		private EventHandler released;

		private readonly object syncRoot = new object();

		/// <summary>
		/// Work for the final release, run by the task that DB creates; it receives the value
		/// passed to DB.
		/// </summary>
		protected abstract bool I(ITK task, bool value);

		public LUB() {
		}

		public void GB() {
			this.AB();
		}

		public bool Z {
			get {
				return this.ep > 0;
			}
		}

		public virtual void AB() {
		}

		/// <summary>
		/// previous is the count before the increment, so only the acquirer that moves it from 0 to
		/// 1 runs AB and raises the acquired event. These run outside the lock, so a concurrent
		/// release can run at the same time. The method always returns true.
		/// </summary>
		public bool BB() {
			int previous;
			lock (this.syncRoot) {
				previous = this.ep++;
			}
			if (previous == 0) {
				this.AB();
				this.OnAcquired(EventArgs.Empty);
			}
			return true;
		}

		/// <summary>
		/// Releases once. With wait true, the result comes from task.BE. Otherwise it comes from IB
		/// on the JGK that ZWB.I gives for the task, and stays false when ZWB.I gives null. A
		/// release that is not the last one yields WWB.I, and its outcome decides the result.
		/// </summary>
		public bool CB(bool wait) {
			bool result = false;
			IDeviceTask task = this.DB(true, null, YWB.I);
			if (task != null) {
				if (wait) {
					result = task.BE();
				} else {
					JGK job = ZWB.I(task);
					if (job != null) {
						result = job.IB();
					}
				}
			}
			return result;
		}

		public IDeviceTask DB(bool value, ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			int count;
			lock (this.syncRoot) {
				count = --this.ep;
			}
			IDeviceTask result = WWB.I;
			if (count == 0) {
				result = ITK.VF<bool>(TWB.I(22370), new HUK<bool>(this.I), value, completed, userState);
				this.OnReleased(EventArgs.Empty);
			}
			return result;
		}

		private void OnAcquired(EventArgs e) {
			EventHandler handler = this.acquired;
			if (handler != null) {
				handler(this, e);
			}
		}

		private void OnReleased(EventArgs e) {
			EventHandler handler = this.released;
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// EB subscribes to the acquired event and FB to the released event, both with the same
		/// compare-exchange retry used by KAB.
		/// </summary>
		public event EventHandler EB {
			add {
				EventHandler current = this.acquired;
				EventHandler previous;
				do {
					previous = current;
					current = Interlocked.CompareExchange<EventHandler>(ref this.acquired, VWB.I(System.Delegate.Combine(previous, value)), current);
				} while (!ReferenceEquals(current, previous));
			}
			remove {
				EventHandler current = this.acquired;
				EventHandler previous;
				do {
					previous = current;
					current = Interlocked.CompareExchange<EventHandler>(ref this.acquired, VWB.I(System.Delegate.Remove(previous, value)), current);
				} while (!ReferenceEquals(current, previous));
			}
		}

		public event EventHandler FB {
			add {
				EventHandler current = this.released;
				EventHandler previous;
				do {
					previous = current;
					current = Interlocked.CompareExchange<EventHandler>(ref this.released, VWB.I(System.Delegate.Combine(previous, value)), current);
				} while (!ReferenceEquals(current, previous));
			}
			remove {
				EventHandler current = this.released;
				EventHandler previous;
				do {
					previous = current;
					current = Interlocked.CompareExchange<EventHandler>(ref this.released, VWB.I(System.Delegate.Remove(previous, value)), current);
				} while (!ReferenceEquals(current, previous));
			}
		}
	}

	/// <summary>
	/// List base whose sync runs XQ inside a task and records the outcome as SyncState and
	/// SyncVersion.
	/// </summary>
	internal abstract class MUB<T> : System.Collections.Generic.List<T>, ISyncVersioned {
		protected ZGK I;

		protected int et;

		protected abstract bool XQ(ITK task, object argument);

		protected MUB() {
		}

		internal ITK NHB(ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			return new ITK(new USK(this.RunSync), null, completed, userState);
		}

		/// <summary>
		/// State becomes 2 on success and 4 on failure. et is increased after either outcome, so
		/// SyncVersion counts finished runs rather than successful ones. An exception from XQ skips
		/// both updates.
		/// </summary>
		private bool RunSync(ITK task, object argument) {
			bool success = this.XQ(task, argument);
			if (success) {
				this.I = (ZGK) 2 ;
			} else {
				this.I = (ZGK) 4 ;
			}
			this.et++;
			return success;
		}

		public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			// State is set to 1 before the task is created, so from this call on readers see a run
			// in progress.
			this.I = (ZGK) 1 ;
			ITK task = this.NHB(completed, userState);
			task.IB();
			return task;
		}

		public ZGK SyncState {
			get {
				return this.I;
			}
		}

		public int SyncVersion {
			get {
				return this.et;
			}
		}

		/// <summary>
		/// Flags value 1; NUB ORs in 2.
		/// </summary>
		public virtual AHK CB {
			get {
				return (AHK) 1 ;
			}
		}
	}

	/// <summary>
	/// Editable list base: AB runs IR inside a task and reports one item event for each entry.
	/// </summary>
	internal abstract class NUB<T> : MUB<T>, ICommittable, ILoadable, IEditable, ISyncVersioned where T : class {
		protected abstract bool IR(ITK task, object argument);

		protected NUB() {
		}

		public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object userState) {
			ITK task = this.AF(completed, itemCompleted, userState);
			task.IB();
			return task;
		}

		public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			return this.AB(completed, null, userState);
		}

		internal ITK AF(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object userState) {
			// The item handler travels as the task argument, and RunSync recovers it through
			// RYB.I. The lambda captures userState so that every item event carries the caller's
			// state.
			return new ITK(new USK(delegate(ITK t, object a) { return this.RunSync(t, a, userState); }), itemCompleted, completed, userState);
		}

		/// <summary>
		/// Outcome is 1 on success; on failure it is 4 when the task's RB is set, else 2. Every
		/// entry then gets an event with that same outcome, the task's RC and CB as error data, and
		/// kind 0, even when IR failed. SyncState and SyncVersion are not touched here.
		/// </summary>
		private bool RunSync(ITK task, object argument, object userState) {
			bool success = this.IR(task, argument);
			IHK outcome;
			if (!success) {
				if (((KTK)task).RB) {
					outcome = (IHK) 4 ;
				} else {
					outcome = (IHK) 2 ;
				}
			} else {
				outcome = (IHK) 1 ;
			}
			ZALRELIN.Device.SyncItemCompletedHandler handler = RYB.I(argument);
			if (handler != null) {
				foreach (T entry in this) {
					ZALRELIN.Device.SyncItemCompletedEventArgs e = new ZALRELIN.Device.SyncItemCompletedEventArgs(userState, entry, outcome, ((KTK)task).RC, ((KTK)task).CB, (JHK) 0 );
					handler(task, e);
				}
			}
			return success;
		}

		/// <summary>
		/// With the base value of 1 this gives 1 | 2, which is 3.
		/// </summary>
		public override AHK CB {
			get {
				return base.CB | (AHK) 2 ;
			}
		}

		public virtual DHK BB {
			get {
				return (DHK) 3 ;
			}
		}
	}

	/// <summary>
	/// Data list base that IMobileStatisticsHelper uses as an OEI. XQ fills the list inside a task,
	/// SyncState tracks the list, and eu, exposed as WO and CacheState, tracks the cached
	/// statistics.
	/// </summary>
	internal abstract class OUB<TItem, TBase> : ZALRELIN.Device.DataItemList<TItem, TBase>, ISyncVersioned, OEI where TItem : class, IDeviceItem, TBase {
		protected ZGK I;

		protected StatItem eu;

		protected abstract bool XQ(ITK task, object argument);

		protected OUB() {
			this.eu = new StatItem();
		}

		internal ITK NHB(ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			return new ITK(new USK(this.RunSync), null, completed, userState);
		}

		/// <summary>
		/// NHB() is called before XQ. An exception from XQ sets the state to 4 and is rethrown, so
		/// the state does not stay at 1.
		/// </summary>
		private bool RunSync(ITK task, object argument) {
			this.NHB();
			bool result = false;
			try {
				result = this.XQ(task, argument);
			} catch (Exception) {
				this.I = (ZGK) 4 ;
				throw;
			}
			if (result) {
				this.I = (ZGK) 2 ;
			} else {
				this.I = (ZGK) 4 ;
			}
			return result;
		}

		public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			this.I = (ZGK) 1 ;
			ITK task = this.NHB(completed, userState);
			task.IB();
			return task;
		}

		/// <summary>
		/// When the list is already synced (state 2), no task runs: BX is called directly with a
		/// success result, the statistics are set the same way again, and a completed TTK is
		/// returned. Otherwise eu.ie is set to 1 and Z starts a run with BX placed ahead of the
		/// caller's handler, so the statistics are updated before the caller is told.
		/// </summary>
		public IDeviceTask XO(ZALRELIN.Device.SyncCompletedHandler completed, object userState) {
			if (this.SyncState == (ZGK) 2 ) {
				this.BX(this, new ZALRELIN.Device.SyncCompletedEventArgs(null, (IHK) 1 , 0, string.Empty));
				this.eu.Z = base.Count;
				this.eu.I = 0L;
				this.eu.ie = (ZGK) 2 ;
				this.eu.CB = false;
				return new TTK(true, completed, userState);
			}
			this.eu.ie = (ZGK) 1 ;
			return this.Z(XWB.I(System.Delegate.Combine(new ZALRELIN.Device.SyncCompletedHandler(this.BX), completed)), userState);
		}

		protected virtual void BX(object sender, ZALRELIN.Device.SyncCompletedEventArgs e) {
			if (((ZALRELIN.Device.AsyncTaskCompletedEventArgs)e).IsSuccessCompleted) {
				this.eu.Z = base.Count;
				this.eu.I = 0L;
				this.eu.ie = (ZGK) 2 ;
				this.eu.CB = false;
			} else {
				this.eu.ie = (ZGK) 4 ;
			}
		}

		public ZGK SyncState {
			get {
				return this.I;
			}
			set {
				this.I = value;
			}
		}

		public virtual AHK CB {
			get {
				return (AHK) 1 ;
			}
		}

		public SEI WO {
			get {
				return this.eu;
			}
		}

		/// <summary>
		/// Kept apart from SyncState: Z sets SyncState to 1 without changing this value, while XO
		/// sets this to 1 before starting a run.
		/// </summary>
		public ZGK CacheState {
			get {
				return this.eu.ie;
			}
		}
	}
}
