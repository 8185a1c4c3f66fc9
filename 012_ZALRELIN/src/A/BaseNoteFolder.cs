namespace A {
	/// <summary>
	/// Category wrapper. Most properties read and write the BaseNoteFolderRecord payload in BT, while OB and the HBB
	/// value are held on the wrapper itself.
	/// </summary>
	public abstract class BaseNoteFolder<T0>: GTB<T0>, INoteFolder, HHK, AYH, IEditableTitle, IRecordTitle, IIntIdentifiable, IDeviceItem, ISyncItem where T0: BaseNoteFolderRecord, new() {
		protected INoteCollection I;
		protected QXH ey;
		public BaseNoteFolder() {
		}

		public BaseNoteFolder(T0 data): base(data) {
		}

		/// <summary>
		/// Copies title, category and kind only when SYB.I yields a INoteFolder. Otherwise nothing changes.
		/// </summary>
		public void ND(object source) {
			INoteFolder item = SYB.I(source);
			if (item != null) {
				this.Title = ((IEditableTitle)item).Title;
				this.Category = ((AYH)item).Category;
				this.Kind = ((AYH)item).Kind;
			}
		}

		public int TB {
			get {
				return ((BaseNoteFolderRecord)this.BT).I;
			}
			set {
				((BaseNoteFolderRecord)this.BT).I = value;
			}
		}

		public int TS {
			get {
				return ((BaseNoteFolderRecord)this.BT).Z;
			}
			set {
				((BaseNoteFolderRecord)this.BT).Z = value;
			}
		}

		public string Title {
			get {
				return ((BaseNoteFolderRecord)this.BT).ez;
			}
			set {
				((BaseNoteFolderRecord)this.BT).ez = value;
			}
		}

		public EYH Category {
			get {
				return ((BaseNoteFolderRecord)this.BT).fa;
			}
			set {
				((BaseNoteFolderRecord)this.BT).fa = value;
			}
		}

		public BYH Kind {
			get {
				return ((BaseNoteFolderRecord)this.BT).fb;
			}
			set {
				((BaseNoteFolderRecord)this.BT).fb = value;
			}
		}

		public QXH OB {
			get {
				return this.ey;
			}
			set {
				this.ey = value;
			}
		}

		INoteCollection INoteFolder.HBB {
			get {
				return this.I;
			}
		}
	}
}
