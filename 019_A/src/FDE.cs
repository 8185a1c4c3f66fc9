namespace A {
	internal sealed class FDE {
		/// <summary>
		/// Shared static field; it starts as null until something assigns it.
		/// </summary>
		internal static TemporaryFileStream I;
	}
}
