namespace A {
	internal sealed class XDE {
		/// <summary>
		/// Direct cast throws InvalidCastException when the value is not a IPortableDevicePropVariantCollection.
		/// </summary>
		internal static IPortableDevicePropVariantCollection I(object value) {
			return (IPortableDevicePropVariantCollection)value;
		}
	}
}
