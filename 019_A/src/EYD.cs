using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Result code of the libmtp calls, such as raw device detection; member order fixes the
	/// numeric values.
	/// </summary>
	public enum EYD {
		I,
		Z,
		AB,
		BB,
		CB,
		DB,
		EB,
		FB,
		GB
	}
}
