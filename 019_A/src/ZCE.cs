namespace A {
	internal sealed class ZCE {
		/// <summary>
		/// Direct cast throws when the value is not a string; null passes through as null.
		/// </summary>
		internal static string I(object value) {
			return (string)value;
		}
	}
}
