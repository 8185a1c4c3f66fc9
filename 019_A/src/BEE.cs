namespace A {
	internal sealed class BEE {
		/// <summary>
		/// Shared static field; it starts as null until something assigns it.
		/// </summary>
		internal static IPortableDeviceValues I;
	}
}
