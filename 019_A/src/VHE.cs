namespace A {
	internal sealed class VHE {
		/// <summary>
		/// Shared static field; it starts as null until something assigns it.
		/// </summary>
		internal static byte[] I;
	}
}
