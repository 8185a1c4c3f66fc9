namespace A {
	/// <summary>
	/// Adds MT over the UUB payload.
	/// </summary>
	public class TUB<I>: XUB<I> where I: UUB, new() {
		public string MT {
			get {
				return ((UUB)this.BT).I;
			}
			set {
				((UUB)this.BT).I = value;
			}
		}

		public TUB() {
		}
	}
}
