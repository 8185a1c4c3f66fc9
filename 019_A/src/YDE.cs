namespace A {
	internal sealed class YDE {
		/// <summary>
		/// Direct cast throws InvalidCastException when the value is not an IPortableDeviceKeyCollection.
		/// </summary>
		internal static IPortableDeviceKeyCollection I(object value) {
			return (IPortableDeviceKeyCollection)value;
		}
	}
}
