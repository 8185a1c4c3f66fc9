using System;

namespace A {
	/// <summary>
	/// Memo wrapper. Every property reads and writes the BaseNoteRecord payload in BT, so BT must be set
	/// first.
	/// </summary>
	public abstract class BaseNoteItem<I>: GTB<I>, INote, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, IIntIdentifiable, ISyncItem where I: BaseNoteRecord, new() {
		public BaseNoteItem() {
		}

		public BaseNoteItem(I data): base(data) {
		}

		public int TB {
			get {
				return ((BaseNoteRecord)this.BT).I;
			}
			set {
				((BaseNoteRecord)this.BT).I = value;
			}
		}

		public DateTime RB {
			get {
				return ((BaseNoteRecord)this.BT).fe;
			}
			set {
				((BaseNoteRecord)this.BT).fe = value;
			}
		}

		public DateTime SB {
			get {
				return ((BaseNoteRecord)this.BT).ff;
			}
			set {
				((BaseNoteRecord)this.BT).ff = value;
			}
		}

		public string BW {
			get {
				return ((BaseNoteRecord)this.BT).fc;
			}
			set {
				((BaseNoteRecord)this.BT).fc = value;
			}
		}

		public string CW {
			get {
				return ((BaseNoteRecord)this.BT).Z;
			}
			set {
				((BaseNoteRecord)this.BT).Z = value;
			}
		}

		public string Title {
			get {
				return ((BaseNoteRecord)this.BT).AB;
			}
			set {
				((BaseNoteRecord)this.BT).AB = value;
			}
		}

		/// <summary>
		/// DW is the memo body, which CopyTo fills from the title when the content is empty.
		/// </summary>
		public string DW {
			get {
				return ((BaseNoteRecord)this.BT).BB;
			}
			set {
				((BaseNoteRecord)this.BT).BB = value;
			}
		}

		public string NB {
			get {
				return ((BaseNoteRecord)this.BT).CB;
			}
			set {
				((BaseNoteRecord)this.BT).CB = value;
			}
		}

		public bool EW {
			get {
				return ((BaseNoteRecord)this.BT).fd;
			}
			set {
				((BaseNoteRecord)this.BT).fd = value;
			}
		}
	}
}
