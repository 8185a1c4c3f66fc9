namespace A {
	/// <summary>
	/// Category record adding a string to YUB.
	/// </summary>
	public class UUB: YUB {
		public string I;
		public UUB() {
		}
	}
}
