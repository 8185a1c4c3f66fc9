namespace A {
	internal sealed class XGE {
		/// <summary>
		/// Returns null rather than throwing when the value is not a long array.
		/// </summary>
		internal static long[] I(object value) {
			return value as long[];
		}
	}
}
