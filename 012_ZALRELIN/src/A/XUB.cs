namespace A {
	/// <summary>
	/// Category wrapper. Most properties read and write the YUB payload in BT, while OB and the HBB
	/// value are held on the wrapper itself.
	/// </summary>
	public abstract class XUB<T0>: GTB<T0>, DCI, HHK, AYH, GXH, FXH, RBI, FWH, GHK where T0: YUB, new() {
		protected YBI I;
		protected QXH ey;
		public XUB() {
		}

		public XUB(T0 data): base(data) {
		}

		/// <summary>
		/// Copies title, category and kind only when SYB.I yields a DCI. Otherwise nothing changes.
		/// </summary>
		public void ND(object source) {
			DCI item = SYB.I(source);
			if (item != null) {
				this.Title = ((GXH)item).Title;
				this.Category = ((AYH)item).Category;
				this.Kind = ((AYH)item).Kind;
			}
		}

		public int TB {
			get {
				return ((YUB)this.BT).I;
			}
			set {
				((YUB)this.BT).I = value;
			}
		}

		public int TS {
			get {
				return ((YUB)this.BT).Z;
			}
			set {
				((YUB)this.BT).Z = value;
			}
		}

		public string Title {
			get {
				return ((YUB)this.BT).ez;
			}
			set {
				((YUB)this.BT).ez = value;
			}
		}

		public EYH Category {
			get {
				return ((YUB)this.BT).fa;
			}
			set {
				((YUB)this.BT).fa = value;
			}
		}

		public BYH Kind {
			get {
				return ((YUB)this.BT).fb;
			}
			set {
				((YUB)this.BT).fb = value;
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

		YBI DCI.HBB {
			get {
				return this.I;
			}
		}
	}
}
