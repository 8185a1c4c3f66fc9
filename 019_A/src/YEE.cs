using System.Runtime.InteropServices.ComTypes;

namespace A {
	internal sealed class YEE {
		/// <summary>
		/// A negative length throws; zero gives an empty array.
		/// </summary>
		internal static FILETIME[] I(int length) {
			return new FILETIME[length];
		}
	}
}
