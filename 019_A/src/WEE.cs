namespace A {
	internal sealed class WEE {
		/// <summary>
		/// A negative length throws; zero gives an empty array.
		/// </summary>
		internal static long[] I(int length) {
			return new long[length];
		}
	}
}
