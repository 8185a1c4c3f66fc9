namespace A {
	internal sealed class IPortableDeviceKeyCollectionCast {
		/// <summary>
		/// Direct cast throws InvalidCastException when the value is not an IPortableDeviceKeyCollection.
		/// </summary>
		internal static IPortableDeviceKeyCollection From(object value) {
			return (IPortableDeviceKeyCollection)value;
		}
	}
}
