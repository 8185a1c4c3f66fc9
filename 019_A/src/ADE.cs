namespace A {
	internal sealed class ADE {
		/// <summary>
		/// Shared static field; it starts as null until something assigns it.
		/// </summary>
		internal static int[] I;
	}
}
