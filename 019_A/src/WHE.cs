using System.IO;

namespace A {
	internal sealed class WHE {
		/// <summary>
		/// Shared static field; it starts as null until something assigns it.
		/// </summary>
		internal static MemoryStream I;
	}
}
