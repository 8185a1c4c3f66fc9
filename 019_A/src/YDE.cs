namespace A {
	internal sealed class YDE {
		/// <summary>
		/// Direct cast throws InvalidCastException when the value is not an SZD.
		/// </summary>
		internal static SZD I(object value) {
			return (SZD)value;
		}
	}
}
