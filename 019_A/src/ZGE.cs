namespace A {
	internal sealed class ZGE {
		/// <summary>
		/// Returns null rather than throwing when the value is not a ulong array.
		/// </summary>
		internal static ulong[] I(object value) {
			return value as ulong[];
		}
	}
}
