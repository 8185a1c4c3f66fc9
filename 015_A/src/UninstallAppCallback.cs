#define TRACE

namespace A {
	/// <summary>
	/// Reports a per-app uninstall result through AppEventArgs.
	/// </summary>
	public delegate void UninstallAppCallback(object sender, AppEventArgs args);
}
