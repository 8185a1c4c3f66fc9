namespace A {
	internal sealed class IPortableDevicePropVariantCollectionCast {
		/// <summary>
		/// Direct cast throws InvalidCastException when the value is not a IPortableDevicePropVariantCollection.
		/// </summary>
		internal static IPortableDevicePropVariantCollection From(object value) {
			return (IPortableDevicePropVariantCollection)value;
		}
	}
}
