#define TRACE

namespace A {
	/// <summary>
	/// Reports a per-app uninstall result through FPC.
	/// </summary>
	public delegate void UninstallAppCallback(object sender, FPC args);
}
