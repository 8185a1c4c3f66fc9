namespace A {
	internal sealed class XDE {
		/// <summary>
		/// Direct cast throws InvalidCastException when the value is not a PZD.
		/// </summary>
		internal static PZD I(object value) {
			return (PZD)value;
		}
	}
}
