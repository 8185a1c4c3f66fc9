namespace A {
	/// <summary>
	/// Returns null rather than throwing when the value is not a uint array.
	/// </summary>
	internal sealed class VGE {
		internal static uint[] I(object value) {
			return value as uint[];
		}
	}
}
