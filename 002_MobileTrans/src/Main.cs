using MonoMac.AppKit;

namespace MobileTrans
{
	/// <summary>
	/// The program's start: the application's delegate (AppDelegate, set by the bundle that
	/// launches the program) is told once the program has launched, and the main loop then runs
	/// until the program terminates.
	/// </summary>
	static class MainClass
	{
		static void Main (string [] args)
		{
			NSApplication.Init ();
			NSApplication.Main (args);
		}
	}
}
