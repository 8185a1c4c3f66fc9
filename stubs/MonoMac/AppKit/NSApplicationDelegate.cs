// Stands in for the MonoMac library's MonoMac.AppKit.NSApplicationDelegate: the application
// delegate model, whose subclass NSApplication.Main tells that the program has launched.
using System;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Register ("NSApplicationDelegate", true)]
	[Model]
	public class NSApplicationDelegate : NSObject
	{
		[Export ("init")]
		public NSApplicationDelegate ()
		{
		}

		public NSApplicationDelegate (IntPtr handle) : base (handle)
		{
		}

		[Export ("applicationDidFinishLaunching:")]
		public virtual void FinishedLaunching (NSObject notification)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
