using System;

namespace A {
	/// <summary>
	/// Memo wrapper. Every property reads and writes the ZUB payload in BT, so BT must be set
	/// first.
	/// </summary>
	public abstract class AVB<I>: GTB<I>, ACI, GXH, FXH, HXH, FWH, RBI, GHK where I: ZUB, new() {
		public AVB() {
		}

		public AVB(I data): base(data) {
		}

		public int TB {
			get {
				return ((ZUB)this.BT).I;
			}
			set {
				((ZUB)this.BT).I = value;
			}
		}

		public DateTime RB {
			get {
				return ((ZUB)this.BT).fe;
			}
			set {
				((ZUB)this.BT).fe = value;
			}
		}

		public DateTime SB {
			get {
				return ((ZUB)this.BT).ff;
			}
			set {
				((ZUB)this.BT).ff = value;
			}
		}

		public string BW {
			get {
				return ((ZUB)this.BT).fc;
			}
			set {
				((ZUB)this.BT).fc = value;
			}
		}

		public string CW {
			get {
				return ((ZUB)this.BT).Z;
			}
			set {
				((ZUB)this.BT).Z = value;
			}
		}

		public string Title {
			get {
				return ((ZUB)this.BT).AB;
			}
			set {
				((ZUB)this.BT).AB = value;
			}
		}

		/// <summary>
		/// DW is the memo body, which CopyTo fills from the title when the content is empty.
		/// </summary>
		public string DW {
			get {
				return ((ZUB)this.BT).BB;
			}
			set {
				((ZUB)this.BT).BB = value;
			}
		}

		public string NB {
			get {
				return ((ZUB)this.BT).CB;
			}
			set {
				((ZUB)this.BT).CB = value;
			}
		}

		public bool EW {
			get {
				return ((ZUB)this.BT).fd;
			}
			set {
				((ZUB)this.BT).fd = value;
			}
		}
	}
}
