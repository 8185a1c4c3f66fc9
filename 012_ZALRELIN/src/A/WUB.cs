namespace A {
	/// <summary>
	/// Payload adding an integer id.
	/// </summary>
	public class WUB: GUB {
		public int I;
		public WUB() {
		}
	}
}
