// Stands in for the program's app bundle (its launcher and main window file): it registers the
// stand-ins of the native classes the bindings wrap, sets the program's AppDelegate as the
// application's delegate, and runs the program's Main in this process.
using System;
using System.Reflection;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Host
{
	static class Program
	{
		static int Main (string [] args)
		{
			// Before any binding is touched: each binding reads its class handle once.
			LibObjc.RegisterClass ("Transface", typeof (ConsoleWindow));
			LibObjc.RegisterClass ("TransUtils", typeof (TransUtilsStandIn));
			StandIn.Register<MobileTrans.UI.TunesUtils> ();
			StandIn.Register<A.SUUpdater> ();
			StandIn.Register<Product.Registration.RegisterCtl> ();
			StandIn.Register<A.RegisterManager> ();
			StandIn.Register<A.HelperService> ();
			StandIn.Register<A.SuiteInfo> ();

			Assembly program = Assembly.Load ("002_MobileTrans");
			Type appDelegate = program.GetType ("MobileTrans.AppDelegate");
			if (appDelegate == null || program.EntryPoint == null) {
				Console.Error.WriteLine ("The program's AppDelegate or Main is not in the build.");
				return 1;
			}
			NSApplication.SharedApplication.Delegate = (NSObject) Activator.CreateInstance (appDelegate);
			try {
				program.EntryPoint.Invoke (null, new object [] { args });
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine ("The program failed: " + e.InnerException);
				return 1;
			}
			return 0;
		}
	}
}
