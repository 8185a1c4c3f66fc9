using System;
using ZALRELIN.Device;

namespace A {
	/// <summary>
	/// Record wrapper over a WUB payload. The explicit interface members forward to the same-named
	/// members; both Title views share MI.
	/// </summary>
	public abstract class VUB<I>: DUB<I>, BCI, JXH, IXH, GXH, FXH, HXH, FWH, GHK, KXH, RBI where I: WUB, new() {
		/// <summary>
		/// TB reads and writes the id in the payload, so it needs BT to be set.
		/// </summary>
		public int TB {
			get {
				return ((WUB)this.BT).I;
			}
			set {
				((WUB)this.BT).I = value;
			}
		}

		string JXH.KB {
			get {
				return this.KB;
			}
		}

		string JXH.LB {
			get {
				return this.LB;
			}
		}

		string JXH.MB {
			get {
				return this.MB;
			}
		}

		string JXH.NB {
			get {
				return this.NB;
			}
		}

		PXH JXH.JB {
			get {
				return this.JB;
			}
		}

		QXH JXH.OB {
			get {
				return this.OB;
			}
		}

		MediaType IXH.PB {
			get {
				return this.PB;
			}
		}

		long IXH.QB {
			get {
				return this.QB;
			}
		}

		string GXH.Title {
			get {
				return this.MI;
			}
			set {
				this.MI = value;
			}
		}

		string FXH.Title {
			get {
				return this.MI;
			}
		}

		DateTime HXH.RB {
			get {
				return this.RB;
			}
		}

		DateTime HXH.SB {
			get {
				return this.SB;
			}
		}

		public VUB() {
		}

		public VUB(string path): base(path) {
		}

		public VUB(I data): base(data) {
		}
	}
}
