namespace A {
	internal sealed class HEE {
		/// <summary>
		/// Shared static field; it starts as null until something assigns it.
		/// </summary>
		internal static object I;
	}
}
