using System;
using ZALRELIN.Device;

namespace A {
	/// <summary>
	/// Record wrapper over a BaseNoteAttachmentRecord payload. The explicit interface members forward to the same-named
	/// members; both Title views share MI.
	/// </summary>
	public abstract class BaseNoteAttachment<I>: BaseFileMedia<I>, INoteAttachmentItem, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IIntIdentifiable where I: BaseNoteAttachmentRecord, new() {
		/// <summary>
		/// TB reads and writes the id in the payload, so it needs BT to be set.
		/// </summary>
		public int TB {
			get {
				return ((BaseNoteAttachmentRecord)this.BT).I;
			}
			set {
				((BaseNoteAttachmentRecord)this.BT).I = value;
			}
		}

		string IMediaCache.KB {
			get {
				return this.KB;
			}
		}

		string IMediaCache.LB {
			get {
				return this.LB;
			}
		}

		string IMediaCache.MB {
			get {
				return this.MB;
			}
		}

		string IMediaCache.NB {
			get {
				return this.NB;
			}
		}

		PXH IMediaCache.JB {
			get {
				return this.JB;
			}
		}

		QXH IMediaCache.OB {
			get {
				return this.OB;
			}
		}

		MediaType IMediaTypeAndSize.PB {
			get {
				return this.PB;
			}
		}

		long IMediaTypeAndSize.QB {
			get {
				return this.QB;
			}
		}

		string IEditableTitle.Title {
			get {
				return this.MI;
			}
			set {
				this.MI = value;
			}
		}

		string IRecordTitle.Title {
			get {
				return this.MI;
			}
		}

		DateTime ITimestampedItem.RB {
			get {
				return this.RB;
			}
		}

		DateTime ITimestampedItem.SB {
			get {
				return this.SB;
			}
		}

		public BaseNoteAttachment() {
		}

		public BaseNoteAttachment(string path): base(path) {
		}

		public BaseNoteAttachment(I data): base(data) {
		}
	}
}
